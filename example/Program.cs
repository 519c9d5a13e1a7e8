// Plays the loader's part: joins the module, places the entities named on the command line
// (NAME or NAME:field=value) in a room with a player and a solid ahead of it, then dream dashes
// into the solid with CherryHelper's shadow dash on.
using Celeste;
using Celeste.Mod;
using Celeste.Mod.CherryHelper;
using Celeste.Mod.ObviNor;
using Microsoft.Xna.Framework;
using Monocle;

ObviNorModule module = new();
Everest.Register(module);

Scene scene = new();
Player player = new(Vector2.Zero) { Speed = new Vector2(240, 0) };
Solid solid = new(new Vector2(10, -8), 40, 16);
LedgeBlocker blocker = new();
solid.Add(blocker);
scene.Add(player);
scene.Add(solid);

foreach (string arg in args) {
    string[] parts = arg.Split(':');
    EntityData data = new() { Name = parts[0] };
    foreach (string field in parts.Skip(1)) {
        string[] pair = field.Split('=', 2);
        data.Values[pair[0]] = pair[^1];
    }
    Entity entity = Everest.CreateEntity(data, Vector2.Zero);
    if (entity == null) {
        Console.WriteLine($"no entity is named {data.Name}; skipped");
    } else {
        scene.Add(entity);
    }
}

// As a CherryHelper shadow dash refill would.
CherryHelper.Session.ShadowDashActive = true;
foreach (Trigger trigger in scene.Entities.FindAll<Trigger>()) trigger.OnEnter(player);

int frame = 0;
void Print(string state) => Console.WriteLine(
    $"frame {frame++} {state}: position {player.Position}, speed {player.Speed}, dead {player.Dead}, shadow dash {CherryHelper.Session.ShadowDashActive}");

player.DreamDashBegin();
for (int step = 0; step < 5 && !player.Dead; step++) {
    player.DreamDashUpdate();
    Print("dream dash");
}
player.DreamDashEnd();
for (int step = 0; step < 3; step++) {
    scene.Update();
    Print("after");
}
Console.WriteLine($"ledge blocker corrects the dash: {blocker.DashCorrectCheck(player)}");

Everest.Unregister(module);

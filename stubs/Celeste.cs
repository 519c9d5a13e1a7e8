// Stand-in for the game Celeste's classes that the mod uses, with plain bodies that let its code
// run: a point player that dream dashes in a straight line, and rectangular solids. Not the game.
using FMOD.Studio;
using Microsoft.Xna.Framework;
using Monocle;

namespace Celeste {
    public class EntityData {
        public string Name;
        public Vector2 Position;
        public Dictionary<string, object> Values = new();

        public bool Bool(string key, bool defaultValue = false) =>
            Values.TryGetValue(key, out object value) ? Convert.ToBoolean(value) : defaultValue;
    }

    public class Trigger(EntityData data, Vector2 offset) : Entity(data.Position + offset) {
        public virtual void OnEnter(Player player) {
        }
    }

    public class TransitionListener : Component {
        public Action OnOutBegin;
    }

    public class Solid(Vector2 position, float width, float height) : Entity(position) {
        public bool Contains(Vector2 point) =>
            point.X >= Position.X && point.X < Position.X + width && point.Y >= Position.Y && point.Y < Position.Y + height;
    }

    public class LedgeBlocker : Component {
        /// <summary>
        /// Unhooked, this always gives true, unlike Celeste's, which tests the player against the
        /// blocker's entity.
        /// </summary>
        public bool DashCorrectCheck(Player player) =>
            On.Celeste.LedgeBlocker.CallDashCorrectCheck(this, player, (self, dasher) => true);
    }

    public class Player(Vector2 position) : Entity(position) {
        public const int StDreamDash = 9;

        public Vector2 Speed;
        public float dreamDashCanEndTimer;
        public bool Dead;
        public string PlayedEvent;

        public EventInstance Play(string path) {
            PlayedEvent = path;
            return new EventInstance();
        }

        public void DreamDashBegin() =>
            On.Celeste.Player.CallDreamDashBegin(this, self => self.dreamDashCanEndTimer = 0.1f);

        /// <summary>
        /// Unhooked, this only moves straight, counts the end timer down and dies on entering a
        /// solid, unlike Celeste's far fuller update.
        /// </summary>
        public int DreamDashUpdate() => On.Celeste.Player.CallDreamDashUpdate(this, self => {
            self.Position += self.Speed * Engine.DeltaTime;
            self.dreamDashCanEndTimer -= Engine.DeltaTime;
            if (self.InSolid() && self.DreamDashedIntoSolid()) self.Dead = true;
            return StDreamDash;
        });

        public void DreamDashEnd() => On.Celeste.Player.CallDreamDashEnd(this, self => { });

        public bool DreamDashedIntoSolid() => On.Celeste.Player.CallDreamDashedIntoSolid(this, self => self.InSolid());

        private bool InSolid() => Scene.Entities.OfType<Solid>().Any(solid => solid.Contains(Position));
    }
}

namespace FMOD.Studio {
    public class EventInstance {
    }
}

// Stand-in for the game's engine, Monocle: what the mod calls, and the scene updates that tests
// and the example drive. Not the engine.
using System.Collections;
using Microsoft.Xna.Framework;

namespace Monocle;

public static class Engine {
    public static float DeltaTime = 1 / 60f;
}

[AttributeUsage(AttributeTargets.Class)]
public class Tracked : Attribute {
    public Tracked(bool inherited = false) {
    }
}

public class Scene {
    public readonly EntityList Entities = new();
    public Tracker Tracker => new(this);

    public void Add(Entity entity) {
        entity.Scene = this;
        Entities.Add(entity);
    }

    public void Update() {
        foreach (Entity entity in Entities.ToList()) entity.Update();
    }
}

public class EntityList : List<Entity> {
    public List<T> FindAll<T>() where T : Entity => this.OfType<T>().ToList();
}

public class Tracker(Scene scene) {
    public T GetEntity<T>() where T : Entity => scene.Entities.OfType<T>().FirstOrDefault();
}

public class Entity(Vector2 position) {
    public Vector2 Position = position;
    public Scene Scene;
    private readonly List<Component> components = new();

    public void Add(Component component) {
        component.Entity = this;
        components.Add(component);
    }

    public void Remove(Component component) {
        component.Entity = null;
        components.Remove(component);
    }

    public virtual void Update() {
        foreach (Component component in components.ToList()) component.Update();
    }
}

public class Component {
    public Entity Entity;

    public virtual void Update() {
    }

    public void RemoveSelf() => Entity?.Remove(this);
}

public class Coroutine(IEnumerator routine) : Component {
    private float wait;
    private bool finished;

    // Waits out each float yielded, counting the frame it was yielded in.
    public override void Update() {
        wait -= Engine.DeltaTime;
        // Steps on while no wait is pending, so a null yield does not pause a frame and a yielded
        // IEnumerator is not run, unlike Monocle, which advances once per update.
        while (!finished && wait <= 0) {
            if (!routine.MoveNext()) {
                finished = true;
                RemoveSelf();
            } else if (routine.Current is float seconds) {
                wait += seconds;
            }
        }
    }

    public void Cancel() => finished = true;
}

/*
 * Map trigger that, when the player enters it, sets the session's shadow dream rebound flag to its
 * configured value, which is true unless the map says otherwise.
 */
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;

namespace Celeste.Mod.ObviNor.Triggers;

[CustomEntity("ObviNor/ShadowDreamReboundTrigger")]
public class ShadowDreamReboundTrigger : Trigger {
    private readonly bool value;

    public ShadowDreamReboundTrigger(EntityData data, Vector2 offset) : base(data, offset) {

        value = data.Bool("value", defaultValue: true);
    }
    public override void OnEnter(Player player) {
        base.OnEnter(player);
        ObviNorModule.Session.ShadowDreamReboundChange = value;
    }
}

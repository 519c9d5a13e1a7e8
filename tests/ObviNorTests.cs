/*
 * Tests the ObviNor module by registering it with the stub loader and driving a stub player's
 * dream dash into a solid, with CherryHelper's shadow dash flag on or off. xUnit builds a new
 * instance per test, so the constructor resets the frame length and CherryHelper's static session,
 * registers the module and adds the player and solid, and Dispose unregisters the module. Entities
 * are placed by their ids through the loader, as a map would place them. The tests then check
 * bouncing, the delayed end of the shadow dash, ledge blocker correction and the rebound toggle.
 */
using Celeste;
using Celeste.Mod;
using Celeste.Mod.CherryHelper;
using Celeste.Mod.ObviNor;
using Microsoft.Xna.Framework;
using Monocle;
using Xunit;

// The mod's hooks, its module instance and CherryHelper's session are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObviNor.Tests;

// The module joined as the loader does; the player dream dashes right 4 pixels a step, and its
// third step hits the solid.
public class ObviNorTests : IDisposable {
    private readonly ObviNorModule module = new();
    private readonly Scene scene = new();
    private readonly Player player = new(Vector2.Zero) { Speed = new Vector2(240, 0) };
    private readonly Solid solid = new(new Vector2(10, -8), 40, 16);

    /// <summary>
    /// Register creates the module's settings, session and save data and then calls Load, so every
    /// test starts from a freshly loaded module.
    /// </summary>
    public ObviNorTests() {
        Engine.DeltaTime = 1 / 60f;
        CherryHelper.Session = new CherryHelperSession();
        Everest.Register(module);
        scene.Add(player);
        scene.Add(solid);
    }

    /// <summary>
    /// Unregister calls Unload and drops the module from the list that CreateEntity searches for
    /// [CustomEntity] types.
    /// </summary>
    public void Dispose() => Everest.Unregister(module);

    /// <summary>
    /// A null value leaves the "value" key out, so the entity falls back on its own default. An
    /// unknown name makes CreateEntity give null, and scene.Add then throws when it sets the
    /// entity's Scene.
    /// </summary>
    private void Place(string name, bool? value = null) {
        EntityData data = new() { Name = name };
        if (value != null) data.Values["value"] = value;
        scene.Add(Everest.CreateEntity(data, Vector2.Zero));
    }

    private float timerBeforeHit;

    /// <summary>
    /// Speed 240 times 1/60 s is 4 pixels a step, so the player reaches x 4, 8 and 12. The solid
    /// spans x 10 to 50 and y -8 to 8, so only the third step lands inside it. The timer is read
    /// before that step: 0.1 - 2/60 ≈ 0.0667.
    /// </summary>
    private void DreamDashIntoSolid(bool shadowDash = true) {
        CherryHelper.Session.ShadowDashActive = shadowDash;
        player.DreamDashBegin();
        player.DreamDashUpdate();
        player.DreamDashUpdate();
        timerBeforeHit = player.dreamDashCanEndTimer;
        player.DreamDashUpdate();
    }

    private void AssertBounced() {
        // x 8 is where the second step left the player, so a bounce must undo the third step's
        // move as well as reverse the speed.
        Assert.Equal(new Vector2(8, 0), player.Position, (a, b) => Vector2.Distance(a, b) < 0.001f);
        Assert.Equal(new Vector2(-240, 0), player.Speed);
        Assert.Equal("event:/game/general/assist_dreamblockbounce", player.PlayedEvent);
        Assert.False(player.Dead);
    }

    [Fact]
    public void Module_LoadAddsHooks_UnloadRemovesThem() {
        Place("ObviNor/ModifiedShadowDashController");
        DreamDashIntoSolid();
        AssertBounced();

        // Unloading directly here, with the rebound toggle also set, shows that no hook is left to
        // save the player. Dispose still unregisters the module afterwards.
        module.Unload();
        ObviNorModule.Session.ShadowDreamReboundChange = true;
        player.Position = Vector2.Zero;
        player.Speed = new Vector2(240, 0);
        DreamDashIntoSolid();
        Assert.True(player.Dead);
    }

    [Theory]
    [InlineData(true, true)]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void Controller_BouncesShadowDreamDashIntoSolid(bool controller, bool shadowDash) {
        if (controller) Place("ObviNor/ModifiedShadowDashController");
        DreamDashIntoSolid(shadowDash);
        if (controller && shadowDash) {
            AssertBounced();
            // A step that counted the timer down would take off 1/60 ≈ 0.0167, far outside the
            // 0.0001 tolerance, so the bouncing step must leave the timer as it was.
            Assert.Equal(timerBeforeHit, player.dreamDashCanEndTimer, 0.0001f);
        } else {
            Assert.True(player.Dead);
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Controller_EndsShadowDash_0_03sAfterDreamDash_UnlessOneBegins(bool beginAgain) {
        Place("ObviNor/ModifiedShadowDashController");
        CherryHelper.Session.ShadowDashActive = true;
        player.DreamDashBegin();
        player.DreamDashEnd();
        Assert.True(CherryHelper.Session.ShadowDashActive);
        // 0.03 s spans two frames of 1/60 s. After this first update about 0.0167 s has passed and
        // the flag stays on; by the second, about 0.0333 s, it is off unless a dream dash began in
        // between.
        scene.Update();
        Assert.True(CherryHelper.Session.ShadowDashActive);

        if (beginAgain) player.DreamDashBegin();
        scene.Update();
        Assert.Equal(beginAgain, CherryHelper.Session.ShadowDashActive);
    }

    [Theory]
    [InlineData(true, true, false)]
    [InlineData(true, false, true)]
    [InlineData(false, true, true)]
    public void Controller_KeepsLedgeBlockersFromCorrectingShadowDash(bool controller, bool shadowDash, bool corrects) {
        if (controller) Place("ObviNor/ModifiedShadowDashController");
        CherryHelper.Session.ShadowDashActive = shadowDash;
        LedgeBlocker blocker = new();
        solid.Add(blocker);
        // Only the controller combined with an active shadow dash turns the stub's unhooked answer
        // of true into false.
        Assert.Equal(corrects, blocker.DashCorrectCheck(player));
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(null, true)]
    public void Trigger_SetsReboundToggleToItsValue(bool? value, bool toggle) {
        // Starting from the opposite value proves that the trigger wrote the flag. With no value
        // stored, the trigger gives true.
        ObviNorModule.Session.ShadowDreamReboundChange = !toggle;
        Place("ObviNor/ShadowDreamReboundTrigger", value);
        ((Trigger) scene.Entities[^1]).OnEnter(player);
        Assert.Equal(toggle, ObviNorModule.Session.ShadowDreamReboundChange);
    }

    [Theory]
    [InlineData(true, true)]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void Rebound_BouncesFirstHitOfShadowDreamDashOnce(bool toggle, bool shadowDashAtBegin) {
        ObviNorModule.Session.ShadowDreamReboundChange = toggle;
        DreamDashIntoSolid(shadowDashAtBegin);
        if (!(toggle && shadowDashAtBegin)) {
            Assert.True(player.Dead);
            return;
        }
        AssertBounced();

        // Reversing the speed carries the player from 8 back to 12 inside the solid, and this
        // second hit in the same dream dash kills the player.
        player.Speed *= -1;
        player.DreamDashUpdate();
        Assert.True(player.Dead);
    }
}

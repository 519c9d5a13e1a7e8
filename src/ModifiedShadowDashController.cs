/*
 * Makes a shadow dash that runs into a solid during a dream dash bounce back instead of ending,
 * while a controller entity is in the scene and CherryHelper's shadow dash flag is on. Each dream
 * dash update records the player's position before the original code runs. If the original then
 * reports a crash into a solid, the player is moved back to that position with reversed speed. At
 * dream dash end a short coroutine of its own clears the flag. That coroutine is stored in
 * ShadowDashRefill's static field, so a new dream dash start can cancel it. Load must run before
 * any of this applies, and Unload removes the same five hooks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using Microsoft.Xna.Framework;
using Monocle;
using Mono.Cecil.Cil;

using Celeste.Mod.Entities;
using Celeste.Mod.CherryHelper;

namespace Celeste.Mod.ObviNor;

[CustomEntity("ObviNor/ModifiedShadowDashController")]
[Tracked(false)]
internal class ModifiedShadowDashController : Entity {
    /// <summary>
    /// Reflected static field holding ShadowDashRefill's pending end-delay coroutine.
    /// DreamDashBegin reads it and DreamDashEnd overwrites it.
    /// </summary>
    private static readonly FieldInfo shadowEndDelayField = typeof(ShadowDashRefill).GetField("shadowEndDelayCoroutine", BindingFlags.NonPublic | BindingFlags.Static);

    /// <summary>
    /// Static, so it is shared by every player. It holds the position from the start of the latest
    /// DreamDashUpdate call.
    /// </summary>
    private static Vector2 oldPos;

    public ModifiedShadowDashController(EntityData data, Vector2 offset) : base(data.Position + offset) {
        Add(new TransitionListener() {
            OnOutBegin = transitionOnOutBegin
        });
    }

    public static void Load() {
        On.Celeste.Player.DreamDashBegin += Player_DreamDashBegin;
        On.Celeste.Player.DreamDashUpdate += Player_DreamDashUpdate;
        On.Celeste.Player.DreamDashEnd += Player_DreamDashEnd;
        On.Celeste.Player.DreamDashedIntoSolid += Player_DreamDashedIntoSolid;
        On.Celeste.LedgeBlocker.DashCorrectCheck += LedgeBlocker_DashCorrectCheck;
    }

    public static void Unload() {
        On.Celeste.Player.DreamDashBegin -= Player_DreamDashBegin;
        On.Celeste.Player.DreamDashUpdate -= Player_DreamDashUpdate;
        On.Celeste.Player.DreamDashEnd -= Player_DreamDashEnd;
        On.Celeste.Player.DreamDashedIntoSolid -= Player_DreamDashedIntoSolid;
        On.Celeste.LedgeBlocker.DashCorrectCheck -= LedgeBlocker_DashCorrectCheck;
    }

    private static void Player_DreamDashBegin(On.Celeste.Player.orig_DreamDashBegin orig, Celeste.Player player) {
        ModifiedShadowDashController modifiedShadowDashController = player.Scene.Tracker.GetEntity<ModifiedShadowDashController>();

        orig(player);

        // A dream dash that begins before the delay ends cancels and detaches the pending
        // coroutine, so the flag is not cleared partway through it. The field may hold null, hence
        // the null-conditional calls.
        if (modifiedShadowDashController != null && CherryHelper.CherryHelper.Session.ShadowDashActive) {
            Coroutine c = (Coroutine) shadowEndDelayField.GetValue(null);
            c?.Cancel();
            c?.RemoveSelf();
        }
    }

    private static int Player_DreamDashUpdate(On.Celeste.Player.orig_DreamDashUpdate orig, Celeste.Player player) {
        // Saved before orig moves the player, so it is the position from before this frame's
        // movement.
        oldPos = player.Position;
        return orig(player);
    }

    private static void Player_DreamDashEnd(On.Celeste.Player.orig_DreamDashEnd orig, Celeste.Player player) {
        orig(player);

        ModifiedShadowDashController modifiedShadowDashController = player.Scene.Tracker.GetEntity<ModifiedShadowDashController>();
        if (modifiedShadowDashController != null && CherryHelper.CherryHelper.Session.ShadowDashActive) {
            // The coroutine is attached to the player, so it advances with the player's updates.
            Coroutine c = new Coroutine(MyShadowEndDelay());
            player.Add(c);
            shadowEndDelayField.SetValue(null, c);
        }
    }

    private static IEnumerator MyShadowEndDelay() {
        // Waits 0.03 seconds before clearing the flag, which leaves a brief window for chaining
        // into another dream dash.
        yield return 0.03f;
        CherryHelper.CherryHelper.Session.ShadowDashActive = false;
    }

    private static bool Player_DreamDashedIntoSolid(On.Celeste.Player.orig_DreamDashedIntoSolid orig, Celeste.Player player) {
        ModifiedShadowDashController modifiedShadowDashController = player.Scene.Tracker.GetEntity<ModifiedShadowDashController>();
        bool result = orig(player);
        if (modifiedShadowDashController != null && result && CherryHelper.CherryHelper.Session.ShadowDashActive) {
            // Undoes this frame's move and mirrors the velocity; for example, a speed of (240,
            // -60) becomes (-240, 60).
            player.Position = oldPos;
            player.Speed *= -1;
            player.Play("event:/game/general/assist_dreamblockbounce");
            // Adds one frame's DeltaTime to the timer.
            player.dreamDashCanEndTimer += Engine.DeltaTime;
            // Returning false makes the caller treat the dash as not having hit a solid, so the
            // dream dash continues.
            return false;
        }
        return result;
    }

    private void transitionOnOutBegin() {
        List<ModifiedShadowDashController> modifiedShadowDashControllers = Scene.Entities.FindAll<ModifiedShadowDashController>();
    }

    private static bool LedgeBlocker_DashCorrectCheck(On.Celeste.LedgeBlocker.orig_DashCorrectCheck orig, Celeste.LedgeBlocker self, Celeste.Player player) {
        ModifiedShadowDashController modifiedShadowDashController = player.Scene.Tracker.GetEntity<ModifiedShadowDashController>();
        // Returns false without calling orig, so ledge blockers give no dash correction while the
        // shadow dash is active.
        if (modifiedShadowDashController != null && CherryHelper.CherryHelper.Session.ShadowDashActive) {
            return false;
        }
        return orig(self, player);
    }
}

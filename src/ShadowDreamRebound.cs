/*
 * Lets a dream dash bounce off a solid once instead of ending there, but only if a session flag is
 * on and a shadow dash from another session is active when the dash begins. DreamDashBegin arms a
 * one-use rebound flag. DreamDashUpdate saves the position before each update.
 * DreamDashedIntoSolid spends the flag: it puts the player back at that position, reverses the
 * speed and plays a bounce sound. Load and Unload use a static flag so the hooks are never added
 * or removed twice.
 */
using Celeste;
using Celeste.Mod;
using Celeste.Mod.CherryHelper;
using FMOD.Studio;
using Microsoft.Xna.Framework;
using Monocle;

namespace Celeste.Mod.ObviNor;

public static class ShadowDreamRebound {

    private static bool hooked;

    /// <summary>
    /// Holds the position from just before the latest dream-dash update, so a rebound can step back
    /// out of the solid that update moved into.
    /// </summary>
    private static Vector2 oldPos;

    public static void Load() {
        if (hooked) return;
        On.Celeste.Player.DreamDashBegin += Player_DreamDashBegin;
        On.Celeste.Player.DreamDashUpdate += Player_DreamDashUpdate;
        On.Celeste.Player.DreamDashedIntoSolid += Player_DreamDashedIntoSolid;
        hooked = true;
    }

    public static void Unload() {
        if (!hooked) return;
        On.Celeste.Player.DreamDashBegin -= Player_DreamDashBegin;
        On.Celeste.Player.DreamDashUpdate -= Player_DreamDashUpdate;
        On.Celeste.Player.DreamDashedIntoSolid -= Player_DreamDashedIntoSolid;
        hooked = false;
    }
    private static void Player_DreamDashBegin(On.Celeste.Player.orig_DreamDashBegin orig, Player player) {
        orig(player);
        if (ObviNorModule.Session.ShadowDreamReboundChange && CherryHelper.CherryHelper.Session.ShadowDashActive) {
            ObviNorModule.Session.HasRebound = true;
        }
    }

    private static int Player_DreamDashUpdate(On.Celeste.Player.orig_DreamDashUpdate orig, Player player) {
        oldPos = player.Position;
        return orig(player);
    }

    private static bool Player_DreamDashedIntoSolid(On.Celeste.Player.orig_DreamDashedIntoSolid orig, Player player) {
        bool dashedIntoSolid = orig(player);
        if (ObviNorModule.Session.ShadowDreamReboundChange && ObviNorModule.Session.HasRebound && dashedIntoSolid) {
            player.Position = oldPos;
            // Both speed components flip, so (240, -60) becomes (-240, 60).
            player.Speed *= -1f;
            player.Play("event:/game/general/assist_dreamblockbounce");
            ObviNorModule.Session.HasRebound = false;
            // Returning false reports no collision, so the dash carries on in the new direction.
            return false;
        }
        // This runs whenever no rebound happens, so the rebound is lost unless the first check
        // after it is armed finds a solid.
        ObviNorModule.Session.HasRebound = false;

        return dashedIntoSolid;
    }
}

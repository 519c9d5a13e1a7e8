// Stand-in for the loader's generated hooks on the game's methods (On.*): calling a hooked method
// of the stand-in game runs its hooks, the one added last outermost, down to the game's own body.
namespace On.Celeste;

using PlayerEntity = global::Celeste.Player;
using LedgeBlockerComponent = global::Celeste.LedgeBlocker;

public static class Player {
    public delegate void orig_DreamDashBegin(PlayerEntity self);
    public delegate void hook_DreamDashBegin(orig_DreamDashBegin orig, PlayerEntity self);
    public static event hook_DreamDashBegin DreamDashBegin;

    /// <summary>
    /// Unlike Everest's generated On hooks, which detour the game's method itself so that every
    /// call to it runs them, these events only store the hooks, and they run only when a Call
    /// method here builds the chain and invokes it.
    /// </summary>
    internal static void CallDreamDashBegin(PlayerEntity self, orig_DreamDashBegin body) =>
        Hooks.Chain(DreamDashBegin, body, (hook, orig) => player => hook(orig, player))(self);

    public delegate int orig_DreamDashUpdate(PlayerEntity self);
    public delegate int hook_DreamDashUpdate(orig_DreamDashUpdate orig, PlayerEntity self);
    public static event hook_DreamDashUpdate DreamDashUpdate;

    internal static int CallDreamDashUpdate(PlayerEntity self, orig_DreamDashUpdate body) =>
        Hooks.Chain(DreamDashUpdate, body, (hook, orig) => player => hook(orig, player))(self);

    public delegate void orig_DreamDashEnd(PlayerEntity self);
    public delegate void hook_DreamDashEnd(orig_DreamDashEnd orig, PlayerEntity self);
    public static event hook_DreamDashEnd DreamDashEnd;

    internal static void CallDreamDashEnd(PlayerEntity self, orig_DreamDashEnd body) =>
        Hooks.Chain(DreamDashEnd, body, (hook, orig) => player => hook(orig, player))(self);

    public delegate bool orig_DreamDashedIntoSolid(PlayerEntity self);
    public delegate bool hook_DreamDashedIntoSolid(orig_DreamDashedIntoSolid orig, PlayerEntity self);
    public static event hook_DreamDashedIntoSolid DreamDashedIntoSolid;

    internal static bool CallDreamDashedIntoSolid(PlayerEntity self, orig_DreamDashedIntoSolid body) =>
        Hooks.Chain(DreamDashedIntoSolid, body, (hook, orig) => player => hook(orig, player))(self);
}

public static class LedgeBlocker {
    public delegate bool orig_DashCorrectCheck(LedgeBlockerComponent self, PlayerEntity player);
    public delegate bool hook_DashCorrectCheck(orig_DashCorrectCheck orig, LedgeBlockerComponent self, PlayerEntity player);
    public static event hook_DashCorrectCheck DashCorrectCheck;

    internal static bool CallDashCorrectCheck(LedgeBlockerComponent self, PlayerEntity player, orig_DashCorrectCheck body) =>
        Hooks.Chain(DashCorrectCheck, body, (hook, orig) => (blocker, dasher) => hook(orig, blocker, dasher))(self, player);
}

internal static class Hooks {
    /// <summary>
    /// Wraps the game's own body in each hook in the order they were added, so the last is outermost.
    /// </summary>
    public static TOrig Chain<THook, TOrig>(THook hooks, TOrig body, Func<THook, TOrig, TOrig> wrap) where THook : Delegate {
        foreach (THook hook in hooks?.GetInvocationList() ?? []) body = wrap(hook, body);
        return body;
    }
}

// Stand-in for the CherryHelper mod: its session's shadow dash flag, which its shadow dash refill
// turns on, and the refill's pending end of the shadow dash. Not the mod.
using Monocle;

namespace Celeste.Mod.CherryHelper;

public class CherryHelperSession {
    public bool ShadowDashActive;
}

public class CherryHelper {
    public static CherryHelperSession Session = new();
}

public class ShadowDashRefill {
    // Read and replaced by reflection from the mod.
#pragma warning disable CS0169
    private static Coroutine shadowEndDelayCoroutine;
#pragma warning restore CS0169
}

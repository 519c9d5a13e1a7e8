namespace Celeste.Mod.ObviNor;

/// <summary>
/// Holds the shadow dream rebound's state: the toggle that its trigger sets, and whether the current
/// dream dash still has its rebound.
/// </summary>
public class ObviNorModuleSession : EverestModuleSession {
    public bool ShadowDreamReboundChange { get; set; }

    public bool HasRebound { get; set; }
}

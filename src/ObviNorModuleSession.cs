namespace Celeste.Mod.ObviNor;

/// <summary>
/// Empty; the module still registers this as its session type.
/// </summary>
public class ObviNorModuleSession : EverestModuleSession {
}

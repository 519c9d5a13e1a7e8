/*
 * Empty settings type that the module returns as SettingsType.
 */
namespace Celeste.Mod.ObviNor;

public class ObviNorModuleSettings : EverestModuleSettings {
}

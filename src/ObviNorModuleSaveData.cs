/*
 * Empty save data type that the module returns as SaveDataType.
 */
namespace Celeste.Mod.ObviNor;

public class ObviNorModuleSaveData : EverestModuleSaveData {
}

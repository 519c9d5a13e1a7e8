using System;

using Monocle;

namespace Celeste.Mod.ObviNor;

public class ObviNorModule : EverestModule {
    public static ObviNorModule Instance { get; private set; }

    public override Type SettingsType => typeof(ObviNorModuleSettings);
    public static ObviNorModuleSettings Settings => (ObviNorModuleSettings) Instance._Settings;

    public override Type SessionType => typeof(ObviNorModuleSession);
    public static ObviNorModuleSession Session => (ObviNorModuleSession) Instance._Session;

    public override Type SaveDataType => typeof(ObviNorModuleSaveData);
    public static ObviNorModuleSaveData SaveData => (ObviNorModuleSaveData) Instance._SaveData;

    public ObviNorModule() {
        Instance = this;
#if DEBUG
        // debug builds use verbose logging
        Logger.SetLogLevel(nameof(ObviNorModule), LogLevel.Verbose);
#else
        // release builds use info logging to reduce spam in log files
        Logger.SetLogLevel(nameof(ObviNorModule), LogLevel.Info);
#endif
    }

    public override void Load() {
        ModifiedShadowDashController.Load();
        ShadowDreamRebound.Load();
    }

    public override void Unload() {
        ModifiedShadowDashController.Unload();
        ShadowDreamRebound.Unload();
    }
}

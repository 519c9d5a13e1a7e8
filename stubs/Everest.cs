// Stand-in for the Everest mod loader: what the mod calls, and the loader's part that tests and the
// example play: registering a module and making entities from their [CustomEntity] ids.
using System.Reflection;
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;
using Monocle;

namespace Celeste.Mod {
    public abstract class EverestModule {
        public abstract Type SettingsType { get; }
        public abstract Type SessionType { get; }
        public abstract Type SaveDataType { get; }
        public EverestModuleSettings _Settings;
        public EverestModuleSession _Session;
        public EverestModuleSaveData _SaveData;

        public abstract void Load();
        public abstract void Unload();
    }

    public class EverestModuleSettings {
    }

    public class EverestModuleSession {
    }

    public class EverestModuleSaveData {
    }

    public enum LogLevel {
        Verbose, Debug, Info, Warn, Error
    }

    public static class Logger {
        public static void SetLogLevel(string tag, LogLevel level) {
        }
    }

    public static class Everest {
        private static readonly List<EverestModule> modules = new();

        public static void Register(EverestModule module) {
            module._Settings = (EverestModuleSettings) Activator.CreateInstance(module.SettingsType);
            module._Session = (EverestModuleSession) Activator.CreateInstance(module.SessionType);
            module._SaveData = (EverestModuleSaveData) Activator.CreateInstance(module.SaveDataType);
            modules.Add(module);
            module.Load();
        }

        public static void Unregister(EverestModule module) {
            module.Unload();
            modules.Remove(module);
        }

        /// <summary>
        /// Makes the entity whose [CustomEntity] ids name data.Name; null when no loaded mod has one.
        /// </summary>
        public static Entity CreateEntity(EntityData data, Vector2 offset) {
            Type type = modules.SelectMany(module => module.GetType().Assembly.GetTypes())
                .FirstOrDefault(type => type.GetCustomAttribute<CustomEntityAttribute>()?.IDs.Contains(data.Name) == true);
            return type == null ? null : (Entity) Activator.CreateInstance(type, data, offset);
        }
    }
}

namespace Celeste.Mod.Entities {
    [AttributeUsage(AttributeTargets.Class)]
    public class CustomEntityAttribute(params string[] ids) : Attribute {
        public readonly string[] IDs = ids;
    }
}

// Stand-in for BepInEx: the plugin base class, its logger, and the chainloader's part in loading plugins.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BepInEx.Logging;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public readonly string Name, Version;

        /// <summary>
        /// The guid argument is dropped here, unlike BepInEx, whose attribute keeps it as GUID and
        /// parses the version string into a System.Version.
        /// </summary>
        public BepInPlugin(string guid, string name, string version)
        {
            Name = name;
            Version = version;
        }
    }

    public class BaseUnityPlugin
    {
        public ManualLogSource Logger { get; internal set; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public readonly string SourceName;

        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        public void LogInfo(object data) => Console.WriteLine($"[Info   :{SourceName}] {data}");

        public void LogError(object data) => Console.WriteLine($"[Error  :{SourceName}] {data}");
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        // Finds each [BepInPlugin] class in the folder's assemblies, creates it, gives it its logger and enables it as Unity does.
        public static List<BaseUnityPlugin> LoadPlugins(string folder)
        {
            var plugins = new List<BaseUnityPlugin>();
            foreach (var file in Directory.GetFiles(folder, "*.dll"))
            {
                foreach (var type in Assembly.LoadFrom(file).GetTypes())
                {
                    var info = type.GetCustomAttribute<BepInPlugin>();
                    if (info == null)
                    {
                        continue;
                    }
                    var plugin = (BaseUnityPlugin)Activator.CreateInstance(type, true);
                    plugin.Logger = new ManualLogSource(info.Name);
                    plugin.Logger.LogInfo($"Loading [{info.Name} {info.Version}]");
                    type.GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(plugin, null);
                    plugins.Add(plugin);
                }
            }
            return plugins;
        }
    }
}

// Stand-in for BepInEx, the mod loader: the plugin's base class, its attributes, its log and the plugin folder.
using System;
using System.IO;
using System.Reflection;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    public class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            Paths.PluginPath = Path.GetDirectoryName(GetType().Assembly.Location);
            Logger = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
        }

        protected ManualLogSource Logger { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// GUID and Version are ignored in this stub, while BepInEx keeps both on the attribute.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.Name = Name;
        }

        public string Name { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags
        {
            HardDependency = 1
        }

        /// <summary>
        /// Both arguments are ignored here, unlike BepInEx, which needs the named plugin loaded
        /// first.
        /// </summary>
        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
        {
        }
    }

    public static class Paths
    {
        // The folder that the plugin's assembly is loaded from
        public static string PluginPath { get; internal set; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        public string SourceName { get; private set; }

        public void LogInfo(object data)
        {
            Console.WriteLine("[Info   :" + SourceName + "] " + data);
        }
    }
}

/*
 * Describes one plugin type inside a loaded assembly. The constructor creates a temporary instance
 * only to copy out its id, name, description and resource usage ratings. Those values are then
 * served from fields with no live instance. CreateInstance makes a fresh object each time it is
 * called, and Path finds the folder the plugin assembly was loaded from.
 */
using System;
using System.Reflection;

namespace Twaddle.UI.Utilities
{
    public class Plugin
    {
        public Plugin(Assembly assembly, Type type)
        {
            fAssembly = assembly;
            fType = type;

            // The type must implement IPlugin, because the cast in CreateInstance throws
            // otherwise.
            Interface.IPlugin plugin = CreateInstance<Interface.IPlugin>();
            fId = plugin.Id;
            fName = plugin.Name;
            fDescription = plugin.Description;
            fBattery = plugin.Battery;
            fCPU = plugin.CPU;
            fData = plugin.Data;
            fMemory = plugin.Memory;
            fStorage = plugin.Storage;

        }

        public T CreateInstance<T>()
        {
            // Assembly.CreateInstance looks the type up by its full name and runs its public
            // parameterless constructor, so each call returns a new, separate instance.
            return (T)fAssembly.CreateInstance(fType.ToString());
        }

        public string Id { get { return fId; } }
        public string Name { get { return fName; } }
        public string Description { get { return fDescription; } }
        public Interface.UsageAmount Battery { get { return fBattery; } }
        public Interface.UsageAmount CPU { get { return fCPU; } }
        public Interface.UsageAmount Data { get { return fData; } }
        public Interface.UsageAmount Memory { get { return fMemory; } }
        public Interface.UsageAmount Storage { get { return fStorage; } }
        public Type Type { get { return fType; } }

        /// <summary>
        /// Directory of the assembly's CodeBase, taken as a local file path.
        /// </summary>
        public string Path
        {
            get
            {
                return System.IO.Path.GetDirectoryName(new Uri(fAssembly.GetName().CodeBase).LocalPath);
            }
        }

        /// <summary>
        /// This returns the name captured at construction, so a later change in the plugin's Name
        /// is not reflected.
        /// </summary>
        public override string ToString()
        {
            return fName;
        }

        #region Private

        private Assembly fAssembly;
        private string fId;
        private string fName;
        private string fDescription;
        private Type fType;
        private Interface.UsageAmount fBattery;
        private Interface.UsageAmount fCPU;
        private Interface.UsageAmount fData;
        private Interface.UsageAmount fMemory;
        private Interface.UsageAmount fStorage;

        #endregion
    }
}

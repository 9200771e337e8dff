/*
 * Merges the saved plugin configuration with the DLLs actually present in the "plugins" folder,
 * and can write a list back to configuration. A configured entry whose file is gone is dropped. A
 * DLL on disk with no configured entry is appended as enabled, so the merged list follows the
 * folder while keeping saved flags.
 */
using System.Collections.Generic;
using System.IO;
using RalnoRa.Data;
using RalnoRa.Entities;

namespace RalnoRa.Plugins
{
    public class PluginManager
    {
        private List<string> GetAllPluginNamesFromFile()
        {
            var pluginNameList = new List<string>();
            // The folder is resolved against the current directory, and a missing folder makes
            // GetFiles throw. Only file names such as "Name.dll" are kept, the same form that
            // configuration keys are checked against.
            var files = Directory.GetFiles("plugins", "*.dll");
            foreach (var file in files)
            {
                var pluginName = Path.GetFileName(file);
                pluginNameList.Add(pluginName);
            }
            return pluginNameList;
        }

        private List<PluginIdentifier> GetAllPluginsFromConfiguration()
        {
            var provider = new ConfigProvider();
            var pluginManagerConfig = new PluginManagerConfig();
            provider.Get(pluginManagerConfig);

            var plugins = new List<PluginIdentifier>();
            foreach(var plugin in pluginManagerConfig.PluginList)
            {
                // Keeps only configured plugins whose file still exists under the plugins folder.
                var pluginPath = Path.Combine("plugins", plugin.Key);
                if (File.Exists(pluginPath))
                {
                    plugins.Add(plugin);
                }
            }

            return plugins;
        }

        public List<PluginIdentifier> GetAllMergedPlugins()
        {
            var allPlugins = GetAllPluginNamesFromFile();
            var configuredPlugins = GetAllPluginsFromConfiguration();
            foreach (var plugin in allPlugins)
            {
                // Matching uses exact string equality, so a file already configured keeps its
                // saved Value and only unlisted files get Value = true.
                if (!configuredPlugins.Exists(x => x.Key == plugin))
                {
                    configuredPlugins.Add(new PluginIdentifier() { Key = plugin, Value = true });
                }
            }

            return configuredPlugins;
        }

        public void SaveAll(List<PluginIdentifier> dic)
        {
            var pluginManagerConfig = new PluginManagerConfig();
            // The given list replaces the whole stored plugin list; it is not merged with it.
            pluginManagerConfig.PluginList = dic;
            var provider = new ConfigProvider();
            provider.Save(pluginManagerConfig);
        }
    }
}

/*
 * Keeps a static table of the plugin ids each command depends on and a static list of loaded
 * plugins, and uses both to decide whether a command may run. MakeCheckable fills the list and
 * FillDependencies fills the table. Both must run before ValidateCommand gives a meaningful
 * answer, because it only reads them.
 */
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Entities;

namespace RalnoRa.Plugins
{
    public static class PluginChecker
    {
        private static readonly Dictionary<string, List<string>> Dependencies = new Dictionary<string, List<string>>();
        private static readonly List<PluginIdentifier> PluginList = new List<PluginIdentifier>();
        
        public static void MakeCheckable(PluginIdentifier plugin)
        {
            if (plugin != null)
            {
                PluginList.Add(plugin);
            }
        }

        public static void FillDependencies(CommandPluginDependencies dependenciesConfig)
        {
            // A missing config leaves the previous table untouched; only a present config clears
            // and replaces it.
            if (dependenciesConfig?.Dependencies == null)
            {
                return;
            }
            Dependencies.Clear();
            foreach (var pluginDependency in dependenciesConfig.Dependencies)
            {
                // Entries sharing a CommandId accumulate into one list, so a command can require
                // several plugins.
                if (!Dependencies.ContainsKey(pluginDependency.CommandId))
                {
                    Dependencies.Add(pluginDependency.CommandId, new List<string>());
                }
                Dependencies[pluginDependency.CommandId].Add(pluginDependency.PluginId);
            }
        }

        public static bool ValidateCommand(string commandId, out string pluginName)
        {
            pluginName = "";
            // A command absent from the table has no requirements and passes.
            if (Dependencies == null || !Dependencies.ContainsKey(commandId))
            {
                return true;
            }
            var isValid = true;
            foreach (var pluginId in Dependencies[commandId])
            {
                // Ids are compared case-insensitively, and the first missing id stops the loop.
                // For example, a missing "Reports.dll" is reported as "Reports".
                isValid = PluginList.Any(x => x.Key.Equals(pluginId, System.StringComparison.InvariantCultureIgnoreCase));
                if (!isValid)
                {
                    pluginName = pluginId.Replace(".dll", "");
                    break;
                }
            }
            return isValid;
        }
    }
}

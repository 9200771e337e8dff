using System.Collections.Generic;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Which plugins each command needs loaded (PluginChecker.FillDependencies): one entry per
    /// command and plugin, so a command that needs several plugins has several entries.
    /// </summary>
    public class CommandPluginDependencies
    {
        public List<CommandPluginDependency> Dependencies { get; set; }
    }

    public class CommandPluginDependency
    {
        public string CommandId { get; set; }

        /// <summary>
        /// The plugin's file name, such as "x.dll".
        /// </summary>
        public string PluginId { get; set; }
    }
}

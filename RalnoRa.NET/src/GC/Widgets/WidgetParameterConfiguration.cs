using System.Collections.Generic;

namespace RalnoRa.GC.Widgets
{
    /// <summary>
    /// A parameter the dashboard may show and send back for a widget. Options maps a value to its
    /// caption when OptionsKind offers a choice.
    /// </summary>
    public class WidgetParameterConfiguration
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public WidgetValueDataKind DataType { get; set; }
        public bool IsVisible { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsReadonly { get; set; }
        public Dictionary<string, string> Options { get; set; }
        public WidgetParameterConfigurationOptionsKind OptionsKind { get; set; }
    }
}

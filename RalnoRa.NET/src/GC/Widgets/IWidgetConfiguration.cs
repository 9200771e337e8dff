/*
 * Declares what a widget and each of its displayed values expose as settings, plus the enums those
 * values use: a data kind, a display kind whose bits combine, and a kind of options source. Many
 * enum members are extra names for the same number, so an alias compares equal to the member it
 * names.
 */
using System;

namespace RalnoRa.GC.Widgets
{
    public interface IWidgetConfiguration
    {
        bool SupportsConfig { get; set; }
        bool SupportsRefresh { get; set; }
        bool ShowLabel { get; set; }
    }

    public interface IWidgetValueConfiguration
    {

        string Name { get; set; }
        string DisplayName { get; set; }
        /// <summary>
        /// DataType takes a WidgetValueDataKind, and DisplayType can hold several
        /// WidgetValueDisplayKind bits at once.
        /// </summary>
        WidgetValueDataKind DataType { get; set; }
        string DataFormat { get; set; }
        bool Sortable { get; set; }
        WidgetValueDisplayKind DisplayType { get; set; }
        bool ShowEmpty { get; set; }
        string Link { get; set; }
    }

    /// <summary>
    /// None = 0 is the default, meaning no options source.
    /// </summary>
    public enum WidgetParameterConfigurationOptionsKind
    {
        None = 0,
        Lookup = 1,
        Combo = 2,
        List = 3,
        Custom = 4,
        MultipleChoice = 5,
        /// <summary>
        /// These three are aliases, so Default equals None (0), ComboBox equals Combo (2) and
        /// AutoComplete equals Lookup (1).
        /// </summary>
        Default = None,
        ComboBox = Combo,
        AutoComplete = Lookup
    }

    /// <summary>
    /// None = 0 is the default value, so an unset data kind reads as None.
    /// </summary>
    public enum WidgetValueDataKind
    {
        None = 0,
        Number = 1,
        String = 2,
        Date = 3,
        Time = 4,
        Datetime = 5,
        Currency = 6,
        Percentage = 7,
        /// <summary>
        /// SignalNumber (8) and SignalCurrency (9) have numbers of their own, so they do not
        /// compare equal to Number or Currency.
        /// </summary>
        SignalNumber = 8,
        SignalCurrency = 9,
        Boolean = 10,
        ChartSeries = 11,
        /// <summary>
        /// A stored value cannot show which alias set it: Integer, Int, FLOAT, Decimal, Double and
        /// SimpleNumeric are all 1. ToString on a shared number may return any of its names.
        /// </summary>
        Undefined = None,
        Integer = Number,
        Int = Number,
        FLOAT = Number,
        Decimal = Number,
        Double = Number,
        SimpleNumeric = Number,
        Text = String,
        STRING = String,
        SimpleText = String,
        DATE = Date,
        DateTime = Datetime,
        DATETIME = Datetime,
        DateAndTime = Datetime,
        Amount = Currency,
        CURRENCY = Currency,
        Cash = Currency,
        Money = Currency,
        Ratio = Percentage
    }

    /// <summary>
    /// Flags, so members combine bitwise. For example, Text | Emphasize = 1 + 32 = 33. None (0)
    /// sets no display bits.
    /// </summary>
    [Flags]
    public enum WidgetValueDisplayKind
    {
        None = 0,
        Text = 1,
        Avatar = 2,
        Bullet = 4,
        Slide = 8,
        Progress = 16,
        Emphasize = 32,
        Underemphasize = 64,
        Normal = 128,
        Simple = 256,
        Big = 512,
        Title = 1024,
        Label = 2048,
        Records = 4096,
        MainSecondaryLine = 8192,
        SecondaryLine = 16384,
        SecondaryMainLine = 32768,
        Primary = 65536,
        Red = 131072,
        Green = 262144,
        Ratio = 524288,
        Gauge = 1048576,
        GaugeTotal = 2097152,
        Chart = 4194304,
        /// <summary>
        /// BOLD equals Emphasize (32) and PROGRESSBAR equals Progress (16), so neither adds a bit.
        /// </summary>
        BOLD = Emphasize,
        PROGRESSBAR = Progress
    }
}

using System.ComponentModel;

namespace RalnoRa.Framework.Charts
{
    /// <summary>
    /// Members 0 to 29 are contiguous. The Description text is read through DescriptionAttribute
    /// and can differ from the member name.
    /// </summary>
    public enum SeriesType
    {
        // Pie and Doughnut
        [Description("SimpleDiagram2D")]
        Pie = 0,
        /// <summary>
        /// Donut has the same Description as Pie, so the description alone cannot tell the two
        /// apart. Compare enum values instead.
        /// </summary>
        [Description("SimpleDiagram2D")]
        Donut = 1,

        // area
        [Description("Area")]
        Area = 2,
        [Description("StackedArea")]
        StackedArea = 3,
        [Description("FullStackedArea.")]
        FullStackedArea = 4,

        // bubble
        [Description("Bubble")]
        Bubble = 5,

        // point
        [Description("Point")]
        Point = 6,

        // Step Area
        [Description("StepArea")]
        StepArea = 7,

        // Range Area
        [Description("RangeArea")]
        RangeArea = 8,

        // Side By Side Bar
        [Description("SideBySideBar")]
        SideBySideBar = 9,

        // Side By Side Stacked Bar
        [Description("SideBySideStackedBar")]
        SideBySideStackedBar = 10,

        // Side By Side Full Stacked Bar
        [Description("SideBySideFullStackedBar")]
        SideBySideFullStackedBar = 11,

        // Stacked Bar
        [Description("StackedBar")]
        StackedBar = 12,

        // Full Stacked Bar
        [Description("FullStackedBar")]
        FullStackedBar = 13,

        // Side By Side Range Bar
        [Description("SideBySideRangeBar")]
        SideBySideRangeBar = 14,

        // Overlapped Range Bar
        [Description("OverlappedRangeBar")]
        OverlappedRangeBar = 15,

        // line
        [Description("Line")]
        Line = 16,

        // Stacked Line
        [Description("StackedLine")]
        StackedLine = 17,

        // Full Stacked Line
        [Description("FullStackedLine")]
        FullStackedLine = 18,

        // Step Line
        [Description("StepLine")]
        StepLine = 19,

        // Scatter Line
        [Description("ScatterLine")]
        ScatterLine = 20,

        // Stock
        [Description("Stock")]
        Stock = 21,

        // Candle Stick
        [Description("CandleStick")]
        CandleStick = 22,

        // Manhattan Bar
        [Description("ManhattanBar")]
        ManhattanBar = 23,

        // Radar Area
        [Description("RadarArea")]
        RadarArea = 24,

        // Radar Line
        [Description("RadarLine")]
        RadarLine = 25,

        // Radar Point
        [Description("RadarPoint")]
        RadarPoint = 26,

        // Polar Area
        [Description("PolarArea")]
        PolarArea = 27,

        // Polar Line
        [Description("PolarLine")]
        PolarLine = 28,

        // Polar Point
        [Description("PolarPoint")]
        PolarPoint = 29,
        /// <summary>
        /// Other names used by the report library; Spline takes a number of its own.
        /// </summary>
        Bar = SideBySideBar,
        Spline = 30,
    }
}

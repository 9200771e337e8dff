using System.Collections.Generic;
using System.Drawing;

namespace RalnoRa.GC.Reports.MapControl
{
    /// <summary>
    /// Describes how values are coloured on a map and how the legend shows them, either as a list
    /// of values or as a scale of ranges.
    /// </summary>
    public interface IMapQualifier
    {
        string Header { get; }
        string Description { get; }
        string Format { get; }
        string QualifierField { get; }
        string ToolTipDataField { get; }

        string ToolTipContentTemplateKey { get; }

        // Gets a value indicating whether a legend caption should be used instead of an actual value in the legend.
        bool UseLegendCaption { get; }

        MapQualifierType Type { get; }
        double Width { get; }
        /// <summary>
        /// Ranges are expected to line up with Colors when Type is Scale.
        /// </summary>
        IEnumerable<double> Ranges { get; }
        IEnumerable<Color> Colors { get; }

        Color GetColor(object qualifier);

        /// <summary>
        /// Called only when UseLegendCaption is true, to replace the raw legend value with a
        /// caption.
        /// </summary>
        string GetLegendCaption(double legendValue);
    }

    public enum ImageTilesDataProvider
    {
        OpenStreetMapDataProvider = 1
    }

    public enum MapQualifierType
    {
        None = 0,
        List = 1,
        Scale = 2
    }
}

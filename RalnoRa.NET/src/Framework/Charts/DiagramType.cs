/*
 * Chart diagram kinds with display names; the aliases at the end share XYDiagram2D's value.
 */
using System.ComponentModel;
using RalnoRa.Utils;

namespace RalnoRa.Framework.Charts {
    public enum DiagramType {
        [EnumDisplayName("SimpleDiagram2D")]
        SimpleDiagram2D = 0,
        [EnumDisplayName("XYDiagram2D")]
        XYDiagram2D = 1,
        [EnumDisplayName("RadarDiagram2D")]
        RadarDiagram2D = 2,
        /// <summary>
        /// Browsable(false) hides PolarDiagram2D from browsable lists but keeps its value 3.
        /// </summary>
        [Browsable(false), EnumDisplayName("PolarDiagram2D")]
        PolarDiagram2D = 3,
        [EnumDisplayName("SimpleDiagram3D")]
        SimpleDiagram3D = 4,
        [EnumDisplayName("XYDiagram3D")]
        XYDiagram3D = 5,
        /// <summary>
        /// Other names used by the report library.
        /// </summary>
        Bar = XYDiagram2D,
        /// <summary>
        /// Bar and these aliases all equal 1. When several names share a value, Enum.ToString may
        /// return any one of them, so compare values rather than names.
        /// </summary>
        XYBar = XYDiagram2D,
        XYDiagram = XYDiagram2D,
        XyDiagram = XYDiagram2D,
        XYSeries = XYDiagram2D,
    }
}

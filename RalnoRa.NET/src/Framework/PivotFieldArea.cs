/*
 * Pivot field areas with display-name keys; the trailing aliases reuse the values above.
 */
using RalnoRa.Utils;

namespace RalnoRa.Framework
{
    public enum PivotFieldArea
    {
        [EnumDisplayName(31906)]     
        Column = 0,
        [EnumDisplayName(31907)]   
        RowArea = 1,
        [EnumDisplayName(31908)]   
        DataArea = 2,
        [EnumDisplayName(31909)]   
        FilterArea = 3,
        /// <summary>
        /// Other names used by the report library.
        /// </summary>
        ColumnArea = Column,
        /// <summary>
        /// Row and RowArea are both 1, so converting 1 to a name can return either of them.
        /// </summary>
        Row = RowArea,
        Data = DataArea,
    }
}

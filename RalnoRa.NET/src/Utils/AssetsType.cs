/*
 * Implicit values Filter 0 through FreeTables 7; reordering renumbers them.
 */
namespace RalnoRa.Utils
{
    public enum AssetsType
    {
        Filter,
        View,
        ExtraTable,
        ExtraField,
        ExtraTableDynamicReport,
        DynamicReport,
        DynamicChart,
        FreeTables
    }

}

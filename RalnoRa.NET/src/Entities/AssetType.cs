/*
 * Asset kinds numbered explicitly from 1 to 16, so no member equals 0, the default value of an
 * unset AssetType.
 */
namespace RalnoRa.Entities
{
    public enum AssetType
    {
        ExtraTable=1,
        ExtraField=2,
        Script=3,
        Filter=4,
        View=5,
        Layout=6,
        Report=7,
        Chart=8,
        UpdateScript=9,
        FreeTables=10,
        XDFree01=11,
        XDFree02=12,
        XDFree03=13,
        DocType=14,
        DocFieldSettings=15,
        ReportReference=16,
    }
}

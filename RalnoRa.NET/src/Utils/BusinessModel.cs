/*
 * Models 0 to 7 are contiguous and EN_UK is the default; UNKNOWN stands apart at 999.
 */
namespace RalnoRa.Utils
{
    [System.ComponentModel.TypeConverter(typeof(EnumTypeConverter))]
    public enum BusinessModel
    {
        EN_UK = 0,
        PT_AT = 1,
        BR_SPAULO = 2,
        ES_ES = 3,
        PT_AO = 4,
        IT_IT = 5,
        PT_MZ = 6,
        FR_FR = 7,

        UNKNOWN = 999
    }
}

/*
 * Three parties 0 to 2 with Portuguese display text; Customer is the default value.
 */
namespace RalnoRa.Utils
{
    [System.ComponentModel.TypeConverter(typeof(EnumTypeConverter))]
    public enum BreakdownResponsible
    {
        [EnumDisplayName("Cliente")]
        Customer = 0,
        [EnumDisplayName("Fornecedor")]
        Supplier = 1,
        [EnumDisplayName("Outros")]
        Others = 2
    }
}

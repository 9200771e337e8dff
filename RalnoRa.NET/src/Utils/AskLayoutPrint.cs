/*
 * Three print choices 0 to 2, each with Portuguese display text; AlwaysAsk is the default value.
 */
namespace RalnoRa.Utils
{
    [System.ComponentModel.TypeConverter(typeof(EnumTypeConverter))]
    public enum AskLayoutPrint
    {
        [EnumDisplayName("Perguntar Sempre")]
        AlwaysAsk = 0,
        [EnumDisplayName("Imprimir sem perguntar")]
        NeverAsk = 1,
        [EnumDisplayName("Não Imprimir")]
        NeverPrint = 2
    }
}

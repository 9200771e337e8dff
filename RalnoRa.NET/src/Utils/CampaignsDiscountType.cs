/*
 * Three discount kinds 0 to 2 with Portuguese display text; no type converter attribute is
 * applied.
 */
namespace RalnoRa.Utils
{
    public enum CampaignsDiscountType
    {
        [EnumDisplayName("Desconto")]
        GlobalDiscount = 0,
        [EnumDisplayName("Preço Fixo")]
        FixedPrice = 1,
        [EnumDisplayName("Tabela de Preço")]
        LineDiscount = 2,

       
    }
}

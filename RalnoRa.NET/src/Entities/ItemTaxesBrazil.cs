/*
 * Holds the tax codes and rates of one item, identified by ItemKeyId, as a plain settable record.
 * FromItem fills it from an ItemBE, copying the ICMS, PIS, COFINS and IPI codes and rates together
 * with the CFOP, NCM and CEST codes. Every other property keeps its default of zero, false or null
 * until it is set separately.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace RalnoRa.Entities
{
    public class ItemTaxesBrazil
    {
        /// <summary>
        /// item must not be null, since its KeyId is read for the constructor before any property
        /// is set; sixteen tax properties are then copied one to one, with no conversion.
        /// </summary>
        public static ItemTaxesBrazil FromItem(ItemBE item)
            => new ItemTaxesBrazil(item.KeyId)
            {
                IcmsTax = item.IcmsTax,
                PisInTax = item.PisInTax,
                PisOutTax = item.PisOutTax,
                CofinsInTax = item.CofinsInTax,
                CofinsOutTax = item.CofinsOutTax,
                IpiTax = item.IpiTax,
                IcmsCode = item.IcmsCode,
                CestCode = item.CestCode,
                PisInCode = item.PisInCode,
                PisOutCode = item.PisOutCode,
                CofinsInCode = item.CofinsInCode,
                CofinsOutCode = item.CofinsOutCode,
                IpiCode = item.IpiCode,
                Cfop = item.Cfop,
                NcmCode = item.NcmCode,
                NcmRegion = item.NcmRegion
            };

        /// <summary>
        /// Leaves ItemKeyId null, so use the string constructor or set it afterwards to tie the
        /// record to an item.
        /// </summary>
        public ItemTaxesBrazil()
        {
        }

        public ItemTaxesBrazil(string itemKeyId)
        {
            ItemKeyId = itemKeyId;
        }

        public string ItemKeyId { get; set; }

        public int Cfop { get; set; }

        public int NcmCode { get; set; }

        public int NcmRegion { get; set; }

        public int CestCode { get; set; }

        public int IcmsCode { get; set; }

        public decimal IcmsTax { get; set; }

        public int PisInCode { get; set; }

        public decimal PisInTax { get; set; }

        public int PisOutCode { get; set; }

        public decimal PisOutTax { get; set; }

        public int CofinsInCode { get; set; }

        public decimal CofinsInTax { get; set; }

        public int CofinsOutCode { get; set; }

        public decimal CofinsOutTax { get; set; }

        public int IpiCode { get; set; }

        public decimal IpiTax { get; set; }

        /// <summary>
        /// None of the properties from here on are set by FromItem: the decimals start at 0,
        /// BenefCode at null, ISSCode and ShippingMod at 0, and HoldISS at false.
        /// </summary>
        public decimal FcpTax { get; set; }

        public decimal FcpSTTax { get; set; }

        public decimal RedBCTax { get; set; }

        public decimal MVASTTax { get; set; }

        public decimal RedBCSTTax { get; set; }

        public decimal ICMSSTTax { get; set; }

        public decimal DifTax { get; set; }

        public decimal CredSNTax { get; set; }

        public decimal STTax { get; set; }

        public string BenefCode { get; set; }

        public int ISSCode { get; set; }

        public decimal ISSTax { get; set; }

        public bool HoldISS { get; set; }

        /// <summary>
        /// Modalidade de Frete (0- Por conta do Emitente; 1 - Por conta do Destinatario).
        /// </summary>
        public int ShippingMod { get; set; }
    }
}

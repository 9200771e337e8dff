/*
 * Issued-document row for purchases, mapped to PurchaseDocument; every column is inherited.
 */
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    [ExtendableObjectEquivalent(typeof(PurchaseDocument))]
    [ClassTranslation(39131)]
    public class IssuedPurchasesData : IssuedDocumentsData
    {
    }
}

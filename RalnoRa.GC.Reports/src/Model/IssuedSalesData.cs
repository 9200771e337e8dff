/*
 * Issued-document row for sales, mapped to SalesDocument; every column is inherited.
 */
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    [ExtendableObjectEquivalent(typeof(SalesDocument))]
    [ClassTranslation(31527)]
    public class IssuedSalesData : IssuedDocumentsData
    {
    }
}

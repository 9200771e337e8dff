/*
 * Issued-document row for stock, mapped to StockDocument; every column is inherited.
 */
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    [ExtendableObjectEquivalent(typeof(StockDocument))]
    [ClassTranslation(39132)]
    public class IssuedStocksData : IssuedDocumentsData
    {
    }
}

/*
 * Computes the tax summary that heads the accountancy reports. Fill builds one SQL union from
 * document lines and header rounding amounts, filtered by dates, a document-type selector, serie
 * and terminal, and runs it through ReportDataProvider. It folds the result into per-tax entries
 * in Taxes, totals by item type, net, tax and gross totals, and debit and credit sums. The first
 * ten tax entries are also set on Tax1 to Tax10 by reflection, so those properties follow the
 * order of Taxes. The figures reflect the database when Fill runs, not the calling report's detail
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Reports.Accountancy;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// One summary line per tax: its id, its description, its rate in Value, and the net, tax and
    /// gross amounts summed over the matching rows.
    /// </summary>
    public class SumaryTax
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public decimal Value { get; set; }
        public decimal NetAmount { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal Total { get; set; }
    }
    public class AccountancySummary
    {
        /// <summary>
        /// Tax1 to Tax10 hold the first ten Taxes entries by position; slots past the number of
        /// taxes are left unset.
        /// </summary>
        public SumaryTax Tax1 { get; set; }
        public SumaryTax Tax2 { get; set; }
        public SumaryTax Tax3 { get; set; }
        public SumaryTax Tax4 { get; set; }
        public SumaryTax Tax5 { get; set; }
        public SumaryTax Tax6 { get; set; }
        public SumaryTax Tax7 { get; set; }
        public SumaryTax Tax8 { get; set; }
        public SumaryTax Tax9 { get; set; }
        public SumaryTax Tax10 { get; set; }

        /// <summary>
        /// Fill orders the entries by the first appearance of each tax in the query result, since
        /// GroupBy keeps first-occurrence order.
        /// </summary>
        public List<SumaryTax> Taxes { get; set; }

        public decimal TotalAdvancements { get; set; }
        public decimal TotalServices { get; set; }
        public decimal TotalProducts { get; set; }

        public decimal TotalNetAmount { get; set; }
        public decimal TotalTaxAmount { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal TotalHoldingTax { get; set; }

        public decimal TotalDebits { get; set; }
        public decimal TotalCredits { get; set; }

        public DateTime InitialDate { get; set; }
        public DateTime FinalDate { get; set; }


        /// <summary>
        /// Negative docType values select document families. 0 means all types, and any positive
        /// value is taken as one document type id.
        /// </summary>
        private const int ALL = 0;
        private const int SALES = -1;
        private const int FISCAL_SALES = -3;
        private const int PURCHASES = -2;

        internal void Fill(Date initialDate, Date finalDate, int docType, int serieId, int terminalId = 0)
        {
            InitialDate = (DateTime)initialDate;
            FinalDate = (DateTime)finalDate;

            // Stays empty for ALL, so no document type condition is added.
            string docTypeWhere = string.Empty;
            switch (docType)
            {
                // Sales
                case SALES:
                    docTypeWhere = " and xconfigdocumentstypes.DocumentType = 0 ";
                    break;

                // Sales where Invoices, Debit or Credit Notes but not advancements
                case FISCAL_SALES:
                    docTypeWhere = " and xconfigdocumentstypes.DocumentType = 0 AND xconfigdocumentstypes.InvoiceType IN ('FS','FR','FT','NC','ND')";
                    break;

                case PURCHASES:
                    docTypeWhere = " and xconfigdocumentstypes.DocumentType = 1 ";
                    break;

                case ALL:
                    break;

                // Specific DocType
                default:
                    docTypeWhere = $" and xconfigdocumentstypes.Id = {docType}";
                    break;
            }

            // Serie 0 adds no serie condition. The table name lets the same filter target
            // documentsheaders or documentsbodys.
            Func<string, string> GetFilterSerie = (tableName) =>
            {
                return serieId != 0 ? $" and {tableName}.SerieId = {serieId} " : string.Empty;
            };

            // Only positive terminal ids filter; 0 or a negative id takes every terminal.
            Func<string, string> GetFilterTerminal = tableName =>
            {
                return terminalId > 0 ? $" AND {tableName}.terminal = {terminalId} " : string.Empty;
            };

            // Apostrophes are doubled so the translation stays inside its quoted SQL literal.
            string roundValueDescription = Language.Translate("RoundValue")?.Replace("'", "''");

            ReportQuery queryObject = new ReportQuery();

            // The debit and credit cases move negative-quantity lines to the opposite side with a
            // flipped sign. A line with quantity -2, net -10 and CashierFlow 2 adds 10 to
            // TotalCredits, while a line with quantity 2, net 10 and the same flow adds 10 to
            // TotalDebits. The rounding half applies the same rule to RoundValue and takes only
            // headers with a nonzero RoundValue. It reports them as ItemType 0 under the
            // translated rounding description, and with no GROUP BY it returns at most one row.
            queryObject.Sql = @"select
documentsbodys.ItemType as ItemType,
xconfigtaxes.Description as TaxDescription,
sum(case
    when documentsbodys.Quantity>0 and xconfigdocumentstypes.CashierFlow = 1 then round(documentsbodys.TotalNetAmount, 2)
    when documentsbodys.Quantity<0 and xconfigdocumentstypes.CashierFlow = 2 then -round(documentsbodys.TotalNetAmount, 2)
    else 0
end) as TotalCredits,
sum(case
    when documentsbodys.Quantity>0 and xconfigdocumentstypes.CashierFlow = 2 then round(documentsbodys.TotalNetAmount, 2)
    when documentsbodys.Quantity<0 and xconfigdocumentstypes.CashierFlow = 1 then -round(documentsbodys.TotalNetAmount, 2)
    else 0
end) as TotalDebits,
" + GlobalAccountancyBase.MainQuerySelect + @"
from
    documentsbodys
inner join
    items on documentsbodys.ItemKeyId = items.KeyId
inner join 
    xconfigdocumentstypes on xconfigdocumentstypes.Id = documentsbodys.DocumentTypeId
left join
    xconfigtaxes on xconfigtaxes.Id = documentsbodys.TaxId
" + ReportQuery.WHERE_CLAUSE + @"
group by documentsbodys.ItemType, TaxId

UNION ALL

SELECT
0 as ItemType,
'" + roundValueDescription + @"' as TaxDescription,
sum(case
    when documentsheaders.RoundValue>0 and xconfigdocumentstypes.CashierFlow = 1 then round(documentsheaders.RoundValue, 2)
    when documentsheaders.RoundValue<0 and xconfigdocumentstypes.CashierFlow = 2 then -round(documentsheaders.RoundValue, 2)
    else 0
end) as TotalCredits,
sum(case
    when documentsheaders.RoundValue>0 and xconfigdocumentstypes.CashierFlow = 2 then round(documentsheaders.RoundValue, 2)
    when documentsheaders.RoundValue<0 and xconfigdocumentstypes.CashierFlow = 1 then -round(documentsheaders.RoundValue, 2)
    else 0
end) as TotalDebits,
" + GlobalAccountancyBase.RoundValueQuerySelect + @"
FROM documentsheaders
INNER JOIN xconfigdocumentstypes on xconfigdocumentstypes.Id = documentsheaders.DocumentTypeId
WHERE xconfigdocumentstypes.CashierFlow <> 0
" + docTypeWhere + GetFilterSerie("documentsheaders") + GetFilterTerminal("documentsheaders") + @"
and documentsheaders.CloseDate >= date('" + initialDate.ToString("yyyy-MM-dd") + @"')
and Date(documentsheaders.CloseDate) <= date('" + finalDate.ToString("yyyy-MM-dd") + @"')
AND documentsheaders.RoundValue <> 0
HAVING TotalNetAmount is not null;";

            // Document lines count only when the document type moves cash, the tax id is nonzero
            // and the item is not marked as informative tax. Wrapping the upper CloseDate bound in
            // Date() drops the time, so lines closed later on the final day still pass.
            queryObject.WhereClause = @"where xconfigdocumentstypes.CashierFlow <> 0
							      and documentsbodys.TaxId <> 0 " + docTypeWhere + GetFilterSerie("documentsbodys") + GetFilterTerminal("documentsbodys") + @"
                                  and Items.InformativeTax = 0
							      and documentsbodys.CloseDate >= date('" + initialDate.ToString("yyyy-MM-dd") + @"')
							      and Date(documentsbodys.CloseDate) <= date('" + finalDate.ToString("yyyy-MM-dd") + @"')";

            queryObject.DataTableName = "AllDocumentsDetailsReportView";

            // Runs without parameter groups, since every filter is already written into the SQL
            // text.
            DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(queryObject);

            // Groups on id, description and rate together, so rows that differ in any of them
            // become separate tax entries. Each entry sums net, tax and gross amounts over its
            // rows.
            Taxes = dataTable.AsEnumerable()
                .GroupBy(row => new
                {
                    TaxId = row.GetValueOrFallback<int>("TaxId"),
                    TaxDescription = row.Field<string>("TaxDescription"),
                    TaxValue = row.GetValueOrFallback<decimal>("TaxValue")
                })
                .Select(group => new SumaryTax
                {
                    Id = group.Key.TaxId,
                    Description = group.Key.TaxDescription,
                    Value = group.Key.TaxValue,
                    NetAmount = group.Sum(x => x.GetValueOrFallback<decimal>("TotalNetAmount")),
                    TaxAmount = group.Sum(x => x.GetValueOrFallback<decimal>("TotalTaxAmount")),
                    Total = group.Sum(x => x.GetValueOrFallback<decimal>("TotalAmount"))
                })
                .ToList();

            // Item type 5 rows go to services and type 9 rows to advancements; products take
            // everything but type 5, less advancements. With totals of 100 for type 1, 20 for type
            // 9 and 30 for type 5, services are 30, advancements are 20 and products are (100 +
            // 20) - 20 = 100. Rounding rows, typed 0, count as products.
            TotalServices = dataTable.AsEnumerable().Where(x => x.GetValueOrFallback<int>("ItemType") == 5).Sum(x => x.GetValueOrFallback<decimal>("TotalAmount"));
            TotalAdvancements = dataTable.AsEnumerable().Where(x => x.GetValueOrFallback<int>("ItemType") == 9).Sum(x => x.GetValueOrFallback<decimal>("TotalAmount"));
            TotalProducts = dataTable.AsEnumerable().Where(x => x.GetValueOrFallback<int>("ItemType") != 5).Sum(x => x.GetValueOrFallback<decimal>("TotalAmount")) - TotalAdvancements;
            TotalHoldingTax = dataTable.AsEnumerable().Sum(x => x.GetValueOrFallback<decimal>("TotalHoldingTaxValue"));

            // Net, tax and gross totals come from the per-tax entries, which cover every row,
            // rounding included.
            TotalNetAmount = Taxes.Sum(x => x.NetAmount);
            TotalTaxAmount = Taxes.Sum(x => x.TaxAmount);
            TotalAmount = Taxes.Sum(x => x.Total);

            TotalDebits = dataTable.AsEnumerable().Sum(x => x.GetValueOrFallback<decimal>("TotalDebits"));
            TotalCredits = dataTable.AsEnumerable().Sum(x => x.GetValueOrFallback<decimal>("TotalCredits"));

            // Only indexes below Taxes.Count are assigned. An eleventh tax finds no Tax11 property
            // and is skipped, so at most ten slots are filled.
            for (int i = 0; i < Taxes.Count || i < 10; i++)
            {
                if (i < Taxes.Count)
                {
                    if (this.GetType().GetProperty("Tax" + (i + 1).ToString()) != null)
                        this.GetType().GetProperty("Tax" + (i + 1).ToString()).SetValue(this, Taxes[i]);
                }
            }
        }
    }
}

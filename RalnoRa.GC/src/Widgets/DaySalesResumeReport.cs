/*
 * Builds a summary of one calendar day's sales and turns it into typed rows plus matching widget
 * dictionaries. The constructor registers the date parameter tied to @sessiondate. GetQuery
 * supplies one aggregate SQL statement that totals documentsbodys lines and tmpdocumentstables
 * rows for that day. GetValuesFromDataTable maps each returned row into DaySalesResumeData and
 * adds a dictionary form of it to WidgetValues. Values stays null until a load or a SetValues
 * call, while WidgetValues starts as an empty list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
    /// <summary>
    /// One row of day totals. Every field defaults to zero when its column comes back null, e.g.
    /// when the day has no documents.
    /// </summary>
    public class DaySalesResumeData
    {

        /// <summary>
        /// The _to_pay fields come from the Sales = 0 branch of the query, which reads
        /// tmpdocumentstables rows for the day and takes their amounts as stored, without signing
        /// them by any flow.
        /// </summary>
        public decimal total_to_pay { get; set; }
        public decimal totalNet_to_pay { get; set; }
        public decimal taxes_to_pay { get; set; }
        /// <summary>
        /// Sum of the Quantity column of tmpdocumentstables rows for the day, rounded to two places
        /// after summing, so fractional quantities survive.
        /// </summary>
        public decimal items_to_pay { get; set; }

        /// <summary>
        /// The _paid fields come from the Sales = 1 branch over documentsbodys lines whose document
        /// type has documenttype 0. Lines on headers with CashierFlow 2 are subtracted, and lines
        /// on any flow other than 1 or 2 add zero, so these totals can be negative.
        /// </summary>
        public decimal total_paid { get; set; }
        public decimal totalNet_paid { get; set; }
        public decimal taxes_paid { get; set; }
        /// <summary>
        /// There is no _to_pay counterpart field: the query's discounts_to_apply column is never
        /// read into this class, though total_discounts still includes that amount.
        /// </summary>
        public decimal discounts_applied { get; set; }
        /// <summary>
        /// Only lines that pass the Quantity CASE add to this total. ItemType 12 lines always add
        /// zero, and other lines add only when they are ItemType 15 or meet the ParentGuid test.
        /// </summary>
        public decimal items_paid { get; set; }

        /// <summary>
        /// Sums TotalAmount over both branches before rounding, so it can differ by a cent from
        /// total_to_pay + total_paid. For example, with half-up rounding, 1.005 and 2.005 round
        /// separately to 1.01 + 2.01 = 3.02, but their sum rounds to 3.01.
        /// </summary>
        public decimal total_sales { get; set; }
        /// <summary>
        /// Tax from both branches combined, rounded once after summing, with the same rounding gap
        /// as total_sales.
        /// </summary>
        public decimal total_taxes { get; set; }

        /// <summary>
        /// Covers both branches, so it equals discounts_applied plus the unread discounts_to_apply
        /// column, apart from rounding.
        /// </summary>
        public decimal total_discounts { get; set; }

        /// <summary>
        /// Quantity summed over both branches, not a count of lines: a line of quantity 3 adds 3.
        /// </summary>
        public decimal total_items { get; set; }

        /// <summary>
        /// Sum of NumberPersons. A header with CashierFlow 1 counts once, however many lines it
        /// has. For open rows, only the lowest Id per SaleZoneAreaObjectId that day counts, so two
        /// rows on one area object add its persons once. A missing area object gives NULL, which
        /// SUM skips.
        /// </summary>
        public decimal customers { get; set; }

    }

    /// <summary>
    /// Report behind the day summary widget: a single aggregate row for the chosen date.
    /// </summary>
    public class DaySalesResumeReport : ReportBase, ICloudWidgetDataHolder
    {
        /// <summary>
        /// Null before the first GetValuesFromDataTable or SetValues call, so Values returns null
        /// until one of them runs.
        /// </summary>
        private List<DaySalesResumeData> _values;

        private ReportParameter<Date> _sessionDate;
        /// <summary>
        /// Reads and writes the parameter itself, so a new value takes effect the next time the
        /// query is run. Only the date part matters, because the SQL compares DATE() of both sides.
        /// </summary>
        public DateTime SessionDate
        {
            get => _sessionDate.Value;
            set => _sessionDate.Value = value;
        }
        /// <summary>
        /// Starts empty rather than null, so WidgetValues can be read before any load. Each load
        /// assigns a new list instead of clearing this one, so a reference taken earlier keeps the
        /// old rows.
        /// </summary>
        private List<Dictionary<string, object>> _widgetValues = new List<Dictionary<string, object>>();
        public DaySalesResumeReport()
        {

            var prGroup = new ReportParameterGroup("SessionDate");

            // Defaults to today at midnight from the local clock, fixed when the report object is
            // built rather than when the query runs.
            _sessionDate = new ReportParameter<Date>
            {
                Value = DateTime.Now.Date,
                ParamHolder = "@sessiondate",
                Caption = Language.Translate(45300),
                IsVisibleOnWidget = true,
                Name = "sessiondate"
            };

            // The group holds just this one parameter and is appended to ParameterGroups once per
            // instance.
            prGroup.Parameters = new List<ReportParameter> { _sessionDate };
            ParameterGroups.Add(prGroup);
        }

        public override string Name => Language.Translate(45330); 
        public override IList Values => _values;
        /// <summary>
        /// Names the element type of Values, which matches the cast in SetValues.
        /// </summary>
        public override Type ValuesType => typeof(DaySalesResumeData);

        public List<Dictionary<string, object>> WidgetValues => _widgetValues;

        /// <summary>
        /// Three UNION ALL parts feed the derived table tabx. The first yields a Sales = 1 row per
        /// documentsbodys line of documenttype 0 whose header was created that day. The second
        /// yields a Sales = 1 row per such header, carrying only NumberPersons. It uses EXISTS
        /// instead of a join so persons are not repeated per line. The third yields Sales = 0 rows
        /// from tmpdocumentstables. The outer SELECT splits sums on Sales and also totals all rows.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // Per line, TotalDiscounts is ROUND(CurrencyRate × (RetailPrice × quantity −
            // TotalAmount), 2), minus ROUND(CurrencyRate × Total × PaymentDivisionDiscount / 100,
            // 2) when PaymentDivisionDiscount is positive. It is 0 when DiscountValue equals
            // PaymentDivisionDiscount and is positive. For example, rate 1, price 10, quantity 3,
            // TotalAmount 27, Total 30 and discount 5 give 3 − 1.5 = 1.5, and CashierFlow 2
            // negates it. Without tax-included prices, NetPrice and TotalNetAmount are used
            // instead, and the second term is divided by 1 + TaxValue/100: 123 × 10 / 100 / 1.23 =
            // 10.
            return new ReportQuery
            {
                Sql = @"SELECT 
                        ROUND(SUM(CASE
                                    WHEN Sales = 0 THEN TotalAmount
                                    ELSE 0
                                END),
                                2) AS total_to_pay,
                        ROUND(SUM(CASE
                                    WHEN Sales = 0 THEN TotalNetAmount
                                    ELSE 0
                                END),
                                2) AS totalNet_to_pay,
                        ROUND(SUM(CASE
                                    WHEN Sales = 0 THEN TotalTaxAmount
                                    ELSE 0
                                END),
                                2) AS taxes_to_pay,
                        ROUND(SUM(CASE
                                    WHEN Sales = 0 THEN TotalDiscounts
                                    ELSE 0
                                END),
                                2) AS discounts_to_apply,
                        ROUND(SUM(CASE
                                    WHEN Sales = 0 THEN Quantity
                                    ELSE 0
                                END),
                                2) AS items_to_pay,
                        ROUND(SUM(CASE
                                    WHEN Sales = 1 THEN TotalAmount
                                    ELSE 0
                                END),
                                2) AS total_paid,
                        ROUND(SUM(CASE
                                    WHEN Sales = 1 THEN TotalNetAmount
                                    ELSE 0
                                END),
                                2) AS totalNet_paid,
                        ROUND(SUM(CASE
                                    WHEN Sales = 1 THEN TotalTaxAmount
                                    ELSE 0
                                END),
                                2) AS taxes_paid,
                        ROUND(SUM(CASE
                                    WHEN Sales = 1 THEN TotalDiscounts
                                    ELSE 0
                                END),
                                2) AS discounts_applied,
                        ROUND(SUM(CASE
                                    WHEN Sales = 1 THEN Quantity
                                    ELSE 0
                                END),
                                2) AS items_paid,
                        ROUND(SUM(TotalAmount), 2) AS total_sales,
                        ROUND(SUM(TotalTaxAmount), 2) AS total_taxes,
                        ROUND(SUM(TotalDiscounts), 2) AS total_discounts,
                        ROUND(SUM(Quantity), 2) AS total_items,
                        SUM(NumberPersons) AS customers
                    FROM
                        (SELECT 
                            1 AS Sales,
                                CASE
                                    WHEN db.ItemType = 12 THEN 0
                                    WHEN
                                        (db.ItemType = 15
                                            OR db.ParentGuid = '00000000-0000-0000-0000-000000000000')
                                            AND dh.CashierFlow = 1
                                    THEN
                                        db.Quantity
                                    WHEN
                                        (db.ItemType = 15
                                            OR db.ParentGuid = '00000000-0000-0000-0000-000000000000')
                                            AND dh.cashierflow = 2
                                    THEN
                                        - db.Quantity
                                    ELSE 0.00
                                END AS Quantity,
                                CASE
                                    WHEN dh.CashierFlow = 1 THEN db.TotalNetAmount
                                    WHEN dh.cashierflow = 2 THEN (- 1) * db.TotalNetAmount
                                    ELSE 0.00
                                END AS TotalNetAmount,
                                CASE
                                    WHEN dh.CashierFlow = 1 THEN db.TotalTaxamount
                                    WHEN dh.cashierflow = 2 THEN (- 1) * db.TotalTaxamount
                                    ELSE 0.00
                                END AS TotalTaxamount,
                                CASE
                                    WHEN dh.cashierflow = 1 THEN db.TotalAmount
                                    WHEN dh.cashierflow = 2 THEN (- 1) * db.TotalAmount
                                    ELSE 0.00
                                END AS TotalAmount,
                                CASE
                                    WHEN
                                        dh.HasTaxIncludedPrices
                                    THEN
                                        CASE
                                            WHEN
                                                db.DiscountValue = db.PaymentDivisionDiscount
                                                    AND db.DiscountValue > 0
                                            THEN
                                                0
                                            WHEN
                                                dh.CashierFlow = 1
                                                    AND db.PaymentDivisionDiscount > 0
                                            THEN
                                                ROUND((db.CurrencyRate * db.RetailPrice * db.quantity) - (db.CurrencyRate * db.TotalAmount), 2) - ROUND(db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100, 2)
                                            WHEN
                                                dh.CashierFlow = 1
                                                    AND db.PaymentDivisionDiscount <= 0
                                            THEN
                                                ROUND((db.CurrencyRate * db.RetailPrice * db.quantity) - (db.CurrencyRate * db.TotalAmount), 2)
                                            WHEN
                                                dh.CashierFlow = 2
                                                    AND db.PaymentDivisionDiscount > 0
                                            THEN
                                                - ROUND((db.CurrencyRate * db.RetailPrice * db.quantity) - (db.CurrencyRate * db.TotalAmount), 2) + ROUND(db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100, 2)
                                            WHEN
                                                dh.CashierFlow = 2
                                                    AND db.PaymentDivisionDiscount <= 0
                                            THEN
                                                - ROUND((db.CurrencyRate * db.RetailPrice * db.quantity) - (db.CurrencyRate * db.TotalAmount), 2)
                                            ELSE 0.000
                                        END
                                    ELSE CASE
                                        WHEN
                                            db.DiscountValue = db.PaymentDivisionDiscount
                                                AND db.DiscountValue > 0
                                        THEN
                                            0
                                        WHEN
                                            dh.CashierFlow = 1
                                                AND db.PaymentDivisionDiscount > 0
                                        THEN
                                            ROUND((db.CurrencyRate * db.NetPrice * db.quantity) - (db.CurrencyRate * db.TotalNetAmount), 2) - ROUND(db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100 / (1 + (db.TaxValue / 100)), 2)
                                        WHEN
                                            dh.CashierFlow = 1
                                                AND db.PaymentDivisionDiscount <= 0
                                        THEN
                                            ROUND((db.CurrencyRate * db.NetPrice * db.quantity) - (db.CurrencyRate * db.TotalNetAmount), 2)
                                        WHEN
                                            dh.CashierFlow = 2
                                                AND db.PaymentDivisionDiscount > 0
                                        THEN
                                            - ROUND((db.CurrencyRate * db.NetPrice * db.quantity) - (db.CurrencyRate * db.TotalNetAmount), 2) + ROUND(db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100 / (1 + (db.TaxValue / 100)), 2)
                                        WHEN
                                            dh.CashierFlow = 2
                                                AND db.PaymentDivisionDiscount <= 0
                                        THEN
                                            - ROUND((db.CurrencyRate * db.NetPrice * db.quantity) - (db.CurrencyRate * db.TotalNetAmount), 2)
                                        ELSE 0.000
                                    END
                                END AS TotalDiscounts,
                                0 AS NumberPersons
                        FROM
                            documentsbodys AS db
                        INNER JOIN documentsheaders AS dh ON dh.guid = db.DocumentGuid
                        INNER JOIN xconfigdocumentstypes ON xconfigdocumentstypes.id = db.DocumentTypeId
                        WHERE
                            xconfigdocumentstypes.documenttype = 0
                                AND DATE(dh.Creationdate) = DATE(@sessiondate) UNION ALL SELECT 
                            1 AS Sales,
                                0 AS Quantity,
                                0 AS TotalNetAmount,
                                0 AS TotalTaxamount,
                                0 AS TotalAmount,
                                0 AS TotalDiscounts,
                                CASE
                                    WHEN dh.cashierflow = 1 THEN dh.NumberPersons
                                    ELSE 0
                                END AS NumberPersons
                        FROM
                            documentsheaders AS dh
                        WHERE
                            DATE(dh.Creationdate) = DATE(@sessiondate)
                                AND EXISTS (SELECT 1 FROM documentsbodys AS db INNER JOIN xconfigdocumentstypes ON xconfigdocumentstypes.id = db.DocumentTypeId WHERE db.DocumentGuid = dh.Guid AND xconfigdocumentstypes.documenttype = 0) UNION ALL SELECT 
                            0 AS tmpSales,
                                Quantity,
                                TotalNetAmount,
                                TotalTaxamount,
                                TotalAmount,
                                TotalDiscounts,
                                CASE
                                    WHEN tmpdocumentstables.Id = (SELECT MIN(t.Id) FROM tmpdocumentstables AS t WHERE t.SaleZoneAreaObjectId = tmpdocumentstables.SaleZoneAreaObjectId AND DATE(t.creationdate) = DATE(@sessiondate)) THEN xconfigsalezonesareaobjects.NumberPersons
                                    ELSE 0
                                END AS NumberPersons
                        FROM
                            tmpdocumentstables
                        LEFT JOIN xconfigsalezonesareaobjects ON xconfigsalezonesareaobjects.id = tmpdocumentstables.SaleZoneAreaObjectId
                        WHERE
                            DATE(tmpdocumentstables.creationdate) = DATE(@sessiondate)) AS tabx;"
            };
        }

        /// <summary>
        /// Rebuilds both lists on every load. The aggregate query normally yields a single row, but
        /// the loop takes whatever rows come back.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            // Fresh lists rather than Clear(), so callers holding the previous lists keep their
            // contents. Both are replaced before the empty check, so an empty load also drops
            // earlier rows.
            _values = new List<DaySalesResumeData>();
            _widgetValues = new List<Dictionary<string, object>>();
            // Null or empty data leaves both lists empty rather than null.
            if (data == null || data.Rows.Count == 0)
            {
                return _values;
            }
            for (int i = 0; i < data.Rows.Count; i++)
            {
                var row = data.Rows[i];
                var value = new DaySalesResumeData();

                // A SUM over no rows is null, so the guards leave those fields at zero.
                // discounts_to_apply is read into no field.
                if (!row.IsNull("totalNet_to_pay"))
                {
                    // Field<decimal> casts the stored value. The column must come back as a
                    // decimal, or the read throws instead of converting.
                    value.totalNet_to_pay = row.Field<decimal>("totalNet_to_pay");
                }
                if (!row.IsNull("total_to_pay"))
                {
                    value.total_to_pay = row.Field<decimal>("total_to_pay");
                }
                if (!row.IsNull("taxes_to_pay"))
                {
                    value.taxes_to_pay = row.Field<decimal>("taxes_to_pay");
                }
                if (!row.IsNull("items_to_pay"))
                {
                    value.items_to_pay = row.Field<decimal>("items_to_pay");
                }
                if (!row.IsNull("total_paid"))
                {
                    value.total_paid = row.Field<decimal>("total_paid");
                }
                if (!row.IsNull("totalNet_paid"))
                {
                    value.totalNet_paid = row.Field<decimal>("totalNet_paid");
                }
                if (!row.IsNull("taxes_paid"))
                {
                    value.taxes_paid = row.Field<decimal>("taxes_paid");
                }
                if (!row.IsNull("discounts_applied"))
                {
                    value.discounts_applied = row.Field<decimal>("discounts_applied");
                }
                if (!row.IsNull("items_paid"))
                {
                    value.items_paid = row.Field<decimal>("items_paid");
                }
                if (!row.IsNull("total_sales"))
                {
                    value.total_sales = row.Field<decimal>("total_sales");
                }
                if (!row.IsNull("total_taxes"))
                {
                    value.total_taxes = row.Field<decimal>("total_taxes");
                }
                if (!row.IsNull("total_discounts"))
                {
                    value.total_discounts = row.Field<decimal>("total_discounts");
                }
                if (!row.IsNull("total_items"))
                {
                    value.total_items = row.Field<decimal>("total_items");
                }
                if (!row.IsNull("customers"))
                {
                    // customers is kept as decimal like every other field, so it is read with the
                    // same Field<decimal> call.
                    value.customers = row.Field<decimal>("customers");
                }

                // WidgetValues and Values are filled in the same order, so row i in one matches
                // row i in the other.
                _widgetValues.Add(value.ToDictionary());

                _values.Add(value);
            }
            // Returns the very list now held in _values, so the caller and Values share one
            // object.
            return _values;
        }
        /// <summary>
        /// The cast requires a List&lt;DaySalesResumeData&gt; and throws on any other IList.
        /// WidgetValues is not rebuilt here.
        /// </summary>
        public override void SetValues(IList values)
        {
            // Keeps the caller's list itself, not a copy, so later changes the caller makes to
            // that list show through Values.
            _values = (List<DaySalesResumeData>)values;
        }
    }
}

/*
 * Produces a per-till summary of one day's sales, built from one grouped SQL query. The
 * constructor registers a single session-date parameter, and its "@sessiondate" placeholder
 * filters every branch of the query. GetQuery returns SQL whose column aliases are exactly the
 * names GetValuesFromDataTable reads, so renaming either side breaks loading.
 * GetValuesFromDataTable turns each result row into a typed DayTerminalSalesData and a dictionary,
 * keeping both lists in step. SetValues can later replace only the typed list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System;
using RalnoRa.GC.Widgets.Standard;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;
using RalnoRa.Framework;

namespace RalnoRa.GC.Widgets
{
    /// <summary>
    /// Day sales grouped by till, built from closed sale documents and open table orders of a
    /// single session date.
    /// </summary>
    public class DayTerminalSalesReport : ReportBase, ICloudWidgetDataHolder
    {
        /// <summary>
        /// Null until GetValuesFromDataTable or SetValues runs, so Values returns null before the
        /// first load.
        /// </summary>
        private List<DayTerminalSalesData> _values;

        /// <summary>
        /// The same instance is placed in the parameter group, so setting SessionDate changes the
        /// value that group exposes.
        /// </summary>
        private ReportParameter<Date> _sessionDate;
        /// <summary>
        /// Converting through Date means any time of day on an assigned value is handled by that
        /// type, and the query compares dates only.
        /// </summary>
        public DateTime SessionDate { get => (DateTime)_sessionDate.Value; set => _sessionDate.Value = (Date)value; }

        /// <summary>
        /// Starts as an empty list so WidgetValues is never null before the first load.
        /// </summary>
        private List<Dictionary<string, object>> _widgetValues = new List<Dictionary<string, object>>();

        /// <summary>
        /// Builds one parameter group containing only the session date, so the report always has
        /// exactly one filter.
        /// </summary>
        public DayTerminalSalesReport()
        {
            // This group's name is "SessionDate", the same word as the public property, but it is
            // a separate string and is not linked to the property.
            var paramGroup = new ReportParameterGroup("SessionDate");

            // Defaults to today. ParamHolder must match the "@sessiondate" placeholder used four
            // times in the SQL.
            _sessionDate = new ReportParameter<Date>() { Value = (Date)DateTime.Now.Date, ParamHolder = "@sessiondate", Caption = Language.Translate(45300), IsVisibleOnWidget = true, Name = "sessiondate" };

            // The list holds the _sessionDate field itself, not a copy, so the field and the group
            // stay in sync.
            paramGroup.Parameters = new List<ReportParameter>(new ReportParameter[] { _sessionDate });

            // Without this call the date would not appear among ParameterGroups, even though the
            // query still needs "@sessiondate".
            ParameterGroups.Add(paramGroup);
        }

        /// <summary>
        /// The display name comes from a translation key, so it follows the current language.
        /// </summary>
        public override string Name => Language.Translate(45328);

        /// <summary>
        /// Exposes the live list instance. After the next load it points to a new list, and older
        /// references keep the old rows.
        /// </summary>
        public override IList Values => _values;

        /// <summary>
        /// Must match the element type of _values, because SetValues casts to
        /// List&lt;DayTerminalSalesData&gt;.
        /// </summary>
        public override Type ValuesType => typeof(DayTerminalSalesData);
        /// <summary>
        /// Each load replaces this list with a new instance, so a caller holding the old reference
        /// does not see new rows.
        /// </summary>
        public List<Dictionary<string, object>> WidgetValues => _widgetValues;

        /// <summary>
        /// Three row sources are stacked with UNION ALL into the derived table tabx, then grouped
        /// by terminal. Closed document lines and document-header person counts both carry Sales =
        /// 1. Open table orders carry Sales = 0. The "_to_pay" and "_paid" columns split on that
        /// flag, while the total_ columns add both. Column names come from the first SELECT, so the
        /// third branch's "tmpSales" alias still lands in Sales.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // In the document-line branch, every amount is signed by CashierFlow: 1 keeps it, 2
            // negates it, and any other value gives 0. The discount is the rounded list value
            // minus the line total, less the payment-division share. For example, take
            // tax-included prices, flow 1, rate 1, RetailPrice 2.50, quantity 4, TotalAmount 9.00
            // and PaymentDivisionDiscount 0: ROUND(10.00 - 9.00, 2) gives 1.00. With a division
            // discount of 10 and Total 9.00, that becomes 1.00 - 0.90 = 0.10. Without tax-included
            // prices, net values are used and the division share is divided by (1 + TaxValue/100).
            return new ReportQuery()
            {
                Sql =
                    "SELECT \r\n" +
                    "                            terminal,\r\n" +
                    "                            xconfigterminals.Description AS terminal_name,\r\n" +
                    "                            ROUND(SUM(CASE WHEN Sales = 0 THEN TotalAmount ELSE 0 END), 2) AS total_to_pay,\r\n" +
                    "                            ROUND(SUM(CASE WHEN Sales = 0 THEN TotalNetAmount ELSE 0 END), 2) AS totalNet_to_pay,\r\n" +
                    "                            ROUND(SUM(CASE WHEN Sales = 0 THEN TotalTaxAmount ELSE 0 END), 2) AS taxes_to_pay,\r\n" +
                    "                            ROUND(SUM(CASE WHEN Sales = 0 THEN TotalDiscounts ELSE 0 END), 2) AS discounts_to_apply,\r\n" +
                    "                            ROUND(SUM(CASE WHEN Sales = 0 THEN Quantity ELSE 0 END), 2) AS items_to_pay,\r\n" +
                    "                            ROUND(SUM(CASE WHEN Sales = 1 THEN TotalAmount ELSE 0 END), 2) AS total_paid,\r\n" +
                    "                            ROUND(SUM(CASE WHEN Sales = 1 THEN TotalNetAmount ELSE 0 END), 2) AS totalNet_paid,\r\n" +
                    "                            ROUND(SUM(CASE WHEN Sales = 1 THEN TotalTaxAmount ELSE 0 END), 2) AS taxes_paid,\r\n" +
                    "                            ROUND(SUM(CASE WHEN Sales = 1 THEN TotalDiscounts ELSE 0 END), 2) AS discounts_applied,\r\n" +
                    "                            ROUND(SUM(CASE WHEN Sales = 1 THEN Quantity ELSE 0 END), 2) AS items_paid,\r\n" +
                    "                            ROUND(SUM(TotalAmount), 2) AS total_sales,\r\n" +
                    "                            ROUND(SUM(TotalTaxAmount), 2) AS total_taxes,\r\n" +
                    "                            ROUND(SUM(TotalDiscounts), 2) AS total_discounts,\r\n" +
                    "                            ROUND(SUM(Quantity), 2) AS total_items,\r\n" +
                    "                            SUM(NumberPersons) AS customers\r\n" +
                    "                        FROM\r\n" +
                    "                            (SELECT \r\n" +
                    "                                1 AS Sales,\r\n" +
                    "                                    CASE\r\n" +
                    "                                        WHEN db.ItemType = 12\r\n" +
                    "                                        THEN 0\r\n" +
                    "\r\n" +
                    "                                        WHEN (db.ItemType = 15 OR db.ParentGuid = '00000000-0000-0000-0000-000000000000') AND dh.CashierFlow = 1\r\n" +
                    "                                        THEN db.Quantity\r\n" +
                    "\r\n" +
                    "                                        WHEN (db.ItemType = 15 OR db.ParentGuid = '00000000-0000-0000-0000-000000000000') AND dh.cashierflow = 2\r\n" +
                    "                                        THEN - db.Quantity\r\n" +
                    "\r\n" +
                    "                                        ELSE 0.00\r\n" +
                    "                                    END AS Quantity,\r\n" +
                    "                                    CASE\r\n" +
                    "                                        WHEN dh.CashierFlow = 1 THEN db.TotalNetAmount\r\n" +
                    "                                        WHEN dh.cashierflow = 2 THEN -db.TotalNetAmount\r\n" +
                    "                                        ELSE 0.00\r\n" +
                    "                                    END AS TotalNetAmount,\r\n" +
                    "                                    CASE\r\n" +
                    "                                        WHEN dh.CashierFlow = 1 THEN db.TotalTaxamount\r\n" +
                    "                                        WHEN dh.cashierflow = 2 THEN -db.TotalTaxamount\r\n" +
                    "                                        ELSE 0.00\r\n" +
                    "                                    END AS TotalTaxamount,\r\n" +
                    "                                    CASE\r\n" +
                    "                                        WHEN dh.cashierflow = 1 THEN db.TotalAmount\r\n" +
                    "                                        WHEN dh.cashierflow = 2 THEN -db.TotalAmount\r\n" +
                    "                                        ELSE 0.00\r\n" +
                    "                                    END AS TotalAmount,\r\n" +
                    "                                    CASE\r\n" +
                    "                                        WHEN\r\n" +
                    "                                            dh.HasTaxIncludedPrices\r\n" +
                    "                                        THEN\r\n" +
                    "                                            CASE\r\n" +
                    "                                                WHEN db.DiscountValue = db.PaymentDivisionDiscount AND db.DiscountValue > 0\r\n" +
                    "                                                THEN 0\r\n" +
                    "\r\n" +
                    "                                                WHEN dh.CashierFlow = 1 AND db.PaymentDivisionDiscount > 0\r\n" +
                    "                                                THEN ROUND(ROUND((db.CurrencyRate * db.RetailPrice * db.quantity), 2) - (db.CurrencyRate * db.TotalAmount), 2) - ROUND(db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100, 2)\r\n" +
                    "\r\n" +
                    "                                                WHEN dh.CashierFlow = 1 AND db.PaymentDivisionDiscount <= 0\r\n" +
                    "                                                THEN ROUND(ROUND((db.CurrencyRate * db.RetailPrice * db.quantity), 2) - (db.CurrencyRate * db.TotalAmount), 2)\r\n" +
                    "\r\n" +
                    "                                                WHEN dh.CashierFlow = 2 AND db.PaymentDivisionDiscount > 0\r\n" +
                    "                                                THEN - ROUND(ROUND((db.CurrencyRate * db.RetailPrice * db.quantity), 2) - (db.CurrencyRate * db.TotalAmount), 2) + ROUND(db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100, 2)\r\n" +
                    "\r\n" +
                    "                                                WHEN dh.CashierFlow = 2 AND db.PaymentDivisionDiscount <= 0\r\n" +
                    "                                                THEN - ROUND(ROUND((db.CurrencyRate * db.RetailPrice * db.quantity), 2) - (db.CurrencyRate * db.TotalAmount), 2)\r\n" +
                    "\r\n" +
                    "                                                ELSE 0.000\r\n" +
                    "                                            END\r\n" +
                    "                                        ELSE CASE\r\n" +
                    "                                            WHEN db.DiscountValue = db.PaymentDivisionDiscount AND db.DiscountValue > 0\r\n" +
                    "                                            THEN 0\r\n" +
                    "\r\n" +
                    "                                            WHEN dh.CashierFlow = 1 AND db.PaymentDivisionDiscount > 0\r\n" +
                    "                                            THEN ROUND(ROUND((db.CurrencyRate * db.NetPrice * db.quantity), 2) - (db.CurrencyRate * db.TotalNetAmount), 2) - ROUND(db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100 / (1 + (db.TaxValue / 100)), 2)\r\n" +
                    "\r\n" +
                    "                                            WHEN dh.CashierFlow = 1 AND db.PaymentDivisionDiscount <= 0\r\n" +
                    "                                            THEN ROUND(ROUND((db.CurrencyRate * db.NetPrice * db.quantity), 2) - (db.CurrencyRate * db.TotalNetAmount), 2)\r\n" +
                    "\r\n" +
                    "                                            WHEN dh.CashierFlow = 2 AND db.PaymentDivisionDiscount > 0\r\n" +
                    "                                            THEN - ROUND(ROUND((db.CurrencyRate * db.NetPrice * db.quantity), 2) - (db.CurrencyRate * db.TotalNetAmount), 2) + ROUND(db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100 / (1 + (db.TaxValue / 100)), 2)\r\n" +
                    "\r\n" +
                    "                                            WHEN dh.CashierFlow = 2 AND db.PaymentDivisionDiscount <= 0\r\n" +
                    "                                            THEN - ROUND(ROUND((db.CurrencyRate * db.NetPrice * db.quantity), 2) - (db.CurrencyRate * db.TotalNetAmount), 2)\r\n" +
                    "\r\n" +
                    "                                            ELSE 0.000\r\n" +
                    "                                        END\r\n" +
                    "                                    END AS TotalDiscounts,\r\n" +
                    "                                    0 AS NumberPersons,\r\n" +
                    "                                    dh.Terminal AS Terminal\r\n" +
                    "                            FROM\r\n" +
                    "                                documentsbodys AS db\r\n" +
                    "                            INNER JOIN documentsheaders AS dh ON dh.Guid = db.DocumentGuid\r\n" +
                    "                            INNER JOIN xconfigdocumentstypes AS xcdt ON xcdt.id = db.DocumentTypeId\r\n" +
                    "                            WHERE\r\n" +
                    "                                xcdt.documenttype = 0\r\n" +
                    "                                    AND DATE(dh.Creationdate) = DATE(@sessiondate) UNION ALL SELECT \r\n" +
                    "                                1 AS Sales,\r\n" +
                    "                                    0 AS Quantity,\r\n" +
                    "                                    0 AS TotalNetAmount,\r\n" +
                    "                                    0 AS TotalTaxamount,\r\n" +
                    "                                    0 AS TotalAmount,\r\n" +
                    "                                    0 AS TotalDiscounts,\r\n" +
                    "                                    CASE\r\n" +
                    "                                        WHEN dh.cashierflow = 1 THEN dh.NumberPersons\r\n" +
                    "                                        ELSE 0\r\n" +
                    "                                    END AS NumberPersons,\r\n" +
                    "                                    dh.Terminal AS Terminal\r\n" +
                    "                            FROM\r\n" +
                    "                                documentsheaders AS dh\r\n" +
                    "                            WHERE\r\n" +
                    "                                DATE(dh.Creationdate) = DATE(@sessiondate)\r\n" +
                    "                                    AND EXISTS (SELECT 1 FROM documentsbodys AS db INNER JOIN xconfigdocumentstypes AS xcdt ON xcdt.id = db.DocumentTypeId WHERE db.DocumentGuid = dh.Guid AND xcdt.documenttype = 0) UNION ALL SELECT \r\n" +
                    "                                0 AS tmpSales,\r\n" +
                    "                                    Quantity,\r\n" +
                    "                                    TotalNetAmount,\r\n" +
                    "                                    TotalTaxamount,\r\n" +
                    "                                    TotalAmount,\r\n" +
                    "                                    TotalDiscounts,\r\n" +
                    "                                    CASE\r\n" +
                    "                                        WHEN tmpdocumentstables.Id = (SELECT MIN(t.Id) FROM tmpdocumentstables AS t WHERE t.SaleZoneAreaObjectId = tmpdocumentstables.SaleZoneAreaObjectId AND DATE(t.creationdate) = DATE(@sessiondate)) THEN xconfigsalezonesareaobjects.NumberPersons\r\n" +
                    "                                        ELSE 0\r\n" +
                    "                                    END AS NumberPersons,\r\n" +
                    "                                    tmpdocumentstables.Terminal AS Terminal\r\n" +
                    "                            FROM\r\n" +
                    "                                tmpdocumentstables\r\n" +
                    "                            LEFT JOIN xconfigsalezonesareaobjects ON xconfigsalezonesareaobjects.id = tmpdocumentstables.SaleZoneAreaObjectId\r\n" +
                    "                            WHERE\r\n" +
                    "                                DATE(tmpdocumentstables.creationdate) = DATE(@sessiondate)) AS tabx\r\n" +
                    "                                LEFT JOIN\r\n" +
                    "                            xconfigterminals ON xconfigterminals.Id = tabx.Terminal\r\n" +
                    "                        GROUP BY tabx.Terminal;"
            };
        }

        /// <summary>
        /// Rebuilds both lists from scratch on each call. An empty or null table leaves them empty
        /// rather than keeping the previous day's rows. Every column is null-checked because a
        /// group may have no matching rows for some sums, and SQL SUM over none gives null. A
        /// skipped field stays 0.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            // New lists are created instead of clearing the old ones, so a list a caller already
            // got from Values is left unchanged.
            _values = new List<DayTerminalSalesData>();
            // Rebuilt together with _values so the two lists never mix rows from different loads.
            _widgetValues = new List<Dictionary<string, object>>();

            // A table with columns but no rows takes the same path as null and returns the empty
            // lists.
            if (data != null && data.Rows.Count > 0)
            {
                // Declared once but assigned a fresh object on each iteration, so each stored
                // entry is a distinct instance.
                DayTerminalSalesData value;
                // Only a loop cursor; rows are read through it and never modified.
                DataRow row;

                // A row is added to both lists in the same step, so their order and count always
                // match.
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    // Rows are read in table order. The SQL has no ORDER BY, so the till order is
                    // whatever the database returns for the GROUP BY.
                    row = data.Rows[i];
                    // A new instance per row is required because the object itself is stored in
                    // _values. Reusing one would make every entry show the last row.
                    value = new DayTerminalSalesData();

                    // The field types assume the provider returns an int for terminal and decimals
                    // for the rounded sums. A different column type makes Field<T> throw.
                    if (!row.IsNull("terminal"))
                    { value.terminal = row.Field<int>("terminal"); }
                    // The terminals table is joined with LEFT JOIN, so a till with no matching
                    // configuration row comes back without a name, and terminal_name stays null.
                    if (!row.IsNull("terminal_name"))
                    { value.terminal_name = row.Field<string>("terminal_name"); }
                    // The fields are read in a different order than they are declared. Each read
                    // is independent, so the order does not matter.
                    if (!row.IsNull("totalNet_to_pay"))
                    { value.totalNet_to_pay = row.Field<decimal>("totalNet_to_pay"); }
                    if (!row.IsNull("total_to_pay"))
                    { value.total_to_pay = row.Field<decimal>("total_to_pay"); }
                    if (!row.IsNull("taxes_to_pay"))
                    { value.taxes_to_pay = row.Field<decimal>("taxes_to_pay"); }
                    // Quantities are decimal sums of signed line quantities, so returns can make
                    // items negative.
                    if (!row.IsNull("items_to_pay"))
                    { value.items_to_pay = row.Field<decimal>("items_to_pay"); }
                    if (!row.IsNull("total_paid"))
                    { value.total_paid = row.Field<decimal>("total_paid"); }
                    if (!row.IsNull("totalNet_paid"))
                    { value.totalNet_paid = row.Field<decimal>("totalNet_paid"); }
                    if (!row.IsNull("taxes_paid"))
                    { value.taxes_paid = row.Field<decimal>("taxes_paid"); }
                    // Open table orders take their discount straight from the stored
                    // TotalDiscounts column, without the recalculation used for closed lines.
                    if (!row.IsNull("discounts_to_apply"))
                    { value.discounts_to_apply = row.Field<decimal>("discounts_to_apply"); }
                    if (!row.IsNull("discounts_applied"))
                    { value.discounts_applied = row.Field<decimal>("discounts_applied"); }
                    if (!row.IsNull("items_paid"))
                    { value.items_paid = row.Field<decimal>("items_paid"); }
                    // total_sales adds paid and to-pay TotalAmount in one SUM, so it should equal
                    // total_paid plus total_to_pay, apart from rounding of each sum.
                    if (!row.IsNull("total_sales"))
                    { value.total_sales = row.Field<decimal>("total_sales"); }
                    if (!row.IsNull("total_taxes"))
                    { value.total_taxes = row.Field<decimal>("total_taxes"); }
                    // total_discounts covers both open and closed rows, like total_sales. There is
                    // no matching total for net amounts.
                    if (!row.IsNull("total_discounts"))
                    { value.total_discounts = row.Field<decimal>("total_discounts"); }
                    if (!row.IsNull("total_items"))
                    { value.total_items = row.Field<decimal>("total_items"); }
                    // Unlike the other sums, customers is not rounded in SQL. It adds header
                    // persons for CashierFlow 1 and sale-zone object persons, counted once per
                    // object per day on its lowest open-row Id.
                    if (!row.IsNull("customers"))
                    { value.customers = row.Field<decimal>("customers"); }

                    // The dictionary form of the row goes to the widget list in the same step,
                    // keeping index i the same row in both lists.
                    _widgetValues.Add(value.ToDictionary());
                    // The typed row added here is the same object whose dictionary was just built,
                    // so both lists describe identical values at this point.
                    _values.Add(value);
                }
            }

            // Returns the same instance that Values exposes, not a copy.
            return _values;
        }

        /// <summary>
        /// Replaces only the typed list. WidgetValues is not rebuilt here, so the widget shows what
        /// the last GetValuesFromDataTable produced.
        /// </summary>
        public override void SetValues(IList values)
        {
            // The cast throws if the list is not a List<DayTerminalSalesData>. Passing null sets
            // Values to null.
            _values = (List<DayTerminalSalesData>)values;
        }
    }
}

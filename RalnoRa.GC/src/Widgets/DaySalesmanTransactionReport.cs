/*
 * Produces per-salesperson sales figures for one day. The constructor registers a single
 * session-date parameter bound to @sessiondate. GetQuery supplies SQL that sums signed
 * document-line amounts per creating user and attaches the day's overall paid total.
 * GetValuesFromDataTable turns the result into DaySalesmanTransactionData objects and, in
 * parallel, into dictionaries for the widget.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;
using RalnoRa.Framework;

namespace RalnoRa.GC.Widgets
{
    public class DaySalesmanTransactionReport : ReportBase, ICloudWidgetDataHolder
    {
        /// <summary>
        /// Typed rows from the last load or SetValues call. It stays null until one of those runs,
        /// so Values returns null before then.
        /// </summary>
        private List<DaySalesmanTransactionData> _values;

        private ReportParameter<Date> _sessionDate;
        public DateTime SessionDate
        {
            get => _sessionDate.Value;
            set => _sessionDate.Value = value;
        }
        /// <summary>
        /// Starts empty, so WidgetValues is never null even before any load.
        /// </summary>
        private List<Dictionary<string, object>> _widgetValues = new List<Dictionary<string, object>>();
        public DaySalesmanTransactionReport()
        {

            var prGroup = new ReportParameterGroup("SessionDate");

            // Defaults to today's date with the time stripped. ParamHolder ties it to the
            // @sessiondate placeholder, which the SQL uses twice.
            _sessionDate = new ReportParameter<Date>
            {
                Value = DateTime.Now.Date,
                ParamHolder = "@sessiondate",
                Caption = Language.Translate(45300),
                IsVisibleOnWidget = true,
                Name = "sessiondate"
            };

            prGroup.Parameters = new List<ReportParameter> { _sessionDate };
            ParameterGroups.Add(prGroup);
        }

        public override string Name => Language.Translate(45332);
        public override IList Values => _values;
        public override Type ValuesType => typeof(DaySalesmanTransactionData);

        public List<Dictionary<string, object>> WidgetValues => _widgetValues;

        /// <summary>
        /// The tabx subquery takes every document line whose type has documenttype 0 and whose
        /// header was created on the session date. Lines are matched to headers by number, series
        /// and type. CashierFlow 1 keeps amounts positive, 2 negates them, and any other value
        /// gives 0, so flow-2 documents reduce a user's totals.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // Discounts are reported tax-inclusive. With tax-included prices, TotalDiscounts is
            // taken as is. Otherwise, when DiscountValue > 0, it is grossed up: 10.00 at TaxValue
            // 23 gives ROUND(10.00 * 1.23, 2) = 12.30. The totals subquery returns one row and is
            // cross-joined to every user group, so each user row carries the same total_paid. Its
            // tmpdocumentstables rows are tagged 0, and the CASE leaves them out of the sum.
            return new ReportQuery
            {
                Sql = @"
                        SELECT 
	                        creationUserId,
	                        Users.Name as user_name,
	                        Round(sum(TotalAmount),2) AS total_sales,
	                        Round(sum(TotalTaxAmount),2) AS total_taxes,
	                        Round(sum(TotalNetAmount),2) as total_netamount,
	                        Round(sum(TotalDiscounts),2) AS total_discounts,
	                        Round(sum(Quantity),2) AS total_items,
                            totals.total_paid
                        FROM (
	                        SELECT 
		                        1 AS Sales,
                                case 
			                        when documentsheaders.CashierFlow = 1 then documentsbodys.Quantity
			                        when documentsheaders.cashierflow = 2 then (-1) * documentsbodys.Quantity
                                    else 0.00 end AS Quantity,
		                        case
			                        when documentsheaders.CashierFlow = 1 then documentsbodys.TotalNetAmount
                                    when documentsheaders.cashierflow = 2 then (-1) * documentsbodys.TotalNetAmount
                                    else 0.00 end AS TotalNetAmount,
		                        case 
			                        when documentsheaders.CashierFlow = 1 then documentsbodys.TotalTaxamount
                                    when documentsheaders.cashierflow = 2 then (-1) * documentsbodys.TotalTaxamount
                                    else 0.00 end AS TotalTaxamount,
		                        case 
			                        when documentsheaders.cashierflow = 1 then documentsbodys.TotalAmount
                                    when documentsheaders.cashierflow = 2 then (-1) * documentsbodys.TotalAmount
                                    else 0.00 end AS TotalAmount,
		                        case 
			                        when documentsheaders.cashierflow = 1 then ( 
				                        CASE 
					                        WHEN documentsheaders.HasTaxIncludedPrices = 1 THEN documentsbodys.TotalDiscounts
					                        WHEN documentsheaders.HasTaxIncludedPrices = 0 AND documentsbodys.DiscountValue > 0 then Round(documentsbodys.Totaldiscounts * (1 + (documentsbodys.TaxValue / 100.00) ),2)
					                        ELSE 0.00 END )
			                        when documentsheaders.cashierflow = 2 then ((-1) * ( 
				                        CASE 
					                        WHEN documentsheaders.HasTaxIncludedPrices = 1 THEN documentsbodys.TotalDiscounts
					                        WHEN documentsheaders.HasTaxIncludedPrices = 0 AND documentsbodys.DiscountValue > 0 then Round(documentsbodys.Totaldiscounts * (1 + (documentsbodys.TaxValue / 100.00) ),2)
					                        ELSE 0.00 END ) )
			                        else 0.00 end AS TotalDiscounts,
		                        documentsbodys.creationuserid as creationuserid
	                        FROM documentsbodys
	                        LEFT JOIN
		                        documentsheaders 
                                ON documentsheaders.number = documentsbodys.number AND
			                        documentsheaders.SerieId = documentsbodys.SerieId AND
			                        documentsheaders.DocumentTypeId = documentsbodys.DocumentTypeId
	                        LEFT JOIN 
		                        xconfigdocumentstypes 
                                on xconfigdocumentstypes.id = documentsbodys.DocumentTypeId
	                        WHERE xconfigdocumentstypes.documenttype = 0 and date(documentsheaders.Creationdate) = date(@sessiondate)
	                        ) AS tabx
                            left join users on users.Id = tabx.creationuserid 
                            ,
                            (
		                        SELECT 
		                        ROUND(
			                        SUM(
				                        CASE
					                        WHEN Sales = 1 THEN TotalAmount
					                        ELSE 0 END
				                        ), 
			                        2) AS total_paid
		                        FROM 
			                        (SELECT 
				                        1 AS Sales,
				                        CASE
					                        WHEN dh.cashierflow = 1 THEN db.TotalAmount
					                        WHEN dh.cashierflow = 2 THEN (- 1) * db.TotalAmount
					                        ELSE 0.00
					                        END AS TotalAmount
			                        FROM
				                        documentsbodys AS db
			                        INNER JOIN documentsheaders AS dh ON dh.guid = db.DocumentGuid
			                        INNER JOIN xconfigdocumentstypes ON xconfigdocumentstypes.id = db.DocumentTypeId
			                        WHERE
				                        xconfigdocumentstypes.documenttype = 0
				                        AND DATE(dh.Creationdate) = DATE(@sessiondate) 
			                        UNION ALL 
				                        SELECT 
					                        0 AS tmpSales,
					                        TotalAmount
				                        FROM
					                        tmpdocumentstables
				                        LEFT JOIN xconfigsalezonesareaobjects ON xconfigsalezonesareaobjects.id = tmpdocumentstables.SaleZoneAreaObjectId
				                        ) as tmpSalestable
                            ) as totals
	                        group by tabx.creationuserid
                        ;"
            };
        }

        /// <summary>
        /// Rebuilds both lists on every call, discarding earlier results. A null or empty table
        /// yields empty lists, not null.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            _values = new List<DaySalesmanTransactionData>();
            _widgetValues = new List<Dictionary<string, object>>();
            if (data == null || data.Rows.Count == 0)
            {
                return _values;
            }
            // Each row adds one data object and one dictionary in the same order, so index i in
            // Values and WidgetValues refers to the same user.
            for (int i = 0; i < data.Rows.Count; i++)
            {
                var row = data.Rows[i];
                var value = new DaySalesmanTransactionData();

                // Null columns are skipped and the field keeps its default. Field<T> unboxes
                // without converting, so each column must arrive as the exact type written here or
                // the cast throws.
                if (!row.IsNull("creationUserId"))
                {
                    value.creationUserId = row.Field<int>("creationUserId");
                }
                if (!row.IsNull("user_name"))
                {
                    value.user_name = row.Field<string>("user_name");
                }
                if (!row.IsNull("total_sales"))
                {
                    value.total_sales = row.Field<decimal>("total_sales");
                }
                if (!row.IsNull("total_taxes"))
                {
                    value.total_taxes = row.Field<decimal>("total_taxes");
                }
                if (!row.IsNull("total_netamount"))
                {
                    value.total_netamount = row.Field<decimal>("total_netamount");
                }
                if (!row.IsNull("total_discounts"))
                {
                    value.total_discounts = row.Field<decimal>("total_discounts");
                }
                if (!row.IsNull("total_items"))
                {
                    value.total_items = row.Field<decimal>("total_items");
                }
                if (!row.IsNull("total_paid"))
                {
                    value.total_paid = row.Field<decimal>("total_paid");
                }
                // The zero check prevents a decimal DivideByZeroException. The result is the
                // user's share of the day's paid total: total_sales 150 against total_paid 600
                // gives 0.25. Net returns make it negative.
                if (!row.IsNull("total_sales") && !row.IsNull("total_paid") && value.total_paid != 0)
                {
                    value.sales_ratio = Convert.ToDouble(value.total_sales / value.total_paid);
                }

                // This dictionary form is what the widget exposes as Values.
                _widgetValues.Add(value.ToDictionary());

                _values.Add(value);
            }
            return _values;
        }

        /// <summary>
        /// Replaces only the typed list. The cast throws unless values is a
        /// List&lt;DaySalesmanTransactionData&gt;, and WidgetValues keeps its earlier contents.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<DaySalesmanTransactionData>)values;
        }
    }
}

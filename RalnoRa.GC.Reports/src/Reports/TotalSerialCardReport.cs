/*
 * Totals document lines per discount series between two dates, giving sales amount, cost, profit
 * and two margin percentages per series. A document line joins a series when its
 * SaleZoneAreaObjectId lies between StartSerie and EndSerie. SetupParams creates the tax choice
 * and the date range; changing the tax choice updates _withTaxes through the SelectionChanged
 * handler, and GetQuery reads that flag when it builds the SQL text. Refresh writes the dates into
 * the placeholders, runs the query, and GetValuesFromDataTable computes profit and margins from
 * the summed columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Business;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    using Utils = RalnoRa.Utils;
    /// <summary>
    /// One row per series; the attributes on its properties supply the localized headers and cell
    /// templates from which GetColumns builds the grid columns.
    /// </summary>
    [ClassTranslation(45833)]
    public class TotalSerialCardData
    {
        [DisplayNameLocalized(32218)]
        public int IdSerie { get; set; }
        [DisplayNameLocalized(5001)]
        public string Description { get; set; }
        [DisplayNameLocalized(40074), AmountCellTemplate]
        public decimal TotalAmount { get; set; }
        [DisplayNameLocalized(35300), AmountCellTemplate]
        public decimal TotalCust { get; set; }
        /// <summary>
        /// This value is not read from the query; GetValuesFromDataTable computes it as the untaxed
        /// total minus TotalCust.
        /// </summary>
        [DisplayNameLocalized(35301), AmountCellTemplate]
        public decimal Totalprofit { get; set; }
        /// <summary>
        /// Profit as a percentage of cost; it stays 0 when TotalCust is 0.
        /// </summary>
        [DisplayNameLocalized(35263), PercentageCellTemplate, ColumnWidth(80)]
        public decimal CostMargin { get; set; }
        /// <summary>
        /// Profit as a percentage of TotalAmount; it stays 0 when TotalAmount is 0.
        /// </summary>
        [DisplayNameLocalized(35264), PercentageCellTemplate, ColumnWidth(80)]
        public decimal SalesMargin { get; set; }
    }

    [ClassTranslation(45833)]
    [ReportDataType(typeof(TotalSerialCardData))]
    public class TotalSerialCard : ReportBase

    {
        #region Fields
        private ObservableCollection<Column> _columns;
        private List<TotalSerialCardData> _values = new List<TotalSerialCardData>();
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameterList<int> _taxes;
        /// <summary>
        /// Starts false, which matches the default _taxes value of 0; only
        /// taxesTypeSelectionChanged changes it.
        /// </summary>
        private bool _withTaxes;
        #endregion

        public TotalSerialCard()
        {
            SetupParams();
            _columns = Utils.Extensions.GetColumns(typeof(TotalSerialCardData));
        }
        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

        #region Methods
        private void SetupParams()
        {
            // Key 1 turns taxes on and key 0 turns them off.
            _taxes = new ReportParameterList<int>
            {
                Name = "TaxIncluded",
                Description = "",
                Caption = Language.Translate(32978),
                ParamHolder = "@widthTaxes",
                Value = 0,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>()
                {
                    new KeyValuePair<int, string>(1, Language.Translate(32986)),
                    new KeyValuePair<int, string>(0, Language.Translate(32987))
                }
            };
            // Without this subscription, _withTaxes would stay false and GetQuery would always
            // build the untaxed amount.
            _taxes.SelectionChanged += taxesTypeSelectionChanged;

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32988))
            {
                Parameters = new List<ReportParameter>()
                {
                    _taxes
                }
            });

            // The default range runs from two months before today to today.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                ParamHolder = "@p_initialDate",
                Value = Date.Today.AddMonths(-2),
                Dynamic = false
            };

            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                ParamHolder = "@p_finalDate",
                Value = Date.Today,
                Dynamic = false
            };


            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>()
                {
                    _initialDate,
                    _finalDate
                }
            });




        }
        private void taxesTypeSelectionChanged(object sender, EventArgs e)
        {
            _withTaxes = _taxes.Value == 1;

        }
        #endregion
        public override string Name => Language.Translate(45833);
        public override IList Values { get { return _values; } }


        public override void Refresh()
        {
            // Both dates are sent as yyyy-MM-dd text, and the WHERE applies DATE(CloseDate)
            // BETWEEN them, so both end days are included.
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");


            var data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);

            if (data != null)
            {

                _values = (List<TotalSerialCardData>)GetValuesFromDataTable(data);

            }

            // ReportRefreshed is raised even when no table was returned and _values kept its
            // earlier rows.
            if (ReportRefreshed != null)
            {
                ReportRefreshed(this, EventArgs.Empty);
            }
        }
        public override Type ValuesType { get { return typeof(TotalSerialCardData); } }

        #region Abstract Implements 
        public override ReportQuery GetQuery()

        {
            // The currency's decimal places set how the discount share is rounded in the SQL.
            int decimals = GlobalVars.GlobalCurrency.DecimalPlaces;
            // Gives the line value without taxes: the net amount plus PaymentDivisionDiscount
            // percent of TotalIncome, times the rate. For example, a net amount of 100, income of
            // 100, a discount of 5 and a rate of 1 give 1 * (100 + round(5, 2)) = 105.
            string totalWithoutTaxes = $" (DocBodys.CurrencyRate * (DocBodys.TotalNetAmount + round(DocBodys.TotalIncome * DocBodys.PaymentDivisionDiscount / 100, {decimals}))) ";
            // With taxes it uses TotalAmount and Total instead. Without taxes it is the same text
            // as totalWithoutTaxes, so TotalAmount and TotalWithoutTaxes come out equal.
            string totalWithTaxes = _withTaxes
                 ? $" (DocBodys.CurrencyRate * (DocBodys.TotalAmount + round(DocBodys.Total * DocBodys.PaymentDivisionDiscount / 100, {decimals}))) "
                 : totalWithoutTaxes;
            // The flag chooses average cost or last cost; both are multiplied by the line's
            // CurrencyRate.
            string totalCost = FlagSettingsManager.HasFlag(AdvancedFlags.SalesMarginondocuments)
                ? $"DocBodys.CurrencyRate * DocBodys.AverageCostPrice"
                : $"DocBodys.CurrencyRate * DocBodys.LastCostPrice";
            // This expression applies to lines with a parent whose item has TaxOverProfit = 1. It
            // takes half the cost and, when taxes are included, grosses it up by the line's tax
            // rate. For example, a cost of 10 with 21% tax gives 5 * 1.21 = 6.05; totalCost already
            // holds the CurrencyRate.
            string mainTotalCost = _withTaxes
                ? $" round(({totalCost} /2) * (1 + DocBodys.TaxValue / 100),{decimals}) "
                : $" ({totalCost}/2) ";

            // CashierFlow 1 lines add and CashierFlow 2 lines are negated, so the two kinds offset
            // each other inside each series sum. TotalWithoutTaxes has no matching property; it is
            // only used to compute profit. Grouping is by series Id, so a line whose value falls
            // in two overlapping ranges counts in both.
            ReportQuery query = new ReportQuery
            {
                Sql = @"SELECT 
                       seriesdiscount.Id AS IdSerie,
                       seriesdiscount.Name AS Description,
                      sum(case
                            when DocType.CashierFlow = 1 then " + totalWithTaxes + @"
                            when DocType.CashierFlow = 2 then -1 * " + totalWithTaxes + @"
                            else 0.000
                        end) AS TotalAmount,
                       sum(case
                            when DocType.CashierFlow = 1 and it.TaxOverProfit <> 1 and (DocBodys.ItemType = 15 || DocBodys.ParentGuid = '00000000-0000-0000-0000-000000000000') then " + totalCost + @" * DocBodys.Quantity
                            when DocType.CashierFlow = 1 and it.TaxOverProfit = 1 and DocBodys.ParentGuid <> '00000000-0000-0000-0000-000000000000' then " + mainTotalCost + @" * DocBodys.Quantity
                            when DocType.CashierFlow = 2 and it.TaxOverProfit <> 1 and (DocBodys.ItemType = 15 || DocBodys.ParentGuid = '00000000-0000-0000-0000-000000000000') then " + totalCost + @" * -DocBodys.Quantity
                            when DocType.CashierFlow = 2 and it.TaxOverProfit = 1 and DocBodys.ParentGuid <> '00000000-0000-0000-0000-000000000000' then " + mainTotalCost + @" * -DocBodys.Quantity
                            else 0.000
                        end) as TotalCust,
                       sum(case
                            when DocType.CashierFlow = 1 then " + totalWithoutTaxes + @"
                            when DocType.CashierFlow = 2 then -1 * " + totalWithoutTaxes + @"
                            else 0.000
                          end) AS TotalWithoutTaxes
                       FROM 
                       documentsbodys DocBodys
                       INNER JOIN seriesdiscount  ON DocBodys.SaleZoneAreaObjectId 
	                   BETWEEN seriesdiscount.StartSerie AND seriesdiscount.EndSerie
                       INNER JOIN items it ON DocBodys.ItemKeyId = it.KeyId
                        INNER JOIN xconfigdocumentstypes DocType ON DocType.Id=DocBodys.DocumentTypeId
                           " + ReportQuery.WHERE_CLAUSE + @"
                        GROUP BY seriesdiscount.Id;",
                WhereClause =
                   "WHERE " + " DocType.CashierFlow <> 0" + " AND" + " DocType.DocumentType = 0 " + " AND DocBodys.DocumentTypeId != 51 " + @" AND DATE(DocBodys.CloseDate) BETWEEN " + _initialDate.ParamHolder + " AND " + _finalDate.ParamHolder,
                DataTableName = "TotalSerialCardReport"
            };

            return query;
        }

        public override ObservableCollection<Column> Columns => _columns;

        /// <summary>
        /// Builds each row from the named columns, then derives profit and margins. For example, an
        /// untaxed total of 120 and a cost of 80 give a profit of 40 and a CostMargin of 50; with
        /// taxes off TotalAmount is also 120, so SalesMargin is 33.33...
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<TotalSerialCardData> valuesList = new List<TotalSerialCardData>(dataTable.Rows.Count);
            decimal totalWithoutTaxes = default(decimal);
            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow row = dataTable.Rows[i];
                    TotalSerialCardData t = new TotalSerialCardData();

                    if (!row.IsNull("IdSerie")) t.IdSerie = Convert.ToInt32(row["IdSerie"]);
                    if (!row.IsNull("Description")) t.Description = row["Description"].ToString();
                    if (!row.IsNull("TotalAmount")) t.TotalAmount = Convert.ToDecimal(row["TotalAmount"]);
                    if (!row.IsNull("TotalCust")) t.TotalCust = Convert.ToDecimal(row["TotalCust"]);
                    if (!row.IsNull("TotalWithoutTaxes")) totalWithoutTaxes = Convert.ToDecimal(row["TotalWithoutTaxes"]);
                    t.Totalprofit = (totalWithoutTaxes - t.TotalCust);
                    // The zero checks leave a margin at 0 instead of letting decimal division
                    // throw DivideByZeroException.
                    if (t.TotalCust != 0) t.CostMargin = t.Totalprofit / t.TotalCust * 100;
                    if (t.TotalAmount != 0) t.SalesMargin = t.Totalprofit / t.TotalAmount * 100;

                    valuesList.Add(t);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and then rethrown, so the caller gets no partial list.
                Log.Write(ex);
                throw ex;
            }

            return valuesList;
        }

        /// <summary>
        /// Replaces the rows without running a query; the cast throws if the list is not a
        /// List&lt;TotalSerialCardData&gt;.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<TotalSerialCardData>)values;
        }
        #endregion
    }
}

/*
 * Lists entities of type 0 whose recorded last purchase falls before a chosen date, whose signed
 * purchase total is above a minimum, and whose share of all income is above a minimum percentage.
 * The constructor registers three parameters in two groups and builds the grid columns once from
 * CustomerReturnRateData. Refresh turns the date into text, runs the SQL from GetQuery through
 * ReportDataProvider together with ParameterGroups, and maps the returned table into rows with
 * GetValuesFromDataTable. The resulting list sits in _values and is replaced by each successful
 * refresh or by SetValues.
 */
namespace RalnoRa.GC.Reports.Model
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using RalnoRa.Framework;
    using RalnoRa.GC.Reports.Data;
    using RalnoRa.Utils;
    using RalnoRa.Utils.Localization;

    [ClassTranslation(43119)]
    public class CustomerReturnRateReport : ReportBase
    {
        /// <summary>
        /// Starts empty so Values returns a list before the first refresh; Refresh and SetValues
        /// replace the whole list rather than editing it.
        /// </summary>
        private IList<CustomerReturnRateData> _values = new List<CustomerReturnRateData>();
        private ObservableCollection<Column> _columns;

        /// <summary>
        /// Each parameter's ParamHolder name is pasted into the filter text built by GetQuery, so a
        /// renamed holder must be changed in both places.
        /// </summary>
        private ReportParameter<DateTime> _dateLimit;
        private ReportParameter<decimal> _minPurchasedAmount;
        private ReportParameter<decimal> _minTotalIncomePercent;
        private ReportParameterGroup _datesParamGroup;
        private ReportParameterGroup _amountParamGroup;

        public CustomerReturnRateReport()
        {
            this.SetupParams();
            _columns = typeof(CustomerReturnRateData).GetColumns();
        }

        private void SetupParams()
        {
            // Defaults to the first day of the current year, so the report first lists entities
            // with no purchase so far this year.
            _dateLimit = new ReportParameter<DateTime>
            {
                Name = "NoSalesDate",
                Description = Language.Translate(43121),
                Caption = Language.Translate(43122),
                ParamHolder = "@noSalesDate",
                Value = (DateTime)new RalnoRa.Framework.Date(RalnoRa.Framework.Date.Today.Year, 1, 1),
                Dynamic = false,
                ShowOnWidget = true
            };

            // Default 0 keeps every entity whose signed total is above zero.
            _minPurchasedAmount = new ReportParameter<decimal>
            {
                Name = "MinPurchasedAmount",
                Description = Language.Translate(43123),
                Caption = Language.Translate(43123) + ":",
                ParamHolder = "@minPurchasedAmount",
                Value = 0m,
                Dynamic = false,
                ShowOnWidget = true
            };

            // The value is a percentage, compared with PercentOfIncome, which the SQL already
            // multiplies by 100; 0.50 means half of one percent of all income, not half of it.
            _minTotalIncomePercent = new ReportParameter<decimal>
            {
                Name = "MinTotalIncomePercent",
                Description = Language.Translate(43124),
                Caption = Language.Translate(43124) + ":",
                ParamHolder = "@minTotalIncomePercent",
                Value = 0.50m,
                Dynamic = false,
                ShowOnWidget = true
            };

            _datesParamGroup = new ReportParameterGroup("DatesParameterGroup");
            _datesParamGroup.Parameters = new List<ReportParameter>();
            _datesParamGroup.Parameters.Add(_dateLimit);

            _amountParamGroup = new ReportParameterGroup("AmountParameterGroup");
            _amountParamGroup.Parameters = new List<ReportParameter>();
            _amountParamGroup.Parameters.Add(_minPurchasedAmount);
            _amountParamGroup.Parameters.Add(_minTotalIncomePercent);

            this.ParameterGroups.Add(_datesParamGroup);
            this.ParameterGroups.Add(_amountParamGroup);
        }

        public override string Name
        {
            get
            {
                return Language.Translate(43119);
            }
        }

        public override IList Values
        {
            get
            {
                return (IList)_values;
            }
        }

        public override Type ValuesType
        {
            get
            {
                return typeof(CustomerReturnRateData);
            }
        }

        public override ObservableCollection<Column> Columns
        {
            get
            {
                return _columns;
            }

        }

        /// <summary>
        /// Three derived tables are joined: view0 is one row with the signed total of all
        /// documents, view1 the signed total per EntityKeyId, and view2 the entity rows. Joining
        /// view0 to view1 on true gives every row the same AbsoluteTotal, so PercentOfIncome =
        /// Total / AbsoluteTotal * 100; for example 250 out of 10000 gives 2.5. Each document total
        /// is rounded to two places, added when cashierflow is 1, subtracted when it is 2 and
        /// counted as 0.00 otherwise.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // The filter puts PercentOfIncome under HAVING because it is a select-list alias,
            // while EntityType, LastPurchase and Total are tested in WHERE; Date() on both sides
            // compares only the date part.
            var query = new ReportQuery
            {
                Sql = @"
                        Select 
	                        KeyId,
                            Name,
                            Total,
                            LastPurchase
                            ,(Total / AbsoluteTotal) * 100  as PercentOfIncome
                        From
	                        (
		                        (
			                        Select 
				                        Sum(CASE 
                                             WHEN Doctype.cashierflow = 1 THEN( Round(total, 2) ) 
                                             WHEN Doctype.cashierflow = 2 THEN( ( -1 ) * ( Round(total, 
                                                                                           2) ) ) 
                                             ELSE 0.00 
                                           END) AS AbsoluteTotal 
			                        from documentsheaders
				                        Left join xconfigdocumentstypes as DocType
					                        On DocType.Id = DocumentTypeId
		                        ) as view0
                                left join
		                        (
			                        Select 
				                        EntityKeyId,
                                        Sum(CASE 
                                             WHEN Doctype.cashierflow = 1 THEN( Round(total, 2) ) 
                                             WHEN Doctype.cashierflow = 2 THEN( ( -1 ) * ( Round(total, 
                                                                                           2) ) ) 
                                             ELSE 0.00 
                                           END) AS Total 
			                        from documentsheaders
				                        Left join xconfigdocumentstypes as DocType
					                        On DocType.Id = DocumentTypeId
			                        group by EntityKeyId
		                        ) as view1
                                On true
                                left join
		                        (
			                        Select *
                                    from entities
                                ) as view2
                                On view1.EntityKeyId = view2.keyId
                            )
                    " + ReportQuery.WHERE_CLAUSE + " ;",
                WhereClause = @"where 
                                    EntityType =  0 
                                    and Date(LastPurchase) < Date(" + _dateLimit.ParamHolder + @")
                                    and Total > " + _minPurchasedAmount.ParamHolder + @"
                                Having 
                                    PercentOfIncome > " + _minTotalIncomePercent.ParamHolder + @" ",
                DataTableName = "Entities"
            };

            return query;
        }

        public override IList GetValuesFromDataTable(DataTable data)
        {
            var ret = new List<CustomerReturnRateData>();
            // Any conversion failure ends the loop and is passed on to the caller.
            try
            {
                // Cells are read by position in the SELECT order KeyId, Name, Total, LastPurchase,
                // PercentOfIncome, with Total going to TotalAmount and PercentOfIncome to
                // PercentOfTotalIncome. A null cell leaves the property at its default, and the
                // string casts require text columns.
                for (var i = 0; i < data.Rows.Count; i++)
                {
                    var row = data.Rows[i];
                    var item = new CustomerReturnRateData();
                    if (!row.IsNull(0)) item.KeyId = (string)row[0];
                    if (!row.IsNull(1)) item.Name = (string)row[1];
                    if (!row.IsNull(2)) item.TotalAmount = Convert.ToDecimal(row[2]);
                    if (!row.IsNull(3)) item.LastPurchase = Convert.ToDateTime(row[3]);
                    if (!row.IsNull(4)) item.PercentOfTotalIncome = Convert.ToDecimal(row[4]);
                    ret.Add(item);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return ret;
        }

        public override void Refresh()
        {
            try
            {
                // Only the date gets a ParamValue here, formatted yyyy-MM-dd for the Date()
                // comparison in the SQL.
                _dateLimit.ParamValue = _dateLimit.Value.ToString("yyyy-MM-dd");

                var dt = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
                // A null table leaves the previous rows in place.
                if (dt != null)
                    _values = (List<CustomerReturnRateData>)GetValuesFromDataTable(dt);

                if (ReportRefreshed != null)
                    ReportRefreshed(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // Any failure while converting, querying or mapping lands here: it is logged, the
                // old rows stay and ReportRefreshed is not raised.
                Log.Write(ex);
            }
        }

        public override void SetValues(IList values)
        {
            // The cast requires a List<CustomerReturnRateData>; any other IList type throws
            // InvalidCastException.
            this._values = (List<CustomerReturnRateData>)values;
        }
    }
}

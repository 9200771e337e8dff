/*
 * Builds a monthly report of average spending per person: it queries document headers per year and
 * month, sums a signed head count and a signed total, and divides them for each row. SetupParams
 * creates the tax, totals-mode, year and date-range parameters, and wires two handlers that keep
 * the date range and its visibility in step with the chosen mode and year. Refresh runs GetQuery
 * through the report data provider and turns the returned table into AverageConsumptionByHeadData
 * items through GetValuesFromDataTable. The items are stored in _values, which Values, SetValues
 * and Refresh share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using System.Dynamic;
using System.Collections.ObjectModel;
using RalnoRa.Framework;
using Localization = RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(31206)]
    [ReportDataType(typeof(AverageConsumptionByHeadData))]
    public class AverageConsumptionByHeadReport : ReportBase
    {
        /// <summary>
        /// Starts as an empty list, so Values returns a list and not null before the first Refresh
        /// or SetValues.
        /// </summary>
        private List<AverageConsumptionByHeadData> _values = new List<AverageConsumptionByHeadData>();
        private ObservableCollection<Column> _columns;
        private ReportParameterList<Int32> _Taxes;
        /// <summary>
        /// Mode selector: 2 is whole-year mode driven by _AnualTotals, and any other value, such as
        /// 3, is free date-range mode; see totalsTypeSelectionChanged.
        /// </summary>
        private ReportParameterList<Int32> _Totals;
        private ReportParameterList<Int32> _AnualTotals;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;

        public AverageConsumptionByHeadReport()
            : base()
        {
            // The parameter fields are created here, so this must run before anything reads them.
            SetupParams();
            // Columns are derived from the row type AverageConsumptionByHeadData, not from the
            // query text.
            _columns = Extensions.GetColumns(typeof(Model.AverageConsumptionByHeadData));
        }

        private void SetupParams()
        {

            // Value 1 makes GetQuery sum dh.total, and value 0 makes it sum dh.totalnetamount.
            _Taxes = new ReportParameterList<Int32>
            {
                Name = "TaxIncluded",
                Description = "",
                Caption = Localization.Language.Translate(32978),
                ParamHolder = "@widthTaxes",
                Value = 1,
                Dynamic = false,
                ValueList = new List<KeyValuePair<Int32, String>>
                {
                    new KeyValuePair<Int32, String>(1, Localization.Language.Translate(32986)),
                    new KeyValuePair<Int32, String>(0, Localization.Language.Translate(32987))
                }
            };

            _Totals = new ReportParameterList<Int32>
            {
                Name = "Totais",
                Description = "",
                Caption = Localization.Language.Translate(32979),
                ParamHolder = "@totals",
                Value = 2,
                Dynamic = false,
                ValueList = new List<KeyValuePair<Int32, String>>
                {
                    new KeyValuePair<Int32, String>(2, Localization.Language.Translate(32981)),
                    new KeyValuePair<Int32, String>(3, Localization.Language.Translate(32982))
                }
            };
            _Totals.SelectionChanged += new EventHandler<EventArgs>(totalsTypeSelectionChanged);

            _AnualTotals = new ReportParameterList<Int32>
            {
                Name = "AnualTotals",
                Description = "",
                Caption = Localization.Language.Translate(32985),
                ParamHolder = "@monthlytotals",
                Value = DateTime.Now.Year,
                Dynamic = false,
                ValueList = populateLastXYears(10)
            };
            _AnualTotals.SelectionChanged += new EventHandler<EventArgs>(anualTotalsTypeSelectionChanged);

            ParameterGroups.Add(new ReportParameterGroup(Localization.Language.Translate(32988))
            {
                Parameters = new List<ReportParameter>(2) { _Taxes, _Totals }
            });

            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Localization.Language.Translate(32989),
                Caption = Localization.Language.Translate(32970),
                Value = new DateTime(DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                IsVisible = false,
                Dynamic = false,
                ShowOnWidget = true,
                IsVisibleOnWidget = true
            };

            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Localization.Language.Translate(32990),
                Caption = Localization.Language.Translate(32971),
                Value = new DateTime(DateTime.Now.Year, 12, 31),
                ParamHolder = "@finalDate",
                IsVisible = false,
                Dynamic = false,
                ShowOnWidget = true,
                IsVisibleOnWidget = true
            };

            ParameterGroups.Add(new ReportParameterGroup(Localization.Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(2) { _initialDate, _finalDate, _AnualTotals }
            });

            // Called directly with null arguments so the date parameters match the default year
            // from the start; it must come after both date parameters are created, or it would
            // dereference null fields.
            anualTotalsTypeSelectionChanged(null, null);
        }

        private void anualTotalsTypeSelectionChanged(object sender, EventArgs e)
        {
            // Choosing a year such as 2021 fixes the range to 2021-01-01 through 2021-12-31; the
            // handler ignores sender and e, which is why null is accepted.
            _initialDate.Value = new DateTime(_AnualTotals.Value, 1, 1);
            _finalDate.Value = new DateTime(_AnualTotals.Value, 12, 31);
        }
        private void totalsTypeSelectionChanged(object sender, EventArgs e)
        {
            // In whole-year mode the dates are hidden and derived from the chosen year; otherwise
            // the date pickers are shown and reset to the current calendar year, and the year
            // picker is hidden.
            if(_Totals.Value == 2)
            {
                _AnualTotals.IsVisible = true;
                _initialDate.IsVisible = false;
                _finalDate.IsVisible = false;
                _initialDate.Value = new DateTime(_AnualTotals.Value, 1, 1);
                _finalDate.Value = new DateTime(_AnualTotals.Value, 12, 31);
            }
            else
            {
                _AnualTotals.IsVisible = false;
                _initialDate.IsVisible = true;
                _finalDate.IsVisible = true;
                _initialDate.Value = new DateTime(DateTime.Now.Year, 1, 1);
                _finalDate.Value = new DateTime(DateTime.Now.Year, 12, 31);
            }
        }

        

        public List<KeyValuePair<Int32, String>> populateLastXYears(Int32 years)
        {
            List<KeyValuePair<Int32, String>> result = new List<KeyValuePair<Int32, String>>();
            // The bound is inclusive, so the list holds years + 1 entries, each keyed by the year
            // number with the same number as its label.
            for (Int32 i = 0; i <= years; i++)
            {
                result.Add(new KeyValuePair<Int32, String>(DateTime.Now.Year - i, (DateTime.Now.Year - i).ToString()));
            }
            return result;
        }
          
        public override string Name
        {
            get
            {
                return Localization.Language.Translate(31206);
            }
        }

        public override IList Values
        {
            get
            {
                return _values;
            }
        }
        public override void Refresh()
        {
            // ParameterGroups goes along with the query; it carries the parameters whose
            // ParamHolder names appear in the SQL.
            DataTable datatable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);

            // On a null table _values keeps its previous contents, yet ReportRefreshed still
            // fires.
            if (datatable != null)
            {
                _values = GetValuesFromDataTable(datatable) as List<AverageConsumptionByHeadData>;
            }

            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        public override Type ValuesType
        {
            get { return typeof(AverageConsumptionByHeadData); }
        }

        public override ReportQuery GetQuery()
        {
            // Only one of two fixed column names is ever spliced into the SQL, chosen by the tax
            // parameter.
            String totalValue = _Taxes.Value == 1 ? "total" : "totalnetamount";

            // Each document adds or subtracts according to its type's CashierFlow: 1 adds, 2
            // subtracts, and any other value contributes zero, while a NumberPersons of 0 counts
            // as one person. For example, a flow-1 document of 40 for 2 people and a flow-2
            // document of 10 with 0 people give Peoples 1 and Total 30. Only types with
            // DocumentType 0 are kept, and only the date part of CreationDate is compared to the
            // bounds.
            return new ReportQuery
            {
                Sql = @"SELECT 
                        YEAR(dh.CreationDate) AS Year,
                        MONTH(dh.CreationDate) AS Month,
                        SUM(CASE
                            WHEN Doctype.CashierFlow = 1 THEN CASE WHEN NumberPersons = 0 THEN 1 ELSE dh.NumberPersons END
                            WHEN Doctype.CashierFlow = 2 THEN - CASE WHEN NumberPersons = 0 THEN 1 ELSE dh.NumberPersons END
                            ELSE 0
                        END) AS Peoples,
                        SUM(CASE
                            WHEN Doctype.CashierFlow = 1 THEN dh." + totalValue + @"
                            WHEN Doctype.CashierFlow = 2 THEN - dh." + totalValue + @"
                            ELSE 0.00
                        END) AS Total
                    FROM
                        DocumentsHeaders AS dh
                            LEFT JOIN
                        XConfigDocumentsTypes AS DocType ON DocType.Id = dh.DocumentTypeId
                    WHERE
                        Date(dh.CreationDate) Between " + _initialDate.ParamHolder + " and " + _finalDate.ParamHolder + @"
                        and docType.DocumentType=0
                    GROUP BY YEAR(dh.CreationDate) , MONTH(dh.CreationDate); ",
                DataTableName = "AverageConsumptionByHeadReport"
            };
        }

        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }
        
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // Capacity is preset to the row count, since each row yields exactly one item.
            List<AverageConsumptionByHeadData> items = new List<AverageConsumptionByHeadData>(dataTable.Rows.Count);

            try
            {
                for (int i = 0; i < dataTable.Rows.Count; ++i)
                {
                    DataRow dr = dataTable.Rows[i];

                    AverageConsumptionByHeadData data = new AverageConsumptionByHeadData();

                    // The casts require MySQL to return YEAR/MONTH as Int32 and both SUMs as
                    // Decimal; a cast that throws ends the loop and is passed on to the caller.
                    if (!dr.IsNull(0))
                    {
                        data.Year = (Int32)dr[0];
                    }
                    if (!dr.IsNull(1))
                    {
                        data.Month = (Int32)dr[1];
                    }
                    if (!dr.IsNull(2))
                    {
                        data.People = (Decimal)dr[2];
                    }
                    if (!dr.IsNull(3))
                    {
                        data.Total = (Decimal)dr[3];
                    }
                    // With People 60 and Total 1500, Average is 25; a zero head count leaves
                    // Average unassigned. Because flow-2 documents subtract, People and so Average
                    // can come out negative.
                    if (data.People != 0)
                    {
                        data.Average = data.Total / data.People;
                    }
                    items.Add(data);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return items;
        }

        public override void SetValues(IList values)
        {
            // A direct cast, so any IList other than a List<AverageConsumptionByHeadData> throws
            // InvalidCastException.
            _values = (List<AverageConsumptionByHeadData>)values;
        }
        public override String ReportGuid => "51697C05-4043-4874-92A5-FCFCB285FDB4";

    }
}

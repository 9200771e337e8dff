/*
 * Builds a report of monthly unit sales per customer over a chosen span of years. It also builds
 * header rows that total monthly net amount and quantity over all customers. The constructor sets
 * up the two year parameters that fill the SQL placeholders. Refresh runs the query from GetQuery
 * and hands the table to GetValuesFromDataTable, which fills the customer rows in _values and, as
 * a side effect, rebuilds the two header dictionaries. GetGenericReport packs those dictionaries
 * and _values into a printable report, so its summaries are current only after a Refresh or
 * another GetValuesFromDataTable call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Utils.Printing;

namespace RalnoRa.GC.Reports.Model
{
    using Utils = RalnoRa.Utils;
    [ReportDataType(typeof(UnitSalesByCustomerData))]
    [RalnoRa.Utils.ClassTranslation(32969)]
    public class UnitSalesByCustomerReport : ReportBase
    {
        #region Campos

        private ObservableCollection<Column> _columns;
        private ObservableCollection<DetailDescriptor> _bindingDetailDescriptor;
        /// <summary>
        /// Holds the customer rows shown and printed. Refresh replaces the whole list, but only
        /// when the query returns a table, and SetValues replaces it too; no code here edits the
        /// list in place.
        /// </summary>
        private List<UnitSalesByCustomerData> _values = new List<UnitSalesByCustomerData>();
        /// <summary>
        /// Holds the start and end of the year range. Their ParamHolder names match the SQL
        /// placeholders, and their Value fields also size the per-year dictionaries in
        /// GetValuesFromDataTable, so both ends are inclusive.
        /// </summary>
        private ReportParameterList<int> _initialYear;
        private ReportParameterList<int> _finalYear;
        /// <summary>
        /// GetGenericReport replaces this object on every call, so the instance created here is not
        /// used after the first call.
        /// </summary>
        private UnitSalesByCustomerReportHeader _headerParam = new UnitSalesByCustomerReportHeader();
        /// <summary>
        /// Keys are each year's decimal text, the same form that int.ToString and the DataRow year
        /// value produce. Only query rows without a customer key fill it, with signed net amounts
        /// per month, and each GetValuesFromDataTable call replaces it at the start.
        /// </summary>
        private Dictionary<String, YearData> _netAmountList = new Dictionary<string, YearData>();
        /// <summary>
        /// Has the same layout as _netAmountList but holds signed quantities summed over all
        /// customers.
        /// </summary>
        private Dictionary<String, YearData> _quantityList = new Dictionary<string, YearData>();

        #endregion Campos


        #region Constructor
        public UnitSalesByCustomerReport()
        {
            AutoGenerate = true;
            _columns = typeof(UnitSalesByCustomerData).GetColumns(Utils.BrowsableFlagTypes.ReportsGenerator);
            // Turns the customer key column into a link to the customer entity.
            _columns.FirstOrDefault(x => x.FieldName == "EntityKeyId").CellTemplateAttribute = new EntityLinkCellTemplateAttribute(typeof(RalnoRa.Entities.Entity));
            // The start year defaults to two years before the current one, so with the end year at
            // the current year the default range covers three years. Both parameters offer the
            // same five-year list of choices.
            _initialYear = new ReportParameterList<int>
            {
                Name = "InicialDate",
                Description = Language.Translate(43324),
                Caption = Language.Translate(43328),
                Value = DateTime.Now.Year-2,
                ParamHolder = "@p_initialYear",
                Dynamic = false,
                ValueList = GetLastYears()
            };
            _finalYear = new ReportParameterList<int>
            {
                Name = "FinalDate",
                Description = Language.Translate(43330),
                Caption = Language.Translate(43331),
                Value = DateTime.Now.Year,
                ParamHolder = "@p_finalYear",
                Dynamic = false,
                ValueList = GetLastYears()
            };
            // Groups both year parameters. Refresh passes this group list to the data provider
            // when HasParameters reports parameters.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>
                {
                    _initialYear,
                    _finalYear,
                }
            });
            // Sets up one detail grid bound to each row's Data list. It uses the YearData column
            // set instead of the report's own columns.
            _bindingDetailDescriptor = new ObservableCollection<DetailDescriptor>()
            {
                new GridDetailDescriptor("Data", typeof(YearData).GetColumns(), Language.Translate(43332))
                    {ModelType = typeof (YearData), UseGeneratorStyleWithWidth = true},
            };
        }
        #endregion

        /// <summary>
        /// Returns five choices, newest first. For the current year Y the keys are Y, Y-1, Y-2, Y-3
        /// and Y-4, and each label is the year's own digits.
        /// </summary>
        private List<KeyValuePair<int, string>> GetLastYears()
        {
            List<KeyValuePair<int, string>> returnList = new List<KeyValuePair<int, string>>();
            for (int i = 0; i < 5; i++)
            {
                var year = DateTime.Now.Year - i;
                returnList.Add(new KeyValuePair<int, string>(year, year.ToString()));
            }
            return returnList;
        }

        #region Overrides
        public override bool HasGenericReport => true;
        public override string Name => Language.Translate(32969);
        public override IList Values => _values;
        public override Type ValuesType => typeof(UnitSalesByCustomerData);
        public override ObservableCollection<Column> Columns => _columns;

        public override ObservableCollection<DetailDescriptor> BindingDetailDescriptor
        {
            get => _bindingDetailDescriptor;
            // Raises a change notice so bound views pick up the new descriptor set.
            set
            {
                _bindingDetailDescriptor = value;
                this.RaisePropertyChanged("BindingDetailDescriptor");
            }
        }
        #endregion Overrides

        #region Metodos override

        /// <summary>
        /// If the provider returns null, the previous _values and header dictionaries stay as they
        /// were. ReportRefreshed fires either way, so the event alone does not show whether data
        /// changed. An exception from GetValuesFromDataTable leaves this method before the event is
        /// raised.
        /// </summary>
        public override void Refresh()
        {
            DataTable data;

            // Passes the parameter groups only when HasParameters reports any; the other branch
            // sends the query alone.
            if (HasParameters())
            {
                data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            }
            else
            {
                data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());
            }
            if (data != null)
            {
                // This cast holds because GetValuesFromDataTable always returns a
                // List<UnitSalesByCustomerData>.
                _values = (List<UnitSalesByCustomerData>)GetValuesFromDataTable(data);
            }
            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Stacks two grouped MySQL-style queries. The first gives, per customer, one row per year
        /// and month with signed quantity and a null net amount. WITH ROLLUP adds a row per
        /// customer and year with a null month. HAVING drops the per-customer total and the grand
        /// total, whose year is null. The second query has no customer key and gives net amount and
        /// quantity per year and month over all customers, with the same yearly rollup rows.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // Both queries count a line as plus when CheckingAccountFlow is 1, minus when it is 2,
            // and zero otherwise. They keep only the listed item keys and document types other
            // than 'RE'. Lines with no matching document type also drop out, because the WHERE
            // test on a null InvoiceType is not true. Example: one customer with sales in March
            // and May of a year gives three rows: month 3, month 5 and a null-month row with their
            // sum.
            return new ReportQuery
            {
                Sql = @"  SELECT * FROM (
					SELECT 
						bodys.EntityKeyID AS EntityKeyId,
						entities.Name AS EntityDescrption,
						YEAR(CloseDate) AS DateYear,
						MONTH(CloseDate) AS DateMonth,
						null AS TotalNetAmount,
						SUM(CASE
								WHEN DocType.CheckingAccountFlow = 1 THEN Quantity
								WHEN DocType.CheckingAccountFlow = 2 THEN -Quantity
								ELSE 0.0000
						END ) AS Quantity
					FROM
						documentsbodys AS bodys
						LEFT JOIN entities 
								ON Entities.KeyId = EntityKeyId
						left join XConfigDocumentsTypes AS DocType
								ON bodys.DocumentTypeId = DocType.Id
					WHERE
						DocType.InvoiceType <> 'RE'
						AND YEAR(CloseDate) >= @p_initialYear
						AND YEAR(CloseDate) <= @p_finalYear
						AND bodys.ItemKeyId IN
                        (
	                        'XDPOS001',
	                        'XDPOS002',
	                        'XDPOS008',
	                        'XDREST001',
	                        'XDREST002',
	                        'XDREST008',
	                        'XDREST080',
	                        'XDSPA001',
	                        'XDSPA002',
	                        'XDSPA008',
	                        'XDGC000',
	                        'XDGC001',
	                        'XDGC002',
	                        'XDGC003',
	                        'XDGC006',
	                        'XDGC008',
	                        'XDGC200',
	                        'XDGC300',
	                        'XDGC301',
	                        'XDGC310',
	                        'XDGC315',
	                        'XDPOS-001',
	                        'XDPOS-008',
	                        'XDSPA-001',
	                        'XDSPA-008',
	                        'XDREST-001',
	                        'XDREST-008',
	                        'XDDISCO-001',
	                        'XDDISCO-008',
	                        'XDGC-000',
	                        'XDGC-001',
	                        'XDGC-008',
	                        'XDAUTO-001',
	                        'XDAUTO-008',
	                        'XDSAT-008',
	                        'XDGC-007',
	                        'XDGC-009',
	                        'XDPOS-009',
	                        'XDREST-009',
	                        'XDAUTO-009'
                        )

					GROUP BY EntityKeyID , YEAR(CloseDate) , MONTH(CloseDate) 
					WITH ROLLUP
					HAVING DateYear IS NOT NULL

					UNION ALL

					SELECT 
						null AS EntityKeyId,
						null AS EntityDescrption,
						YEAR(CloseDate) AS DateYear,
						MONTH(CloseDate) AS DateMonth,
						SUM(CASE
								WHEN DocType.CheckingAccountFlow = 1 THEN TotalNetAmount
								WHEN DocType.CheckingAccountFlow = 2 THEN - TotalNetAmount
								ELSE 0.0000
						END ) AS TotalNetAmount,
						SUM(CASE
								WHEN DocType.CheckingAccountFlow = 1 THEN Quantity
								WHEN DocType.CheckingAccountFlow = 2 THEN - Quantity
								ELSE 0.0000
						END ) AS Quantity
					FROM
						documentsbodys AS bodys
						left join XConfigDocumentsTypes AS DocType
								ON bodys.DocumentTypeId = DocType.Id
					WHERE
						DocType.InvoiceType <> 'RE'
						AND YEAR(CloseDate) >= @p_initialYear
						AND YEAR(CloseDate) <= @p_finalYear
						AND bodys.ItemKeyId IN
                        (
	                        'XDPOS001',
	                        'XDPOS002',
	                        'XDPOS008',
	                        'XDREST001',
	                        'XDREST002',
	                        'XDREST008',
	                        'XDREST080',
	                        'XDSPA001',
	                        'XDSPA002',
	                        'XDSPA008',
	                        'XDGC000',
	                        'XDGC001',
	                        'XDGC002',
	                        'XDGC003',
	                        'XDGC006',
	                        'XDGC008',
	                        'XDGC200',
	                        'XDGC300',
	                        'XDGC301',
	                        'XDGC310',
	                        'XDGC315',
	                        'XDPOS-001',
	                        'XDPOS-008',
	                        'XDSPA-001',
	                        'XDSPA-008',
	                        'XDREST-001',
	                        'XDREST-008',
	                        'XDDISCO-001',
	                        'XDDISCO-008',
	                        'XDGC-000',
	                        'XDGC-001',
	                        'XDGC-008',
	                        'XDAUTO-001',
	                        'XDAUTO-008',
	                        'XDSAT-008',
	                        'XDGC-007',
	                        'XDGC-009',
	                        'XDPOS-009',
	                        'XDREST-009',
	                        'XDAUTO-009'
                        )

					GROUP BY YEAR(CloseDate) , MONTH(CloseDate) 
					WITH ROLLUP
					HAVING DateYear IS NOT NULL

					) AS View1 ORDER BY CAST(EntityKeyId AS SIGNED), DateYear, DateMonth;
				",
                DataTableName = "documentsbodys"
            };
        }

        /// <summary>
        /// This method rebuilds the header summaries and returns one row per customer, with one
        /// YearData per year in the selected range. Any exception is written to the console and
        /// passed on to the caller.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // Groups the year sets by customer key. The two header dictionaries are replaced here,
            // so one call never mixes in totals from an earlier run.
            List<UnitSalesByCustomerData> list = new List<UnitSalesByCustomerData>();
            var dictionary = new Dictionary<string, Dictionary<string, YearData>>();
            _netAmountList = new Dictionary<string, YearData>();
            _quantityList = new Dictionary<string, YearData>();
            try
            {
                // If the end year is below the start year, the SQL returns no rows, the loop never
                // runs and an empty list comes back.
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    // Null columns keep these defaults. A rollup row with a null month therefore
                    // passes an empty month text, which SetMonthValue writes to Total.
                    string entityKeyId = string.Empty;
                    string dateYear = string.Empty;
                    string dateMonth = string.Empty;
                    decimal quantity = 0;
                    decimal totalNetAmount = 0;

                    DataRow dataRow = dataTable.Rows[i];
                    if (!dataRow.IsNull("EntityKeyId"))
                    {
                        entityKeyId = dataRow["EntityKeyId"].ToString();
                    }
                    if (!dataRow.IsNull("DateYear"))
                    {
                        dateYear = dataRow["DateYear"].ToString();
                    }
                    if (!dataRow.IsNull("DateMonth"))
                    {
                        dateMonth = dataRow["DateMonth"].ToString();
                    }
                    if (!dataRow.IsNull("Quantity"))
                    {
                        quantity = Convert.ToDecimal(dataRow["Quantity"].ToString());
                    }
                    if (!dataRow.IsNull("TotalNetAmount"))
                    {
                        totalNetAmount = Convert.ToDecimal(dataRow["TotalNetAmount"].ToString());
                    }
                    // Rows without a customer key come from the second query and feed only the
                    // header summaries. A customer key stored as empty text would also land here.
                    if (string.IsNullOrEmpty(entityKeyId))
                    {
                        // The first such row fills in every year from start to end. For example, a
                        // start of Y and an end of Y+2 give keys for Y, Y+1 and Y+2, so years with
                        // no sales still appear as zero rows. Later rows skip this step because
                        // the year is already present.
                        if (!_netAmountList.ContainsKey(dateYear))
                        {
                            for (int j = 0; j < (_finalYear.Value - _initialYear.Value + 1); j++)
                            {
                                _netAmountList.Add((_initialYear.Value + j).ToString(), new YearData((_initialYear.Value + j).ToString()));
                            }
                        }
                        if (!_quantityList.ContainsKey(dateYear))
                        {
                            for (int j = 0; j < (_finalYear.Value - _initialYear.Value + 1); j++)
                            {
                                _quantityList.Add((_initialYear.Value + j).ToString(), new YearData((_initialYear.Value + j).ToString()));
                            }
                        }
                        // Each row overwrites rather than adds: a month row sets its month field,
                        // and that year's rollup row sets Total.
                        SetMonthValue(dateMonth, totalNetAmount, _netAmountList[dateYear]);
                        SetMonthValue(dateMonth, quantity, _quantityList[dateYear]);
                    }
                    else
                    {
                        // A customer's first row creates its full year set, so every customer gets
                        // one YearData per year in range. Customer rows carry only quantity; their
                        // net amount is null in the SQL and not used here.
                        if (!dictionary.ContainsKey(entityKeyId))
                        {
                            dictionary.Add(entityKeyId, new Dictionary<string, YearData>());
                            for (int k = 0; k < (_finalYear.Value - _initialYear.Value + 1); k++)
                            {
                                dictionary[entityKeyId].Add((_initialYear.Value + k).ToString(), new YearData((_initialYear.Value + k).ToString()));
                            }
                        }
                        // The indexer throws KeyNotFoundException when the row's year is outside
                        // the pre-filled range or empty. The catch below then passes it on to the
                        // caller.
                        SetMonthValue(dateMonth, quantity, dictionary[entityKeyId][dateYear]);
                    }
                }
                foreach (KeyValuePair<string, Dictionary<string, YearData>> entityKeyValue in dictionary)
                {
                    var dataReportEntityKeyID = new UnitSalesByCustomerData();
                    // Uses the cached customer from GlobalVars when the key is known. Otherwise it
                    // makes a bare Entity that carries only the key, so the row still appears.
                    if (GlobalVars.GlobalDictionaryEntities.ContainsKey(entityKeyValue.Key))
                    {
                        dataReportEntityKeyID.Entity = GlobalVars.GlobalDictionaryEntities[entityKeyValue.Key];
                    }
                    else
                    {
                        dataReportEntityKeyID.Entity = new RalnoRa.Entities.Entity();
                        dataReportEntityKeyID.Entity.KeyId = entityKeyValue.Key;
                    }
                    foreach (KeyValuePair<string, YearData> yearData in entityKeyValue.Value)
                    {
                        dataReportEntityKeyID.Data.Add(yearData.Value);
                    }
                    list.Add(dataReportEntityKeyID);
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                // A bare throw keeps the original stack trace.
                throw;
            }


            return list;
        }

        /// <summary>
        /// Builds the print model from the state left by the last GetValuesFromDataTable call. The
        /// header takes the current year parameters and copies the YearData objects of both header
        /// dictionaries into new lists, and the details reuse _values as they are. If the year
        /// parameters changed after the last refresh, the header bounds and the summaries can
        /// disagree. Before any refresh, both summaries are empty.
        /// </summary>
        public override GenericReport GetGenericReport()
        {
            _headerParam = new UnitSalesByCustomerReportHeader
            {
                InitialYear = _initialYear.Value,
                FinalYear = _finalYear.Value,
                TotalSummary = new List<YearData>(),
                QuantitySummary = new List<YearData>(),
            };
            foreach (KeyValuePair<string, YearData> keyValue in _netAmountList)
            {
                _headerParam.TotalSummary.Add(keyValue.Value);
            }
            foreach (KeyValuePair<string, YearData> keyValue in _quantityList)
            {
                _headerParam.QuantitySummary.Add(keyValue.Value);
            }
            return new GenericReport<UnitSalesByCustomerReportHeader, UnitSalesByCustomerData>
            {
                Details = _values,
                Header = _headerParam
            };
        }

        /// <summary>
        /// Maps the month text "1" to "12" to the matching field and overwrites it. Any other text,
        /// including the empty string used for null months, writes Total. Example: ("3", 5, d) sets
        /// d.March to 5, and ("", 12, d) sets d.Total to 12. Text such as "03" would also go to
        /// Total.
        /// </summary>
        public void SetMonthValue(string month, decimal value, YearData data)
        {
            switch (month)
            {
                case "1":
                    data.January = value;
                    break;
                case "2":
                    data.February = value;
                    break;
                case "3":
                    data.March = value;
                    break;
                case "4":
                    data.April = value;
                    break;
                case "5":
                    data.May = value;
                    break;
                case "6":
                    data.June = value;
                    break;
                case "7":
                    data.July = value;
                    break;
                case "8":
                    data.August = value;
                    break;
                case "9":
                    data.September = value;
                    break;
                case "10":
                    data.October = value;
                    break;
                case "11":
                    data.November = value;
                    break;
                case "12":
                    data.December = value;
                    break;
                default:
                    data.Total = value;
                    break;
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException for any IList that is not a
        /// List&lt;UnitSalesByCustomerData&gt;, such as an array of rows. The header dictionaries
        /// are left unchanged, so GetGenericReport still prints the summaries from the last query.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<UnitSalesByCustomerData>)values;
        }
        public override string ReportGuid { get { return "9F1C8B2C-50B1-482F-BF93-ADC5DA9B4EA5"; } }

        #endregion Metodos override
    }



}

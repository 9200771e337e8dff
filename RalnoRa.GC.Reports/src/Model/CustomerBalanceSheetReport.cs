/*
 * Builds a customer balance sheet showing month, year and cumulative credit and debit totals per
 * customer, with an optional extra row summed from documents whose entity key is 0. SetupParams
 * creates the parameters the user edits: entity type, final-consumer flag, balance type, month,
 * year and zero-balance flag. It also creates four date parameters that are kept apart in
 * _extraParams. Refresh derives those dates from the chosen year and month, then runs GetQuery's
 * SQL through ReportDataProvider with both parameter sets. GetValuesFromDataTable maps the rows,
 * computes the balances and drops zero-balance rows unless the user asked to keep them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Framework;
using RalnoRa.Utils.Localization;
using System.Globalization;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(31210)]
    [ReportDataType(typeof(CustomerBalanceSheetData))]
    public class CustomerBalanceSheetReport : ReportBase
    {

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

        /// <summary>
        /// Each ParamHolder is the SQL placeholder name for that parameter; for example, GetQuery
        /// writes _entityType's ParamHolder directly into the entity-type join.
        /// </summary>
        private ReportParameterList<string> _entityType;
        private ReportParameterList<int> _balanceType;
        private ReportParameterList<int> _month;
        private ReportParameterList<int> _year;
        private ReportParameter<bool> _nullBalance;
        private ReportParameter<bool> _includeFinalConsumer;

        /// <summary>
        /// These dates are recomputed on every Refresh. _initialDate and _finalDate bound the month
        /// columns, _initialYear and _finalYear bound the year columns, and _finalYear is also the
        /// upper bound for the cumulative total columns.
        /// </summary>
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameter<Date> _initialYear;
        private ReportParameter<Date> _finalYear;

        private ObservableCollection<Column> _columns;
        private List<CustomerBalanceSheetData> _values = new List<CustomerBalanceSheetData>();
        /// <summary>
        /// Holds the four date parameters. They belong to no ParameterGroup, so Refresh hands this
        /// list to the provider separately.
        /// </summary>
        private List<ReportParameter> _extraParams;

        public CustomerBalanceSheetReport()
        {
            // SetupParams must run first, because it fills ParameterGroups and creates the
            // parameter fields that Refresh and GetQuery read.
            SetupParams();

            this._columns = Extensions.GetColumns(typeof(CustomerBalanceSheetData));
        }

        private void SetupParams()
        {
            EntityTypesProvider eProvider = new EntityTypesProvider();

            // Keys are the entity type Ids as strings, and "All" is inserted at position 0 as the
            // default. GetQuery compares the selected key with "All", "0" and "1" to choose its
            // join and filter.
            List<KeyValuePair<string, string>> typeNames = eProvider.GetAll().Select(x => new KeyValuePair<string, string>(x.Id.ToString(), x.Description)).ToList();

            typeNames.Insert(0, new KeyValuePair<string, string>("All", Language.Translate(33022)));

            _entityType = new ReportParameterList<string>()
            {
                Name = "EntityType",
                Caption = Language.Translate(33023),
                ValueList = typeNames,
                ParamHolder = "@p_entityType",
                Value = "All",
                Dynamic = false
            };

            // Defaults to false. When it is true, GetQuery appends a second SQL statement and
            // Refresh reads two result tables instead of one.
            this._includeFinalConsumer = new ReportParameter<bool>()
            {
                Name = "FinalConsumer",
                Caption = Language.Translate(43117),
                Value = false,
                ParamHolder = "@includeFinalConsumer"
            };

            // The entity type and final-consumer flag share the first group; each later parameter
            // gets a group of its own.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33024))
            {
                Parameters = new List<ReportParameter>() { this._entityType, this._includeFinalConsumer }
            });

            // Key 0 makes the year columns cover the whole calendar year. Key 1 makes them run
            // from the start of the year to the end of the selected month. Refresh applies this
            // rule.
            _balanceType = new ReportParameterList<int>()
            {
                Name = "BalanceType",
                Description = Language.Translate(33032),
                Caption = Language.Translate(33009),
                ParamHolder = "@balanceType",
                ValueList = new List<KeyValuePair<int, string>>()
                {
                    new KeyValuePair<int, string>(0, Language.Translate(34678)),
                    new KeyValuePair<int, string>(1, Language.Translate(34679))
                },
                Value = 0,
                Dynamic = false
            };
            // The month selector is enabled only for balance type 1. Refresh still uses the month
            // for the month columns, even when the selector is disabled.
            _balanceType.SelectionChanged += balanceTypeSelectionChanged;

            // Keys 1 to 12 map to MonthNames[0] to MonthNames[11] of the current UI culture. The
            // default is today's month, and the selector starts disabled to match the default
            // balance type of 0.
            _month = new ReportParameterList<int>()
            {
                Name = "Month",
                Description = Language.Translate(33033),
                Caption = Language.Translate(33034),
                ParamHolder = "@month",
                ValueList = new List<KeyValuePair<int, string>>()
                {
                    new KeyValuePair<int, string>(1, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[0]),
                    new KeyValuePair<int, string>(2, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[1]),
                    new KeyValuePair<int, string>(3, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[2]),
                    new KeyValuePair<int, string>(4, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[3]),
                    new KeyValuePair<int, string>(5, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[4]),
                    new KeyValuePair<int, string>(6, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[5]),
                    new KeyValuePair<int, string>(7, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[6]),
                    new KeyValuePair<int, string>(8, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[7]),
                    new KeyValuePair<int, string>(9, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[8]),
                    new KeyValuePair<int, string>(10, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[9]),
                    new KeyValuePair<int, string>(11, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[10]),
                    new KeyValuePair<int, string>(12,CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[11])
                },
                Value = DateTime.Today.Month,
                IsEnabled = false,
                Dynamic = false
            };

            // Keys in this list are list positions starting at 1, not years; the year itself is
            // the display text.
            List<KeyValuePair<int, string>> yearRange = GetAllParamYears();

            // Value 1 selects the first entry of the reversed range, which is the current year.
            _year = new ReportParameterList<int>()
            {
                Name = "Year",
                Description = Language.Translate(33035),
                Caption = Language.Translate(33036),
                ParamHolder = "@year",
                ValueList = yearRange,
                Value = 1,
                Dynamic = false
            };

            // Defaults to true, so rows whose TotalBalance is zero are kept unless the user clears
            // this flag.
            _nullBalance = new ReportParameter<bool>()
            {
                Name = "NullBalance",
                Description = Language.Translate(33037),
                Caption = Language.Translate(33038),
                ParamHolder = "@NullBalance",
                Value = true,
                Dynamic = false
            };

            // Looks up the display text for the selected key and parses it back into a year. If no
            // key matches, FirstOrDefault returns a pair with a null Value, TryParse fails, and
            // intYearValue stays 0.
            var yearValue = _year.ValueList.FirstOrDefault(x => x.Key == _year.Value).Value;
            int intYearValue;
            Int32.TryParse(yearValue, out intYearValue);

            // These values are only the initial state, because Refresh overwrites them. The
            // ParamHolder "@initalDate" must match the spelling used in both SQL statements.
            _initialDate = new ReportParameter<Date>()
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                ParamHolder = "@initalDate",
                Value = new Date(intYearValue, _month.Value, 1),
                Dynamic = false
            };

            // DaysInMonth gives the last day of the month; for example, month 2 of a leap year
            // gives day 29.
            _finalDate = new ReportParameter<Date>()
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                ParamHolder = "@finalDate",
                Value = new Date(intYearValue, _month.Value, Date.DaysInMonth(intYearValue, _month.Value)),
                Dynamic = false
            };

            // Has no Name or Caption, since it is never placed in a ParameterGroup.
            _initialYear = new ReportParameter<Date>()
            {
                ParamHolder = "@initialYear",
                Value = new Date(intYearValue, 1, 1),
                Dynamic = false
            };

            _finalYear = new ReportParameter<Date>()
            {
                ParamHolder = "@finalYear",
                Value = new Date(intYearValue, 12, 31),
                Dynamic = false
            };

            _extraParams = new List<ReportParameter>
            {
                _initialYear,
                _finalYear,
                _initialDate,
                _finalDate
            };

            // The order of these Add calls sets the order of the groups after the entity group.
            ReportParameterGroup balanceTypeGroup = new ReportParameterGroup(Language.Translate(33039));
            balanceTypeGroup.Parameters = new List<ReportParameter>();
            balanceTypeGroup.Parameters.Add(_balanceType);
            ParameterGroups.Add(balanceTypeGroup);

            ReportParameterGroup monthGroup = new ReportParameterGroup(Language.Translate(33040));
            monthGroup.Parameters = new List<ReportParameter>();
            monthGroup.Parameters.Add(_month);
            ParameterGroups.Add(monthGroup);

            ReportParameterGroup yearGroup = new ReportParameterGroup(Language.Translate(33041));
            yearGroup.Parameters = new List<ReportParameter>();
            yearGroup.Parameters.Add(_year);
            ParameterGroups.Add(yearGroup);

            ReportParameterGroup nullBalanceGroup = new ReportParameterGroup(Language.Translate(33038));
            nullBalanceGroup.Parameters = new List<ReportParameter>();
            nullBalanceGroup.Parameters.Add(_nullBalance);
            ParameterGroups.Add(nullBalanceGroup);
        }

        private static List<KeyValuePair<int, string>> GetAllParamYears()
        {
            // Builds the list of selectable years from the earliest register year up to the
            // current year, newest first. For example, if the earliest year is three years before
            // the current one, the range has four years: key 1 is the current year and key 4 is
            // the earliest.
            var minYearRegister = new CheckingAccountCustomerProvider().GetMinYearRegister();
            var currentYear = DateTime.Now.Year;
            List<int> yearRange = Enumerable.Range(minYearRegister, currentYear - minYearRegister + 1).ToList();
            yearRange.Reverse();
            // The years are distinct, so IndexOf finds each year's own position in the reversed
            // list, and key = position + 1.
            return yearRange.Select(year => new KeyValuePair<int, string>(yearRange.IndexOf(year) + 1, year.ToString())).ToList();
        }

        private void balanceTypeSelectionChanged(object sender, EventArgs e)
        {
            // Runs whenever the balance type selection changes and keeps the month selector in
            // step with the rule set up in SetupParams.
            if (_balanceType.Value == 0)
            {
                _month.IsEnabled = false;
            }
            else
            {
                _month.IsEnabled = true;
            }
        }

        #region Overrides of ReportBase
        public override string Name => Language.Translate(31210);

        public override IList Values => _values;

        public override void Refresh()
        {
            // Resolves the selected year the same way SetupParams does, so all four dates are
            // derived from the current selections each time the report is refreshed.
            var yearValue = _year.ValueList.FirstOrDefault(x => x.Key == _year.Value).Value;
            int intYearValue;
            Int32.TryParse(yearValue, out intYearValue);

            _initialDate.Value = new Date(intYearValue, _month.Value, 1);
            // Each Value is paired with a "yyyy-MM-dd" ParamValue string, the form the SQL passes
            // to date() for comparison.
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.Value = new Date(intYearValue, _month.Value, Date.DaysInMonth(intYearValue, _month.Value));
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");

            _initialYear.Value = new Date(intYearValue, 1, 1);
            _initialYear.ParamValue = _initialYear.Value.ToString("yyyy-MM-dd");

            // With type 0 the year window ends on the last day of December. With type 1 it ends
            // where the month window ends; for example, month 3 gives a window from the first day
            // of the year to the last day of month 3, and the cumulative totals also stop there.
            if (_balanceType.Value == 0)
            {
                _finalYear.Value = new Date(intYearValue, 12, 31);
                _finalYear.ParamValue = _finalYear.Value.ToString("yyyy-MM-dd");
            }
            else
            {
                _finalYear.Value = _finalDate.Value;
                _finalYear.ParamValue = _finalYear.Value.ToString("yyyy-MM-dd");
            }

            if (_includeFinalConsumer.Value)
            {
                // Both statements run in one call. Tables[0] holds the customer rows and Tables[1]
                // holds the single final-consumer row, which is placed first and followed by the
                // customers.
                DataSet dataTables = ReportDataProvider.GetInstance().ExecuteMultipleQuery(GetQuery(), ParameterGroups, _extraParams);

                if (dataTables != null)
                {
                    this._values = new List<CustomerBalanceSheetData>();
                    this._values = GetValuesFromDataTable(dataTables.Tables[1]) as List<CustomerBalanceSheetData>;
                    this._values.AddRange(GetValuesFromDataTable(dataTables.Tables[0]) as List<CustomerBalanceSheetData>);
                }
            }
            else
            {
                // Without the final-consumer flag, the SQL has a single statement, so one
                // DataTable is enough.
                DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups, _extraParams);

                if (dataTable != null)
                {
                    _values = GetValuesFromDataTable(dataTable) as List<CustomerBalanceSheetData>;
                }
            }

            // Fires after either branch, even when the provider returned null and _values was left
            // unchanged.
            ReportRefreshed?.Invoke(this, EventArgs.Empty);
        }

        public override Type ValuesType
        {
            get
            {
                return typeof(CustomerBalanceSheetData);
            }
        }

        public override ReportQuery GetQuery()
        {
            ReportQuery reportQuery = new ReportQuery();

            // {0} receives the entity-type join, {1} receives the WHERE_CLAUSE token, and {2} is
            // used only by the optional second statement. The LEFT JOIN keeps customers that have
            // no Entities row, and IFNULL then falls back to CustomerName. Each Total is rounded
            // to two places before it is summed. The month columns use the @initalDate–@finalDate
            // window, the year columns use @initialYear–@finalYear, and the total columns have no
            // lower bound, only @finalYear. LPAD with '#' makes shorter keys sort first; for
            // example, '7' sorts before '12'.
            reportQuery.Sql = "SELECT " +
                "                        CustomerKeyId AS EntityKeyId,\r\n                        IFNULL(ent.Name, CustomerName) AS EntityDescription,\r\n                        ent.Vat AS Vat,\r\n                        SUM(ROUND((CASE\r\n                                    WHEN\r\n                                        Type = 'C'\r\n                                            AND date(Registerdate) >= date( @initalDate )\r\n                                            AND date(Registerdate) <= date( @finalDate )\r\n                                    THEN\r\n                                        Total\r\n                                    ELSE 0.000000\r\n                                END),\r\n                                2)) AS MonthCredit,\r\n                        SUM(ROUND((CASE\r\n                                    WHEN\r\n                                        Type = 'D'\r\n                                            AND date(Registerdate) >= date( @initalDate )\r\n                                            AND date(Registerdate) <= date( @finalDate )\r\n                                    THEN\r\n                                        Total\r\n                                    ELSE 0.000000\r\n                                END),\r\n                                2)) AS MonthDebit,\r\n                        SUM(ROUND((CASE\r\n                                    WHEN\r\n                                        Type = 'C'\r\n                                            AND date(Registerdate) >= date( @initialYear )\r\n                                            AND date(Registerdate) <= date( @finalYear )\r\n                                    THEN\r\n                                        Total\r\n                                    ELSE 0.000000\r\n                                END),\r\n                                2)) AS YearCredit,\r\n                        SUM(ROUND((CASE\r\n                                    WHEN\r\n                                        Type = 'D'\r\n                                            AND date(Registerdate) >= date( @initialYear )\r\n                                            AND date(Registerdate) <= date( @finalYear )\r\n                                    THEN\r\n                                        Total\r\n                                    ELSE 0.000000\r\n                                END),\r\n                                2)) AS YearDebit,\r\n                        SUM(ROUND((CASE\r\n                                    WHEN\r\n                                        Type = 'C'\r\n                                            AND date(Registerdate) <= date( @finalYear )\r\n                                    THEN\r\n                                        Total\r\n                                    ELSE 0.000000\r\n                                END),\r\n                                2)) AS TotalCredit,\r\n                        SUM(ROUND((CASE\r\n                                    WHEN\r\n                                        Type = 'D'\r\n                                            AND date(Registerdate) <= date(@finalYear)\r\n                                    THEN\r\n                                        Total\r\n                                    ELSE 0.000000\r\n                                END),\r\n                                2)) AS TotalDebit\r\n                    FROM\r\n                        checkingaccountcustomers\r\n                    LEFT JOIN \r\n                        Entities AS ent ON checkingaccountcustomers.CustomerKeyId = ent.KeyId\r\n                    {0}\r\n                    {1}\r\n                    GROUP BY CustomerKeyId\r\n                    ORDER BY LPAD(CustomerKeyId, 25, '#'); ";

            reportQuery.DataTableName = "CustomerBalanceSheetReport";

            // The join is added only for a specific entity type. It keeps customers linked to the
            // EntityTypeId bound through _entityType's ParamHolder, and it introduces the DocType
            // alias used by the filters below.
            string joinType = string.Empty;
            if (_entityType.Value != "All")
            {
                joinType =
                    $" INNER JOIN \r\n                                                        EntitiesTypes ON CheckingAccountCustomers.CustomerKeyId = EntitiesTypes.EntityKeyId  AND EntitiesTypes.EntityTypeId = {_entityType.ParamHolder}" + "\r\n                                                    INNER JOIN XConfigDocumentsTypes AS DocType ON DocType.Id = CheckingAccountCustomers.DocumentTypeId ";
            }

            // These filters refer to DocType. That alias exists because the keys "0" and "1" are
            // never "All", so joinType was set above.
            if (_entityType.Value == "0")
            {
                reportQuery.WhereClause += "AND (DocType.DocumentType = 0 OR DocType.InvoiceType='RE' OR (DocType.DocumentType = 2 AND DocType.InvoiceType='CC' AND DocType.DefaultEntityType=0)) ";
            }
            else if (_entityType.Value == "1")
            {
                reportQuery.WhereClause += "AND (DocType.DocumentType = 1 OR DocType.InvoiceType='PF' OR (DocType.DocumentType = 2 AND DocType.InvoiceType='CC' AND DocType.DefaultEntityType=1)) ";
            }

            if (_includeFinalConsumer.Value)
            {
                // Appended after the first statement's semicolon, so this becomes a second result
                // set. It sums documentsheaders totals for entity key 0, negating those whose
                // CashierFlow is 2. It leaves out CashierFlow 0 and payments flagged as checking
                // account, and it applies the same WHERE_CLAUSE through {1}.
                reportQuery.Sql +=
                    @"
                    SELECT 
                        '0' AS EntityKeyId,
                        '{2}' AS EntityDescription,
                        EntityVat AS Vat,
                        SUM(ROUND((CASE
                                    WHEN
                                        DATE(documentsheaders.creationdate) BETWEEN DATE(@initalDate) AND DATE(@finalDate)
                                    THEN
                                        CASE
                                            WHEN DocType.CashierFlow = 2 THEN - documentsheaders.Total
                                            ELSE documentsheaders.Total
                                        END
                                    ELSE 0.000000
                                END),
                                2)) AS MonthDebit,
                        SUM(ROUND((CASE
                                    WHEN
                                        DATE(documentsheaders.creationdate) BETWEEN DATE(@initalDate) AND DATE(@finalDate)
                                    THEN
                                        CASE
                                            WHEN DocType.CashierFlow = 2 THEN - documentsheaders.Total
                                            ELSE documentsheaders.Total
                                        END
                                    ELSE 0.000000
                                END),
                                2)) AS MonthCredit,
                        SUM(ROUND((CASE
                                    WHEN
                                        DATE(documentsheaders.creationdate) BETWEEN DATE(@initialYear) AND DATE(@finalYear)
                                    THEN
                                        CASE
                                            WHEN DocType.CashierFlow = 2 THEN - documentsheaders.Total
                                            ELSE documentsheaders.Total
                                        END
                                    ELSE 0.000000
                                END),
                                2)) AS YearDebit,
                        SUM(ROUND((CASE
                                    WHEN
                                        DATE(documentsheaders.creationdate) BETWEEN DATE(@initialYear) AND DATE(@finalYear)
                                    THEN
                                        CASE
                                            WHEN DocType.CashierFlow = 2 THEN - documentsheaders.Total
                                            ELSE documentsheaders.Total
                                        END
                                    ELSE 0.000000
                                END),
                                2)) AS YearCredit,
                        SUM(ROUND((CASE
                                    WHEN
                                        DATE(documentsheaders.creationdate) <= DATE(@finalYear)
                                    THEN
                                        CASE
                                            WHEN DocType.CashierFlow = 2 THEN - documentsheaders.Total
                                            ELSE documentsheaders.Total
                                        END
                                    ELSE 0.000000
                                END),
                                2)) AS TotalDebit,
                        SUM(ROUND((CASE
                                    WHEN
                                        DATE(documentsheaders.creationdate) <= DATE(@finalYear)
                                    THEN
                                        CASE
                                            WHEN DocType.CashierFlow = 2 THEN - documentsheaders.Total
                                            ELSE documentsheaders.Total
                                        END
                                    ELSE 0.000000
                                END),
                                2)) AS TotalCredit
                    FROM
                        documentsheaders
                            INNER JOIN
                        invoicepaymentdetails ON documentsheaders.number = invoicepaymentdetails.InvoiceNumber
                            AND documentsheaders.SerieId = invoicepaymentdetails.SerieId
                            AND documentsheaders.DocumentTypeId = invoicepaymentdetails.DocumentTypeId
                            INNER JOIN 
                        XConfigDocumentsTypes AS DocType ON DocType.Id = documentsheaders.DocumentTypeId
                    WHERE
                        documentsheaders.EntityKeyId = 0
                            {1}
                            AND DocType.CashierFlow <> 0
                            AND invoicepaymentdetails.IsCheckingAccount = 0;";
            }

            //We need to call string.Format on the all string, because some DBMS need curly brackets on the sql,
            //some times inside the WhereClause property that will throw a runtime exception.
            reportQuery.Sql = string.Format(reportQuery.Sql, joinType, ReportQuery.WHERE_CLAUSE, Language.Translate(365));

            return reportQuery;
        }

        public override ObservableCollection<Column> Columns
        {
            get
            {
                return _columns;
            }
        }

        /// <summary>
        /// Columns are read by position, from 0 for the key to 8 for TotalDebit. The three text
        /// columns use ToString, so they accept any column type. The decimal columns are cast, and
        /// a null cell leaves the property at 0.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<CustomerBalanceSheetData> list = new List<CustomerBalanceSheetData>(dataTable.Rows.Count);

            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow row = dataTable.Rows[i];

                    CustomerBalanceSheetData newData = new CustomerBalanceSheetData();
                    if (!row.IsNull(0))
                    {
                        newData.KeyId = row[0].ToString();
                    }

                    if (!row.IsNull(1))
                    {
                        newData.EntityDescription = row[1].ToString();
                    }

                    if (!row.IsNull(2))
                    {
                        newData.Vat = row[2].ToString();
                    }

                    if (!row.IsNull(3))
                    {
                        newData.MonthCredit = (decimal)row[3];
                    }

                    if (!row.IsNull(4))
                    {
                        newData.MonthDebit = (decimal)row[4];
                    }

                    if (!row.IsNull(5))
                    {
                        newData.YearCredit = (decimal)row[5];
                    }

                    if (!row.IsNull(6))
                    {
                        newData.YearDebit = (decimal)row[6];
                    }

                    if (!row.IsNull(7))
                    {
                        newData.TotalCredit = (decimal)row[7];
                    }

                    if (!row.IsNull(8))
                    {
                        newData.TotalDebit = (decimal)row[8];
                    }


                    // Balance covers only the year window; for example, YearCredit 100 and
                    // YearDebit 150 give -50 and type "D". A zero balance is labelled "C".
                    newData.Balance = newData.YearCredit - newData.YearDebit;
                    newData.BalanceType = newData.Balance < 0 ? "D" : "C";

                    // TotalBalance covers every movement up to @finalYear and is labelled the same
                    // way as Balance.
                    newData.TotalBalance = newData.TotalCredit - newData.TotalDebit;
                    newData.TotalBalanceType = newData.TotalBalance < 0 ? "D" : "C";

                    // The zero-balance filter tests TotalBalance, not the year Balance. With the
                    // flag off, a row with a year balance of -50 but a TotalBalance of 0 is
                    // dropped.
                    if (this._nullBalance.Value || newData.TotalBalance != 0)
                    {
                        list.Add(newData);
                    }

                }
            }
            catch (Exception)
            {
            }

            return list;
        }

        public override void SetValues(IList values)
        {
            // "as" yields null for any list that is not a List<CustomerBalanceSheetData>.
            this._values = values as List<CustomerBalanceSheetData>;
        }

        public override string ReportGuid
        {
            get
            {
                return "C8EC2193-CEBB-4E8B-A543-A4651206F4D3";
            }
        }
        #endregion
    }
}

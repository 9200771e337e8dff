/*
 * Totals business-account ledger amounts per account heading over a recent date window, for a
 * chart that shows the largest headings and lumps the rest into one extra point. The constructor
 * builds the user parameters (account, balance type, interval count and unit, top count), and
 * these drive both the SQL text from GetQuery and the title from ChartName. Refresh runs that
 * query through ReportDataProvider, and GetValuesFromDataTable turns the sorted rows into heading
 * entries and one chart series before ReportRefreshed is raised. generateAccountRestrictions
 * narrows the rows by each account's password, owner and permission list relative to the current
 * user. The _values and _series fields are replaced on every refresh, and SetValues can also
 * replace _values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using RalnoRa.Entities;
using RalnoRa.Framework.Charts;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using System.Linq;
using System.Collections.ObjectModel;
using RalnoRa.Framework;
using Newtonsoft.Json;

namespace RalnoRa.GC.Reports.ChartReports
{
    [ReportDataType(typeof(TopLedgersByHeadingData))]
    [ClassTranslation(43404)]
    public class BusinessAccountTopLedgersByHeadingChartReport : ChartReport
    {
        /// <summary>
        /// Built once in the constructor from the TopLedgersByHeadingData properties and returned
        /// by Columns.
        /// </summary>
        private ObservableCollection<RalnoRa.Framework.Column> _columns;
        private MyNumericFormat _myNumericFormat = MyNumericFormat.PointForValues;
        /// <summary>
        /// Chart points are shown as percentages of the summed totals, including the lumped
        /// remainder point.
        /// </summary>
        private MyPointView _myPointView = MyPointView.PercentOfTotal;

        private DiagramType _diagramType;
        private SeriesType _seriesType;

        private ReportParameterList<int> _businessAccount;
        private ReportParameterList<int> _balanceType;
        private ReportParameter<int> _topCount;

        private ReportParameterList<string> _dateDimension;
        private ReportParameter<int> _dateValue;

        /// <summary>
        /// Both member names match the TopLedgersByHeadingData properties filled in
        /// GetValuesFromDataTable and the KeyID and Total aliases in the SQL.
        /// </summary>
        private string _argumentDataMember = "KeyId";
        private string _valueDataMember = "Total";

        /// <summary>
        /// Rebuilt from scratch by every GetValuesFromDataTable call, so it holds only the latest
        /// query's single series.
        /// </summary>
        private List<ChartSeries> _series = new List<ChartSeries>();
        private List<TopLedgersByHeadingData> _values = new List<TopLedgersByHeadingData>();

        public BusinessAccountTopLedgersByHeadingChartReport()
            : base()
        {
            // Parameters must exist before anything reads ChartName or GetQuery, because both
            // dereference these fields.
            SetupParams();
            AutoGenerate = true;
            _columns = typeof(TopLedgersByHeadingData).GetColumns();
        }

        public override string ChartName
        {
            get {
                string description = "";



                // Value 2 is the second entry of the balance-type list, so the title prefix
                // follows the selected balance type.
                if (_balanceType.ParamValue == "2")
                {
                    description = description + Language.Translate(43405) + " - ";

                }
                else {
                    description = description + Language.Translate(43406) + " - ";

                }

                // The keys checked here are the ones from populateDateInterval. A count above 1
                // uses a translation that takes the count as an argument, otherwise a fixed
                // singular text is used. Any other key adds nothing to the title.
                switch (_dateDimension.ParamValue)
                {

                    case "Week":
                        if (Convert.ToInt32(_dateValue.ParamValue) > 1)
                        {
                            description += Language.Translate(43390, _dateValue.ParamValue);

                        }
                        else {
                            description += Language.Translate(43391);

                        }
                        break;
                    case "Month":
                        if (Convert.ToInt32(_dateValue.ParamValue) > 1)
                        {
                            description += Language.Translate(43392, _dateValue.ParamValue);

                        }
                        else {
                            description += Language.Translate(43393);

                        }

                        break;
                    case "Year":
                        if (Convert.ToInt32(_dateValue.ParamValue) > 1)
                        {
                            description += Language.Translate(43394, _dateValue.ParamValue);

                        }
                        else {
                            description += Language.Translate(43395);

                        }
                        break;

                }

                // "0" is the all-accounts entry from populateBusinessAccount. For a real id, the
                // account name is appended only if the id is found in the global list.
                if (_businessAccount.ParamValue != "0")
                {
                    BusinessAccount sysBankAccount = GlobalVars.GlobalListBusinessAccount.Where(x => x.Id == Convert.ToInt32(_businessAccount.ParamValue)).FirstOrDefault();
                    if (sysBankAccount != null)
                    {
                        if (sysBankAccount != null)
                        {
                            description = description + " - " + Language.Translate(38409) + " " + sysBankAccount.Name;

                        }
                    }
                }

                return description;
            }

        }

        public override string Description
        {
            get
            {
                return Language.Translate(43404);
            }
        }

        public override DiagramType DiagramType
        {
            get
            {
                return _diagramType;
            }
        }

        public override SeriesType SeriesType
        {
            get
            {
                return _seriesType;
            }
        }

        public override string ArgumentDataMember
        {
            get
            {
                return _argumentDataMember;
            }
        }

        public override string ValueDataMember
        {
            get
            {
                return _valueDataMember;
            }
        }

        public override string DisplayName
        {
            get
            {
                return Language.Translate(43404);

            }
        }

        public override List<ChartSeries> Series
        {
            get
            {
                return _series;
            }
        }

        public override MyNumericFormat MyNumericFormat
        {
            get
            {
                return _myNumericFormat;
            }
        }

        public override bool ShowSeriesLabel
        {
            get
            {
                return true;
            }
        }

        public override bool ShowLegend
        {
            get
            {
                return false;
            }
        }

        public override MyPointView MyPointView
        {
            get
            {
                return _myPointView;
            }
        }

        public override string Name
        {
            get
            {
                // Returns ChartName, so the name is recomputed from the current parameter values
                // on every read.
                return ChartName;
            }
        }

        public override IList Values
        {
            get
            {
                return _values;
            }
        }

        public override Type ValuesType
        {
            get
            {
                return typeof(TopLedgersByHeadingData);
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
        /// If the query returns null, the previous _values stay in place, but the event is still
        /// raised. Any exception is logged and swallowed, so ReportRefreshed is not raised on
        /// failure.
        /// </summary>
        public override void Refresh()
        {

            try
            {
                // The SQL text refers to parameters by their ParamHolder names, and
                // ParameterGroups is handed to the provider together with it.
                DataTable dt = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
                if (dt != null)
                {
                    _values = GetValuesFromDataTable(dt).Cast<TopLedgersByHeadingData>().ToList();

                }

                if (this.ReportRefreshed != null)
                {
                    ReportRefreshed(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }


        }

        public override ReportQuery GetQuery()
        {

            ReportQuery query = new ReportQuery();

            // Account "0" adds no account filter; any other value adds an equality on the
            // @businessAccount placeholder.
            string strBusinessAccount = _businessAccount.ParamValue == "0" ? " " : " AND BusinessAccountId = " + _businessAccount.ParamHolder;

            List<DateTime> datesInterval = new List<DateTime>(2);

            // Element 0 is the start of the window and element 1 is today, so despite their names
            // year holds the start date and month holds the end date.
            datesInterval = generateDatesInterval(_dateValue.ParamValue, _dateDimension.ParamValue);

            string year = datesInterval[0].ToString("yyyy-MM-dd");
            string month = datesInterval[1].ToString("yyyy-MM-dd");


            // An empty result adds nothing to the WHERE clause. Otherwise the OR/AND expression is
            // wrapped in parentheses, so its ORs cannot escape the preceding ANDs.
            string strAccountRestrictions = generateAccountRestrictions();
            strAccountRestrictions = strAccountRestrictions != string.Empty ? " and ( " + strAccountRestrictions + " ) " : string.Empty;


            // BETWEEN includes both ends, so a one-month window covers today minus one month
            // through today. Sorting by Total descending puts the largest headings first, and
            // GetValuesFromDataTable relies on that order to take the top rows and lump the rest.
            query.Sql =
                        @"
                        Select 
                          AccountHeadingId as KeyID, 
                          sum(
                            Amount
                          ) as Total
                        from businessaccountledger
                        where
                            (
                                ( Date(CreationDate) Between '" + year + "' and '" + month + @"' )
                                 AND BalanceType = " + _balanceType.ParamHolder + strBusinessAccount + strAccountRestrictions + @"
                            )
                        group by AccountHeadingId
                        order by Total DESC  ;";

            query.DataTableName = "businessaccountledger";

            return query;
        }

        /// <summary>
        /// Column 0 is the heading id and column 1 the summed amount, in the order produced by
        /// GetQuery. The returned list holds only the top headings, while the series also gets the
        /// lumped remainder point.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            List<TopLedgersByHeadingData> values = new List<TopLedgersByHeadingData>();
            _series = new List<ChartSeries>();


            try
            {
                ChartSeries series = new ChartSeries
                {
                    DisplayName = this.DisplayName,
                    ArgumentDataMember = this.ArgumentDataMember,
                    ValueDataMember = this.ValueDataMember
                };

                for (int i = 0; i < data.Rows.Count; i++)
                {
                    DataRow row = data.Rows[i];
                    TopLedgersByHeadingData headingData = new TopLedgersByHeadingData();

                    int HeadingId = 0;
                    // A null heading id becomes 0 and is then looked up like any other id.
                    if (!row.IsNull(0))
                    {
                        HeadingId = (int)row[0];
                    }

                    AccountHeadingBE heading = RalnoRa.Utils.GlobalVars.GlobalListAccountHeading.Where(x => x.Id == HeadingId).FirstOrDefault();
                    // Rows whose heading is not in the global list are skipped, but the row index
                    // i still advances.
                    if (heading != null)
                    {
                        if (heading != null)
                        {
                            // KeyId holds the heading name, not its id, so the chart argument
                            // shows readable names.
                            headingData.KeyId = heading.Name;

                            if (!row.IsNull(1))
                            {
                                headingData.Total = (decimal)row[1];
                            }

                            series.Values.Add(headingData);
                            values.Add(headingData);

                            // The cut-off is checked against the row index, not the count of added
                            // entries. With topCount 3, a found row at index 2 stops the loop, so
                            // rows 0 to 2 are kept when all their headings are found.
                            if (i + 1 >= Convert.ToInt32(this._topCount.ParamValue))
                            {
                                break;
                            }
                        }

                    }
                   
                }

                // With 5 rows and topCount 3, rows 3 and 4 are summed into one extra point. It is
                // added to the series only, not to the returned values.
                if ( Convert.ToInt32(this._topCount.ParamValue) < data.Rows.Count)
                {
                    TopLedgersByHeadingData others = new TopLedgersByHeadingData();
                    others.KeyId = Language.Translate(37166);

                    for (int i = Convert.ToInt32(this._topCount.ParamValue); i < data.Rows.Count; i++)
                    {
                        DataRow row = data.Rows[i];
                        others.Total += (decimal)row[1];
                    }

                    series.Values.Add(others);
                }

                _series.Add(series);

            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // The exception is logged here and then passed on to the caller; Refresh catches
                // it there.
                throw (ex);
            }

            return values;
        }

        /// <summary>
        /// Each parameter is put in its own group, and groups are added in the order account,
        /// balance type, interval count, interval unit, top count. The defaults give all accounts,
        /// balance type 1, the last 1 month and the top 3 headings.
        /// </summary>
        private void SetupParams()
        {
            _businessAccount = new ReportParameterList<int>
            {
                Name = "BusinessAccount",
                Description = "",
                Caption = Language.Translate(33003), //Banco
                CaptionWidth = 40,
                ParamHolder = "@businessAccount",
                Value = 0,
                Dynamic = false,
                ValueWidth = 130,
                ValueList = populateBusinessAccount(),
                ViewType = ReportParameter.ParameterViewType.ComboBox,
                ShowOnWidget = true
            };
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33006))
            {
                Parameters = new List<ReportParameter> { _businessAccount }

            });

            _balanceType = new ReportParameterList<int>()
            {
                Name = "BalanceType",
                Description = "",
                Caption = Language.Translate(33009), //Movimentos de
                ParamHolder = "@balanceTypeFilter",
                CaptionWidth = 25,
                Value = 1,
                Dynamic = false,    
                
                ValueList = new List<KeyValuePair<int, string>>
                    { new KeyValuePair<int, string>(1, Language.Translate(33011)),    // Débito
                      new KeyValuePair<int, string>(2, Language.Translate(33012)),    // Crédito
                    },                
                ValueWidth = 70,
                ViewType = ReportParameter.ParameterViewType.ComboBox,
                ShowOnWidget = true
            };
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33014))
            {
                Parameters = new List<ReportParameter> { _balanceType }

            });


            // The interval count and the unit below are read in C# by generateDatesInterval and
            // ChartName to build literal dates and title text.
            _dateValue = new ReportParameter<int>
            {
                Name = "DateIntervalCount",
                Description = Language.Translate(43398), // Valor do intervalo actual
                Caption = Language.Translate(32972), //Data
                CaptionWidth =100,
                Value = 1,
                ParamHolder = "@nDate",
                Dynamic = false,    
                
                ShowOnWidget = true
            };

            
            // No ParamHolder is set, because the unit only selects a branch in C#. Its keys must
            // match the switch cases in ChartName and generateDatesInterval.
            _dateDimension = new ReportParameterList<string>
            {
                Name = "DateInterval",
                Description = Language.Translate(43400), // Tipo de Intervalo para o valor de cima        
                Caption = Language.Translate(43401) +" " + Language.Translate(32972), //Última Data
                CaptionWidth = 0,
                Value = "Month",
                Dynamic = false,
                ValueWidth = 60,
                ValueList = populateDateInterval(),
                ViewType = ReportParameter.ParameterViewType.ComboBox,
                ShowOnWidget = true,
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter> { _dateValue }

            });

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter> { _dateDimension }

            });


            _topCount = new ReportParameter<int>
            {
                Name = "NumberTop",
                Description = Language.Translate(43409), // Número de Títulos a mostrar no gráfico
                Caption = Language.Translate(43410),//Número de Títulos
                CaptionWidth = 140,
                Value = 3,
                ParamHolder = "@nHeadings",
                Dynamic = false,
                ShowOnWidget = true,

           

            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(43410))
            {
                Parameters = new List<ReportParameter> { _topCount }

            });
        }

        /// <summary>
        /// The keys "Week", "Month" and "Year" are the exact strings that ChartName and
        /// generateDatesInterval switch on. Renaming one here silently drops it from both.
        /// </summary>
        private List<KeyValuePair<string, string>> populateDateInterval()
        {
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("Week",   Language.Translate(31459)),  // Semanas
                new KeyValuePair<string, string>("Month",  Language.Translate(31594)),  // Meses
                new KeyValuePair<string, string>("Year",   Language.Translate(31592))  // Anos
            };
        }

        /// <summary>
        /// Key 0 comes first as the all-accounts entry, followed by every account id from the
        /// global list.
        /// </summary>
        private List<KeyValuePair<int, string>> populateBusinessAccount()
        {
            List<KeyValuePair<int, string>> dropDownList = new List<KeyValuePair<int, string>>();

            dropDownList.Add(new KeyValuePair<int, string>(0, Language.Translate(33002))); // Todos

            foreach (BusinessAccount item in GlobalVars.GlobalListBusinessAccount)
            {
                dropDownList.Add(new KeyValuePair<int, string>(item.Id, item.Name));
            }

            return dropDownList;

        }

        /// <summary>
        /// Returns [start, today]. Week subtracts 7 days per unit, so value 2 gives today minus 14
        /// days. Month and Year use calendar subtraction. An unknown dimension gives a window of
        /// today only.
        /// </summary>
        private List<DateTime> generateDatesInterval(string value, string dimension)
        {

            DateTime today = DateTime.Today;
            DateTime begginingOfInterval;

            switch (dimension)
            {

                case "Week":
                    begginingOfInterval = today.AddDays(-7 * Convert.ToInt32(value));
                    break;
                case "Month":
                    begginingOfInterval = today.AddMonths(-Convert.ToInt32(value));
                    break;
                case "Year":
                    begginingOfInterval = today.AddYears(-Convert.ToInt32(value));
                    break;
                default:
                    begginingOfInterval = DateTime.Today;
                    break;
            }

            return new List<DateTime>() { begginingOfInterval, today };
        }


        /// <summary>
        /// Returns a boolean SQL fragment, or an empty string when no restriction applies. In
        /// all-accounts mode it is an OR of per-account clauses, optionally ANDed with exclusions.
        /// For one account it is a single clause.
        /// </summary>
        private string generateAccountRestrictions()
        {
            string resultQuery = string.Empty;

            string notQuery = string.Empty;

            if (_businessAccount.ParamValue == "0")
            {

                foreach (BusinessAccount item in GlobalVars.GlobalListBusinessAccount)
                {

                    // An account with no password is allowed in full. So is one with a password
                    // whose owner is the current user.
                    if (item.Password != null)

                    {
                        if (item.AccountOwner == SystemSettings.CurrentUser.Id)
                        {
                            resultQuery = resultQuery + ((resultQuery != string.Empty) ? " or ( BusinessAccountId = " + item.Id.ToString() + " ) " : " ( BusinessAccountId = " + item.Id.ToString() + " ) ");
                        }
                        else if (item.UserPermissions != null && item.UserPermissions != "[]")
                        {
                            List<string> UserIds = JsonConvert.DeserializeObject<List<string>>(item.UserPermissions);

                            // CreatedBy is compared with the SHA1 hash of the current user's name,
                            // so the stored column must hold the same hash form.
                            string hashedUsername = Hash.GetHash(SystemSettings.CurrentUser.Name, Hash.HashType.SHA1);

                            if (UserIds.Contains(SystemSettings.CurrentUser.Id.ToString()))
                            {

                                resultQuery = resultQuery + ((resultQuery != string.Empty) ? " or ( CreatedBy = '" + hashedUsername + "' and  BusinessAccountId = " + item.Id.ToString() + " )" : " ( CreatedBy = '" + hashedUsername + "' and  BusinessAccountId = " + item.Id.ToString() + " )");

                            }
                            else {
                                notQuery = notQuery + " and ( BusinessAccountId <> " + item.Id.ToString() + " ) ";
                            }
                        }else {
                            // With a password, another owner and no permission list (null or
                            // "[]"), the user is limited to the rows they created in that account.
                            string hashedUsername = Hash.GetHash(SystemSettings.CurrentUser.Name, Hash.HashType.SHA1);
                            resultQuery = resultQuery + ((resultQuery != string.Empty) ? " or ( CreatedBy = '" + hashedUsername + "' and  BusinessAccountId = " + item.Id.ToString() + " )" : " ( CreatedBy = '" + hashedUsername + "' and  BusinessAccountId = " + item.Id.ToString() + " )");
                        }


                    }
                    else
                    {
                        resultQuery = resultQuery + ((resultQuery != string.Empty) ? " or ( BusinessAccountId = " + item.Id.ToString() + " ) " : " ( BusinessAccountId = " + item.Id.ToString() + " ) ");
                    }


                }

            }
            else
            {

                // Looked up by the parameter's typed Value. An unknown id or an account without a
                // password leaves the result empty, so no extra restriction is added.
                BusinessAccount currBusinessAccount = RalnoRa.Utils.GlobalVars.GlobalListBusinessAccount.Where(x => x.Id == _businessAccount.Value).FirstOrDefault();
                if (currBusinessAccount != null)
                {
                    if (currBusinessAccount != null)
                    {
                        // The owner of a password-protected account gets no restriction.
                        if (currBusinessAccount.Password != null && currBusinessAccount.AccountOwner != SystemSettings.CurrentUser.Id)
                        {
                            if (currBusinessAccount.UserPermissions != null && currBusinessAccount.UserPermissions != "[]")
                            {
                                List<string> UserIds = JsonConvert.DeserializeObject<List<string>>(currBusinessAccount.UserPermissions);

                                string hashedUsername = Hash.GetHash(SystemSettings.CurrentUser.Name, Hash.HashType.SHA1);

                                if (UserIds.Contains(SystemSettings.CurrentUser.Id.ToString()))
                                {

                                    resultQuery = " CreatedBy = '" + hashedUsername + "'";

                                }
                                else {
                                    // This inequality is ANDed in GetQuery with the equality on
                                    // the same account, so the query returns no rows.
                                    resultQuery = "( BusinessAccountId <> " + currBusinessAccount.Id.ToString() + " )";
                                }
                            }
                            else {
                                string hashedUsername = Hash.GetHash(SystemSettings.CurrentUser.Name, Hash.HashType.SHA1);
                                resultQuery = " CreatedBy = '" + hashedUsername + "'";
                            }
                        }
                    }
                }

            }

            // With account A allowed and B excluded, the result is "( ( ( BusinessAccountId = A )
            // ) and ( BusinessAccountId <> B ) )". If nothing was allowed, "1 = 0" stands in, and
            // no rows match.
            if (notQuery != string.Empty)
            {
                resultQuery = "( ( " + ((resultQuery != string.Empty) ? resultQuery : "1 = 0") + " ) " + notQuery + " ) ";
            }

            


            return resultQuery;

        }

        /// <summary>
        /// Every element must be a TopLedgersByHeadingData, otherwise Cast throws while the list is
        /// built. The series is not rebuilt here.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = values.Cast<TopLedgersByHeadingData>().ToList();
        }

        public override string ReportGuid
        {
            // A fixed identifier string that is the same for every instance of this report.
            get
            {
                return "F2C9A8E8-4F9E-4F53-A08F-1245770340C9";
            }
        }
    }
}

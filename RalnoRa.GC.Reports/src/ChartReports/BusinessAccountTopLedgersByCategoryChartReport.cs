/*
 * Builds a one-series chart of business-account ledger totals grouped by account category over a
 * recent date window. It keeps the largest N categories and folds the remaining rows into one
 * extra point. The constructor registers the user-facing parameters. GetQuery turns their current
 * values into SQL, using a date range from generateDatesInterval and an access filter from
 * generateAccountRestrictions. Refresh runs that SQL through ReportDataProvider, passes the table
 * to GetValuesFromDataTable (which rebuilds _values and _series), then raises ReportRefreshed.
 * ChartName reads the same parameter fields to compose a localized title, so SetupParams must have
 * run before either is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Framework.Charts;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;


namespace RalnoRa.GC.Reports.ChartReports
{
    using Utils = RalnoRa.Utils;
    /// <summary>
    /// Values, ValuesType and Columns all work with TopLedgersByCategoryData, the row type named in
    /// this attribute.
    /// </summary>
    [ReportDataType(typeof(TopLedgersByCategoryData))]
    [ClassTranslation(43383)]
    public class BusinessAccountTopLedgersByCategoryChartReport : ChartReport
    {
        /// <summary>
        /// Column metadata is derived once, in the constructor, from the properties of
        /// TopLedgersByCategoryData.
        /// </summary>
        private ObservableCollection<Column> _columns;

        private MyNumericFormat _myNumericFormat = MyNumericFormat.General;
        private MyPointView _myPointView = MyPointView.ArgumentAndValues;
        /// <summary>
        /// Names the TopLedgersByCategoryData property holding the category name. The series built
        /// in GetValuesFromDataTable uses it as its argument member.
        /// </summary>
        private string _argumentDataMember = "KeyId";


        #region Parameters

        private DiagramType _diagramType;
        private SeriesType _seriesType;
        

        /// <summary>
        /// Names the TopLedgersByCategoryData property holding the summed amount. The series uses
        /// it as its value member.
        /// </summary>
        private string _valueDataMember = "Total";

        /// <summary>
        /// Replaced on every GetValuesFromDataTable call. Its single series also carries the summed
        /// remainder point, which _values does not.
        /// </summary>
        private List<ChartSeries> _series = new List<ChartSeries>();
        /// <summary>
        /// Holds only the top-category rows, in query order, without the remainder point.
        /// </summary>
        private List<TopLedgersByCategoryData> _values = new List<TopLedgersByCategoryData>();
        private ReportParameterList<int> _businessAccount;
        private ReportParameterList<int> _balanceType;
        private ReportParameter<int> _topCount;
        private ReportParameterList<string> _dateDimension;
        private ReportParameter<int> _dateValue;

        #endregion



        #region Interface
        public BusinessAccountTopLedgersByCategoryChartReport()
        {
            // Runs first because ChartName, GetQuery and GetValuesFromDataTable all dereference
            // the parameter fields it assigns.
            SetupParams();

            AutoGenerate = true;
            _columns = Extensions.GetColumns(typeof(TopLedgersByCategoryData));

        }



        public override string ChartName
        {
            get
            {
                string report = "";
                // ParamValue is compared as text. Only "2", the second entry of the balance type
                // list, picks the first prefix; every other value picks the second.
                if (_balanceType.ParamValue == "2")
                    report += Language.Translate(43384) + " - ";
                else
                    report += Language.Translate(43389) + " - ";
                // Example: "Month" with a count of 3 uses the counted text with 3 inserted, while
                // a count of 1 or less uses the single-interval text. A dimension outside the
                // three cases adds nothing after the " - ".
                switch(_dateDimension.ParamValue)
                {
                    case "Week":
                        if (Convert.ToInt32(_dateValue.ParamValue) > 1)
                            report += Language.Translate(43390, _dateValue.ParamValue);
                        else
                            report += Language.Translate(43391);
                        break;
                    case "Month":
                        if (Convert.ToInt32(_dateValue.ParamValue) > 1)
                            report += Language.Translate(43392, _dateValue.ParamValue);
                        else
                            report += Language.Translate(43393);
                        break;
                    case "Year":
                        if (Convert.ToInt32(_dateValue.ParamValue) > 1)
                            report += Language.Translate(43394, _dateValue.ParamValue);
                        else
                            report += Language.Translate(43395);
                        break;
                }
                // "0" is the all-accounts entry that populateBusinessAccount puts first. Only a
                // specific account appends its name, looked up in the cached account list.
                if (_businessAccount.ParamValue != "0")
                {
                    var comp = GlobalVars.GlobalListBusinessAccount.FirstOrDefault(x => x.Id == Convert.ToInt32(_businessAccount.ParamValue));
                    if (comp != null && comp != null)
                        report += " - " + Language.Translate(38409) + " " + comp.Name;
                }
                return report;
            }

            
        }

        public override string Description
        {
            get { return Language.Translate(43383); }
        }

        public override DiagramType DiagramType
        {
            get { return _diagramType; }
        }

        public override SeriesType SeriesType
        {
            get { return _seriesType; }
        }

        public override string ArgumentDataMember
        {
            get { return _argumentDataMember; }
        }

        public override string ValueDataMember
        {
            get { return _valueDataMember; }
        }

        public override string DisplayName
        {
            get { return Language.Translate(43383); }
        }

        public override List<ChartSeries> Series
        {
            get { return _series; }
        }

        public override MyNumericFormat MyNumericFormat
        {
            get { return _myNumericFormat; }
        }

        public override bool ShowSeriesLabel
        {
            get { return true; }
        }

        public override bool ShowLegend
        {
            get { return false; }
        }


        public override MyPointView MyPointView
        {
            get { return _myPointView; }
        }

        public override string Name
        {
            get { return ChartName; }
        }

        public override IList Values
        {
            get { return _values; }
        }

        public override Type ValuesType
        {
            get { return typeof(TopLedgersByCategoryData); }
        }

        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }


        #endregion

        #region Data Logic

        public override void Refresh()
        {
            // ParameterGroups goes along with the SQL, whose placeholders such as
            // @balanceTypeFilter are the ParamHolder names of those parameters.
            DataTable result = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            // When the provider returns null, _values and _series keep their previous contents,
            // but the event below is still raised.
            if (result != null)
                _values = (List<TopLedgersByCategoryData>) GetValuesFromDataTable(result);
            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        #endregion

        #region DB logic

        public override ReportQuery GetQuery()
        {

            // For all accounts no account condition is added here. Any access limits then come
            // only from generateAccountRestrictions.
            string businessAccountStr = (_businessAccount.ParamValue == "0") ? " " : " AND BusinessAccountId = " + _businessAccount.ParamHolder;

            List<DateTime> dates = new List<DateTime>(2);
            // dates[0] is the window start and dates[1] is today. Both are formatted as yyyy-MM-dd
            // and compared with BETWEEN, so both end days are included. Example: Week with a count
            // of 2 gives the day 14 days before today through today.
            dates = generateDatesInterval(_dateValue.ParamValue,_dateDimension.Value);
            string startDate, endDate;
            startDate = dates[0].ToString("yyyy-MM-dd");
            endDate = dates[1].ToString("yyyy-MM-dd");

            string accountsRestrictions = generateAccountRestrictions();
            // A non-empty restriction is wrapped as " and ( ... ) " so it joins the WHERE clause;
            // an empty one adds nothing.
            accountsRestrictions = (accountsRestrictions != string.Empty) ? " and ( " + accountsRestrictions + " ) " : (accountsRestrictions);

            // Column 0 is the category id and column 1 the summed amount. Ordering by Total
            // descending puts the largest categories first, which GetValuesFromDataTable relies on
            // when it keeps the first rows as the top N.
            ReportQuery query = new ReportQuery
            {
                Sql = $@"
                        Select 
                          AccountCategoryId as KeyID, 
                          sum(
                            Amount
                          ) as Total
                        from businessaccountledger
                        where
                            (
                                ( Date(CreationDate) Between '{startDate}' and '{endDate}' )
                                 AND BalanceType = {_balanceType.ParamHolder}{businessAccountStr}{accountsRestrictions}
                            )
                        group by AccountCategoryId
                        order by Total DESC  ;",
                DataTableName = "businessaccountledger"
            };

            return query;
        }


        public override IList GetValuesFromDataTable(DataTable data)
        {
            var ret = new List<TopLedgersByCategoryData>();
            // The series list is reset before parsing, so a call with an empty table still leaves
            // exactly one empty series.
            _series = new List<ChartSeries>();
            try
            {
                var newSeries = new ChartSeries();

                newSeries.DisplayName = DisplayName;
                newSeries.ArgumentDataMember = ArgumentDataMember;
                newSeries.ValueDataMember = ValueDataMember;
                for(int i = 0; i < data.Rows.Count; i++)
                {
                    DataRow dr = data.Rows[i];
                    var reader = new TopLedgersByCategoryData();
                    int CategoryId = 0;

                    // A null category id becomes 0 and is then looked up in the cached categories.
                    // Rows whose id matches no cached category are skipped and produce no point.
                    if (!dr.IsNull(0))
                        CategoryId = (int)dr[0];
                    var category = GlobalVars.GlobalListAccountCategories.FirstOrDefault(x => x.Id == CategoryId);

                    if(category != null && category != null)
                    {
                        reader.KeyId = category.Name;
                        if (!dr.IsNull(1))
                            reader.Total = (decimal)dr[1];
                        newSeries.Values.Add(reader);
                        ret.Add(reader);

                        // The cut-off compares the row index, not the number of points added.
                        // Example: with topCount 3, the loop stops after row index 2 if that row
                        // matched, so skipped rows reduce how many categories appear.
                        if(i+1 >= Convert.ToInt32(_topCount.ParamValue))
                            break;
                    }
                }

                // When the table has more rows than topCount, every row from index topCount onward
                // is summed into one extra point with a translated label. Example: 5 rows with
                // topCount 3 sums rows 3 and 4. This point goes only into the series, not into the
                // returned list.
                if (Convert.ToInt32(_topCount.ParamValue) < data.Rows.Count)
                {
                    var summedUp = new TopLedgersByCategoryData();

                    summedUp.KeyId = Language.Translate(43397);

                    for (int i = Convert.ToInt32(_topCount.ParamValue); i<data.Rows.Count; i++)
                    {
                        DataRow dr = data.Rows[i];
                        summedUp.Total += (decimal) dr[1];
                    }

                    newSeries.Values.Add(summedUp);

                }

                // The one series is added even when no rows matched, so Series always holds one
                // entry after a successful parse.
                _series.Add(newSeries);
                    

                
            }
            catch (Exception exception)
            {
                // The exception is logged and rethrown, so Refresh does not assign _values or
                // raise ReportRefreshed.
                Log.Write(exception);
                throw exception;
            }

            return ret;
        }


        private void SetupParams()
        {

            // Defaults to 0, the all-accounts entry. The choice list is built once at construction
            // from the global account list, so accounts added later do not appear until a new
            // instance is created.
            _businessAccount = new ReportParameterList<int>
            {
                Name = "BusinessAccount",
                Description = "",
                Caption = Language.Translate(33003),
                CaptionWidth = 40,
                ParamHolder = "@businessAccount",
                Value = 0,
                Dynamic = false,
                ValueWidth = 130,
                ValueList = populateBusinessAccount(),
                ViewType = ReportParameter.ParameterViewType.ComboBox,
                ShowOnWidget = true
            };
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33006)) { Parameters = new List<ReportParameter> { _businessAccount} });
            // Offers values 1 and 2, matching the "2" check in ChartName. The default of 1 is
            // bound to the query through @balanceTypeFilter.
            _balanceType = new ReportParameterList<int>
            {
                Name = "BalanceType",
                Description = "",
                Caption = Language.Translate(33009),
                ParamHolder = "@balanceTypeFilter",
                CaptionWidth = 25,
                Value = 1,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(1, Language.Translate(33011)), new KeyValuePair<int, string>(2, Language.Translate(33012)) },
                ValueWidth = 70,
                ViewType = ReportParameter.ParameterViewType.ComboBox,
                ShowOnWidget = true
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33014)) { Parameters = new List<ReportParameter> { _balanceType } });


            // Number of weeks, months or years to look back from today. It is read as a string and
            // converted with Convert.ToInt32 in ChartName and generateDatesInterval.
            _dateValue = new ReportParameter<int>
            {
                Name = "DateIntervalCount",
                Description = Language.Translate(43398),
                Caption = Language.Translate(32972),
                CaptionWidth = 100,
                Value = 1,
                ParamHolder = "@nDate",
                Dynamic = false,
                ShowOnWidget = true
            };
            // The keys from populateDateInterval must match the case labels in ChartName and
            // generateDatesInterval exactly; any other key falls through to their defaults.
            _dateDimension = new ReportParameterList<string>
            {
                Name = "DateInterval",
                Description = Language.Translate(43400),
                Caption = Language.Translate(43401) + " " + Language.Translate(32972),
                CaptionWidth = 0,
                Value = "Month",
                Dynamic = false,
                ValueWidth = 60,
                ValueList = populateDateInterval(),
                ViewType = ReportParameter.ParameterViewType.ComboBox,
                ShowOnWidget = true
            };
            // The count and the dimension are registered as two separate groups that share the
            // same caption.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972)) { Parameters = new List<ReportParameter> { _dateValue } });
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972)) { Parameters = new List<ReportParameter> { _dateDimension } });

            // Default 3. Its value is read only in GetValuesFromDataTable, to cut the sorted rows,
            // and is not used in the SQL text.
            _topCount = new ReportParameter<int>
            {
                Name = "NumberTop",
                Description = Language.Translate(43402),
                Caption = Language.Translate(43403),
                CaptionWidth = 140,
                Value = 3,
                ParamHolder = "@nCategorys",
                Dynamic = false,
                ShowOnWidget = true
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(43403)) { Parameters = new List<ReportParameter> { _topCount } });
        }

        private List<KeyValuePair<string, string>> populateDateInterval()
        {
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("Week", Language.Translate(31459)),
                new KeyValuePair<string, string>("Month", Language.Translate(31594)),
                new KeyValuePair<string, string>("Year", Language.Translate(31592))
            };
        }


        /// <summary>
        /// Key 0 with a translated all-accounts label comes first, followed by each cached
        /// account's id and name in list order.
        /// </summary>
        private List<KeyValuePair<int, string>> populateBusinessAccount()
        {
            var ret = new List<KeyValuePair<int, string>>();
            ret.Add(new KeyValuePair<int, string>(0,Language.Translate(33002)));
            foreach(var entity in GlobalVars.GlobalListBusinessAccount)
            {
                ret.Add(new KeyValuePair<int, string>(entity.Id, entity.Name));
            }

            return ret;
        }

        /// <summary>
        /// Returns [start, end], with end always today. An unrecognized dimension gives a range of
        /// only today.
        /// </summary>
        private List<DateTime> generateDatesInterval(string value,string dimension)
        {
            DateTime TodayDate = DateTime.Today;
            DateTime EndDateLimit;
            switch (dimension)
            {
                case "Week":
                    EndDateLimit = TodayDate.AddDays(-(7 * Convert.ToInt32(value)));
                    break;
                case "Month":
                    EndDateLimit = TodayDate.AddMonths(-(Convert.ToInt32(value)));
                    break;
                case "Year":
                    EndDateLimit = TodayDate.AddYears(-(Convert.ToInt32(value)));
                    break;
                default:
                    EndDateLimit = DateTime.Today;
                    break;
            }
            List<DateTime> ret = new List<DateTime>
            {
                EndDateLimit,
                TodayDate
            };
            return ret;
        }

        /// <summary>
        /// Builds SQL limiting which ledger rows the current user may see. Rows created by the user
        /// are matched by comparing CreatedBy with an MD5 hash of the user's name from Utils.Hash.
        /// </summary>
        private string generateAccountRestrictions()
        {
            string whereClause = string.Empty;
            string andClause = string.Empty;
            // For all accounts, each cached account becomes one OR term. An account with no
            // password is included whole, and so is an account owned by the user. Otherwise only
            // rows created by the user are included, unless a non-empty permission list omits the
            // user's id, in which case the account is excluded through andClause.
            if (_businessAccount.ParamValue == "0")
            {
                foreach (var ACC in GlobalVars.GlobalListBusinessAccount)
                {
                    if (ACC != null && ACC != null)
                    {
                        if (ACC.Password != null)
                        {
                            if (ACC.AccountOwner == SystemSettings.CurrentUser.Id)
                            {
                                whereClause += (whereClause != string.Empty) ? " or ( BusinessAccountId = " + ACC.Id.ToString() + " ) " : " ( BusinessAccountId = " + ACC.Id.ToString() + " ) ";
                            }
                            else
                            {
                                if (ACC.UserPermissions != null && ACC.UserPermissions != "[]")
                                {
                                    // UserPermissions is parsed as a JSON array of strings and
                                    // searched for the current user's id as text.
                                    List<string> permissions = JsonConvert.DeserializeObject<List<string>>(ACC.UserPermissions);
                                    string CurrentUser = Utils.Hash.GetHash(SystemSettings.CurrentUser.Name, Utils.Hash.HashType.MD5);
                                    if (permissions.Contains(SystemSettings.CurrentUser.Id.ToString()))
                                    {
                                        whereClause += (whereClause != string.Empty) ? " or ( CreatedBy = '" + CurrentUser + "' and  BusinessAccountId = " + ACC.Id.ToString() + " )" : " ( CreatedBy = '" + CurrentUser + "' and  BusinessAccountId = " + ACC.Id.ToString() + " )";
                                    }
                                    else
                                    {
                                        andClause = andClause + " and ( BusinessAccountId <> " + ACC.Id.ToString() + " ) ";
                                    }
                                }
                                else
                                {
                                    string CurrentUser = Utils.Hash.GetHash(SystemSettings.CurrentUser.Name, Utils.Hash.HashType.MD5);
                                    whereClause += (whereClause != string.Empty) ? " or ( CreatedBy = '" + CurrentUser + "' and  BusinessAccountId = " + ACC.Id.ToString() + " )" : " ( CreatedBy = '" + CurrentUser + "' and  BusinessAccountId = " + ACC.Id.ToString() + " )";
                                }
                            }

                        }
                        else
                        {
                            whereClause += (whereClause != string.Empty) ? " or ( BusinessAccountId = " + ACC.Id.ToString() + " ) " : " ( BusinessAccountId = " + ACC.Id.ToString() + " ) ";
                        }
                    }
                }
            }
            else
            {
                // For a single account, a restriction is added only when it is password-protected
                // and not owned by the user. The outcome is either rows created by the user or, if
                // the user's id is missing from a non-empty permission list, a condition excluding
                // that account.
                var ACC = GlobalVars.GlobalListBusinessAccount.FirstOrDefault(x => x.Id == _businessAccount.Value);
                if (ACC != null && ACC != null && ACC.Password != null && ACC.AccountOwner != SystemSettings.CurrentUser.Id)
                {
                    if (ACC.UserPermissions != null && ACC.UserPermissions != "[]")
                    {
                        List<string> permissions = JsonConvert.DeserializeObject<List<string>>(ACC.UserPermissions);
                        string CurrentUser = Utils.Hash.GetHash(SystemSettings.CurrentUser.Name, Utils.Hash.HashType.MD5);
                        if (permissions.Contains(SystemSettings.CurrentUser.Id.ToString()))
                        {
                            whereClause = " CreatedBy = '" + CurrentUser + "'";
                        }
                        else
                        {
                            whereClause = "( BusinessAccountId <> " + ACC.Id.ToString() + " )";
                        }
                    }
                    else
                    {
                        string CurrentUser = Utils.Hash.GetHash(SystemSettings.CurrentUser.Name, Utils.Hash.HashType.MD5);
                        whereClause = " CreatedBy = '" + CurrentUser + "'";
                    }

                } 
            }
            // Only the all-accounts branch fills andClause.
            if (andClause != string.Empty)
            {

                // Example: account 1 with no password and protected account 2 without the user's
                // permission give "( ( ( BusinessAccountId = 1 ) ) and ( BusinessAccountId <> 2 )
                // )". When no account added an OR term, "1 = 0" stands in, so the whole condition
                // is false and no rows match.
                whereClause = "( ( " + ((whereClause != string.Empty) ? whereClause : "1 = 0") + " ) " + andClause + " ) ";
            }
            return whereClause;
        }


        #endregion

        #region Externalize

        public override void SetValues(IList values)
        {
            // The cast requires a List<TopLedgersByCategoryData>. _series is not rebuilt here, so
            // the chart series keeps whatever the last GetValuesFromDataTable call produced.
            _values = (List<TopLedgersByCategoryData>)values;
        }

        public override string ReportGuid
        {
            get
            {
                // Fixed identifier returned on every call.
                return "124A4517-DE3E-48E8-ADEE-77EC8D1A4D31";
            }
        }

        #endregion
    }
}

/*
 * Builds a business-account ledger report: it defines the filter parameters, turns them into SQL,
 * reads the rows into ledger items with running balances, and totals them for a summary header.
 * The constructor wires the parameters. Refresh then resets the summary, copies parameter values
 * into the ParamValue strings that GetQuery embeds, runs the query and converts the rows in
 * GetValuesFromDataTable. That method adds effective and projected totals into the summary, and
 * RefreshSummary then fills the per-heading totals and groups the smaller ones. Password-protected
 * accounts limit the query through getPasswordRestriction, and picking such an account in the
 * selector goes through CheckPasswordProtection and PasswordCurrentAccount. The pending-flag menu
 * actions save changes through the ledger provider and then call Refresh again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Printing;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{

    /// <summary>
    /// The translation id is the same one the Name property returns, so the class caption and the
    /// report title match.
    /// </summary>
    [ClassTranslation(32962)]
    [ReportDataType(typeof(BusinessAccountLedgerData))]
	public class BusinessAccountReport : ReportBase
	{
        /// <summary>
        /// Holds the detail rows shown by the report. Refresh replaces it only when the query
        /// returns a table, so a null table leaves the previous rows in place.
        /// </summary>
        private List<BusinessAccountLedgerData> _values = new List<BusinessAccountLedgerData>();
        /// <summary>
        /// Holds the summary header. Refresh replaces it before each run, because both
        /// GetValuesFromDataTable and RefreshSummary add into it.
        /// </summary>
        private BusinessAccountSummary _businessAccountSummmaryData = new BusinessAccountSummary();
        /// <summary>
        /// Treasury settings that give the account headings assigned to sale and purchase document
        /// rows in GetValuesFromDataTable.
        /// </summary>
        private XConfigTreasury _config = null;

        private ReportParameterList<int> _businessAccount;
        private ReportParameterList<int> _balanceType;
        private ReportParameterList<int> _accountCategory;
        private ReportParameterList<int> _accountHeading;
        private ReportParameterList<string> _sortField;
        /// <summary>
        /// Mirror of the balance-type selector that GetQuery reads to decide whether to filter. It
        /// is kept in step by balanceTypeFilterSelectionChanged.
        /// </summary>
        private int balanceTypeSelected;
        /// <summary>
        /// Balance-type codes 1 and 2 match the BalanceType column: GetValuesFromDataTable adds
        /// type 2 to running balances and subtracts any other type. Code 3 means no filter.
        /// </summary>
        private const int balanceTypeFilter_Expense = 1;
        private const int balanceTypeFilter_Revenue = 2;
        private const int balanceTypeFilter_AllType = 3;
        
        /// <summary>
        /// The setup order is parameters, then configuration, then the default balance filter and
        /// the column list.
        /// </summary>
        public BusinessAccountReport()
		{
            // Allowing multiple selection is what fills SelectedItems, which the pending-flag menu
            // actions prefer over SelectedItem.
            this.AllowMultipleSelection = true;
            this.SetupParams();
            this.LoadConfigDetails();
            this.balanceTypeSelected = balanceTypeFilter_AllType;
            // Columns come from the members of BusinessAccountLedgerData, the same type that
            // ValuesType reports.
            _columns = RalnoRa.Utils.Extensions.GetColumns(typeof(BusinessAccountLedgerData));

		}

        #region Properties

        private ReportParameter<Framework.Date> _initialDate;

        private ReportParameter<Framework.Date> _finalDate;

        private ReportParameter<bool> _withDocuments;

        private ReportParameterGroup _viewBy;

        private ObservableCollection<Framework.Column> _columns;

        private List<ReportParameter> _extraParams;

        public ReportParameterList<int> BusinessAccount
        {
            get { return this._businessAccount; }
            set { this._businessAccount = value; }
        }

        public ReportParameterList<int> BalanceType
        {
            get { return this._balanceType; }
            set { this._balanceType = value; }
        }
      
        public int BalanceTypeSelected
        {
            get { return this.balanceTypeSelected; }
            set { this.balanceTypeSelected = value; }
        }

        public ReportParameterList<int> AccountCategory
        {
            get { return _accountCategory; }
            set { _accountCategory = value; }
        }

        public ReportParameterList<int> AccountHeading
        {
            get { return _accountHeading; }
            set { _accountHeading = value; }
        }

        public ReportParameter<RalnoRa.Framework.Date> InitialDate
        {
            get { return this._initialDate; }
            set { this._initialDate = value; }
        }

        public ReportParameter<RalnoRa.Framework.Date> FinalDate
        {
            get { return this._finalDate; }
            set { this._finalDate = value; }
        }

        #endregion

        #region Column generatoe 

        /// <summary>
        /// Returns the name of the column generator style that the base report uses to lay out
        /// columns.
        /// </summary>
        public override string ColumnGenerator { get { return "columnGeneratorStyleWithWidth"; } }

        #endregion
        /// <summary>
        /// The 0 entry comes first. getPasswordRestriction treats account 0 as every account the
        /// user may see, and it is also the value the password prompt falls back to.
        /// </summary>
        private List<KeyValuePair<int, string>> populateBusinessAccount()
        {
            List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
            list.Add(new KeyValuePair<int, string>(0, Language.Translate(33002)));
            foreach (BusinessAccount businessAccount in GlobalVars.GlobalListBusinessAccount)
            {
                list.Add(new KeyValuePair<int, string>(businessAccount.Id, businessAccount.Name));
            }
            return list;
        }

        /// <summary>
        /// The leading 0 entry makes GetQuery leave out the heading filter. Non-zero ids are the
        /// ids from the global heading list.
        /// </summary>
        private List<KeyValuePair<int, string>> populateAccountHeading()
        {
            List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
            list.Add(new KeyValuePair<int, string>(0, Language.Translate(33002)));

            foreach (AccountHeadingBE account in GlobalVars.GlobalListAccountHeading)
            {
                list.Add(new KeyValuePair<int, string>(account.Id, account.Name));
            }
            return list;
        }

        /// <summary>
        /// Same layout as the heading list: 0 adds no category filter, and any other id filters on
        /// AccountCategoryId.
        /// </summary>
        private List<KeyValuePair<int, string>> populateAccountCategory()
        {
            List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
            list.Add(new KeyValuePair<int, string>(0, Language.Translate(33002)));
            foreach (AccountCategoriesBE account in GlobalVars.GlobalListAccountCategories)
            {
                list.Add(new KeyValuePair<int, string>(account.Id, account.Name));
            }
            return list;
        }
       
		/// <summary>
		/// Builds every parameter and adds the groups to ParameterGroups in display order: account
		/// and sort, dates, heading and category, balance type, documents. ExecuteQuery receives
		/// these groups, so every ParamHolder used in the SQL must belong to a parameter in one of
		/// them.
		/// </summary>
		private void SetupParams()
		{
            // The account selector starts at 0, meaning all accounts. Its value goes into the
            // password restriction as literal SQL, not through @businessAccount.
            this._businessAccount = new ReportParameterList<int>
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
            // Selecting a password-protected account may open a password prompt, and a declined
            // prompt resets the selection to 0.
            this._businessAccount.SelectionChanged += new EventHandler<EventArgs>(this.BusinessAccountSelectoinChanged);

            this._accountHeading = new ReportParameterList<int>
            {
                Name = "accountHeadings",
                Description = "",
                Caption = Language.Translate(33004),
                CaptionWidth = 45,
                ParamHolder = "@accountHeading",
                Value = 0,
                Dynamic = false,
                ValueWidth = 120,
                ValueList = populateAccountHeading(),
                ViewType = ReportParameter.ParameterViewType.ComboBox,
                ShowOnWidget = true
            };

            this._accountCategory = new ReportParameterList<int>
            {
                Name = "accountCategorys",
                Description = "",
                Caption = Language.Translate(33005),
                CaptionWidth = 54,
                ParamHolder = "@accountCategory",
                Value = 0,
                Dynamic = false,
                ValueWidth = 120,
                ValueList = populateAccountCategory(),
                ViewType = ReportParameter.ParameterViewType.ComboBox,
                ShowOnWidget = true
            };

            // The two values are real ledger column names. GetQuery inserts the chosen one
            // directly into the WHERE clause and also uses it to pick the ORDER BY and the date
            // column used for documents.
            this._sortField = new ReportParameterList<string>
            {
                Name = "sortField",
                Description = Language.Translate(42933),
                Caption = Language.Translate(42933),
                CaptionWidth = 40,
                ValueWidth = 130,
                ParamHolder = "@orderfield",
                ValueList = new List<KeyValuePair<String, String>>{
                    new KeyValuePair<String,String>("CreationDate", Language.Translate(41772)),
                    new KeyValuePair<String,String>("PaymentDate", Language.Translate(5048))},
                Value = "CreationDate",
                ShowOnWidget = true,
                Dynamic = false
            };

            // The first group pairs the account with the sort field, so both show together on the
            // widget.
            this.ParameterGroups.Add(
                new ReportParameterGroup(Language.Translate(33006))
                {
                    Parameters = new List<ReportParameter> { (ReportParameter)this._businessAccount, (ReportParameter)this._sortField }
                });

            // The default range runs from January 1 of the current year to today. Only the final
            // date limits the ledger rows in SQL; the initial date splits rows between the opening
            // balance and the listed rows.
            this._initialDate = new ReportParameter<Framework.Date>()
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                CaptionWidth = 65,
                Value = (RalnoRa.Framework.Date)new System.DateTime(System.DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                Dynamic = false,
                ShowOnWidget = true
            };

            // The date is rebuilt from year, month and day so that the time of day is dropped.
            this._finalDate = new ReportParameter<Framework.Date>()
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                CaptionWidth = 65,
                Value = (RalnoRa.Framework.Date)new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day),
                ParamHolder = "@finalDate",
                Dynamic = false,
                ShowOnWidget = true
            };

            // When true, GetQuery appends a UNION ALL of document headers. Those rows carry
            // BusinessAccountId 0, and GetValuesFromDataTable treats them as documents.
            this._withDocuments = new ReportParameter<bool>
            {
                Name = "WithDocuments",
                Description = Language.Translate(33007),
                Caption = Language.Translate(33008),
                ParamHolder = "@WithDocuments",
                Value = false,
                Dynamic = false,
                ShowOnWidget = true
            };

            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter> { (ReportParameter)this._initialDate, (ReportParameter)this._finalDate }
            });

            // Value 3 is the same code as balanceTypeFilter_AllType, so by default GetQuery adds
            // no balance filter and balanceTypeSelected starts in step with the selector.
            this._balanceType = new ReportParameterList<int>
            {
                Name = "BalanceType",
                Description = "",
                Caption = Language.Translate(33009),
                ParamHolder = "@balanceTypeFilter",
                CaptionWidth = 25,
                Value = 3,  //all types selected 
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>(3, Language.Translate(33010)),
                    new KeyValuePair<int, string>(balanceTypeFilter_Expense,    Language.Translate(33011)),
                    new KeyValuePair<int, string>(balanceTypeFilter_Revenue,    Language.Translate(33012))
                },
                ValueWidth = 70,
                ViewType = ReportParameter.ParameterViewType.ComboBox,
                ShowOnWidget = true
            };
            // The handler copies the selector value into balanceTypeSelected, which GetQuery
            // checks when it builds both the ledger and document filters.
            this._balanceType.SelectionChanged += new EventHandler<EventArgs>(this.balanceTypeFilterSelectionChanged);

            this._extraParams = new List<ReportParameter>() { (ReportParameter)_accountHeading, (ReportParameter)_accountCategory };

            // Heading and category sit side by side in one horizontal group.
            _viewBy = new ReportParameterGroup(Language.Translate(33013))
            {
                Parameters = new List<ReportParameter>(),
                Orientation = ReportParameterGroup.ItemOrientation.Horizontal
            };
            _viewBy.Parameters.Add(this._accountHeading);
            _viewBy.Parameters.Add(this._accountCategory);
            this.ParameterGroups.Add(_viewBy);

            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33014))
            {
                Parameters = new List<ReportParameter> { (ReportParameter)this._balanceType }
            });

            // The documents toggle has a group of its own, added last.
            ReportParameterGroup parameterGroup = new ReportParameterGroup(Language.Translate(33015))
            {
                Parameters = new List<ReportParameter>()
            };
            parameterGroup.Parameters.Add((ReportParameter)this._withDocuments);
            this.ParameterGroups.Add(parameterGroup);
        }

        /// <summary>
        /// Finds the chosen account by comparing its id as text with the parameter's ParamValue
        /// string, then runs the password check. If no account matches, as with the 0 entry,
        /// nothing happens.
        /// </summary>
        private void BusinessAccountSelectoinChanged(object sender, EventArgs e)
        {
            BusinessAccount selectedAccount = GlobalVars.GlobalListBusinessAccount.FirstOrDefault(x => x.Id.ToString() == this._businessAccount.ParamValue);
            if (selectedAccount != null)
            {
                CheckPasswordProtection(selectedAccount);
            }
        }
        
        /// <summary>
        /// Only codes 1, 2 and 3 update balanceTypeSelected. Any other value leaves the previous
        /// selection in place.
        /// </summary>
        private void balanceTypeFilterSelectionChanged(object sender, EventArgs e)
		{
            switch (this._balanceType.Value)
			{
                case balanceTypeFilter_AllType:
                    this.balanceTypeSelected = balanceTypeFilter_AllType;
                    return;
                case balanceTypeFilter_Expense:
                    this.balanceTypeSelected = balanceTypeFilter_Expense;
                    return;
                case balanceTypeFilter_Revenue:
                    this.balanceTypeSelected = balanceTypeFilter_Revenue;
                    return;
			}
		}

        private void businessAcoountFilterSelectionChanged(object sender, EventArgs e)
        {
            if (this._businessAccount.Value == 0)
            {
                this._withDocuments.IsEnabled = true;
            }
            else
            {
                this._withDocuments.IsEnabled = false;
            }
        }

        #region [ ReportBase implementation ]

        public override string Name
        {
            get
            {
                return Language.Translate(32962);
            }
        }

        /// <summary>
        /// Returns the list last set by Refresh or SetValues.
        /// </summary>
        public override IList Values
        {
            get
            {
                return this._values;
            }
        }

        public override Type ValuesType
        {
            get
            {
                return typeof(BusinessAccountLedgerData);
            }
        }

		/// <summary>
		/// Columns are built once in the constructor and are never rebuilt.
		/// </summary>
		public override ObservableCollection<Framework.Column> Columns
		{
			get
			{
				return _columns;
			}
		}

        #endregion

        /// <summary>
        /// GetQuery embeds ParamValue strings directly into the SQL, so they must be set before it
        /// runs. Example: a final date of March 5 becomes "2024-03-05" in "yyyy-MM-dd" form.
        /// </summary>
        public override void Refresh()
        {
            // A fresh summary with empty heading dictionaries and zero balances.
            // GetValuesFromDataTable adds into these totals as it reads rows, so this reset must
            // come before the query.
            _businessAccountSummmaryData = new BusinessAccountSummary()
            {
                TotalExpensesbyHeading = new Dictionary<string, Decimal>(),
                TotalRevenuesbyHeading = new Dictionary<string, Decimal>(),
                EffectiveBalance = 0,
                EffectiveExpenseBalance = 0,
                EffectiveRevenueBalance = 0,
                ProjectedBalance = 0,
                ProjectedExpenseBalance = 0,
                ProjectedRevenueBalance = 0
            };
            // The dates are formatted as ISO strings so they can be compared as text with
            // Date(...) results and used in BETWEEN in the SQL.
            this._initialDate.ParamValue = this._initialDate.Value.ToString("yyyy-MM-dd");
            this._finalDate.ParamValue = this._finalDate.Value.ToString("yyyy-MM-dd");
            this._accountCategory.ParamValue = this._accountCategory.Value.ToString();
            this._accountHeading.ParamValue = this._accountHeading.Value.ToString();
            _businessAccount.ParamValue = _businessAccount.Value.ToString();

            // The third argument is an empty extra-parameter list. Placeholders resolve only from
            // ParameterGroups.
            DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups, new List<ReportParameter>());

            // The cast holds because GetValuesFromDataTable always builds a
            // List<BusinessAccountLedgerData>.
            if (dataTable != null)
            {
                this._values = (List<BusinessAccountLedgerData>)this.GetValuesFromDataTable(dataTable);
            }

            //compute resume:
            if (this._values.Count > 0)
            {
                // Heading totals and the account lookup run only when there are rows, so an empty
                // result keeps empty dictionaries and a null Account.
                this.RefreshSummary();
            }

            // Listeners are told only after the values and the summary are complete.
            if (this.ReportRefreshed != null)
			{
				this.ReportRefreshed(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Loads the selected account, 0 when all are selected, for the summary header. It then
		/// adds each row into the per-heading dictionaries and caps each dictionary at seven named
		/// headings plus one "others" entry.
		/// </summary>
		private void RefreshSummary()
		{
			// The lookup uses the selector's Value, not its ParamValue string.
			this._businessAccountSummmaryData.Account = new BusinessAccountProvider().Get(_businessAccount.Value);

			foreach (BusinessAccountLedgerData item in this._values)
			{
                CountBalancebyHeading(item);
            }


            //if expenses are grouped, show the nº of heading defined in limit shown plus one with the total of others ones:
            int limitShown = 7;
            // With limit 7, a dictionary with 8 or more headings becomes 8 entries: the 7 largest
            // plus one sum of the rest.
            this.GroupTotalsByHeading(limitShown);
        }
		
		/// <summary>
		/// Expenses and revenues are capped separately by the same rule. A dictionary at or under
		/// the limit is left exactly as it was built.
		/// </summary>
		private void GroupTotalsByHeading(int limitShown)
        {
            // Example: nine expense headings worth 50, 40, 30, 20, 10, 9, 8, 5 and 2. The first
            // seven stay, and 5 + 2 = 7 goes under the translated "others" key.
            if (this._businessAccountSummmaryData.TotalExpensesbyHeading.Count > limitShown)
            {
                decimal totalRest = 0;
                int totalKeysVisible = 0;

                Dictionary<string, decimal> newData = new Dictionary<string, decimal>();

                // The dictionary is rebuilt in descending value order so that the loop below takes
                // the largest headings first.
                this._businessAccountSummmaryData.TotalExpensesbyHeading = this._businessAccountSummmaryData.TotalExpensesbyHeading.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value); ;

                // totalKeysVisible counts every key visited, so keys from position limitShown
                // onward are summed into totalRest instead of copied.
                foreach (String key in this._businessAccountSummmaryData.TotalExpensesbyHeading.Keys)
                {
                    if (totalKeysVisible < limitShown)
                    {
                        //add normal (no groupped)
                        decimal value = 0;
                        this._businessAccountSummmaryData.TotalExpensesbyHeading.TryGetValue(key, out value);
                        newData.Add(key, value);
                    }
                    else
                    {
                        //add to others (sum)
                        decimal value = 0;
                        this._businessAccountSummmaryData.TotalExpensesbyHeading.TryGetValue(key, out value);
                        totalRest += value;
                    }
                    totalKeysVisible++;
                }
                //add total others to total list
                newData.Add(Language.Translate(37166), totalRest);
                //sub totals
                this._businessAccountSummmaryData.TotalExpensesbyHeading = newData;
            }

            // Same capping for revenues. Here each TryGetValue result is checked, but the keys
            // come from the same dictionary, so the lookups find them.
            if (this._businessAccountSummmaryData.TotalRevenuesbyHeading.Count > limitShown)
            {
                decimal totalRest = 0;
                int totalKeysVisible = 0;

                Dictionary<string, decimal> newData = new Dictionary<string, decimal>();

                this._businessAccountSummmaryData.TotalRevenuesbyHeading = this._businessAccountSummmaryData.TotalRevenuesbyHeading.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);

                foreach (String key in this._businessAccountSummmaryData.TotalRevenuesbyHeading.Keys)
                {
                    if (totalKeysVisible < limitShown)
                    {
                        //add normal (no groupped)
                        decimal value = 0;
                        if (this._businessAccountSummmaryData.TotalRevenuesbyHeading.TryGetValue(key, out value))
                        {
                            newData.Add(key, value);
                        };
                    }
                    else
                    {
                        //add to others (sum)
                        decimal value = 0;
                        if (this._businessAccountSummmaryData.TotalRevenuesbyHeading.TryGetValue(key, out value))
                        {
                            totalRest += value;
                        };
                    }
                    totalKeysVisible++;
                }
                //add total others to total list
                newData.Add(Language.Translate(37166), totalRest);
                //sub totals
                this._businessAccountSummmaryData.TotalRevenuesbyHeading = newData;
            }
        }

		private void CountBalance(BusinessAccountLedgerData item)
		{
            if (item.DueValue == 0)
			{
                if ((!item.IsPending) && ((item.CreationDate) <= DateTime.Now))
				{
					this._businessAccountSummmaryData.EffectiveBalance += ((item.BalanceType == 1) ? item.Amount : (-item.Amount));
					this._businessAccountSummmaryData.ProjectedBalance += ((item.BalanceType == 1) ? item.Amount : (-item.Amount));
					if (item.BalanceType == 1)
					{
						this._businessAccountSummmaryData.EffectiveExpenseBalance += item.Amount;
						this._businessAccountSummmaryData.ProjectedExpenseBalance += item.Amount;
					}
					else
					{
						this._businessAccountSummmaryData.EffectiveRevenueBalance += item.Amount;
						this._businessAccountSummmaryData.ProjectedRevenueBalance += item.Amount;
					}
				}
				else
				{
					this._businessAccountSummmaryData.ProjectedBalance += ((item.BalanceType == 1) ? item.Amount : (-item.Amount));
					if (item.BalanceType == 1)
					{
						this._businessAccountSummmaryData.ProjectedExpenseBalance += item.Amount;
					}
					else
					{
						this._businessAccountSummmaryData.ProjectedRevenueBalance += item.Amount;
					}
				}
			}
			else
            { 
				this._businessAccountSummmaryData.EffectiveBalance += ((item.BalanceType == 1) ? (item.Amount - item.DueValue) : (-item.Amount + item.DueValue));
				this._businessAccountSummmaryData.ProjectedBalance += ((item.BalanceType == 1) ? (item.Amount) : (-item.Amount));
				if (item.BalanceType == 1)
				{
                    this._businessAccountSummmaryData.EffectiveExpenseBalance += (item.Amount - item.DueValue);
					this._businessAccountSummmaryData.ProjectedExpenseBalance += item.Amount;
				}
				else
				{
					this._businessAccountSummmaryData.EffectiveRevenueBalance += (item.Amount - item.DueValue);
					this._businessAccountSummmaryData.ProjectedRevenueBalance += item.Amount;
				}
			}
        }

		/// <summary>
		/// Adds one row's amount to the per-heading total for its side. BalanceType 2 goes to
		/// revenues and every other value to expenses. Keys are heading names, so two headings with
		/// the same name share one total.
		/// </summary>
		private void CountBalancebyHeading(BusinessAccountLedgerData item)
		{
            // Document rows from the union may arrive here with heading 0 or with the configured
            // sale or purchase heading that GetValuesFromDataTable set.
            if (item.BalanceType == 2) // revenue
            {
                // For revenues, an id of zero or below is put under the translated "no heading"
                // key.
                if (item.AccountHeadingId <= 0)
                {
                    if (this._businessAccountSummmaryData.TotalRevenuesbyHeading.ContainsKey(Language.Translate(34566)))
                    {
                        this._businessAccountSummmaryData.TotalRevenuesbyHeading[Language.Translate(34566)] += item.Amount;
                    }
                    else
                    {
                        this._businessAccountSummmaryData.TotalRevenuesbyHeading.Add(Language.Translate(34566), item.Amount); 
                    }
                }
                else
                {
                    // A heading id that is not in the global list adds nothing, so the amount is
                    // left out of the heading breakdown.
                    AccountHeadingBE head = GlobalVars.GlobalListAccountHeading.FirstOrDefault(x => x.Id == item.AccountHeadingId);
                    if (head != null)
                    {
                        if (this._businessAccountSummmaryData.TotalRevenuesbyHeading.ContainsKey(head.Name))
                        {
                            this._businessAccountSummmaryData.TotalRevenuesbyHeading[head.Name] += item.Amount;
                        }
                        else
                        {
                            this._businessAccountSummmaryData.TotalRevenuesbyHeading.Add(head.Name, item.Amount);
                        }
                    }
                }
                
            }
            else // expense
            {
                // For expenses, only an id of exactly 0 goes to the "no heading" key. A negative
                // id goes through the lookup and is dropped when no heading matches.
                if (item.AccountHeadingId == 0)
                {
                    if (this._businessAccountSummmaryData.TotalExpensesbyHeading.ContainsKey(Language.Translate(34566)))
                    {
                        this._businessAccountSummmaryData.TotalExpensesbyHeading[Language.Translate(34566)] += item.Amount;
                    }
                    else
                    {
                        this._businessAccountSummmaryData.TotalExpensesbyHeading.Add(Language.Translate(34566), item.Amount); 
                    }
                }
                else
                {
                    // Same lookup as for revenues: an unknown heading id leaves the amount out of
                    // the expense breakdown.
                    AccountHeadingBE head = GlobalVars.GlobalListAccountHeading.FirstOrDefault(x => x.Id == item.AccountHeadingId);
                    
                    if (head != null)
                    {
                        string key = head.Name;
                        if (this._businessAccountSummmaryData.TotalExpensesbyHeading.ContainsKey(key))
                        {
                            this._businessAccountSummmaryData.TotalExpensesbyHeading[key] += item.Amount;
                        }
                        else
                        {
                            this._businessAccountSummmaryData.TotalExpensesbyHeading.Add(key, item.Amount);
                        }
                    }
                }
            }            
        }

        /// <summary>
        /// The ledger side is bounded only by the final date, so earlier rows come back too and
        /// GetValuesFromDataTable can fold them into an opening balance. Document rows are bounded
        /// on both ends by the date range.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // BalanceType, AccountHeadingId and AccountCategoryId are referenced unqualified. In
            // the outer WHERE they resolve to BusinessAccountLedger columns, because that WHERE
            // filters only the ledger side; the documents union applies the balance type itself.
            string queryFilterBalanceType = this.balanceTypeSelected == balanceTypeFilter_AllType ? "" : " AND BalanceType = " + this._balanceType.ParamHolder;
            // A heading or category of 0 adds only a space, so the filter is left out. Any other
            // value filters through its placeholder.
            string queryFilterAccountHead = _accountHeading.Value == 0 ? " " : " AND AccountHeadingId = " + this._accountHeading.ParamHolder;
            string queryFilterAccountCat = _accountCategory.Value == 0 ? " " : " AND AccountCategoryId = " + this._accountCategory.ParamHolder;
            string queryFilterDocs = "";


            //get all with doc != null
            //filter by Payment Date
            //union all
            string passwordProtected = getPasswordRestriction(_businessAccount.Value);
            // An empty restriction adds no condition. Otherwise it is ANDed with the other
            // filters, so it can only narrow the ledger rows.
            string queryPasswordProtected = passwordProtected == string.Empty ? " " : " AND " + passwordProtected + " ";

            // The union has to produce the same columns, in the same order, as the ledger select
            // for UNION ALL to line up. Document rows fill the ledger-only columns with 0 and take
            // their amount and due value from the header.
            if (_withDocuments.Value)
            {
                // Documents are limited by due date when sorting by payment date and by creation
                // date otherwise, which matches the DueDate-as-PaymentDate mapping in the union.
                string filterByDate = this._sortField.Value == "PaymentDate" ? "DueDate" : "CreationDate";
                // CashierFlow 1 maps to BalanceType 2 and CashierFlow 2 maps to 1. Flow 0 is left
                // out by the WHERE. When a balance type is chosen, the same CASE is compared with
                // @balanceTypeFilter. Comments join the document type description, series and
                // number, with ifnull turning a missing description into an empty string.
                queryFilterDocs =
             " \r\n                                " +
             "Union ALL (" +
             "\t\t                            select  " +
             "\n                                  0 as Id, "+
             "\n                                  0 as BusinessAccountId, " +
             "\t\t                              DocumentsHeaders.CreationDate as CreationDate, " +
	         "\t\t                              DocumentsHeaders.DueDate as PaymentDate,   " +
             "\t\t                              0 as EntityType, " +
             "\t\t                              DocumentsHeaders.EntityKeyId as EntityKeyId,   " +
             "\t\t                              0 as AccountHeadingId,  " +
             "\t\t                              0 as AccountCategoryId,   " +
             "\t\t                              (case" +
             "\t\t\t                              when XConfigDocumentsTypes.CashierFlow = 1 then 2" +
             "\t\t\t                              when XConfigDocumentsTypes.CashierFlow = 2 then 1" +
             "\t\t\t                              else 0 " +
             "\t\t                              end) as BalanceType, " +
             "\t\t                              DocumentsHeaders.Total as Amount, " +
	         "\t\t                              Concat(ifnull(XConfigDocumentsTypes.Description,'') , ' ' ,  DocumentsHeaders.SerieId , '/' , DocumentsHeaders.Number) as Comments,  " +
             "\t\t                              0 as CurrencyId,  " +
             "\t\t                              0 as CurrencyRate,   " +
             "\t\t                              0 as DocReferences,  " +
	         "\t\t                              0 as IsManual,  " +
	         "\t\t                              0 as IsPending, " +
             "\t\t                              DocumentsHeaders.DueValue  as DueValue, " +
             "\t\t                              documentsheaders.DocumentTypeId as DocumentTypeId, " +
             "\t\t                              DocumentsHeaders.SerieId as DocumentSerieId,  " +
             "\t\t                              DocumentsHeaders.Number as DocumentNumber,  " +
             "\t\t                              DocumentsHeaders.Guid as DocumentGuid " +
	         "\t\t                            from DocumentsHeaders   " +
             "\t\t                              left join XConfigDocumentsTypes on   " +
             "\t\t                              DocumentsHeaders.DocumentTypeId = XConfigDocumentsTypes.Id   " +
             "\t\t                            Where   " +
	         "\t\t                                (DocumentsHeaders." + filterByDate +" BETWEEN '"+ this._initialDate.ParamValue + "' AND '" + this._finalDate.ParamValue +"' )   " +
             "                                        and XConfigDocumentsTypes.CashierFlow <> 0 "+
             (this.balanceTypeSelected == balanceTypeFilter_AllType ? "" : " and (case when XConfigDocumentsTypes.CashierFlow = 1 then 2 when XConfigDocumentsTypes.CashierFlow = 2 then 1 else 0 end) = " + this._balanceType.ParamHolder + " ") +
             "\t                            )" +
                 "                                ";
            }

            // The first sort key follows the chosen date field. GetValuesFromDataTable builds
            // running balances in row order, so this ORDER BY sets the order in which balances
            // accumulate.
            string orderByDate = "CreationDate, Date(PaymentDate), BalanceType";
            if (this._sortField.Value == "PaymentDate"){
                orderByDate = "Date(PaymentDate), CreationDate, BalanceType";
            }
            // Where the ledger row's own entity, type, series or number is 0, the CASE expressions
            // fall back to the matching document header. If there is no document header, they use
            // the receipt joined on the same Guid. DueValue is always 0 for ledger rows.
            ReportQuery query = new ReportQuery
			{
				Sql =
					"\r\n                        select \r\n                            BusinessAccountLedger.Id, \r\n                            BusinessAccountId, \r\n                            BusinessAccountLedger.CreationDate, \r\n                            PaymentDate,\r\n                            EntityType, \r\n                            CASE WHEN BusinessAccountLedger.EntityKeyId = 0 THEN \r\n\t\t                        (case WHEN headers1.EntityKeyId Is NULL THEN receipts.EntityKeyId \r\n\t\t\t                        ELSE headers1.EntityKeyId END )\r\n\t\t                        ELSE BusinessAccountLedger.EntityKeyId\r\n\t                        END as EntityKeyId,\r\n                            AccountHeadingId, \r\n                            AccountCategoryId, \r\n                            BalanceType, \r\n                            Amount, \r\n                            Comments,  \r\n                            BusinessAccountLedger.CurrencyId, \r\n                            BusinessAccountLedger.CurrencyRate, \r\n                            DocReferences, \r\n                            IsManual, \r\n                            IsPending , \r\n                            0 as DueValue, \r\n                            CASE WHEN BusinessAccountLedger.DocumentTypeId = 0\r\n\t\t                        THEN case WHEN headers1.documenttypeid IS NULL\r\n\t\t\t                        THEN receipts.DocumentTypeId ELSE headers1.DocumenttypeID END \r\n\t\t                        ELSE BusinessAccountLedger.DocumentTypeId\r\n\t                        END as DocumentTypeId,\r\n\t                        CASE WHEN BusinessAccountLedger.DocumentSerieId = 0 THEN \r\n\t\t                        (case WHEN headers1.SerieId IS NULL THEN receipts.SerieId \r\n\t\t\t                        ELSE headers1.SerieId END )\r\n\t\t                        ELSE BusinessAccountLedger.DocumentSerieId\r\n\t                        END as DocumentSerieId,\r\n\t                        CASE WHEN BusinessAccountLedger.DocumentNumber = 0 THEN \r\n\t\t                        (case WHEN headers1.Number Is NULL THEN receipts.Number \r\n\t\t\t                        ELSE headers1.Number END )\r\n\t\t                        ELSE BusinessAccountLedger.DocumentNumber\r\n\t                        END as DocumentNumber,\r\n\t                        DocumentGuid\r\n                    from\r\n                    (\r\n\t                    BusinessAccountLedger\r\n                        LEFT JOIN DocumentsHeaders AS headers1\r\n                          ON headers1.Guid = BusinessAccountLedger.DocumentGuid\r\n                        LEFT JOIN ReceiptsHeaders AS receipts\r\n                          ON receipts.Guid = BusinessAccountLedger.DocumentGuid\r\n                    )\r\n                    " + ReportQuery.WHERE_CLAUSE + queryFilterDocs + " Order by "+ orderByDate +";",
				WhereClause =
					"" +
					" WHERE (  " +
						" ( " +
							"Date(BusinessAccountLedger."+ this._sortField.Value + ") <= '" + this._finalDate.ParamValue + "' " +
						" ) " +
						queryFilterBalanceType + queryFilterAccountHead + queryFilterAccountCat + queryPasswordProtected +
						" )",
				DataTableName = "BusinessAccountReport"
			};
			return query;
        }

		/// <summary>
		/// Turns the query rows into ledger items in query order. Rows dated before the initial
		/// date, by the chosen sort field, are merged into one opening-balance row at the top.
		/// Every row read also adds into the summary's effective and projected totals.
		/// </summary>
		public override IList GetValuesFromDataTable(DataTable dt)
		{
			List<BusinessAccountLedgerData> list = new List<BusinessAccountLedgerData>(dt.Rows.Count);
            // Created on the first row before the initial date and updated by each later one, so
            // after the loop it holds the balance as of the last such row.
            BusinessAccountLedgerData initialRow = null;
            decimal runningBalance = 0;
            decimal projectedRunningBalance = 0;
            for (int i = 0; i < dt.Rows.Count; i++)
			{
				DataRow dataRow = dt.Rows[i];
                
				BusinessAccountLedgerData ledger = new BusinessAccountLedgerData();
				// Every column is read only when it is not DBNull, so missing values keep the
				// defaults of BusinessAccountLedgerData.
				if (!dataRow.IsNull("Id"))
				{
					ledger.Id = Convert.ToInt32(dataRow["Id"].ToString());
				}
				if (!dataRow.IsNull("IsPending"))
				{
					ledger.IsPending = Convert.ToBoolean(dataRow["IsPending"]);
				}
				if (!dataRow.IsNull("CreationDate"))
				{
					ledger.CreationDate = Convert.ToDateTime(dataRow["CreationDate"].ToString());
				}
				if (!dataRow.IsNull("PaymentDate"))
				{
					ledger.PaymentDate = Convert.ToDateTime(dataRow["PaymentDate"].ToString());
                }

				// The holder texts take the Description of the matching global heading or
				// category. An id with no match leaves the holder unset.
				if (!dataRow.IsNull("AccountHeadingId"))
				{
					ledger.AccountHeadingId = Convert.ToInt32(dataRow["AccountHeadingId"].ToString());

                    if (GlobalVars.GlobalListAccountHeading.Any(c => c.Id == ledger.AccountHeadingId))
                    {
                        ledger.AccountHeadingHolder = GlobalVars.GlobalListAccountHeading.FirstOrDefault(c => c.Id == ledger.AccountHeadingId).Description;
                    }
				}
				if (!dataRow.IsNull("AccountCategoryId"))
				{
					ledger.AccountCategoryId = Convert.ToInt32(dataRow["AccountCategoryId"].ToString());

                    if (GlobalVars.GlobalListAccountCategories.Any(c => c.Id == ledger.AccountCategoryId))
					{
                        ledger.AccountCategoryHolder = GlobalVars.GlobalListAccountCategories.FirstOrDefault(c => c.Id == ledger.AccountCategoryId).Description;
                    }
                }
				if (!dataRow.IsNull("BalanceType"))
				{
					ledger.BalanceType = Convert.ToInt32(dataRow["BalanceType"].ToString());
				}
				if (!dataRow.IsNull("Amount"))
				{
					ledger.Amount = Convert.ToDecimal(dataRow["Amount"].ToString());
				}
				if (!dataRow.IsNull("Comments"))
				{
					ledger.Comments = dataRow["Comments"].ToString();
				}
				// Document rows from the union carry 0 here. A NULL becomes -1, which the document
				// branch below does not treat as a document.
				if (!dataRow.IsNull("BusinessAccountId"))
				{
					ledger.BusinessAccountId = Convert.ToInt32(dataRow["BusinessAccountId"].ToString());
                }
                else
                {
                    ledger.BusinessAccountId = -1;
                }
                if (!dataRow.IsNull("DueValue"))
                {
                    ledger.DueValue = Convert.ToDecimal(dataRow["DueValue"].ToString());
                }
                if (!dataRow.IsNull("DocumentTypeId"))
                {
                    ledger.DocumentTypeId = Convert.ToInt32(dataRow["DocumentTypeId"].ToString());                    
                }
                if (!dataRow.IsNull("DocumentSerieId"))
                {
                    ledger.DocSerieId = Convert.ToInt32(dataRow["DocumentSerieId"].ToString());
                }
                if (!dataRow.IsNull("DocumentNumber"))
                {
                    ledger.DocNumber = Convert.ToInt32(dataRow["DocumentNumber"].ToString());
                }

                // A document identifier is built only for a non-zero type. It supplies the short
                // display name and the acronym taken from its entity type.
                if (ledger.DocumentTypeId != 0)
                {
                    DocumentIdentifier docIdentifier = new DocumentIdentifier(ledger.DocumentTypeId, ledger.DocSerieId, ledger.DocNumber);
                    ledger.DocShortName = docIdentifier.ToString();
                    ledger.DocAcronym = docIdentifier.TypeEntity.KeyId;
                }
                // The entity name is filled only when the key is in the global entity dictionary.
                // Otherwise only the key is kept.
                if (!dataRow.IsNull("EntityKeyId"))
                {
                    ledger.CustomerKeyId = dataRow["EntityKeyId"].ToString();

                    if (GlobalVars.GlobalDictionaryEntities.ContainsKey(ledger.CustomerKeyId))
                    {
                        var entity = GlobalVars.GlobalDictionaryEntities[ledger.CustomerKeyId];
                        ledger.CustomerName = entity.Name;
                    }
                }
                // Only real ledger rows, with an id above 0, get the account description. Document
                // rows (0) and NULL-account rows (-1) are skipped.
                if (ledger.BusinessAccountId > 0)
                {
                    var account = GlobalVars.GlobalListBusinessAccount.FirstOrDefault(x => x.Id == ledger.BusinessAccountId);
                    if(account != null)
                        ledger.BusinessAccountDescription = account.Description;
                }

                // The effective running balance skips pending rows, while the projected one below
                // includes them. Example: revenue 100, then pending expense 30, gives effective
                // 100 and projected 70.
                if (!ledger.IsPending)
				{
					runningBalance = ((ledger.BalanceType == 2) ? (runningBalance + ledger.Amount) : (runningBalance - ledger.Amount));
				}
				projectedRunningBalance = ((ledger.BalanceType == 2) ? (projectedRunningBalance + ledger.Amount) : (projectedRunningBalance - ledger.Amount));

                //dependendo do date filter a ordenação e os calculos também são trocados
                if ((this._sortField.Value == "PaymentDate" && ((ledger.PaymentDate).ToDate() >= this._initialDate.Value)) ||
                    (this._sortField.Value == "CreationDate" && ((ledger.CreationDate).ToDate() >= this._initialDate.Value)))
                {
                    // This branch covers rows dated on or after the initial date by the chosen
                    // sort field. They take the running balances as they stand after the row
                    // itself is counted.
                    ledger.Balance = runningBalance;
                    ledger.ProjectedBalance = projectedRunningBalance;

                    //if doc
                    if (ledger.BusinessAccountId == 0 && _config != null)
                    {
                        // Document rows are listed only when their type is Sale or Purchase. Those
                        // rows are given the configured heading and kept if that heading matches
                        // the selector or the selector is 0. Rows of any other type are neither
                        // listed nor taken back out of the balances.
                        XConfigDocumentsTypesBE docType = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == ledger.DocumentTypeId);
                        EDocumentType type = GlobalVars.GlobalListDocumentTypes2.FirstOrDefault(x => (int)x.Id == docType.DocumentType).Id;

                        if (type == EDocumentType.Sale)
                        {
                            ledger.AccountHeadingId = this._config.DocumentsSellHeading;
                            if (_accountHeading.ParamValue == this._config.DocumentsSellHeading.ToString() || _accountHeading.ParamValue == "0")
                            {
                                list.Add(ledger);
                            }
                            else
                            {
                                // A row left out by the heading check has its amount reversed, so
                                // the running balances of later listed rows do not include it.
                                runningBalance = ((ledger.BalanceType == 2) ? (runningBalance - ledger.Amount) : (runningBalance + ledger.Amount));
                                projectedRunningBalance = ((ledger.BalanceType == 2) ? (projectedRunningBalance - ledger.Amount) : (projectedRunningBalance + ledger.Amount));
                            }
                        }
                        else if (type == EDocumentType.Purchase)
                        {
                            ledger.AccountHeadingId = this._config.DocumentsBuyHeading;
                            if (_accountHeading.ParamValue == this._config.DocumentsBuyHeading.ToString() || _accountHeading.ParamValue == "0")
                            {
                                list.Add(ledger);
                            }
                            else
                            {
                                runningBalance = ((ledger.BalanceType == 2) ? (runningBalance - ledger.Amount) : (runningBalance + ledger.Amount));
                                projectedRunningBalance = ((ledger.BalanceType == 2) ? (projectedRunningBalance - ledger.Amount) : (projectedRunningBalance + ledger.Amount));
                            }
                        }
                        
                    }
                    else
                    {
                        // Ledger rows with an account id are listed without a heading check,
                        // because the SQL WHERE already filtered them by heading.
                        list.Add(ledger);
                    }
                }
				else
				{
					// The opening row is dated the day before the initial date, so it sorts ahead
					// of the listed rows.
					if (initialRow == null)
					{
						initialRow = new BusinessAccountLedgerData();
                        initialRow.Comments = Language.Translate(34302);
						initialRow.CreationDate = _initialDate.Value.AddDays(-1).DateTimeValue;
						initialRow.PaymentDate = initialRow.CreationDate;
					}
					// Example: before the range, revenue 100 and expense 30 give a balance of 70,
					// so the opening row gets Balance 70 and BalanceType 2. A balance of 0 or
					// below gives type 1.
					initialRow.Balance = runningBalance;
                    initialRow.ProjectedBalance = projectedRunningBalance;
					if (initialRow.Balance > 0)
					{
						initialRow.BalanceType = 2;
					}
					else
					{
						initialRow.BalanceType = 1;
					}
				}

                // Signed amount: positive for revenue (type 2), negative otherwise. It is added
                // for every row read, whether listed, folded into the opening row or left out by
                // the heading check.
                decimal tmpBal = ledger.BalanceType == 2 ?  ledger.Amount :  -ledger.Amount;

                this._businessAccountSummmaryData.ProjectedBalance += tmpBal;
                if (tmpBal < 0) { this._businessAccountSummmaryData.ProjectedExpenseBalance += -tmpBal; }
                else          { this._businessAccountSummmaryData.ProjectedRevenueBalance += tmpBal; }

                
                // Effective totals skip pending rows, while projected totals above include every
                // row.
                if (!ledger.IsPending)
                {
                    this._businessAccountSummmaryData.EffectiveBalance += tmpBal;
                    if (tmpBal < 0) { this._businessAccountSummmaryData.EffectiveExpenseBalance += -tmpBal; }
                    else { this._businessAccountSummmaryData.EffectiveRevenueBalance += tmpBal; }
                }
            }

            // The opening row goes first, ahead of the rows that come after it in date order.
            if (initialRow != null && list != null)
			{
				list.Insert(0, initialRow);
            }

            return list;
		}


		/// <summary>
		/// This is the object that Refresh recreates and that RefreshSummary and
		/// GetValuesFromDataTable fill. Reading it before a Refresh gives the empty instance
		/// created by the field initializer.
		/// </summary>
		public override object ReportSummaryData
		{
			get
			{
				return this._businessAccountSummmaryData;
			}
		}

        /// <summary>
        /// If reading the configuration throws, a new default XConfigTreasury is used, so _config
        /// is never null after construction.
        /// </summary>
        private void LoadConfigDetails()
        {
            try
            {
                this._config = new RalnoRa.Entities.XConfigTreasury();
                new ConfigProvider().Get(_config);
            }
            catch (Exception)
            {
                _config = new RalnoRa.Entities.XConfigTreasury();
            }
        }
        public override bool HasGenericReport 
        {
			get
			{
                return true;
			}
        }

        /// <summary>
        /// The header and details are the current summary and rows, so they match the last Refresh
        /// or SetValues.
        /// </summary>
        public override GenericReport GetGenericReport()
        {

            GenericReport<BusinessAccountSummary, BusinessAccountLedgerData> res = new GenericReport<BusinessAccountSummary, BusinessAccountLedgerData>()
            {
                Details = _values,
                Header = _businessAccountSummmaryData
            };

            return res;
        }
        



        /// <summary>
        /// Returns a SQL condition that limits ledger rows to what the user may see, or an empty
        /// string when there is nothing to limit. Without a UserId it uses the current user. With a
        /// UserId that is not in the employee list it returns null.
        /// </summary>
        private string getPasswordRestriction(int BusinessAccountId = 0, int? UserId = null )
        {
            string result = string.Empty;
            string aux = string.Empty;

            string currentUserName = string.Empty;
            if(UserId == null)
            {
                UserId = SystemSettings.CurrentUser.Id;
                currentUserName = SystemSettings.CurrentUser.Name;
            }
            else
            {
                UserBE user = GlobalVars.GlobalListEmployee.FirstOrDefault(x => x.Id == UserId);                
                if (user == null || user == null)
                {
                    return null;
                }
                currentUserName = user.Name;
            }
 
            // Account 0 means all accounts. Each account either adds an OR-ed clause that allows
            // it, or an AND-ed clause that excludes it.
            if (BusinessAccountId == 0)
            {
                foreach (BusinessAccount account in GlobalVars.GlobalListBusinessAccount)
                { 
                    // An account without a password is always allowed in full.
                    if(account.Password != null)
                    {
                        // The owner of a password-protected account sees the whole account.
                        if(account.AccountOwner == UserId){
                            result += result != string.Empty ? " or ( BusinessAccountId = " + account.Id.ToString() + " ) " : " ( BusinessAccountId = " + account.Id.ToString() + " ) ";
                        } else if (account.UserPermissions != null && account.UserPermissions != "[]") {
                            // The permission list is parsed as a JSON array of strings and matched
                            // against the user id as text.
                            List<string> cenas = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(account.UserPermissions);                            
                            string hashCurUser = Hash.GetHash(currentUserName, Hash.HashType.MD5);
                            
                            // A listed user sees only rows whose CreatedBy equals the MD5 hash of
                            // their user name, and only in that account.
                            if (cenas.Contains(UserId.ToString()))
                            {
                                result += result != string.Empty ? " or ( CreatedBy = '" + hashCurUser + "' and  BusinessAccountId = " + account.Id.ToString() + " )" : " ( CreatedBy = '" + hashCurUser + "' and  BusinessAccountId = " + account.Id.ToString() + " )";
                            }
                            else
                            {
                                // An unlisted user loses the whole account through a
                                // BusinessAccountId <> clause.
                                aux += aux != string.Empty ? " and ( BusinessAccountId <> " + account.Id.ToString() + " ) " : " ( BusinessAccountId <> " + account.Id.ToString() + " ) ";
                            }
                        } else {
                            // A protected account with no permission list, or an empty one, gives
                            // the current user only the rows they created there.
                            string hashCurUser = Hash.GetHash(currentUserName, Hash.HashType.MD5);
                            result += result != string.Empty ? " or ( CreatedBy = '" + hashCurUser + "' and  BusinessAccountId = " + account.Id.ToString() + " )" : " ( CreatedBy = '" + hashCurUser + "' and  BusinessAccountId = " + account.Id.ToString() + " )";
                        }
                    }
                    else
                    {
                        result += result != string.Empty ? " or ( BusinessAccountId = " + account.Id.ToString() + " ) " : " ( BusinessAccountId = " + account.Id.ToString() + " ) ";
                    }
                }
            }
            else
            {
                // A single chosen account follows the same owner, listed and open rules as the
                // all-accounts case.
                BusinessAccount account = GlobalVars.GlobalListBusinessAccount.FirstOrDefault(x => x.Id == BusinessAccountId);
                if (account != null && account != null)
                {
                    if(account.Password != null)
                    {
                        if(account.AccountOwner == UserId){
                            result = "( BusinessAccountId = " + BusinessAccountId.ToString() + " )";
                        } else if (account.UserPermissions != null && account.UserPermissions != "[]") {
                            List<string> cenas = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(account.UserPermissions);
                            string hashCurUser = Hash.GetHash(currentUserName, Hash.HashType.MD5);
                            if (cenas.Contains(UserId.ToString()))
                            {
                                result = "( CreatedBy = '" + hashCurUser + "' and BusinessAccountId = " + BusinessAccountId.ToString() + " )";
                            }
                            else
                            {
                                // For a single account, an unlisted user is not excluded; that is
                                // the case CheckPasswordProtection prompts for when the account is
                                // selected.
                                result = "( BusinessAccountId = " + account.Id.ToString() + " )";
                            }
                        } else {
                            string hashCurUser = Hash.GetHash(currentUserName, Hash.HashType.MD5);
                            result = "( CreatedBy = '" + hashCurUser + "' and BusinessAccountId = " + BusinessAccountId.ToString() + " )";
                        }
                    }
                    else
                    {
                        // An account id that is not in the global list leaves the result empty, so
                        // the query gets no password condition.
                        result = "( BusinessAccountId = " + account.Id.ToString() + " )";
                    }
                }
            }
            // Example with open accounts 1 and 2 and excluded account 3: "( ( ( BusinessAccountId
            // = 1 ) or ( BusinessAccountId = 2 ) ) AND ( BusinessAccountId <> 3 ) ) ", ignoring
            // spacing. An all-excluded list still needs a non-empty OR group before the "AND".
            if (result == string.Empty && aux != string.Empty)
                result = " ( 1 = 0 ) ";
            // Single-account example: "( BusinessAccountId = 5 )" becomes " ( ( BusinessAccountId
            // = 5 ) ) ". The aux wrap does not apply here, because the single-account path never
            // fills aux.
            result = result != string.Empty ? " ( " + result + " ) " : string.Empty;
            result = aux != string.Empty ? "( " + result + " AND " + aux + " ) " : result;
            return result;
        }

        /// <summary>
        /// Owners pass without a prompt. Accounts with no permission list, or an empty one, are not
        /// prompted here. The permission list is matched against the user id, as
        /// getPasswordRestriction does.
        /// </summary>
        private void CheckPasswordProtection(BusinessAccount account)
        {
            // Accounts without a password return at once.
            if(account.Password != null)
            {
                if(account.AccountOwner == SystemSettings.CurrentUser.Id)
                {
                    return;
                }

                if (account.UserPermissions != null && account.UserPermissions != "[]")
                {
                    if (!Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(account.UserPermissions).Contains(SystemSettings.CurrentUser.Id.ToString()))
                    {
                        PasswordCurrentAccount(account);
                    }
                }
            }
        }
        
        /// <summary>
        /// Does nothing unless a RequestPasswordSelection handler is attached. The handler gets the
        /// stored password as the only candidate, with Plain hash type and CheckSelection mode, and
        /// must set both Handled and Result to true to accept.
        /// </summary>
        private void PasswordCurrentAccount(BusinessAccount account)
        {
            if(RequestPasswordSelection != null)
            {
                PasswordSelectionEventArgs psea = new PasswordSelectionEventArgs(new List<string>() { account.Password }, Hash.HashType.Plain, PasswordSelectionMode.CheckSelection);
                
                RequestPasswordSelection(this, psea);

                // When the check fails, the user is asked whether to try again.
                if (!(psea.Handled && psea.Result))
                {
                    MessageResult mr = MessageDispatcher.Show(Language.Translate(42937), Language.Translate(42935), Framework.MessageButton.YesNo, Framework.MessageImage.Question);
                    if(mr == MessageResult.Yes)
                    {
                        // Yes runs the whole check again, which can prompt again. The loop ends
                        // only on a correct password or a No.
                        CheckPasswordProtection(account);
                    }
                    else
                    {
                        // No sets the account selector back to 0, the all-accounts entry.
                        this._businessAccount.SetParameterValue(0, false);
                    }
                }
            }
        }

        /// <summary>
        /// The argument must be a List&lt;BusinessAccountLedgerData&gt;, because the cast throws
        /// for any other list type. The summary is not recomputed here.
        /// </summary>
        public override void SetValues(IList values)
        {
            this._values = (List<BusinessAccountLedgerData>)values;
        }




        #region MenuOptions

        /// <summary>
        /// A fixed identifier for this report type, returned unchanged.
        /// </summary>
        public override string ReportGuid { get { return "5B3724BB-41C5-4A06-BF0B-2D3BC8503F55"; } }
        public override bool HasMenuOptions {  get { return true; } }

        /// <summary>
        /// Clears the pending flag on the selected rows, saves them and reloads the report so that
        /// balances and summary reflect the change.
        /// </summary>
        private void SetNotPending(CommandParameter obj)
        {
            bool res = false;
            // When both are set, SelectedItems wins and SelectedItem is ignored.
            if(this.SelectedItem != null || this.SelectedItems != null)
            {
                if (this.SelectedItems != null)
                {
                    List<BusinessAccountLedgerData> pendingList = new List<BusinessAccountLedgerData>();
                    foreach(object obj2 in SelectedItems)
                    {
                        pendingList.Add(obj2 as BusinessAccountLedgerData);
                    }
                    SetLedgerIsPendingValue(pendingList, res);
                }
                else
                {
                    SetLedgerIsPendingValue(new List<BusinessAccountLedgerData>() { this.SelectedItem as BusinessAccountLedgerData }, res);
                }
                // Refresh recomputes the running balances, because pending rows count toward
                // projected totals but not effective ones.
                Refresh();

            }
        }

        /// <summary>
        /// Sets the pending flag on the selected rows, saves them and reloads. It follows the same
        /// selection rules as SetNotPending.
        /// </summary>
        private void SetIsPending(CommandParameter obj)
        {
            bool res = true;
            if (this.SelectedItem != null || this.SelectedItems != null)
            {
                if (this.SelectedItems != null)
                {
                    List<BusinessAccountLedgerData> pendingList = new List<BusinessAccountLedgerData>();
                    foreach(object obj2 in SelectedItems)
                    {
                        pendingList.Add(obj2 as BusinessAccountLedgerData);
                    }
                    SetLedgerIsPendingValue(pendingList, res);
                }
                else
                {
                    SetLedgerIsPendingValue(new List<BusinessAccountLedgerData>() { this.SelectedItem as BusinessAccountLedgerData }, res);
                }
                Refresh();
            }
        }

        /// <summary>
        /// Reloads each entity by row Id and saves only the IsPending change. Rows with no stored
        /// ledger entity, such as document rows with Id 0, are skipped.
        /// </summary>
        private void SetLedgerIsPendingValue(List<BusinessAccountLedgerData> list, bool value)
        {
            BusinessAccountLedgerProvider prov = new BusinessAccountLedgerProvider();
            foreach(BusinessAccountLedgerData item in list)
            {
                // Reading the stored entity means only IsPending changes. The other fields keep
                // their saved values rather than the report's display values.
                BusinessAccountLedgerBE entity = prov.Get(item.Id);

                if(entity != null)
                {
                    entity.IsPending = value;
                    prov.Save(entity, false);
                }
            }
        }
        #endregion

    }
}

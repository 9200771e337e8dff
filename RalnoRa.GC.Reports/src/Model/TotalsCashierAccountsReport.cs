/*
 * Builds two report models: a cashier-account ledger report that turns BusinessAccountLedger rows
 * into running balances with a folded opening row, and a per-zone sales report that sums document
 * lines by board zone into amount, cost, profit and margins. Each report sets up its parameters
 * and columns in the constructor; Refresh writes the dates into ParamValue as yyyy-MM-dd, runs
 * GetQuery through ReportDataProvider, maps the DataTable with GetValuesFromDataTable into _values
 * and raises ReportRefreshed. The ledger report also narrows its SQL to accounts the current user
 * may see, using owner, password and permission data from GlobalVars.
 */
namespace RalnoRa.GC.Reports.Model
{
    using Utils = RalnoRa.Utils;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Linq;
    using Framework;
    using RalnoRa.Utils;
    using RalnoRa.Utils.Localization;
    using RalnoRa.GC.Reports.Data;

    [ClassTranslation(43315)]
    [ReportDataType(typeof(LedgerData))]
    public class TotalsCashierAccountsReport : ReportBase
    {
        #region Fields
        /// <summary>
        /// Built once in the constructor from the attributes on LedgerData and returned as is by
        /// Columns.
        /// </summary>
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// Starts empty so Values has a list before the first Refresh; Refresh and SetValues
        /// replace the list rather than fill it.
        /// </summary>
        private List<LedgerData> _values = new List<LedgerData>();

        /// <summary>
        /// Key 0 is the first list entry and means no single account, which getPasswordRestriction
        /// treats as every account.
        /// </summary>
        private ReportParameterList<int> _businessAccount;
        private ReportParameterList<int> _balanceType;
        /// <summary>
        /// Holds the last balance-type key picked, 1, 2 or 3, matching the constants below; it
        /// stays 0 until the selection first changes.
        /// </summary>
        private int balanceTypeSelected;
        private const int balanceTypeFilter_Expense = 1;
        private const int balanceTypeFilter_Revenue = 2;
        private const int balanceTypeFilter_AllType = 3;
        /// <summary>
        /// The initial date is not part of the SQL filter; GetValuesFromDataTable compares each
        /// row's PaymentDate with it to decide what goes into the opening row.
        /// </summary>
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
       

        private ReportParameterGroup _accountParameterGroup;
        private ReportParameterGroup _dateParameterGroup;

        #endregion

        public TotalsCashierAccountsReport()
        {
            SetupParams();
            _columns = Utils.Extensions.GetColumns(typeof(LedgerData));
        }

        private void SetupParams()
        {
            // ValueList is read from GlobalVars once, here, so accounts added to
            // GlobalListBusinessAccount later only show up in a new report instance.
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
                ShowOnWidget = true,
            };
            // Picking an account runs the password check at selection time rather than on Refresh.
            _businessAccount.SelectionChanged += BusinessAccountSelectoinChanged;

            // Defaults to 1 January of the current year; rows paid before it are folded into the
            // opening balance.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                CaptionWidth = 65,
                Value = new DateTime(DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                Dynamic = false,
                ShowOnWidget = true

            };
            // Defaults to today with no time part; GetQuery keeps rows created on or before this
            // date.
            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                CaptionWidth = 65,
                

                Value = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day),
                ParamHolder = "@finalDate",
                Dynamic = false,
                ShowOnWidget = true,

            };
            // Keys 1, 2 and 3 match the balanceTypeFilter constants, with 3 listed first and
            // selected by default.
            _balanceType = new ReportParameterList<int>
            {
                Name = "BalanceType",
                Description = "",
                Caption = Language.Translate(33009),
                ParamHolder = "@balanceTypeFilter",
                CaptionWidth = 25,
                Value = 3,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>(3, Language.Translate(33010)),
                    new KeyValuePair<int, string>(1, Language.Translate(33011)),
                    new KeyValuePair<int, string>(2, Language.Translate(33012))
                },
                ValueWidth = 70,
                ViewType = ReportParameter.ParameterViewType.ComboBox,
                ShowOnWidget = true,

            };
            _balanceType.SelectionChanged += balanceTypeFilterSelectionChanged;

            // The account group is added before the date group, which sets their order in
            // ParameterGroups.
            _accountParameterGroup = new ReportParameterGroup(Language.Translate(38409))
            {
                
                Parameters = new List<ReportParameter> { _businessAccount }
            };
            _dateParameterGroup = new ReportParameterGroup(Language.Translate(32908))
            {
                Parameters = new List<ReportParameter> { _initialDate, _finalDate }
            };
            this.ParameterGroups.Add(_accountParameterGroup);
            this.ParameterGroups.Add(_dateParameterGroup);
        }

        #region Properties
      
        /// <summary>
        /// Copies the chosen key into balanceTypeSelected; a key other than 1, 2 or 3 matches no
        /// case and leaves the previous value.
        /// </summary>
        private void balanceTypeFilterSelectionChanged(object sender, EventArgs e)
        {
            switch (_balanceType.Value)
            {
                case balanceTypeFilter_Expense:
                    balanceTypeSelected = balanceTypeFilter_Expense;
                    break;
                case balanceTypeFilter_Revenue:
                    balanceTypeSelected = balanceTypeFilter_Revenue;
                    break;

                case balanceTypeFilter_AllType:
                    balanceTypeSelected = balanceTypeFilter_AllType;
                    break;


            }

        }


        /// <summary>
        /// Finds the account by comparing the string form of each Id with ParamValue; when nothing
        /// matches, no password check is made.
        /// </summary>
        private void BusinessAccountSelectoinChanged(object sender, EventArgs e)
        {
            var businessAccount = GlobalVars.GlobalListBusinessAccount.FirstOrDefault(x => x.Id.ToString() == _businessAccount.ParamValue);
            if (businessAccount != null)
            {
                CheckPasswordProtection(businessAccount);
            }
        }
        /// <summary>
        /// Only accounts with a password are checked. The owner passes at once; otherwise, when the
        /// JSON permission list is present and not "[]", the SHA1 hash of the current user's name
        /// must appear in it or a password is requested. A null or "[]" list raises no prompt here.
        /// </summary>
        private void CheckPasswordProtection(Entities.BusinessAccount account)
        {
            if (account.Password != null)
            {
                if (account.AccountOwner == SystemSettings.CurrentUser.Id)
                {
                    return;
                }
                if (account.UserPermissions != null && account.UserPermissions != "[]")
                {
                    var userPermissions = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(account.UserPermissions);
                    if (!userPermissions.Contains(Hash.GetHash(SystemSettings.CurrentUser.Name, Hash.HashType.SHA1)))
                    {
                        PasswordCurrentAccount(account);
                    }
                }
            }
        }
        /// <summary>
        /// Raises RequestPasswordSelection with the stored password, asking for a SHA256 match.
        /// With no handler attached nothing happens; if the request is not handled or the match
        /// fails, the user is asked whether to try again: Yes re-runs CheckPasswordProtection,
        /// which can prompt again, and No calls SetParameterValue with 0, the all-accounts key.
        /// </summary>
        private void PasswordCurrentAccount(Entities.BusinessAccount account)
        {
            if (this.RequestPasswordSelection != null)
            {
                var passwordEventArgs = new PasswordSelectionEventArgs(new List<string> { account.Password }, Hash.HashType.SHA256, PasswordSelectionMode.Match);
                this.RequestPasswordSelection.Invoke(this, passwordEventArgs);

                if (!passwordEventArgs.Handled || !passwordEventArgs.Result)
                {
                    var result = MessageDispatcher.Show(Language.Translate(42937), Language.Translate(42935), MessageButton.YesNo, MessageImage.Question);
                    if (result == MessageResult.Yes)
                    {
                        CheckPasswordProtection(account);
                    }
                    else
                    {
                        _businessAccount.SetParameterValue(0, false);
                    }
                }
            }
        }
        /// <summary>
        /// Puts the key 0 entry first, then one entry per account of Type 1, the same type GetQuery
        /// filters on.
        /// </summary>
        private List<KeyValuePair<int, string>> populateBusinessAccount()
        {
            var ba = new List<KeyValuePair<int, string>>();
            ba.Add(new KeyValuePair<int, string>(0, Language.Translate(33002)));
            foreach (var businessAccount in GlobalVars.GlobalListBusinessAccount.Where(x => (int)x.Type == 1))
            {
                ba.Add(new KeyValuePair<int, string>(businessAccount.Id, businessAccount.Name));
            }
            return ba;
        }



        public override string Name => Language.Translate(43315);

        /// <summary>
        /// Returns the current list; after Refresh or SetValues, a reference read earlier still
        /// points to the old list.
        /// </summary>
        public override IList Values => _values;

        public override Type ValuesType => typeof(LedgerData);

        public override ObservableCollection<Column> Columns => _columns;

        #endregion Properties

        #region Methods

        /// <summary>
        /// The SQL loads every ledger row of Type 1 accounts created up to the final date, with no
        /// lower date bound, so GetValuesFromDataTable can build the opening balance from all
        /// earlier history; rows come ordered by CreationDate, PaymentDate and BalanceType, which
        /// sets the order the running total is built in.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            string passWordRestriction = getPasswordRestriction(_businessAccount.Value);

            // An empty restriction adds only a space; otherwise it is joined with AND inside the
            // outer parentheses of the WHERE clause.
            string passWordRestrictionClause = passWordRestriction == String.Empty ? " " : " AND " + passWordRestriction + " ";


            return new ReportQuery
            {
                Sql = @"select 
                            businessaccountledger.Id, BusinessAccountId, CreationDate, PaymentDate,   
                            EntityType, EntityKeyId, AccountHeadingId, AccountCategoryId, BalanceType, Amount, Comments,  
                            CurrencyId, CurrencyRate, DocReferences, DocumentTypeId, DocumentSerieId, DocumentNumber, IsManual, IsPending 
                        from BusinessAccountLedger 
                            left join businessaccounts on businessaccounts.id = businessaccountledger.BusinessAccountId " +
                        ReportQuery.WHERE_CLAUSE +
                       @" Order by CreationDate, PaymentDate ,BalanceType; ",


                WhereClause = " WHERE (  ( Date(CreationDate) <= " + _finalDate.ParamHolder + " and businessaccounts.Type = 1 ) " + passWordRestrictionClause + " )",
                DataTableName = "BusinessAccountReport"
            };
        }

        /// <summary>
        /// Walks the rows in query order keeping one running balance: BalanceType 2 adds Amount,
        /// any other type subtracts it. Rows paid on or after the initial date are listed with the
        /// balance at that point; earlier-paid rows are folded into one opening row kept at index
        /// 0. Example: revenue 100 and expense 30 paid before the initial date, then revenue 50
        /// paid after it, give an opening row with RevenueAmount 70 and BalanceType 2, then a row
        /// with RevenueAmount 120.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dt)
        {

            var docReportList = new List<LedgerData>();
            var isFirstLine = true;
            decimal TotalValueAmount = 0;
            var TotalLedgerData = new LedgerData();
            for (var i = 0; i < dt.Rows.Count; i++)
            {
                var dr = dt.Rows[i];


                var doc = new LedgerData();

                // Each value goes through ToString before conversion, so dates and decimals are
                // parsed with the current culture; a null column leaves the LedgerData default.
                if (!dr.IsNull("CreationDate")) { doc.CreationDate = Convert.ToDateTime(dr["CreationDate"].ToString()); }
                if (!dr.IsNull("PaymentDate")) { doc.PaymentDate = Convert.ToDateTime(dr["PaymentDate"].ToString()); }
                if (!dr.IsNull("BalanceType")) { doc.BalanceType = Convert.ToInt32(dr["BalanceType"].ToString()); }
                if (!dr.IsNull("Amount")) { doc.Amount = Convert.ToDecimal(dr["Amount"].ToString()); }
                if (!dr.IsNull("Comments")) { doc.Comments = dr["Comments"].ToString(); }
                if (!dr.IsNull("BusinessAccountId")) { var test = Convert.ToInt32(dr["BusinessAccountId"].ToString()); }
                if (!dr.IsNull("DocumentTypeId")) { doc.DocumentTypeId = Convert.ToInt32(dr["DocumentTypeId"].ToString()); }

                // A row whose BalanceType column is null is not 2, so it is subtracted like any
                // non-revenue row.
                if (doc.BalanceType == 2)
                {
                    TotalValueAmount += doc.Amount;
                }
                else
                {
                    TotalValueAmount -= doc.Amount;
                }


                // RevenueAmount and ExpenseAmount hold the running balance after this row, not the
                // row's own Amount; a negative balance is shown as a positive ExpenseAmount.
                if (DateTimeExtensions.ToDate(doc.PaymentDate) >= _initialDate.Value)
                {
                    if (TotalValueAmount >= 0)
                    {
                        doc.RevenueAmount = TotalValueAmount;
                        doc.ExpenseAmount = 0;
                    }
                    else
                    {
                        doc.RevenueAmount = 0;
                        doc.ExpenseAmount = -TotalValueAmount;
                    }
                    docReportList.Add(doc);

                }
                else
                {
                    // The opening row takes CreationDate and PaymentDate from the first
                    // earlier-paid row; each further earlier-paid row overwrites only PaymentDate.
                    if (isFirstLine)
                    {
                        TotalLedgerData.Comments = Language.Translate(34302); //Saldo Inical
                        TotalLedgerData.CreationDate = doc.CreationDate;
                        TotalLedgerData.PaymentDate = doc.PaymentDate;
                        isFirstLine = false;

                    }
                    else
                    {
                        TotalLedgerData.PaymentDate = doc.PaymentDate;
                    }
                    // The opening row's BalanceType follows the sign of the balance so far: 2 when
                    // zero or more, 1 when negative.
                    if (TotalValueAmount >= 0)
                    {
                        TotalLedgerData.RevenueAmount = TotalValueAmount;
                        TotalLedgerData.ExpenseAmount = 0;
                        TotalLedgerData.BalanceType = 2;

                    }
                    else
                    {
                        TotalLedgerData.RevenueAmount = 0;
                        TotalLedgerData.ExpenseAmount = -TotalValueAmount;
                        TotalLedgerData.BalanceType = 1;

                    }
                    // The opening row is removed and inserted again at the top on each
                    // earlier-dated row, so only one copy ever stays in the list.
                    docReportList.Remove(TotalLedgerData);
                    docReportList.Insert(0, TotalLedgerData);
                }



            }

            // With no rows paid before the initial date no opening row is added; an empty table
            // gives an empty list.
            return docReportList;
        }

        /// <summary>
        /// Any exception is logged and swallowed, so _values keeps its previous list and
        /// ReportRefreshed is not raised. A null table also keeps the previous list but still
        /// raises the event.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                // The dates are turned into yyyy-MM-dd strings in ParamValue before the query is
                // executed with ParameterGroups.
                _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
                _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");
                _businessAccount.ParamValue = _businessAccount.Value.ToString();
                var dt = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
                if (dt != null)
                {
                    this._values = this.GetValuesFromDataTable(dt) as List<LedgerData>;
                }
                if (ReportRefreshed != null)
                {
                    this.ReportRefreshed(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }


        /// <summary>
        /// The as cast leaves _values null when the list passed in is not a List&lt;LedgerData&gt;.
        /// </summary>
        public override void SetValues(IList values)
        {
            this._values = values as List<LedgerData>;
        }


        #endregion


        #region Password Protection

        /// <summary>
        /// Builds the SQL fragment that limits ledger rows to what the user may see, or an empty
        /// string when no condition arises. Rows to allow are OR-ed in conds, accounts to leave out
        /// are AND-ed in excludeQry. Rows of a protected account the user does not own are limited
        /// to CreatedBy equal to the SHA1 hash of the user's name. GetQuery passes no user id, so
        /// the current user is used.
        /// </summary>
        private string getPasswordRestriction(int BusinessAccountId = 0, int? UserId = null)
        {
            string conds = String.Empty;
            string excludeQry = String.Empty;
            string employeeName = String.Empty;
            if (!UserId.HasValue)
            {
                UserId = SystemSettings.CurrentUser.Id;
                employeeName = SystemSettings.CurrentUser.Name;
            }
            else
            {
                // Converter em para EmployeeId para nome
                var user = GlobalVars.GlobalListEmployee.FirstOrDefault(x => x.Id == UserId);
                // A user id not found in GlobalListEmployee yields null rather than an empty
                // string.
                if (user == null)
                {

                    return null;
                }
                employeeName = user.Name;
            }

            // Key 0 builds one condition per account in GlobalListBusinessAccount, of any Type;
            // GetQuery's own Type = 1 test still applies.
            if (BusinessAccountId == 0)
            {
                foreach (var business in GlobalVars.GlobalListBusinessAccount)
                {
                    if (business.Password != null)
                    {
                        // The owner of a protected account sees all of its rows.
                        if (business.AccountOwner == UserId)
                        {
                            conds += conds != String.Empty ? " or ( BusinessAccountId = " + business.Id.ToString() + " ) " : " ( BusinessAccountId = " + business.Id.ToString() + " ) ";
                        }
                        else
                        {
                            // With a non-empty permission list, a user whose id is listed gets
                            // only the rows they created in that account; an unlisted user gets
                            // the account excluded.
                            if (business.UserPermissions != null && business.UserPermissions != "[]")
                            {
                                var userPermissions = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(business.UserPermissions);
                                var hashedName = Hash.GetHash(employeeName, Hash.HashType.SHA1);
                                if (userPermissions.Contains(UserId.ToString()))
                                {
                                    conds += conds != String.Empty
                                        ? " or ( CreatedBy = '" + hashedName + "' and  BusinessAccountId = " + business.Id.ToString() + " )"
                                        : " ( CreatedBy = '" + hashedName + "' and  BusinessAccountId = " + business.Id.ToString() + " )";
                                }
                                else
                                {
                                    // Exclusions are joined with AND, since every one of them must
                                    // hold.
                                    excludeQry += excludeQry != String.Empty ? " and ( BusinessAccountId <> " + business.Id.ToString() + " ) " : " ( BusinessAccountId <> " + business.Id.ToString() + " ) ";
                                }

                            }
                            else
                            {
                                // With no permission list, a non-owner still sees the rows they
                                // created.
                                var hashedName = Hash.GetHash(employeeName, Hash.HashType.SHA1);
                                conds += conds != String.Empty
                                    ? " or ( CreatedBy = '" + hashedName + "' and  BusinessAccountId = " + business.Id.ToString() + " )"
                                    : " ( CreatedBy = '" + hashedName + "' and  BusinessAccountId = " + business.Id.ToString() + " )";
                            }

                        }
                    }
                    else
                    {
                        // Accounts without a password are included whole.
                        conds += conds != String.Empty ? " or ( BusinessAccountId = " + business.Id.ToString() + " ) " : " ( BusinessAccountId = " + business.Id.ToString() + " ) ";
                    }
                }
            }
            else
            {
                // A single selected account gives one condition in conds and never adds to
                // excludeQry; an Id not found in GlobalVars gives an empty result.
                var business = GlobalVars.GlobalListBusinessAccount.FirstOrDefault(x => x.Id == BusinessAccountId);
                if (business != null)
                {
                    if (business.Password != null)
                    {
                        if (business.AccountOwner == UserId)
                        {
                            conds = "( BusinessAccountId = " + BusinessAccountId.ToString() + " )";
                        }
                        else
                        {
                            if (business.UserPermissions != null && business.UserPermissions != "[]")
                            {
                                var userPermissions = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(business.UserPermissions);
                                var hashedName = Hash.GetHash(employeeName, Hash.HashType.SHA1);
                                if (userPermissions.Contains(UserId.ToString()))
                                    conds = "( CreatedBy = '" + hashedName + "' and BusinessAccountId = " + BusinessAccountId.ToString() + " )";
                                else
                                    conds = "( BusinessAccountId = " + business.Id.ToString() + " )";
                            }
                            else
                            {
                                var hashedName = Hash.GetHash(employeeName, Hash.HashType.SHA1);
                                conds = "( CreatedBy = '" + hashedName + "' and BusinessAccountId = " + BusinessAccountId.ToString() + " )";
                            }
                        }
                    }
                    else
                    {
                        conds = "( BusinessAccountId = " + business.Id.ToString() + " )";

                    }
                }
            }
            // Wraps the OR list so that the AND added at line 469, or the one added in GetQuery,
            // applies to the whole list. For example, "(A or B) AND (C)". An all-excluded list still
            // needs a non-empty OR group before the "AND".
            if (conds == String.Empty && excludeQry != String.Empty)
                conds = " ( 1 = 0 ) ";
            // Example: conds for account 1 and an exclusion for account 2 give, spacing aside,
            // (((BusinessAccountId = 1)) AND (BusinessAccountId <> 2)); with both empty the result
            // stays empty and GetQuery adds no AND.
            conds = conds != String.Empty ? " ( " + conds + " ) " : String.Empty;
            conds = excludeQry != String.Empty ? @"( " + conds + " AND " + excludeQry + " ) " : conds;
            return conds;
        }



        #endregion
    }



    /// <summary>
    /// Row type for the per-zone report: GetValuesFromDataTable sets Totalprofit to the tax-free
    /// total minus TotalCust, CostMargin to profit over cost and SalesMargin to profit over
    /// TotalAmount, both times 100. Example: TotalAmount 200, TotalCust 120 and a tax-free total of
    /// 180 give profit 60, CostMargin 50 and SalesMargin 30.
    /// </summary>
    [ClassTranslation(45832)]
    public class TotalTableZoneData
    {
        [DisplayNameLocalized(33747)]
        public int IdZona { get; set; }

        [DisplayNameLocalized(4224)]
        public string Description { get; set; }

        [DisplayNameLocalized(40074)]
        [AmountCellTemplate]
        public decimal TotalAmount { get; set; }

        [DisplayNameLocalized(35300)] //pcusto
        [AmountCellTemplate]
        public decimal TotalCust { get; set; }

        [DisplayNameLocalized(35301)] //lucro
        [AmountCellTemplate]
        public decimal Totalprofit { get; set; }

        [DisplayNameLocalized(35263)]
        [PercentageCellTemplate]
        [ColumnWidth(80)]
        public decimal CostMargin { get; set; } // value from custo

        [DisplayNameLocalized(35264)]
        [PercentageCellTemplate]
        [ColumnWidth(80)]
        public decimal SalesMargin { get; set; } // value from sales



    }


    /// <summary>
    /// Sums sales document lines per board zone over a close-date range into amount and cost, with
    /// or without taxes, and derives profit and margins per zone in GetValuesFromDataTable.
    /// </summary>
    [ClassTranslation(45832)]
    [ReportDataType(typeof(TotalTableZoneData))]
    public class TotalTableReport : ReportBase
    {
        #region Fields

        private ObservableCollection<Column> _columns;

        private ReportParameter<Date> _initialDate, _finalDate;
        /// <summary>
        /// False by default, which agrees with the _taxes default of 0; it changes only when the
        /// selection changes.
        /// </summary>
        private bool _withTaxes;
        private ReportParameterList<int> _taxes;
        private List<TotalTableZoneData> _values = new List<TotalTableZoneData>();

        public TotalTableReport()
        {
            SetupParams();
            _columns = Utils.Extensions.GetColumns(typeof(TotalTableZoneData));
        }
        #endregion

        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }

        private void SetupParams()
        {
            // Key 1 switches the amount and cost expressions in GetQuery to their with-taxes
            // forms.
            _taxes = new ReportParameterList<int>
            {
                Name = "TaxIncluded",
                Description = "",
                Caption = Language.Translate(32978),
                ParamHolder = "@widthTaxes",
                Value = 0,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>(1, Language.Translate(32986)),
                    new KeyValuePair<int, string>(0, Language.Translate(32987))
                }
            };

            _taxes.SelectionChanged += taxesTypeSelectionChanged;
            // The tax group is added first, so it comes before the date group in ParameterGroups.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32988)) { Parameters = new List<ReportParameter>(2) { _taxes } });

            // Defaults to two months before today.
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

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972)) { Parameters = new List<ReportParameter> { _initialDate, _finalDate } });
        }

        private void taxesTypeSelectionChanged(object sender, EventArgs e)
        {
            _withTaxes = _taxes.Value == 1;
        }

        public override string Name
        {
            get { return Language.Translate(45832); }
        }


        public override IList Values
        {
            get { return _values; }
        }

        /// <summary>
        /// Unlike the ledger report, no exception is caught here, so a failed query reaches the
        /// caller and ReportRefreshed is not raised.
        /// </summary>
        public override void Refresh()
        {
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");

            var dt = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            if (dt != null)
            {
                this._values = this.GetValuesFromDataTable(dt) as List<TotalTableZoneData>;
            }
            if (ReportRefreshed != null)
            {
                ReportRefreshed(this, EventArgs.Empty);
            }
        }

        public override Type ValuesType
        {
            get { return typeof(TotalTableZoneData); }
        }


        /// <summary>
        /// Builds the SQL text at call time, so _withTaxes and the cost-price flag are read again
        /// on every Refresh.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            var decimalsPrecision = GlobalVars.GlobalCurrency.DecimalPlaces;
            // Line amount without taxes: the net amount plus the payment-division discount share
            // of TotalIncome, rounded to the currency's decimal places, times CurrencyRate.
            // TotalWithoutTaxes always uses this form, even when TotalAmount uses the with-taxes
            // one.
            var withoutTaxesQuery = String.Format(@" (DocBodys.CurrencyRate * (DocBodys.TotalNetAmount + round(DocBodys.TotalIncome * DocBodys.PaymentDivisionDiscount / 100, {0}))) ", decimalsPrecision);
            var withTaxesQuery = _withTaxes
               ? String.Format(@" (DocBodys.CurrencyRate * (DocBodys.TotalAmount + round(DocBodys.Total * DocBodys.PaymentDivisionDiscount / 100, {0}))) ",
                   decimalsPrecision)
               : withoutTaxesQuery;

            // The CalcItemCostPriceAverage flag picks average over last cost price; either one is
            // multiplied by CurrencyRate.
            var avaregeCostPrice = Business.FlagSettingsManager.HasFlag(Entities.AdvancedFlags.CalcItemCostPriceAverage)
                       ? @"DocBodys.CurrencyRate * DocBodys.AverageCostPrice"
                       : @"DocBodys.CurrencyRate * DocBodys.LastCostPrice";
            // Half the unit cost, with TaxValue percent added and rounded when taxes are on; the
            // query uses it only in the TotalCust branches where the item's TaxOverProfit is 1.
            var costQuery = _withTaxes
                            ? String.Format(@" round(({0} /2) * (1 + DocBodys.TaxValue / 100),{1}) ", avaregeCostPrice, decimalsPrecision)
                            : " (" + avaregeCostPrice + "/2) ";
            // Each document line joins the zone whose InitialValue to FinalValue range holds its
            // SaleZoneAreaObjectId and is grouped by zone; CashierFlow 1 counts positive, 2
            // negative, and other values add 0. Only lines of DocumentType 0 with a non-zero
            // CashierFlow, closed within the date range, are read.
            return new ReportQuery
            {
                Sql = @"SELECT 
                       boardzones.Id AS IdZona,
                       boardzones.Description AS Description,
                             sum(case
                            when DocType.CashierFlow = 1 then " + withTaxesQuery + @"
                            when DocType.CashierFlow = 2 then -1 * " + withTaxesQuery + @"
                            else 0.000
                        end) AS TotalAmount,
                      sum(case
                            when DocType.CashierFlow = 1 and it.TaxOverProfit <> 1 and (DocBodys.ItemType = 15 || DocBodys.ParentGuid = '00000000-0000-0000-0000-000000000000') then " + avaregeCostPrice + @" * DocBodys.Quantity
                            when DocType.CashierFlow = 1 and it.TaxOverProfit = 1 and DocBodys.ParentGuid <> '00000000-0000-0000-0000-000000000000' then " + costQuery + @" * DocBodys.Quantity
                            when DocType.CashierFlow = 2 and it.TaxOverProfit <> 1 and (DocBodys.ItemType = 15 || DocBodys.ParentGuid = '00000000-0000-0000-0000-000000000000') then " + avaregeCostPrice + @" * -DocBodys.Quantity
                            when DocType.CashierFlow = 2 and it.TaxOverProfit = 1 and DocBodys.ParentGuid <> '00000000-0000-0000-0000-000000000000' then " + costQuery + @" * -DocBodys.Quantity
                            else 0.000
                        end) as TotalCust,
                       sum(case
                            when DocType.CashierFlow = 1 then " + withoutTaxesQuery + @"
                            when DocType.CashierFlow = 2 then -1 * " + withoutTaxesQuery + @"
                            else 0.000
                          end) AS TotalWithoutTaxes
                       FROM 
                       documentsbodys DocBodys
                       INNER JOIN boardzones boardzones ON DocBodys.SaleZoneAreaObjectId 
	                   BETWEEN boardzones.InitialValue AND boardzones.FinalValue
                       INNER JOIN items it ON DocBodys.ItemKeyId = it.KeyId
                        INNER JOIN xconfigdocumentstypes DocType ON DocType.Id=DocBodys.DocumentTypeId
                           " + ReportQuery.WHERE_CLAUSE +
                        @"
                        GROUP BY boardzones.Id;",

                WhereClause = "WHERE DocType.CashierFlow <> 0 AND DocType.DocumentType = 0 AND DATE(DocBodys.CloseDate) BETWEEN " + _initialDate.ParamHolder +
                 " AND " + _finalDate.ParamHolder,

                DataTableName = "TotalTableZoneReport",
            };
        }



        #region Properties

        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }

        #endregion

        #region Methods

       


        /// <summary>
        /// Maps one row per zone. A margin is computed only when its divisor is not 0, so a zone
        /// with no cost or no sales keeps a margin of 0; any exception is rethrown unchanged.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            var totalTableCustData = new List<TotalTableZoneData>(dataTable.Rows.Count);
            decimal totalWithoutTaxesforCalc = 0;
            try
            {
                for (int line = 0; line < dataTable.Rows.Count; line++)
                {
                    var dr = dataTable.Rows[line];
                    var totalTableCust = new TotalTableZoneData();
                    if (!dr.IsNull("IdZona")) { totalTableCust.IdZona = Convert.ToInt32(dr["IdZona"]); }
                    if (!dr.IsNull("Description")) { totalTableCust.Description = dr["Description"].ToString(); }
                    if (!dr.IsNull("TotalAmount")) { totalTableCust.TotalAmount = Convert.ToDecimal(dr["TotalAmount"]); }
                    if (!dr.IsNull("TotalCust")) { totalTableCust.TotalCust = Convert.ToDecimal(dr["TotalCust"]); }
                    if (!dr.IsNull("TotalWithoutTaxes")) { totalWithoutTaxesforCalc = Convert.ToDecimal(dr["TotalWithoutTaxes"]); }
                    // Profit uses the tax-free total rather than TotalAmount, so the tax option
                    // changes it only through TotalCust.
                    totalTableCust.Totalprofit = totalWithoutTaxesforCalc - totalTableCust.TotalCust;

                    if (totalTableCust.TotalCust != 0)
                    {
                        totalTableCust.CostMargin = (totalTableCust.Totalprofit / totalTableCust.TotalCust) * 100;
                    }
                    if (totalTableCust.TotalAmount != 0)
                    {
                        totalTableCust.SalesMargin = (totalTableCust.Totalprofit / totalTableCust.TotalAmount) * 100;
                    }
                    totalTableCustData.Add(totalTableCust);
                }
            }
            catch (Exception)
            {
                throw;
            }

            return totalTableCustData;
        }

        /// <summary>
        /// The as cast leaves _values null for any list that is not a
        /// List&lt;TotalTableZoneData&gt;.
        /// </summary>
        public override void SetValues(IList values)
        {
            this._values = values as List<TotalTableZoneData>;
        }

        #endregion

    }
}

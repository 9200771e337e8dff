/*
 * Builds a yearly receipts report of per-month totals, grouped by customer and entering user, with
 * per-bank details under each line. The constructor sets up the customer, user, bank and year
 * parameters and the grid layout. Refresh copies the parameter values into their query slots, runs
 * the SQL from GetQuery through ReportDataProvider, and turns the returned table into MasterData
 * items with GetValuesFromDataTable, which uses Fill for each BankData detail. The query returns
 * one row per customer, user and bank name, and the conversion merges these rows back into one
 * item per customer and user pair. The customer selection handlers write to static properties that
 * every instance shares.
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
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// This report lists receipt totals per month for one year, one line per customer and entering
    /// user. It has a per-bank detail grid under each line.
    /// </summary>
    [ClassTranslation(45838)]
    public class MasterReport : ReportBase
    {
        /// <summary>
        /// Grid columns built from the MasterData type. The constructor guarantees this is never
        /// null, and Columns returns this same collection.
        /// </summary>
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// Lower customer bound, held as a string so both numeric and alphabetic key schemes work.
        /// GetQuery writes only its ParamHolder name into the SQL. The value reaches the query
        /// through ParamValue, which Refresh sets before the ParameterGroups are handed to
        /// ExecuteQuery.
        /// </summary>
        private ReportParameterLookup<string, Entity> _initialCustomer;
        /// <summary>
        /// These are static, so every MasterReport instance shares them. They are only updated by
        /// the customer selection handlers below.
        /// </summary>
        public static int InitialCustomer { get; set; }
        /// <summary>
        /// The default upper bound matches the numeric default of the final customer parameter.
        /// </summary>
        public static int FinalCustomer { get; set; } = 999999999;
        /// <summary>
        /// Upper customer bound. It is handled the same way as the lower one: the SQL gets the
        /// placeholder name, and ParamValue carries the value.
        /// </summary>
        private ReportParameterLookup<string, Entity> _finalCustomer;
        /// <summary>
        /// Lower bound for receiptsheaders.CreationUserId. GetQuery writes its Value into the SQL
        /// text as a number, not through the placeholder.
        /// </summary>
        private ReportParameterLookup<int, UserBE> _initialUser;
        /// <summary>
        /// Upper bound for CreationUserId. Like the lower bound, it is written into the SQL as a
        /// literal number.
        /// </summary>
        private ReportParameterLookup<int, UserBE> _finalUser;
        /// <summary>
        /// Lower bound compared with Bank.Id in the monthly subqueries and the outer filter. The
        /// OtherPayments subquery does not use it.
        /// </summary>
        private ReportParameterLookup<int, BusinessAccount> _initialBusinessAccount;
        /// <summary>
        /// Upper bound for Bank.Id. It is used in the same places as the lower bank bound.
        /// </summary>
        private ReportParameterLookup<int, BusinessAccount> _finalBusinessAccount;
        /// <summary>
        /// Holds 0, 1 or 2, which GetQuery subtracts from the database's current year.
        /// </summary>
        private ReportParameterList<int> _year;
        /// <summary>
        /// Describes the detail grid shown under each master line. The constructor fills it, and
        /// the setter replaces it and notifies listeners.
        /// </summary>
        private ObservableCollection<DetailDescriptor> _bindingDetailDescriptor;

        /// <summary>
        /// Starts empty so Values never returns null before the first Refresh.
        /// </summary>
        private List<MasterData> _values = new List<MasterData>();

        /// <summary>
        /// SetupParams runs first so ParameterGroups is populated before the grid columns are
        /// built.
        /// </summary>
        public MasterReport() : base()
        {
            // Every parameter field is created here. GetQuery and Refresh dereference those fields
            // without null checks, so this call must come before anything that reads them.
            SetupParams();
            // Columns come from the MasterData type itself, so adding or renaming a property there
            // changes this grid.
            _columns = typeof(MasterData).GetColumns();
            // GetColumns may return null, and the rest of the constructor and the Columns property
            // expect a collection.
            _columns = _columns ?? new ObservableCollection<Column>();

            // The customer key column is shown as a link that opens the receipt header entity. If
            // the column is absent, no link is set.
            Column hCol = _columns.FirstOrDefault(x => x.FieldName == "EntityKeyId");
            // FieldName must match the MasterData property name EntityKeyId exactly, not the SQL
            // alias EntityKeyIds.
            if (hCol != null)
                hCol.CellTemplateAttribute = new EntityLinkCellTemplateAttribute(typeof(ReceiptHeaderBE));

            // The detail grid is named "Document", the same name as the MasterData list that
            // GetValuesFromDataTable fills with BankData rows.
            _bindingDetailDescriptor = new ObservableCollection<DetailDescriptor>
            {
                new GridDetailDescriptor("Document", typeof(BankData).GetColumns(), Language.Translate(45839))
                {
                    // The detail rows are BankData objects, the type that Fill creates for each
                    // database row.
                    ModelType = typeof(BankData),
                    UseGeneratorStyleWithWidth = true
                }
            };
        }


        /// <summary>
        /// Returns the same fixed key on every read. The detail grid opts into the width-based
        /// style separately through UseGeneratorStyleWithWidth in the constructor.
        /// </summary>
        public override String ColumnGenerator
        {
            get
            {
                return "columnGeneratorStyleWithWidth";
            }
        }

        #region Params

        /// <summary>
        /// Creates the seven parameter objects and adds them to ParameterGroups in four groups:
        /// customers, users, banks, then year. ParameterGroups is the same collection that Refresh
        /// passes to ExecuteQuery, so the placeholders in the SQL are supplied from here.
        /// </summary>
        private void SetupParams()
        {
            // The initial customer default depends on how customer keys are sorted. "0" is used
            // for numeric keys and "A" otherwise, so the default range starts at the lowest key in
            // either scheme.
            _initialCustomer = new ReportParameterLookup<string, Entity>
            {
                Name = "InitialEntity",
                Caption = Language.Translate(33019),
                Value = GlobalVars.GlobalXConfigBE.SortConfiguration.SortCustomerKeyIdAsNumber ? "0" : "A",
                ParamHolder = "@p_initialEntity",
                Dynamic = false,
            };
            // Keeps the static InitialCustomer in step with the selected initial key. The handler
            // below explains how non-numeric keys are treated.
            _initialCustomer.SelectionChanged += InitialCustomerTypeSelectionChanged;


            // The final customer default is the matching upper end: nine 9s for numeric keys and
            // nine Zs otherwise. Keys above these are left out by default.
            _finalCustomer = new ReportParameterLookup<string, Entity>
            {
                Name = "FinalEntity",
                Caption = Language.Translate(33020),
                Value = GlobalVars.GlobalXConfigBE.SortConfiguration.SortCustomerKeyIdAsNumber ? "999999999" : "ZZZZZZZZZ",
                ParamHolder = "@p_finalEntity",
                Dynamic = false,
            };

            // Same wiring for the upper bound, which updates the static FinalCustomer.
            _finalCustomer.SelectionChanged += FinalCustomerrTypeSelectionChanged;


            // Both customer bounds go into one group, so the two ParamHolder names that GetQuery
            // writes into the SQL come from this group.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33021))
            {
                Parameters = new List<ReportParameter>() { _initialCustomer, _finalCustomer }
            });

            // The user bounds are inlined into the SQL as integers. The defaults 0 and 999999999
            // cover every user Id in that range.
            _initialUser = new ReportParameterLookup<int, UserBE>
            {
                Name = "InitialUser",
                Caption = Language.Translate(33067),
                Value = 0,
                ParamHolder = "@initialUser",
                Dynamic = false,
            };


            // The default upper user bound is 999999999, the largest nine-digit value. A user Id
            // above it is left out until this bound is raised.
            _finalUser = new ReportParameterLookup<int, UserBE>
            {
                Name = "FinalUser",
                Caption = Language.Translate(33068),
                Value = 999999999,
                ParamHolder = "@finalUser",
                Dynamic = false,
            };

            // The user group is added second, after the customer group.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33069))
            {
                Parameters = new List<ReportParameter>() { _initialUser, _finalUser }
            });

            // The bank bounds are also inlined as integers. The final default has one digit fewer
            // than the user and customer defaults.
            _initialBusinessAccount = new ReportParameterLookup<int, BusinessAccount>
            {
                Name = "InitialBank",
                Caption = "Banco Inicial: ",
                Value = 0,
                ParamHolder = "@initialBank",
                Dynamic = false,
            };


            // A Bank.Id above 99999999 is excluded unless this bound is raised.
            _finalBusinessAccount = new ReportParameterLookup<int, BusinessAccount>
            {
                Name = "FinalBank",
                Caption = "Banco Final: ",
                Value = 99999999,
                ParamHolder = "@finalBank",
                Dynamic = false,
            };

            // The bank captions and group title are fixed text, unlike the translated captions of
            // the other groups.
            ParameterGroups.Add(new ReportParameterGroup("Intervalo de Bancos")
            {
                Parameters = new List<ReportParameter>() { _initialBusinessAccount, _finalBusinessAccount }
            });

            // The stored value is the offset from the current year, not the year itself. The
            // displayed text is computed from DateTime.Today when the parameters are built, so it
            // does not change while the report stays open across a new year.
            _year = new ReportParameterList<int>
            {
                Name = "Year",
                Description = Language.Translate(33035),
                Caption = Language.Translate(33036),
                CaptionWidth = 30,
                ParamHolder = "@year",
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>(0,DateTime.Today.Year.ToString()),
                    new KeyValuePair<int, string>(1,(DateTime.Today.Year-1).ToString()),
                    new KeyValuePair<int, string>(2,(DateTime.Today.Year-2).ToString()),
                },
                Value = 0,
                ValueWidth=100,
                Dynamic=false
            };

            // The year group holds only the offset list parameter and is added last.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32985))
            {
                Parameters = new List<ReportParameter> { _year }
            });
        }

        /// <summary>
        /// Loads customers with keys from "0" to "999999999" regardless of the selected range.
        /// </summary>
        public List<Entity> GetListEntity()
        {
            // A new provider is created on each call; nothing from it is kept on the report.
            var ep = new EntityProvider();
            return ep.GetCustomersBetween("0", "999999999", true);
        }

        

        /// <summary>
        /// When the value does not parse as an int, TryParse sets customer to 0 and InitialCustomer
        /// becomes 0. An empty value leaves the previous number in place.
        /// </summary>
        private void InitialCustomerTypeSelectionChanged(object sender, EventArgs e)
        {
            // Null and "" are both skipped, so clearing the field leaves the last stored number in
            // place.
            if (!string.IsNullOrEmpty(_initialCustomer.Value))
            {
                // For "00123" TryParse gives 123, and for "A100" it gives 0. The return value is
                // ignored, so a failed parse and a real 0 look the same.
                int.TryParse(_initialCustomer.Value, out int customer);
                // The static setter means the new value is seen by every MasterReport instance,
                // not only by this one.
                InitialCustomer = customer;
            }
        }
        /// <summary>
        /// Same rule as the initial handler: a non-numeric key stores 0, and an empty value changes
        /// nothing.
        /// </summary>
        private void FinalCustomerrTypeSelectionChanged(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(_finalCustomer.Value))
            {
                // For "999999999" the result is 999999999. For "ZZZZZZZZZ", or a number above
                // int.MaxValue such as "9999999999", TryParse fails and FinalCustomer becomes 0.
                int.TryParse(_finalCustomer.Value, out int customer);
                // Like InitialCustomer, this static is shared by every instance.
                FinalCustomer = customer;
            }
        }
        #endregion

        /// <summary>
        /// The constructor starts this with one GridDetailDescriptor. Setting a new collection
        /// replaces it as a whole.
        /// </summary>
        public override ObservableCollection<DetailDescriptor> BindingDetailDescriptor
        {
            get
            {
                return _bindingDetailDescriptor;
            }
            set
            {
                _bindingDetailDescriptor = value;
                // The string must match the property name exactly, or listeners will not see this
                // change.
                RaisePropertyChanged("BindingDetailDescriptor");
            }
        }
        public override String Name
        {
            get
            {
                // The name is translated on every read rather than cached in a field.
                return Language.Translate(45841);
            }
        }

        /// <summary>
        /// Returns the report's own list object, not a copy. A caller that edits it edits the
        /// report's data, and a later Refresh or SetValues swaps in a different list.
        /// </summary>
        public override IList Values
        {
            get
            {
                return _values;
            }
        }

        /// <summary>
        /// Reruns the query with the current parameters and replaces the values, then notifies
        /// listeners.
        /// </summary>
        public override void Refresh()
        {
            // ParamValue is copied from Value before the query runs, because the query is built
            // and executed right after from these same objects.
            _initialCustomer.ParamValue = _initialCustomer.Value;
            _finalCustomer.ParamValue = _finalCustomer.Value;
            // Value is an int here, so ToString never returns null and the fallback to "" is never
            // taken.
            _initialUser.ParamValue = _initialUser.Value.ToString() ?? "";
            _finalUser.ParamValue = _finalUser.Value.ToString() ?? "";
            _initialBusinessAccount.ParamValue = _initialBusinessAccount.Value.ToString() ?? "";
            _finalBusinessAccount.ParamValue = _finalBusinessAccount.Value.ToString() ?? "";

            // GetQuery is called at this point, so the SQL text carries the user, bank and year
            // values current right now. The customer bounds come through ParameterGroups using the
            // ParamValue copies set above. With the year offset at 1, every subquery and the outer
            // filter keep only receipts created in the database's current year minus one.
            DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);

            // A null table keeps the previous values instead of clearing them.
            if (dataTable != null)
            {
                // The cast holds because GetValuesFromDataTable always returns a List<MasterData>.
                _values = (List<MasterData>)GetValuesFromDataTable(dataTable);
            }

            // Listeners are notified even when no table came back.
            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Tells consumers the element type of Values. It must agree with the
        /// List&lt;MasterData&gt; that Refresh and SetValues store.
        /// </summary>
        public override Type ValuesType
        {
            get
            {
                // This must name the same type that GetValuesFromDataTable builds and that the
                // constructor reads columns from.
                return typeof(MasterData);
            }
        }

        /// <summary>
        /// The outer SELECT groups receipts by customer Id, user Id and bank name, and its SUM
        /// gives Total for that bank. Each month column is a correlated subquery filtered on the
        /// outer aliases EntityKeyIds and Ids, so it sums across every bank in the range for that
        /// customer and user. That is why every bank row of the same pair repeats the same month
        /// values, and GetValuesFromDataTable takes them from the first row only.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // The SQL is assembled fresh on every call, so it always reflects the parameter values
            // current at that moment. The customer bounds are passed through their ParamHolder
            // names, while the user, bank and year values are written into the text as numbers.
            ReportQuery query = new ReportQuery
            {
                Sql =
                     @"SELECT                        
	                    CONCAT(entities.Id, users.Id) as ConcatKeys,                    
	                    receiptsheaders.EntityKeyId as EntityKeyIds,                    
	                    entities.Name as EntitiesName,                    
	                    users.Id AS Ids,                    
	                    users.Name AS UserName, 
	                   
	                    (SELECT SUM(if(month(receiptsheaders.CreationDate) = 1,                    
	 	                    RecPay.NetAmount * RecPay.CurrencyRate, 0)) FROM receiptsheaders 
	 	                    INNER JOIN xconfigdocumentstypes ON xconfigdocumentstypes.Id = receiptsheaders.DocumentTypeId
	 	                    INNER JOIN users ON users.Id = receiptsheaders.CreationUserId
	 	                    INNER JOIN receiptspaymentdetails RecPay ON RecPay.DocumentGuid= receiptsheaders.Guid
	 	                    INNER JOIN businessaccountledger PayBank ON RecPay.DocumentGuid = PayBank.DocumentGuid
	 	                    INNER JOIN  businessaccounts Bank ON Bank.Id = PayBank.BusinessAccountId  
	 	                     WHERE receiptsheaders.EntityKeyId= EntityKeyIds AND users.Id = Ids And xconfigdocumentstypes.CashierFlow = 1 
                             AND receiptsheaders.Deleted= 0 And PayBank.BusinessAccountId != 0 
                             AND YEAR(receiptsheaders.CreationDate) = year(now()) - " + _year.Value.ToString() + " AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') >= LPAD(" + _initialCustomer.ParamHolder + @", 25, '#'))
                              AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') <= LPAD(" + _finalCustomer.ParamHolder + @", 25, '#'))
                                and receiptsheaders.CreationUserId >= " + _initialUser.Value.ToString() + "  and receiptsheaders.CreationUserId <=  " + _finalUser.Value.ToString() + " and Bank.Id >= " + _initialBusinessAccount.Value.ToString() + " and Bank.Id <= " + _finalBusinessAccount.Value.ToString() + @") AS January,
	
                        (SELECT SUM(if(month(receiptsheaders.CreationDate) = 2, 
                          RecPay.NetAmount * RecPay.CurrencyRate, 0)) FROM receiptsheaders 
                            INNER JOIN xconfigdocumentstypes ON xconfigdocumentstypes.Id = receiptsheaders.DocumentTypeId
                            INNER JOIN users ON users.Id = receiptsheaders.CreationUserId
                            INNER JOIN receiptspaymentdetails RecPay ON RecPay.DocumentGuid= receiptsheaders.Guid
                            INNER JOIN businessaccountledger PayBank ON RecPay.DocumentGuid = PayBank.DocumentGuid
                            INNER JOIN  businessaccounts Bank ON Bank.Id = PayBank.BusinessAccountId  
                            WHERE receiptsheaders.EntityKeyId= EntityKeyIds AND users.Id = Ids And xconfigdocumentstypes.CashierFlow = 1 
                            AND receiptsheaders.Deleted= 0 And PayBank.BusinessAccountId != 0 
                            AND YEAR(receiptsheaders.CreationDate) = year(now()) - " + _year.Value.ToString() + " AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') >= LPAD(" + _initialCustomer.ParamHolder + @", 25, '#'))
                              AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') <= LPAD(" + _finalCustomer.ParamHolder + @", 25, '#'))
                                and receiptsheaders.CreationUserId >= " + _initialUser.Value.ToString() + "  and receiptsheaders.CreationUserId <=  " + _finalUser.Value.ToString() + " and Bank.Id >= " + _initialBusinessAccount.Value.ToString() + " and Bank.Id <= " + _finalBusinessAccount.Value.ToString() + @") AS February,   

	                    (SELECT SUM(if(month(receiptsheaders.CreationDate) = 3, 
                         RecPay.NetAmount * RecPay.CurrencyRate, 0)) FROM receiptsheaders 
                            INNER JOIN xconfigdocumentstypes ON xconfigdocumentstypes.Id = receiptsheaders.DocumentTypeId
                            INNER JOIN users ON users.Id = receiptsheaders.CreationUserId
                            INNER JOIN receiptspaymentdetails RecPay ON RecPay.DocumentGuid= receiptsheaders.Guid
                            INNER JOIN businessaccountledger PayBank ON RecPay.DocumentGuid = PayBank.DocumentGuid
                            INNER JOIN  businessaccounts Bank ON Bank.Id = PayBank.BusinessAccountId  
                            WHERE receiptsheaders.EntityKeyId= EntityKeyIds AND users.Id = Ids And xconfigdocumentstypes.CashierFlow = 1 
                            AND receiptsheaders.Deleted= 0 And PayBank.BusinessAccountId != 0 
                            AND YEAR(receiptsheaders.CreationDate) = year(now()) - " + _year.Value.ToString() + " AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') >= LPAD(" + _initialCustomer.ParamHolder + @", 25, '#'))
                              AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') <= LPAD(" + _finalCustomer.ParamHolder + @", 25, '#'))
                                and receiptsheaders.CreationUserId >= " + _initialUser.Value.ToString() + "  and receiptsheaders.CreationUserId <=  " + _finalUser.Value.ToString() + " and Bank.Id >= " + _initialBusinessAccount.Value.ToString() + " and Bank.Id <= " + _finalBusinessAccount.Value.ToString() + @") AS March,
	                       
	                    (SELECT SUM(if(month(receiptsheaders.CreationDate) = 4, RecPay.NetAmount * RecPay.CurrencyRate, 0)) FROM receiptsheaders 
                            INNER JOIN xconfigdocumentstypes ON xconfigdocumentstypes.Id = receiptsheaders.DocumentTypeId
                            INNER JOIN users ON users.Id = receiptsheaders.CreationUserId
                            INNER JOIN receiptspaymentdetails RecPay ON RecPay.DocumentGuid= receiptsheaders.Guid
                            INNER JOIN businessaccountledger PayBank ON RecPay.DocumentGuid = PayBank.DocumentGuid
                            INNER JOIN  businessaccounts Bank ON Bank.Id = PayBank.BusinessAccountId  
                             WHERE receiptsheaders.EntityKeyId= EntityKeyIds AND users.Id = Ids And xconfigdocumentstypes.CashierFlow = 1 
                            AND receiptsheaders.Deleted= 0 And PayBank.BusinessAccountId != 0 
                            AND YEAR(receiptsheaders.CreationDate) = year(now()) - " + _year.Value.ToString() + " AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') >= LPAD(" + _initialCustomer.ParamHolder + @", 25, '#'))
                              AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') <= LPAD(" + _finalCustomer.ParamHolder + @", 25, '#'))
                              and receiptsheaders.CreationUserId >= " + _initialUser.Value.ToString() + "  and receiptsheaders.CreationUserId <=  " + _finalUser.Value.ToString() + " and Bank.Id >= " + _initialBusinessAccount.Value.ToString() + " and Bank.Id <= " + _finalBusinessAccount.Value.ToString() + @") AS April, 
	                       
                        (SELECT SUM(if(month(receiptsheaders.CreationDate) = 5, RecPay.NetAmount * RecPay.CurrencyRate, 0)) FROM receiptsheaders 
                            INNER JOIN xconfigdocumentstypes ON xconfigdocumentstypes.Id = receiptsheaders.DocumentTypeId
                            INNER JOIN users ON users.Id = receiptsheaders.CreationUserId
                            INNER JOIN receiptspaymentdetails RecPay ON RecPay.DocumentGuid= receiptsheaders.Guid
                            INNER JOIN businessaccountledger PayBank ON RecPay.DocumentGuid = PayBank.DocumentGuid
                            INNER JOIN  businessaccounts Bank ON Bank.Id = PayBank.BusinessAccountId  
                             WHERE receiptsheaders.EntityKeyId= EntityKeyIds AND users.Id = Ids And xconfigdocumentstypes.CashierFlow = 1 
                            AND receiptsheaders.Deleted= 0 And PayBank.BusinessAccountId != 0 
                            AND YEAR(receiptsheaders.CreationDate) = year(now()) - " + _year.Value.ToString() + " AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') >= LPAD(" + _initialCustomer.ParamHolder + @", 25, '#'))
                              AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') <= LPAD(" + _finalCustomer.ParamHolder + @", 25, '#'))
                                and receiptsheaders.CreationUserId >= " + _initialUser.Value.ToString() + "  and receiptsheaders.CreationUserId <=  " + _finalUser.Value.ToString() + " and Bank.Id >= " + _initialBusinessAccount.Value.ToString() + " and Bank.Id <= " + _finalBusinessAccount.Value.ToString() + @") AS May,  
	                      
                        (SELECT SUM(if(month(receiptsheaders.CreationDate) = 6, RecPay.NetAmount * RecPay.CurrencyRate, 0)) FROM receiptsheaders 
                            INNER JOIN xconfigdocumentstypes ON xconfigdocumentstypes.Id = receiptsheaders.DocumentTypeId
                            INNER JOIN users ON users.Id = receiptsheaders.CreationUserId
                            INNER JOIN receiptspaymentdetails RecPay ON RecPay.DocumentGuid= receiptsheaders.Guid
                            INNER JOIN businessaccountledger PayBank ON RecPay.DocumentGuid = PayBank.DocumentGuid
                            INNER JOIN  businessaccounts Bank ON Bank.Id = PayBank.BusinessAccountId  
                            WHERE receiptsheaders.EntityKeyId= EntityKeyIds AND users.Id = Ids And xconfigdocumentstypes.CashierFlow = 1 
                            AND receiptsheaders.Deleted= 0 And PayBank.BusinessAccountId != 0 
                            AND YEAR(receiptsheaders.CreationDate) = year(now()) - " + _year.Value.ToString() + " AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') >= LPAD(" + _initialCustomer.ParamHolder + @", 25, '#'))
                              AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') <= LPAD(" + _finalCustomer.ParamHolder + @", 25, '#'))
                                and receiptsheaders.CreationUserId >= " + _initialUser.Value.ToString() + "  and receiptsheaders.CreationUserId <=  " + _finalUser.Value.ToString() + " and Bank.Id >= " + _initialBusinessAccount.Value.ToString() + " and Bank.Id <= " + _finalBusinessAccount.Value.ToString() + @" ) AS June,    
	                    
                        (SELECT SUM(if(month(receiptsheaders.CreationDate) = 7, RecPay.NetAmount * RecPay.CurrencyRate, 0)) FROM receiptsheaders 
                            INNER JOIN xconfigdocumentstypes ON xconfigdocumentstypes.Id = receiptsheaders.DocumentTypeId
                            INNER JOIN users ON users.Id = receiptsheaders.CreationUserId
                            INNER JOIN receiptspaymentdetails RecPay ON RecPay.DocumentGuid= receiptsheaders.Guid
                            INNER JOIN businessaccountledger PayBank ON RecPay.DocumentGuid = PayBank.DocumentGuid
                            INNER JOIN  businessaccounts Bank ON Bank.Id = PayBank.BusinessAccountId  
                             WHERE receiptsheaders.EntityKeyId= EntityKeyIds AND users.Id = Ids And xconfigdocumentstypes.CashierFlow = 1 
                            AND receiptsheaders.Deleted= 0 And PayBank.BusinessAccountId != 0 
                            AND YEAR(receiptsheaders.CreationDate) = year(now()) - " + _year.Value.ToString() + " AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') >= LPAD(" + _initialCustomer.ParamHolder + @", 25, '#'))
                              AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') <= LPAD(" + _finalCustomer.ParamHolder + @", 25, '#'))
                                and receiptsheaders.CreationUserId >= " + _initialUser.Value.ToString() + "  and receiptsheaders.CreationUserId <=  " + _finalUser.Value.ToString() + " and Bank.Id >= " + _initialBusinessAccount.Value.ToString() + " and Bank.Id <= " + _finalBusinessAccount.Value.ToString() + @") AS July,                    
	    
                       (SELECT SUM(if(month(receiptsheaders.CreationDate) = 8, RecPay.NetAmount * RecPay.CurrencyRate, 0)) FROM receiptsheaders 
                            INNER JOIN xconfigdocumentstypes ON xconfigdocumentstypes.Id = receiptsheaders.DocumentTypeId
                            INNER JOIN users ON users.Id = receiptsheaders.CreationUserId
                            INNER JOIN receiptspaymentdetails RecPay ON RecPay.DocumentGuid= receiptsheaders.Guid
                            INNER JOIN businessaccountledger PayBank ON RecPay.DocumentGuid = PayBank.DocumentGuid
                            INNER JOIN  businessaccounts Bank ON Bank.Id = PayBank.BusinessAccountId  
                             WHERE receiptsheaders.EntityKeyId= EntityKeyIds AND users.Id = Ids And xconfigdocumentstypes.CashierFlow = 1 
                            AND receiptsheaders.Deleted= 0 And PayBank.BusinessAccountId != 0 
                            AND YEAR(receiptsheaders.CreationDate) = year(now()) - " + _year.Value.ToString() + " AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') >= LPAD(" + _initialCustomer.ParamHolder + @", 25, '#'))
                              AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') <= LPAD(" + _finalCustomer.ParamHolder + @", 25, '#'))
                                and receiptsheaders.CreationUserId >= " + _initialUser.Value.ToString() + "  and receiptsheaders.CreationUserId <=  " + _finalUser.Value.ToString() + " and Bank.Id >= " + _initialBusinessAccount.Value.ToString() + " and Bank.Id <= " + _finalBusinessAccount.Value.ToString() + @") August,                    
	    
                       (SELECT SUM(if(month(receiptsheaders.CreationDate) = 9, RecPay.NetAmount * RecPay.CurrencyRate, 0)) FROM receiptsheaders 
                            INNER JOIN xconfigdocumentstypes ON xconfigdocumentstypes.Id = receiptsheaders.DocumentTypeId
                            INNER JOIN users ON users.Id = receiptsheaders.CreationUserId
                            INNER JOIN receiptspaymentdetails RecPay ON RecPay.DocumentGuid= receiptsheaders.Guid
                            INNER JOIN businessaccountledger PayBank ON RecPay.DocumentGuid = PayBank.DocumentGuid
                            INNER JOIN  businessaccounts Bank ON Bank.Id = PayBank.BusinessAccountId  
                             WHERE receiptsheaders.EntityKeyId= EntityKeyIds AND users.Id = Ids And xconfigdocumentstypes.CashierFlow = 1 
                            AND receiptsheaders.Deleted= 0 And PayBank.BusinessAccountId != 0 
                            AND YEAR(receiptsheaders.CreationDate) = year(now()) - " + _year.Value.ToString() + " AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') >= LPAD(" + _initialCustomer.ParamHolder + @", 25, '#'))
                              AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') <= LPAD(" + _finalCustomer.ParamHolder + @", 25, '#'))
                                and receiptsheaders.CreationUserId >= " + _initialUser.Value.ToString() + "  and receiptsheaders.CreationUserId <=  " + _finalUser.Value.ToString() + " and Bank.Id >= " + _initialBusinessAccount.Value.ToString() + " and Bank.Id <= " + _finalBusinessAccount.Value.ToString() + @") AS September,                    
  
                      (SELECT SUM(if(month(receiptsheaders.CreationDate) = 10, RecPay.NetAmount * RecPay.CurrencyRate, 0)) FROM receiptsheaders 
                            INNER JOIN xconfigdocumentstypes ON xconfigdocumentstypes.Id = receiptsheaders.DocumentTypeId
                            INNER JOIN users ON users.Id = receiptsheaders.CreationUserId
                            INNER JOIN receiptspaymentdetails RecPay ON RecPay.DocumentGuid= receiptsheaders.Guid
                            INNER JOIN businessaccountledger PayBank ON RecPay.DocumentGuid = PayBank.DocumentGuid
                            INNER JOIN  businessaccounts Bank ON Bank.Id = PayBank.BusinessAccountId  
                             WHERE receiptsheaders.EntityKeyId= EntityKeyIds AND users.Id = Ids And xconfigdocumentstypes.CashierFlow = 1 
                            AND receiptsheaders.Deleted= 0 And PayBank.BusinessAccountId != 0 
                            AND YEAR(receiptsheaders.CreationDate) = year(now()) - " + _year.Value.ToString() + " AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') >= LPAD(" + _initialCustomer.ParamHolder + @", 25, '#'))
                              AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') <= LPAD(" + _finalCustomer.ParamHolder + @", 25, '#'))
                                and receiptsheaders.CreationUserId >= " + _initialUser.Value.ToString() + "  and receiptsheaders.CreationUserId <=  " + _finalUser.Value.ToString() + " and Bank.Id >= " + _initialBusinessAccount.Value.ToString() + " and Bank.Id <= " + _finalBusinessAccount.Value.ToString() + @") AS October,                    
	    
                      (SELECT SUM(if(month(receiptsheaders.CreationDate) = 11, RecPay.NetAmount * RecPay.CurrencyRate, 0)) FROM receiptsheaders 
                            INNER JOIN xconfigdocumentstypes ON xconfigdocumentstypes.Id = receiptsheaders.DocumentTypeId
                            INNER JOIN users ON users.Id = receiptsheaders.CreationUserId
                            INNER JOIN receiptspaymentdetails RecPay ON RecPay.DocumentGuid= receiptsheaders.Guid
                            INNER JOIN businessaccountledger PayBank ON RecPay.DocumentGuid = PayBank.DocumentGuid
                            INNER JOIN  businessaccounts Bank ON Bank.Id = PayBank.BusinessAccountId  
                             WHERE receiptsheaders.EntityKeyId= EntityKeyIds AND users.Id = Ids And xconfigdocumentstypes.CashierFlow = 1 
                            AND receiptsheaders.Deleted= 0 And PayBank.BusinessAccountId != 0 
                            AND YEAR(receiptsheaders.CreationDate) = year(now()) - " + _year.Value.ToString() + " AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') >= LPAD(" + _initialCustomer.ParamHolder + @", 25, '#'))
                              AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') <= LPAD(" + _finalCustomer.ParamHolder + @", 25, '#'))
                                and receiptsheaders.CreationUserId >= " + _initialUser.Value.ToString() + "  and receiptsheaders.CreationUserId <=  " + _finalUser.Value.ToString() + " and Bank.Id >= " + _initialBusinessAccount.Value.ToString() + " and Bank.Id <= " + _finalBusinessAccount.Value.ToString() + @") AS November,                    
	    
                      (SELECT SUM(if(month(receiptsheaders.CreationDate) = 12, RecPay.NetAmount * RecPay.CurrencyRate, 0)) FROM receiptsheaders 
                            INNER JOIN xconfigdocumentstypes ON xconfigdocumentstypes.Id = receiptsheaders.DocumentTypeId
                            INNER JOIN users ON users.Id = receiptsheaders.CreationUserId
                            INNER JOIN receiptspaymentdetails RecPay ON RecPay.DocumentGuid= receiptsheaders.Guid
                            INNER JOIN businessaccountledger PayBank ON RecPay.DocumentGuid = PayBank.DocumentGuid
                            INNER JOIN  businessaccounts Bank ON Bank.Id = PayBank.BusinessAccountId  
                             WHERE receiptsheaders.EntityKeyId= EntityKeyIds AND users.Id = Ids And xconfigdocumentstypes.CashierFlow = 1 
                            AND receiptsheaders.Deleted= 0 And PayBank.BusinessAccountId != 0 
                            AND YEAR(receiptsheaders.CreationDate) = year(now()) - " + _year.Value.ToString() + " AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') >= LPAD(" + _initialCustomer.ParamHolder + @", 25, '#'))
                              AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') <= LPAD(" + _finalCustomer.ParamHolder + @", 25, '#'))
                                and receiptsheaders.CreationUserId >= " + _initialUser.Value.ToString() + "  and receiptsheaders.CreationUserId <=  " + _finalUser.Value.ToString() + " and Bank.Id >= " + _initialBusinessAccount.Value.ToString() + " and Bank.Id <= " + _finalBusinessAccount.Value.ToString() + @") AS December,                    
                      Bank.Description,                    
                      Bank.Name,
                      (SELECT sum( RecPay.NetAmount * RecPay.CurrencyRate) FROM receiptspaymentdetails RecPay 
				       INNER JOIN receiptsheaders ON RecPay.DocumentGuid= receiptsheaders.Guid   
                       INNER JOIN users ON users.Id = receiptsheaders.CreationUserId
					   WHERE DocumentGuid NOT IN (SELECT DocumentGuid FROM businessaccountledger)
                       And receiptsheaders.EntityKeyId= EntityKeyIds AND users.Id = Ids
                       And receiptsheaders.DocumentTypeId IN (SELECT Id FROM xconfigdocumentstypes WHERE CashierFlow = 1) 
                       AND receiptsheaders.Deleted= 0 
                        And PayBank.BusinessAccountId != 0 
                             AND YEAR(receiptsheaders.CreationDate) = year(now()) - " + _year.Value.ToString() + " AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') >= LPAD(" + _initialCustomer.ParamHolder + @", 25, '#'))
                               AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') <= LPAD(" + _finalCustomer.ParamHolder + @", 25, '#'))
                                and receiptsheaders.CreationUserId >= " + _initialUser.Value.ToString() + "  and receiptsheaders.CreationUserId <=  " + _finalUser.Value.ToString() + @"
                       GROUP BY receiptsheaders.entitykeyid, receiptsheaders.CreationUserId) AS OtherPayments,   
                  
                      SUM(RecPay.NetAmount * RecPay.CurrencyRate) AS Total
                      FROM receiptsheaders   
                      INNER JOIN xconfigdocumentstypes ON xconfigdocumentstypes.Id = receiptsheaders.DocumentTypeId
                      INNER JOIN entities ON entities.KeyId = receiptsheaders.EntityKeyId    
                      INNER JOIN users ON users.Id = receiptsheaders.CreationUserId
                      INNER JOIN receiptspaymentdetails RecPay ON RecPay.DocumentGuid= receiptsheaders.Guid
                      INNER JOIN businessaccountledger PayBank ON RecPay.DocumentGuid = PayBank.DocumentGuid
                      INNER JOIN businessaccounts Bank ON Bank.Id = PayBank.BusinessAccountId
                      INNER JOIN (SELECT DISTINCT DocumentGuid FROM receiptsbodys) RecBodys ON RecBodys.DocumentGuid = receiptsheaders.Guid
                           " + ReportQuery.WHERE_CLAUSE + @"
                        	GROUP BY entities.Id, users.Id, Bank.Name",
                WhereClause = "WHERE PayBank.BusinessAccountId != 0 And xconfigdocumentstypes.CashierFlow = 1 " +
                                @"AND receiptsheaders.Deleted= 0
                                AND YEAR(receiptsheaders.CreationDate) = year(now()) - " + _year.Value.ToString() + " AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') >= LPAD(" + _initialCustomer.ParamHolder + @", 25, '#'))
                                  AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') <= LPAD(" + _finalCustomer.ParamHolder + @", 25, '#'))
                                 and receiptsheaders.CreationUserId >= " + _initialUser.Value.ToString() + "  and receiptsheaders.CreationUserId <=  " + _finalUser.Value.ToString() + " and Bank.Id >= " + _initialBusinessAccount.Value.ToString() + " and Bank.Id <= " + _finalBusinessAccount.Value.ToString(),
                DataTableName = "ReceiptsDataReport",
            };

            // Customer keys are compared after LPAD to 25 characters with '#', which is below the
            // digits in ASCII. So "99" becomes 23 '#' plus "99", and "100" becomes 22 '#' plus
            // "100", and numeric keys of different lengths sort by value. MySQL's LPAD shortens a
            // longer string to 25 characters. The year is taken from year(now()) on the database
            // server, while the year captions came from the client's DateTime.Today.
            return query;
        }

        public override ObservableCollection<Column> Columns
        {
            get
            {
                // This is the collection built in the constructor, never null, including the link
                // template set on the EntityKeyId column.
                return _columns;
            }
        }

        /// <summary>
        /// Turns the flat result into one MasterData per customer and user pair. Each database row adds
        /// one BankData entry to that item's Document list.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // This is keyed by the customer key and the user Id, joined with a separator so that
            // distinct pairs never share a key.
            Dictionary<string, MasterData> returnedValues = new Dictionary<string, MasterData>();

            // Any exception while reading rows ends the loop and is passed on to the caller, so the
            // items merged before the failing row are never returned as if they were complete.
            try
            {
                // Callers other than Refresh get an empty list instead of null, so a cast to
                // List<MasterData> still works.
                if (dataTable == null)
                {
                    return new List<MasterData>();
                }

                // Rows are taken in table order, so the first row the query returns for a customer
                // and user pair decides that item's month values and OtherPayments.
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow dr = dataTable.Rows[i];
                    // The key combines the customer key text and the user Id, for example "C001"
                    // and 7 give "C001|7". Convert.ToString turns a DBNull into "", so a row with
                    // both values null gets the key "|".
                    string rowKey = Convert.ToString(dr["EntityKeyIds"]) + "|" + Convert.ToString(dr["Ids"]);

                    // Starts as an empty BankData, so a row without ConcatKeys still has an entry
                    // to add if its key was seen before.
                    BankData _subReceipts = new BankData();

                    // A fresh item is built for every row, even when its key already exists and
                    // only its bank entry will be kept.
                    MasterData item = new MasterData();

                    // Fields are only read when ConcatKeys is present. A row without it leaves
                    // item at its defaults.
                    if (!dr.IsNull("ConcatKeys"))
                    {

                        // Convert.ToInt32 requires the concatenated Ids to fit in an int. Ten or
                        // more digits can exceed int.MaxValue and throw.
                        item.ConcatKeys = Convert.ToInt32(dr["ConcatKeys"]);



                        // Each row carries one bank's total, captured here before the row is
                        // merged.
                        _subReceipts = Fill(dr);

                        // The query aliases entities.Name as EntitiesName so that it is not
                        // confused with the bank's Name column, which Fill reads.
                        if (!dr.IsNull("EntitiesName"))
                        {
                            item.EntityDescription = dr["EntitiesName"].ToString();
                        }

                        if (!dr.IsNull("Ids"))
                        {
                            // Ids is users.Id from the query, the creating user of the receipt.
                            item.User = Convert.ToInt32(dr["Ids"]);
                        }

                        if (!dr.IsNull("EntityKeyIds"))
                        {
                            // The key is kept as text, as returned. This is the field the link
                            // column in the constructor points at.
                            item.EntityKeyId = dr["EntityKeyIds"].ToString();
                        }

                        if (!dr.IsNull("UserName"))
                        {
                            item.UserName = dr["UserName"].ToString();

                        }

                        // A month with no matching receipts comes back as SQL NULL, because SUM
                        // has no rows to add. The property then keeps its default.
                        if (!dr.IsNull("January"))
                        {

                            // The if() in each month subquery turns amounts from other months into
                            // 0. So a pair with receipts elsewhere in the year gets 0 here, and
                            // NULL only appears when the subquery matches no rows at all.
                            item.January = Convert.ToDecimal(dr["January"]);
                        }

                        if (!dr.IsNull("February"))
                        {

                            // Each month is NetAmount times CurrencyRate, summed. For example, two
                            // February payments of 100 at rate 1 and 50 at rate 2 give 200.
                            item.February = Convert.ToDecimal(dr["February"]);
                        }

                        if (!dr.IsNull("March"))
                        {

                            item.March = Convert.ToDecimal(dr["March"]);
                        }

                        if (!dr.IsNull("April"))
                        {

                            item.April = Convert.ToDecimal(dr["April"]);
                        }

                        if (!dr.IsNull("May"))
                        {

                            item.May = Convert.ToDecimal(dr["May"]);
                        }

                        if (!dr.IsNull("June"))
                        {

                            // Convert.ToDecimal accepts whatever numeric type the provider returns
                            // for the SUM and stores it as decimal.
                            item.June = Convert.ToDecimal(dr["June"]);
                        }

                        if (!dr.IsNull("July"))
                        {

                            item.July = Convert.ToDecimal(dr["July"]);
                        }

                        if (!dr.IsNull("August"))
                        {

                            item.August = Convert.ToDecimal(dr["August"]);
                        }

                        if (!dr.IsNull("September"))
                        {

                            item.September = Convert.ToDecimal(dr["September"]);
                        }

                        if (!dr.IsNull("October"))
                        {

                            item.October = Convert.ToDecimal(dr["October"]);
                        }

                        if (!dr.IsNull("November"))
                        {

                            item.November = Convert.ToDecimal(dr["November"]);
                        }

                        if (!dr.IsNull("December"))
                        {

                            // December is the last month read. Together with the eleven before it,
                            // it is set only when not NULL.
                            item.December = Convert.ToDecimal(dr["December"]);
                        }
                        // OtherPayments sums payments whose DocumentGuid has no
                        // businessaccountledger row. It uses the customer, user and year filters
                        // but no bank bounds, so it is NULL when every payment of the pair is in
                        // the ledger.
                        if (!dr.IsNull("OtherPayments"))
                        {

                            // Like the months, this comes from the first row for the pair, because
                            // the subquery ignores the row's bank.
                            item.OtherPayments = Convert.ToDecimal(dr["OtherPayments"]);
                        }


                        // A new list is made for every row. For the first row of a key, it becomes
                        // the list that later rows of that key add to.
                        item.Document = new List<BankData>();
                        // The item starts with exactly one bank entry, the one from this row.
                        item.Document.Add(_subReceipts);
                    }
                    // The first row for a key becomes the item. Every later row for the same key
                    // only adds its bank entry, so month values and OtherPayments come from the
                    // first row seen.
                    if (!returnedValues.ContainsKey(rowKey))
                    {
                        // The first row of a pair stores the whole item, including its one-entry
                        // Document list.
                        returnedValues.Add(rowKey, item);
                    }
                    else
                    {
                        // Later rows add only their bank entry. For example, rows for ("C001", 7,
                        // BankA) and ("C001", 7, BankB) give one item whose Document holds BankA
                        // and then BankB. This needs the first stored item to have a Document
                        // list, which it does when that row had ConcatKeys.
                        returnedValues[rowKey].Document.Add(_subReceipts);
                    }
                }
            }

            catch (Exception)
            {
                // A bare throw passes the same exception on with its original stack trace.
                throw;
            }

            // No sorting is done here; the order comes from enumerating the dictionary's values.
            return returnedValues.Values.ToList();
        }

        /// <summary>
        /// Builds the per-bank detail line from the Bank.Description, Bank.Name and Total columns
        /// of one row. A null row gives an empty BankData.
        /// </summary>
        private BankData Fill(DataRow dr)
        {
            // Every property starts at its default and is set only when the matching column is not
            // NULL.
            BankData item = new BankData();

            // A null row returns the empty BankData made above.
            if (dr != null)
            {


                // The SELECT returns Bank.Description and Bank.Name without aliases. Entity and
                // user names are aliased elsewhere, so here "Description" and "Name" are the
                // bank's columns.
                if (!dr.IsNull("Description"))
                {
                    // The bank's Description column fills the Bank property.
                    item.Bank = dr["Description"].ToString();
                }
                if (!dr.IsNull("Name"))
                {
                    // The bank's Name column fills the Description property.
                    item.Description = dr["Name"].ToString();
                }
                // Total is the outer SUM for this row's customer, user and bank name group, not a
                // yearly total for the pair.
                if (!dr.IsNull("Total"))
                {
                    item.TotalBank = Convert.ToDecimal(dr["Total"]);
                }
            }
            return item;
        }

        /// <summary>
        /// The list passed in must be a List&lt;MasterData&gt;, or the cast throws
        /// InvalidCastException.
        /// </summary>
        public override void SetValues(IList values)
        {
            // The list is stored as given, not copied. Unlike Refresh, this does not raise
            // ReportRefreshed.
            _values = (List<MasterData>)values;
        }

        /// <summary>
        /// Returns a fixed identifier, the same for every instance of this report.
        /// </summary>
        public override string ReportGuid
        {
            get
            {
                // The identifier is returned as text and is not parsed into a Guid here.
                return "A920499F-3B15-42C8-91EE-6E66FB16F7D4";
            }
        }


    }


}

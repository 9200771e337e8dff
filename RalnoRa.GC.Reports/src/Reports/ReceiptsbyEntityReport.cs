/*
 * Builds a yearly receipts report grouped by creating user and entity key, with one amount per
 * month, an amount for payments with no bank ledger entry, a total, and up to ten per-bank columns
 * whose set is found when the query runs. SetupParams creates the range and year parameters, and
 * GetQuery splices their values into a two-statement MySQL script: the first collects the distinct
 * bank names into @sql as SUM expressions, and the second wraps them in a full SELECT that is
 * prepared and executed. Refresh resets the bank captions to generic ones, runs the script, and
 * maps each result row onto ReceiptsEntityData. That mapping copies the dynamic columns into
 * Bank1..Bank10 by position and renames headers from the result's column names. Selection handlers
 * also mirror the customer range into two static properties shared by every instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.ComponentModel;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Data;

namespace RalnoRa.GC.Reports.Reports {
    /// <summary>
    /// One report row, for one creating user and one entity key. The eighteen properties before
    /// Bank1 match, by name, the eighteen fixed result columns (indexes 0 to 17). The bank columns
    /// follow from index 18, so AddColunsBank can fill Bank1, Bank2 and so on in order.
    /// </summary>
    public class ReceiptsEntityData {

        [DisplayNameLocalized(44635)]
        [ColumnWidth(50)]
        public string EntityKeyIds { get; set; }

        [DisplayNameLocalized(44636)]
        [ColumnWidth(250)]
        public string EntityDescription { get; set; }

        [DisplayNameLocalized(32044)]
        [ColumnWidth(250)]
        public string UserName { get; set; }               

        /// <summary>
        /// Each month holds the sum of NetAmount times the payment line's CurrencyRate for receipts
        /// created in that month of the chosen year.
        /// </summary>
        [DisplayNameLocalized(10356)]
        [AmountCellTemplate]
        public decimal January { get; set; }

        [DisplayNameLocalized(10357)]
        [AmountCellTemplate]
        public decimal February { get; set; }

        [DisplayNameLocalized(10358)]
        [AmountCellTemplate]
        public decimal March { get; set; }

        [DisplayNameLocalized(10359)]
        [AmountCellTemplate]
        public decimal April { get; set; }

        [DisplayNameLocalized(10360)]
        [AmountCellTemplate]
        public decimal May { get; set; }

        [DisplayNameLocalized(10361)]
        [AmountCellTemplate]
        public decimal June { get; set; }

        [DisplayNameLocalized(10362)]
        [AmountCellTemplate]
        public decimal July { get; set; }

        [DisplayNameLocalized(10363)]
        [AmountCellTemplate]
        public decimal August { get; set; }

        [DisplayNameLocalized(10364)]
        [AmountCellTemplate]
        public decimal September { get; set; }

        [DisplayNameLocalized(10365)]
        [AmountCellTemplate]
        public decimal October { get; set; }

        [DisplayNameLocalized(10366)]
        [AmountCellTemplate]
        public decimal November { get; set; }

        [DisplayNameLocalized(10367)]
        [AmountCellTemplate]
        public decimal December { get; set; }

        /// <summary>
        /// Filled from the correlated subquery in GetQuery. It sums payment lines whose document
        /// has no businessaccountledger row, for the same entity key and user as this row, and is 0
        /// when there are none.
        /// </summary>
        [DisplayNameLocalized("Outros")]
        [AmountCellTemplate]
        public decimal Outros { get; set; }

        /// <summary>
        /// Sum of NetAmount times CurrencyRate over all joined payment lines of the group.
        /// </summary>
        [DisplayNameLocalized(10752)]
        [AmountCellTemplate]
        public decimal Total { get; set; }

        /// <summary>
        /// Holds users.Id. It is hidden from the grid, but the SQL alias Ids is what the Outros
        /// subquery matches CreationUserId against.
        /// </summary>
        [Browsable(false)]
        public int Ids { get; set; }

        /// <summary>
        /// Bank1 to Bank10 receive the dynamic bank columns in result order: index 18 goes to
        /// Bank1, index 19 to Bank2, and so on. Their captions are later replaced by the bank names
        /// that the SQL uses as column aliases.
        /// </summary>
        [DisplayNameLocalized("Banco 1")]
        [AmountCellTemplate]
        public decimal Bank1 { get; set; }

        [DisplayNameLocalized("Banco 2")]
        [AmountCellTemplate]
        public decimal Bank2 { get; set; }

        [DisplayNameLocalized("Banco 3")]
        [AmountCellTemplate]
        public decimal Bank3 { get; set; }

        [DisplayNameLocalized("Banco 4")]
        [AmountCellTemplate]
        public decimal Bank4 { get; set; }

        [DisplayNameLocalized("Banco 5")]
        [AmountCellTemplate]
        public decimal Bank5 { get; set; }

        [DisplayNameLocalized("Banco 6")]
        [AmountCellTemplate]
        public decimal Bank6 { get; set; }

        [DisplayNameLocalized("Banco 7")]
        [AmountCellTemplate]
        public decimal Bank7 { get; set; }

        [DisplayNameLocalized("Banco 8")]
        [AmountCellTemplate]
        public decimal Bank8 { get; set; }

        [DisplayNameLocalized("Banco 9")]
        [AmountCellTemplate]
        public decimal Bank9 { get; set; }

        [DisplayNameLocalized("Banco 10")]
        [AmountCellTemplate]
        public decimal Bank10 { get; set; }
    }

    /// <summary>
    /// The data-type attribute ties this report to ReceiptsEntityData, the same type returned by
    /// ValuesType and used to build the columns.
    /// </summary>
    [ClassTranslation(45840)]
    [ReportDataType(typeof(ReceiptsEntityData))]
    public class ReceiptsbyEntityReport : ReportBase {

        /// <summary>
        /// Built once from the ReceiptsEntityData properties in the constructor. The header-refresh
        /// methods index into it from position 17 or 18 onward to reach the bank columns.
        /// </summary>
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// Starts as an empty list, so Values is never null before the first Refresh. A Refresh
        /// whose query returns null keeps the previous list.
        /// </summary>
        private List<ReceiptsEntityData> _values = new List<ReceiptsEntityData>();        

        /// <summary>
        /// Static, so every instance shares the last parsed value. It stays 0 until the
        /// initial-customer selection changes to something non-empty.
        /// </summary>
        public static int InitialCustomer { get; set; }
        private ReportParameterLookup<string, Entity> _initialCustomer;

        /// <summary>
        /// Static upper customer bound, overwritten by FinalCustomerrTypeSelectionChanged with the
        /// parsed selection, or with 0 when that selection is not numeric.
        /// </summary>
        public static int FinalCustomer { get; set; } = 999999999;
        private ReportParameterLookup<string, Entity> _finalCustomer;

        private ReportParameterLookup<int, UserBE> _initialUser;
        private ReportParameterLookup<int, UserBE> _finalUser;

        private ReportParameterLookup<int, BusinessAccount> _initialBusinessAccount;
        private ReportParameterLookup<int, BusinessAccount> _finalBusinessAccount;
        /// <summary>
        /// Year offset rather than a year. Values 0, 1 and 2 are subtracted from the database's
        /// current year in the WHERE clauses.
        /// </summary>
        private ReportParameterList<int> _year;

        public ReceiptsbyEntityReport() {            
            // Parameters must exist before anything reads them. Refresh and GetQuery dereference
            // every parameter field without null checks.
            SetupParams();
            _columns = RalnoRa.Utils.Extensions.GetColumns(typeof(ReceiptsEntityData));            
        }

        private void SetupParams() {
            // Lower customer bound. Its string Value goes into the LPAD comparisons in GetQuery
            // after escaping. The default "0" is the lowest key the range is meant to start from.
            _initialCustomer = new ReportParameterLookup<string, Entity> {
                Name = "InitialCustomer", Caption = Language.Translate(33019), Value = "0",
                ValueList = GetListEntity(),
                ParamHolder = "@initialCustomer", Dynamic = false
            };
            // Keeps the static InitialCustomer in step with the lookup. The handler only runs on
            // selection changes, so the default "0" is never parsed into it.
            _initialCustomer.SelectionChanged += InitialCustomerTypeSelectionChanged;

            _finalCustomer = new ReportParameterLookup<string, Entity> {
                Name = "FinalCustomer", Caption = Language.Translate(33020), Value = GlobalVars.GlobalXConfigBE.SortConfiguration.SortCustomerKeyIdAsNumber ? "999999999" : "ZZZZZZZZZ",
                ValueList = GetListEntity(),
                ParamHolder = "@finalCustomer", Dynamic = false
            };
            _finalCustomer.SelectionChanged += FinalCustomerrTypeSelectionChanged;

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33021)) {
                Parameters = new List<ReportParameter>(2) { _initialCustomer, _finalCustomer }
            });

            // User bounds are ints and go into the SQL as plain numbers. The defaults 0 and
            // 999999999 leave creation users unfiltered.
            _initialUser = new ReportParameterLookup<int, UserBE> {
                Name = "InitialUser", Caption = Language.Translate(33067), Value = 0,
                ParamHolder = "@initialUser", Dynamic = false
            };

            _finalUser = new ReportParameterLookup<int, UserBE> {
                Name = "FinalUser", Caption = Language.Translate(33068), Value = 999999999,
                ParamHolder = "@finalUser", Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33069)) {
                Parameters = new List<ReportParameter>(2) { _initialUser, _finalUser }
            });
    
            // Bank bounds are compared with Bank.Id in both the bank-name scan and the main query,
            // so they limit which bank columns appear as well as which payments are summed.
            _initialBusinessAccount = new ReportParameterLookup<int, BusinessAccount>
            {
                Name = "InitialBank",
                Caption = "Banco Inicial: ",
                Value = 0,
                ParamHolder = "@initialBank",
                Dynamic = false
            };

            _finalBusinessAccount = new ReportParameterLookup<int, BusinessAccount>
            {
                Name = "FinalBank",
                Caption = "Banco Final: ",
                Value = 99999999,
                ParamHolder = "@finalBank",
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup("Intervalo de Bancos")
            {
                Parameters = new List<ReportParameter>(2)
                {
                    _initialBusinessAccount,
                    _finalBusinessAccount                   
                }
            });

            // Keys 0, 1 and 2 are labelled with the current year and the two before it. The key,
            // not the label, reaches the SQL: choosing the previous year's label gives _year.Value
            // 1 and the filter YEAR(CreationDate) = year(now()) - 1.
            _year = new ReportParameterList<int>()
            {
                Name = "Year",
                Description = Language.Translate(33035),
                Caption = Language.Translate(33036),
                CaptionWidth = 30,
                ParamHolder = "@year",
                ValueList = new List<KeyValuePair<int, string>>()
                {
                    new KeyValuePair<int, string>(0, DateTime.Today.Year.ToString()),
                    new KeyValuePair<int, string>(1, (DateTime.Today.Year - 1).ToString()),
                    new KeyValuePair<int, string>(2, (DateTime.Today.Year - 2).ToString())
                },
                Value = 0,
                ValueWidth = 100,
                Dynamic = false,
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32985))
            {
                Parameters = new List<ReportParameter>()
                { 
                    _year
                }
            });
        }

        /// <summary>
        /// Copies the chosen customer key into the static property. int.TryParse leaves 0 when the
        /// key is not numeric, so "ABC" becomes 0, and "123" becomes 123.
        /// </summary>
        private void InitialCustomerTypeSelectionChanged(object sender, EventArgs e) {
            if(!string.IsNullOrEmpty(_initialCustomer.Value)) {
                int.TryParse(_initialCustomer.Value, out int strCli);
                InitialCustomer = strCli;
            }
        }

        /// <summary>
        /// Same as the initial-customer handler, for the upper bound. A non-numeric key such as
        /// "ZZZZZZZZZ" stores 0, not the original text.
        /// </summary>
        private void FinalCustomerrTypeSelectionChanged(object sender, EventArgs e) {
            if(!string.IsNullOrEmpty(_finalCustomer.Value)) {
                int.TryParse(_finalCustomer.Value, out int finalCli);
                FinalCustomer = finalCli;
            }
        }

        /// <summary>
        /// Loads the candidate customers for both lookups. The bounds and the flag passed to
        /// GetCustomersBetween follow the numeric-key sort setting. Each call creates a new
        /// provider, and SetupParams calls it twice, once per lookup.
        /// </summary>
        public List<Entity> GetListEntity() {

            EntityProvider entity = new EntityProvider();

            return GlobalVars.GlobalXConfigBE.SortConfiguration.SortCustomerKeyIdAsNumber
                ? entity.GetCustomersBetween("0", "99999999", true)
                : entity.GetCustomersBetween("0", "ZZZZZZZZZ", false);
        }

        public override string Name {
            get {
                return Language.Translate(45840);
            }
        }

        public override IList Values {
            get {
                return _values;
            }
        }

        public override Type ValuesType {
            get {
                return typeof(ReceiptsEntityData);
            }
        }

        /// <summary>
        /// Runs the full cycle: push lookup values into ParamValue, reset bank headers, execute the
        /// script with the parameter groups, map rows, then raise ReportRefreshed. The headers are
        /// reset before the query, so a run that finds fewer banks does not keep names from an
        /// earlier run.
        /// </summary>
        public override void Refresh() {

            // ParamValue is filled from Value on each refresh, so values the user chose since the
            // last run reach ExecuteQuery together with ParameterGroups.
            _initialCustomer.ParamValue = _initialCustomer.Value;
            _finalCustomer.ParamValue = _finalCustomer.Value;
            _initialUser.ParamValue = _initialUser.Value.ToString() ?? "";
            _finalUser.ParamValue = _finalUser.Value.ToString() ?? "";

            RefreshHeadersInicial();

            // GetQuery builds the SQL text from the current parameter values at this moment, so
            // changes made after this call affect only the next refresh.
            DataTable result = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            if(result != null) {
                // The cast holds because GetValuesFromDataTable always returns a
                // List<ReceiptsEntityData>.
                _values = (List<ReceiptsEntityData>)GetValuesFromDataTable(result);
            }

            // Subscribers are notified even when the query returned null and _values was left
            // unchanged.
            if(ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Renames bank column headers to the result's column names, which the SQL aliases to bank
        /// names. Starting from the entry Skip(17) yields, each _columns entry gets the name of
        /// data column 18, 19 and so on. It stops once the index reaches the data column count:
        /// with 20 data columns, two captions are set.
        /// </summary>
        private void RefreshHeaders(DataTable data)
        {
            List<Column> columns = new List<Column>();
            if (data != null)
            {
                // 18 is the index of the first dynamic bank column in the result, after the
                // eighteen fixed columns.
                int i = 18;
                foreach (var c in _columns.Skip(i - 1))
                {
                    string columnName = data.Columns[i].ColumnName;
                    c.FieldCaption = columnName;
                    columns.Add(c);
                    i++;
                    // Ends the pairing when the data table runs out of columns, even if more
                    // _columns entries remain.
                    if (i >= data.Columns.Count)
                        break;

                }
                RefreshColumnCaptions(this, new ColumnCaptionRefreshEventArgs(columns));
            }
        }

        /// <summary>
        /// Before each query, builds one generic header for each _columns entry from index 18
        /// onward. Each header pairs caption "Banco n" with field "Bankn", n counting from 1, so
        /// bank columns show neutral names until real bank names arrive from RefreshHeaders.
        /// </summary>
        private void RefreshHeadersInicial()
        {
            List<Column> headerColumns = new List<Column>();

            int i = 18;
            int j = 0;
            for (int x = 18; x < _columns.Count; x++)
            {
                j++;
                Column cols = new Column();
                cols.FieldCaption = "Banco " + j.ToString();
                cols.FieldName = "Bank" + j.ToString();
                headerColumns.Add(cols);
                i++;
            }
            RefreshColumnCaptions(this, new ColumnCaptionRefreshEventArgs(headerColumns));
        }

        /// <summary>
        /// Prepares a value for a single-quoted MySQL string literal by doubling backslashes and
        /// single quotes. A null value becomes an empty string. Example: O'Brien becomes O''Brien.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            if (value == null)
                return "";
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        public override ReportQuery GetQuery() {
            string initialCustomer = EscapeSqlLiteral(_initialCustomer.Value);
            string finalCustomer = EscapeSqlLiteral(_finalCustomer.Value);
            // The WHERE clause text sits inside the single-quoted CONCAT literal that builds @sql,
            // so it is parsed twice: once when @sql is assigned and again when the prepared
            // statement runs. Escaping twice turns O'Brien into O''''Brien, which becomes O''Brien
            // inside @sql and O'Brien when executed.
            string initialCustomerNested = EscapeSqlLiteral(initialCustomer);
            string finalCustomerNested = EscapeSqlLiteral(finalCustomer);

            ReportQuery q = new ReportQuery {
                Sql = @" 
                    SET @sql = NULL;  
                    SELECT                            
                    GROUP_CONCAT(
	                    DISTINCT                                
		                    CONCAT(                                      
		                    'SUM(CASE WHEN Bank.Name = ''',                                      
		                    Bank.Name,                                      
		                    ''' THEN RecPay.NetAmount * receiptsheaders.CurrencyRate ELSE 0 END) AS `',                            
		                    Bank.Name, '`'                                    
		                    )                              
	                    )                               
	                    INTO @sql                            
	                    FROM receiptsheaders                                
	                    INNER JOIN xconfigdocumentstypes ON xconfigdocumentstypes.Id = receiptsheaders.DocumentTypeId                                
	                    INNER JOIN users ON users.Id = receiptsheaders.CreationUserId                            
	                    INNER JOIN receiptspaymentdetails RecPay ON RecPay.DocumentGuid= receiptsheaders.Guid                                                               
					    INNER JOIN businessaccountledger Busines ON  Busines.DocumentGuid  = receiptsheaders.Guid
					    INNER JOIN businessaccounts Bank ON Bank.Id = Busines.BusinessAccountId   
                        INNER JOIN receiptsbodys RecBodys ON RecBodys.DocumentGuid = receiptsheaders.Guid  
		                 WHERE Busines.BusinessAccountId != 0 And xconfigdocumentstypes.CashierFlow = 1 
                                And receiptsheaders.Deleted = 0
                                AND YEAR(receiptsheaders.CreationDate) = year(now()) - " + _year.Value.ToString() + @" AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') >= LPAD('" + initialCustomer + @"', 25, '#'))
                                 AND(LPAD(receiptsheaders.EntityKeyId, 25, '#') <= LPAD('" + finalCustomer + @"', 25, '#'))
                                 and receiptsheaders.CreationUserId >= " + _initialUser.Value.ToString() + @"  and receiptsheaders.CreationUserId <=  " + _finalUser.Value.ToString() + @" and Bank.Id >= " + _initialBusinessAccount.Value.ToString() + @" and Bank.Id <= " + _finalBusinessAccount.Value.ToString() + @";

		                    SET @sql = CONCAT(                                    
			                    'SELECT receiptsheaders.EntityKeyId as EntityKeyIds,                                                    
			                    entity.Name as EntityDescription,                                                    
			                    users.Name AS UserName,                                                    
			                     sum(if(month(receiptsheaders.CreationDate) = 1,                                                    
			                     RecPay.NetAmount  * RecPay.CurrencyRate, 0)) AS January,                                                    
			                    sum(if(month(receiptsheaders.CreationDate) = 2,                                                    
			                     RecPay.NetAmount  * RecPay.CurrencyRate, 0)) AS February,                                                    
			                    sum(if(month(receiptsheaders.CreationDate) = 3,                                                    
			                     RecPay.NetAmount  * RecPay.CurrencyRate, 0)) AS March,                                                    
			                    sum(if(month(receiptsheaders.CreationDate) = 4,                                                    
			                     RecPay.NetAmount  * RecPay.CurrencyRate, 0)) AS April,                                                    
			                    sum(if(month(receiptsheaders.CreationDate) = 5,                                                    
			                     RecPay.NetAmount  * RecPay.CurrencyRate, 0)) AS May,                                                    
			                    sum(if(month(receiptsheaders.CreationDate) = 6,                                                    
			                     RecPay.NetAmount  * RecPay.CurrencyRate, 0)) AS June,                                                    
			                    sum(if(month(receiptsheaders.CreationDate) = 7,                                                    
			                     RecPay.NetAmount  * RecPay.CurrencyRate, 0)) AS July,                                                    
			                    sum(if(month(receiptsheaders.CreationDate) = 8,                                                    
			                     RecPay.NetAmount  * RecPay.CurrencyRate, 0)) August,                                                    
			                    sum(if(month(receiptsheaders.CreationDate) = 9,                                                    
			                     RecPay.NetAmount  * RecPay.CurrencyRate, 0)) AS September,                                                    
			                    sum(if(month(receiptsheaders.CreationDate) = 10,                                                    
			                     RecPay.NetAmount  * RecPay.CurrencyRate, 0)) AS October,                                                    
			                    sum(if(month(receiptsheaders.CreationDate) = 11,                                                    
			                     RecPay.NetAmount  * RecPay.CurrencyRate, 0)) AS November,                                                    
			                    sum(if(month(receiptsheaders.CreationDate) = 12,                                                    
			                     RecPay.NetAmount  * RecPay.CurrencyRate, 0)) AS December, 
										users.Id AS Ids,
										IFNULL((SELECT sum( RecPay.NetAmount * RecPay.CurrencyRate) FROM receiptspaymentdetails RecPay 
										INNER JOIN receiptsheaders 
										ON RecPay.DocumentGuid = receiptsheaders.Guid 
										where  RecPay.DocumentGuid NOT IN (SELECT DocumentGuid FROM businessaccountledger) AND 
									    receiptsheaders.Deleted=0 and receiptsheaders.EntityKeyId = EntityKeyIds
										 and receiptsheaders.CreationUserId = Ids), 0) AS Outros,  
	
     	                                                  
			                             sum(RecPay.NetAmount  * RecPay.CurrencyRate) AS Total ', IF(@sql IS NOT NULL, CONCAT(', ', @sql), '') , '                                                       
			                    FROM receiptsheaders                                                                        
			                    INNER JOIN xconfigdocumentstypes ON xconfigdocumentstypes.Id = receiptsheaders.DocumentTypeId                                                            
			                    INNER JOIN users ON users.Id = receiptsheaders.CreationUserId                                                            
			                    INNER JOIN receiptspaymentdetails RecPay ON RecPay.DocumentGuid= receiptsheaders.Guid                                                             
			                    INNER JOIN businessaccountledger Busines ON  Busines.DocumentGuid  = receiptsheaders.Guid 
			                    INNER JOIN businessaccounts Bank ON Bank.Id = Busines.BusinessAccountId
                                INNER JOIN entities  entity  ON entity.KeyId = receiptsheaders.EntityKeyId 
                                INNER JOIN (SELECT DISTINCT DocumentGuid FROM receiptsbodys) RecBodys ON RecBodys.DocumentGuid = receiptsheaders.Guid 
			                    " + ReportQuery.WHERE_CLAUSE + @" GROUP BY users.Id, receiptsheaders.EntityKeyId'); PREPARE stmt FROM @sql; EXECUTE stmt "
            };

            // Written to sit where the WHERE_CLAUSE placeholder appears inside the quoted CONCAT
            // literal. That is why it uses ''#'' and the doubly escaped customer bounds, while the
            // numeric bounds are inserted bare.
            q.WhereClause = " WHERE Busines.BusinessAccountId != 0 != 0 And xconfigdocumentstypes.CashierFlow = 1 \r\n                                And receiptsheaders.Deleted = 0\r\n                                AND YEAR(receiptsheaders.CreationDate) = year(now()) - " + _year.Value.ToString() + @" AND (LPAD(receiptsheaders.EntityKeyId, 25, ''#'') >= LPAD(''" + initialCustomerNested + @"'', 25, ''#''))
                                   AND (LPAD(receiptsheaders.EntityKeyId, 25, ''#'') <= LPAD(''" + finalCustomerNested + @"'', 25, ''#''))
                                  and receiptsheaders.CreationUserId >= " + _initialUser.Value.ToString() + @"  and receiptsheaders.CreationUserId <=  " + _finalUser.Value.ToString() + @" and Bank.Id >= " + _initialBusinessAccount.Value.ToString() + @" and Bank.Id <= " + _finalBusinessAccount.Value.ToString();


            return q;
        }

        /// <summary>
        /// Maps each result row to a ReceiptsEntityData. A null cell leaves the property at its
        /// default, 0 for amounts and null for text. Bank amounts are copied by position, and
        /// headers are renamed from the table's column names. An empty table returns an empty list
        /// and leaves the headers unchanged.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable) {
            List<ReceiptsEntityData> data = new List<ReceiptsEntityData>(dataTable.Rows.Count);
            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow row = dataTable.Rows[i];
                    ReceiptsEntityData d = new ReceiptsEntityData();

                    if (!row.IsNull("EntityKeyIds"))
                        d.EntityKeyIds = row["EntityKeyIds"].ToString();

                    if (!row.IsNull("EntityDescription"))
                        d.EntityDescription = row["EntityDescription"].ToString();

                    if (!row.IsNull("UserName"))
                        d.UserName = row["UserName"].ToString();

                    if (!row.IsNull("January"))
                        d.January = Convert.ToDecimal(row["January"]);

                    if (!row.IsNull("February"))
                        d.February = Convert.ToDecimal(row["February"]);

                    if (!row.IsNull("March"))
                        d.March = Convert.ToDecimal(row["March"]);

                    if (!row.IsNull("April"))
                        d.April = Convert.ToDecimal(row["April"]);

                    if (!row.IsNull("May"))
                        d.May = Convert.ToDecimal(row["May"]);

                    if (!row.IsNull("June"))
                        d.June = Convert.ToDecimal(row["June"]);

                    if (!row.IsNull("July"))
                        d.July = Convert.ToDecimal(row["July"]);

                    if (!row.IsNull("August"))
                        d.August = Convert.ToDecimal(row["August"]);

                    if (!row.IsNull("September"))
                        d.September = Convert.ToDecimal(row["September"]);

                    if (!row.IsNull("October"))
                        d.October = Convert.ToDecimal(row["October"]);

                    if (!row.IsNull("November"))
                        d.November = Convert.ToDecimal(row["November"]);

                    if (!row.IsNull("December"))
                        d.December = Convert.ToDecimal(row["December"]);

                    if (!row.IsNull("Outros"))
                        d.Outros = Convert.ToDecimal(row["Outros"]);

                    if (!row.IsNull("Total"))
                        d.Total = Convert.ToDecimal(row["Total"]);

                    if (!row.IsNull("Ids"))
                        d.Ids = Convert.ToInt32(row["Ids"]);

                    // Must come after the fixed fields. It reads only columns from index 18 on.
                    AddColunsBank(dataTable, d, row);
                    data.Add(d);
                    // Runs once per row with the same table, so the headers end up with the same
                    // captions as after the first row.
                    RefreshHeaders(dataTable);
                }
              
            }
            catch (Exception)
            {
                throw;
            }
            return data; 
        }

        /// <summary>
        /// Copies each column from index 18 onward into the property "Bank" + p, with p starting at
        /// 1. GetProperty returns null for names past Bank10, and the ?. then drops the value: with
        /// twelve bank columns, the last two are not stored. Null cells leave the property at 0.
        /// </summary>
        private void AddColunsBank (DataTable dtColumns, ReceiptsEntityData data, DataRow dr)
        {
            // More than 17 columns is the precondition for any bank column. With exactly 18
            // columns the loop condition fails at once.
            if (dtColumns.Columns.Count > 17)
            {
                int r = 18;
                int p = 1;
                while (r < dtColumns.Columns.Count)
                {
                   
                    var propInfo = "";
                    propInfo = "Bank" + p.ToString();
                    decimal col = 0;
                    if (!dr.IsNull(dtColumns.Columns[r].ColumnName.ToString()))
                    {
                        col = Convert.ToDecimal(dr[dtColumns.Columns[r].ColumnName]);
                        data.GetType().GetProperty(propInfo)?.SetValue(data, col);
                    }
                    r++;
                    p++;
                }
            }

        }

        /// <summary>
        /// The cast throws InvalidCastException for any IList that is not a
        /// List&lt;ReceiptsEntityData&gt;.
        /// </summary>
        public override void SetValues(IList values) {
            _values = (List<ReceiptsEntityData>)values;
        }

        public override ObservableCollection<Column> Columns {
            get { return _columns; }
        }    

        /// <summary>
        /// Fixed identifier for this report type. It is the same for every instance and every run.
        /// </summary>
        public override string ReportGuid {
            get {
                return "9693FCAC-0BA5-4B07-85BC-B48EBD8E601A";
            }
        }

    }
}

/*
 * Builds a report of balances per business account by running a grouped SQL query over the ledger
 * and mapping each result row into a BusinessAccountData. Refresh drives the flow: it builds the
 * query through GetQuery, runs it through ReportDataProvider, converts the DataTable with
 * GetValuesFromDataTable, stores the list and raises ReportRefreshed. GetQuery limits the ledger
 * rows it sums with a filter from generateAccountRestrictions, built from the password, owner and
 * permission data of every account in GlobalVars.GlobalListBusinessAccount and the current user in
 * SystemSettings. The column set is fixed when the report is constructed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Newtonsoft.Json;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(38134)]
    [ReportDataType(typeof (BusinessAccountData))]
    public class BusinessAccountTotalsReport : ReportBase
    {
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// Starts as an empty list, so Values returns an empty list before the first Refresh.
        /// </summary>
        private List<BusinessAccountData> _values = new List<BusinessAccountData>();

        public BusinessAccountTotalsReport()
        {
            AutoGenerate = true;
            // The column set is read once here from BusinessAccountData and is not rebuilt by
            // Refresh.
            _columns = typeof(BusinessAccountData).GetColumns();          
        }

        public override String Name
        {
            get { return Language.Translate(38134); }
        }

        public override IList Values
        {
            get { return _values; }
        }

        public override Type ValuesType
        {
            get { return typeof(BusinessAccountData); }
        }

        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }

        /// <summary>
        /// With no business accounts loaded, no query runs and the values become an empty list;
        /// otherwise the query runs with ParameterGroups only when HasParameters reports that there
        /// are any.
        /// </summary>
        public override void Refresh()
        {
            
            if (GlobalVars.GlobalListBusinessAccount.Count == 0)
            {
                _values = new List<BusinessAccountData>();   
            }
            else
            {
                DataTable dataTable;

                if (HasParameters())
                {
                    dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
                }
                else
                {
                    dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());
                }

                // A null table leaves the values from the previous refresh in place.
                if (dataTable != null)
                    _values = (List<BusinessAccountData>) GetValuesFromDataTable(dataTable);
            }
            

            // Listeners are notified on both paths, including the one where no query ran.
            if (ReportRefreshed != null) 
                ReportRefreshed(this, EventArgs.Empty);
        }

        /// <summary>
        /// The two sums differ only in pending rows: with past, non-pending rows of type 2 for 100,
        /// a past pending row of another type for 30 and a future row of type 2 for 50,
        /// EffectiveBalance is 100 and ProjectedBalance is 100 - 30 = 70, since future rows are
        /// left out of both.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            String whereClause = generateAccountRestrictions();
            
            // The restriction is parenthesized so it stays a single condition after the subquery's
            // where.
            whereClause = whereClause != string.Empty ? " ( " + whereClause + " ) " : string.Empty;

            // The left join keeps every business account in the result even when none of its
            // ledger rows pass the filter, and IFNULL then turns the null sums into 0.
            return new ReportQuery()
                       {
                           Sql =
"Select \r\n" +
"                          Name, \r\n" +
"                          Type,\r\n" +
"                          IFNULL(\r\n" +
"                              sum(case\r\n" +
"                                  when businessaccountledger.IsPending or businessaccountledger.PaymentDate > NOW()\r\n" +
"                                    then 0\r\n" +
"                                    else (CASE \r\n" +
"                                            WHEN businessaccountledger.BalanceType = 2 \r\n" +
"                                              THEN businessaccountledger.Amount \r\n" +
"                                              ELSE -businessaccountledger.Amount\r\n" +
"                                          END)\r\n" +
"                                end)\r\n" +
"                          , 0) as EffectiveBalance, \r\n" +
"                          IFNULL(\r\n" +
"                              sum(CASE\r\n" +
"                                WHEN businessaccountledger.PaymentDate > NOW() THEN 0\r\n" +
"                                ELSE \r\n" +
"                                    CASE \r\n" +
"                                      WHEN businessaccountledger.BalanceType = 2 \r\n" +
"                                        THEN businessaccountledger.Amount \r\n" +
"                                        ELSE -businessaccountledger.Amount\r\n" +
"                                    END \r\n" +
"                                END), 0) as ProjectedBalance\r\n" +
"                        from businessaccounts\r\n" +
"                        left Join (\r\n" +
"                            Select * \r\n" +
"                            from businessaccountledger\r\n" +
"                            where " + whereClause + "\r\n" +
"                        ) as businessaccountledger\r\n" +
"                        ON businessaccounts.Id = businessaccountledger.BusinessAccountId\r\n" +
"                        group by businessaccounts.Id",
                           DataTableName = "BusinessAccountLedger"
                       };

        }

        
        /// <summary>
        /// Columns are read by position, so they must stay in the select order Name, Type,
        /// EffectiveBalance, ProjectedBalance; a null cell leaves the property at its default. If a
        /// conversion throws, the exception is swallowed and only the rows converted before it are
        /// returned.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            var localObject = new List<BusinessAccountData>(data.Rows.Count);

            try
            {
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    DataRow row = data.Rows[i];
                    
                    var localData = new BusinessAccountData();
                    
                    if (!row.IsNull(0))
                    {
                        localData.Name = (String) row[0];

                    }
                    if (!row.IsNull(1))
                    {
                        // The value is turned into a string and parsed, so a numeric cell of any
                        // integer-compatible type maps to int.
                        localData.Type = Convert.ToInt32(row[1].ToString());
                    }
                    if (!row.IsNull(2))
                    {
                        localData.EffectiveBalance = Convert.ToDecimal(row[2].ToString());
                    }
                    if (!row.IsNull(3))
                    {
                        localData.ProjectedBalance = Convert.ToDecimal(row[3].ToString());
                    }
                        
                    localObject.Add(localData);
                }
            }
            catch
            { }


            return localObject;
        }

        /// <summary>
        /// Each non-null account adds one OR term to retorno: all its rows when it has no password
        /// or the current user owns it, or only rows whose CreatedBy matches the hashed user name
        /// when the user is in its permission list or the list is null or "[]". A
        /// password-protected account whose list does not name the user instead adds an AND
        /// exclusion to retornoTemp.
        /// </summary>
        private string generateAccountRestrictions()
        {
            string retorno = string.Empty;
            string retornoTemp = string.Empty;

            foreach (BusinessAccount ba in GlobalVars.GlobalListBusinessAccount)
            {
                if (ba != null)
                {
                    if (ba != null)
                    {
                        if (ba.Password != null)
                        {
                            //if the bank account is password protected, then permission must be given to interact with it
                            //and if the user created the account, then he doesn't need permissio and must be shown the account's ledger
                            if (ba.AccountOwner == SystemSettings.CurrentUser.Id)
                            {
                                // Ownership is checked before the permission list, so an owner
                                // sees every row of the account whatever the list holds.
                                retorno += (retorno != string.Empty)
                                               ? " or ( BusinessAccountId = " + ba.Id.ToString() + " ) "
                                               : " ( BusinessAccountId = " + ba.Id.ToString() + " ) ";
                            }
                            else if (ba.UserPermissions != null && ba.UserPermissions != "[]")
                            {
                                // The permission list holds user ids as strings; CreatedBy is
                                // matched against the SHA1 hash of the user name.
                                var permission = (List<String>) JsonConvert.DeserializeObject(ba.UserPermissions, typeof(List<String>));
                                String userName = Hash.GetHash(SystemSettings.CurrentUser.Name, Hash.HashType.SHA1);
                                // The match compares against the user id as text, since the list
                                // was read as strings.
                                if (permission.Contains(SystemSettings.CurrentUser.Id.ToString()))
                                {
                                    retorno += (retorno != string.Empty)
                                                   ? " or ( CreatedBy = '" + userName + "' and  BusinessAccountId = " + ba.Id.ToString() + " )"
                                                   : " ( CreatedBy = '" + userName + "' and  BusinessAccountId = " + ba.Id.ToString() + " )";
                                } else
                                {
                                    //if the user doesn't have permission, then the bank acount should be marked for exclusion
                                    retornoTemp = retornoTemp + " and ( BusinessAccountId <> " + ba.Id.ToString() + " ) ";
                                }
                            }
                            else
                            {
                                //if the user isn't the owner and the bank account doesn't have anyone as permitted then he/she/it shall **only** see the transactions he creted
                                String userName = Hash.GetHash(SystemSettings.CurrentUser.Name, Hash.HashType.SHA1);
                                retorno += (retorno != string.Empty) ?
                                    " or ( CreatedBy = '" + userName + "' and  BusinessAccountId = " + ba.Id.ToString() + " )" :
                                    " ( CreatedBy = '" + userName + "' and  BusinessAccountId = " + ba.Id.ToString() + " )";

                            }
                        }
                        else
                        {
                            //if the bank account **isn't** password protected, then he/she/it **may** see every transaction
                            retorno += (retorno != string.Empty) ? " or ( BusinessAccountId = " + ba.Id.ToString() + " ) " : " ( BusinessAccountId = " + ba.Id.ToString() + " ) ";
                        }
                    }
                }
            }

            // For account 1 without a password and account 2 withheld from the user, the result is
            // "( ( ( BusinessAccountId = 1 ) ) and ( BusinessAccountId <> 2 ) ) ", so exclusions
            // narrow the OR of the grants.
            if (retornoTemp != string.Empty)
            {
                if (retorno == string.Empty)
                    retorno = " ( 1 = 0 ) ";
                retorno = "( ( " + retorno + " ) " + retornoTemp + " ) ";
            }

            return retorno;
        }
        

        /// <summary>
        /// The cast requires a List&lt;BusinessAccountData&gt;; any other IList throws
        /// InvalidCastException here.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<BusinessAccountData>) values;
        }

        /// <summary>
        /// The identifier is a fixed constant, so it stays the same across instances and refreshes.
        /// </summary>
        public override String ReportGuid //Total Balance by Bank Account
        {
            get { return "CC6D6DEB-BF72-46E8-B491-AF14EF72E3C9"; }
        }
    }
}

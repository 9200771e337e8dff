/*
 * Wraps account heading persistence: single-record insert, update, delete and select go straight
 * to static Db methods, the next free id comes from Db.CurrentDatabase, and GetAllAccountHeadings
 * builds entities itself from the raw table returned by Db.AccountHeadingSelectAll. A lazily
 * created shared instance is available through GetInstance, and the AccountHeading property lets a
 * caller keep one heading alongside the object. HasDocumentsAssociated checks the ledger for rows
 * that point at a heading, using the same count query as the category class but on
 * AccountHeadingId.
 */
using RalnoRa.Entities;
using RalnoRa.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace RalnoRa.Business
{
    public class AccountHeadingBO
    {
        static AccountHeadingBO _instance;
        /// <summary>
        /// Creates the shared instance on the first call and returns that same object afterwards.
        /// </summary>
        public static AccountHeadingBO GetInstance()
        {
            if (_instance == null)
            {
                _instance = new AccountHeadingBO();
            }
            return _instance;
        }

        AccountHeadingBE _accountHeading;

        public AccountHeadingBO()
        {
        }

        public AccountHeadingBO(AccountHeadingBE item)
        {
            _accountHeading = item;
        }

        public AccountHeadingBE AccountHeading
        {
            get { return _accountHeading; }
            set { _accountHeading = value; }
        }

        public int DbInsert(AccountHeadingBE item)
        {
            return Db.AccountHeadingInsert(item);
        }

        public int DbUpdate(AccountHeadingBE item)
        {
            return Db.AccountHeadingUpdate(item);
        }

        public int DbDelete(AccountHeadingBE item)
        {
            return Db.AccountHeadingDelete(item);
        }

        public AccountHeadingBE DbSelect(int itemId)
        {
            return Db.AccountHeadingSelect(itemId);
        }

        /// <summary>
        /// Returns null when the data layer gives back no table, and an empty list when the table
        /// has no rows; otherwise it returns one entity per row, in table order.
        /// </summary>
        public List<AccountHeadingBE> GetAllAccountHeadings()
        {
            List<AccountHeadingBE> allAccountHeadings = new List<AccountHeadingBE>();

            DataTable dt = new DataTable();
            dt = Db.AccountHeadingSelectAll();

            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    AccountHeadingBE accountHeading = new AccountHeadingBE();
                    // Id is required: a null Id becomes an empty string, Convert.ToInt32 then
                    // throws FormatException, and the whole load is aborted.
                    accountHeading.Id = Convert.ToInt32(dt.Rows[i]["Id"].ToString());

                    if (!dt.Rows[i].IsNull("Description"))
                    {
                        accountHeading.Description = dt.Rows[i]["Description"].ToString();
                    }
                    if (!dt.Rows[i].IsNull("Name"))
                    {
                        accountHeading.Name = dt.Rows[i]["Name"].ToString();
                    }

                    // Both the null check and the empty-string check come before parsing because
                    // new Guid rejects an empty string; a non-empty value that is not a valid Guid
                    // still throws.
                    if (!dt.Rows[i].IsNull("PictureId") && !string.IsNullOrEmpty(dt.Rows[i]["PictureId"].ToString()))
                    {
                        accountHeading.PictureId = new Guid(dt.Rows[i]["PictureId"].ToString());
                    }

                    if (!dt.Rows[i].IsNull("ThumbId") && !string.IsNullOrEmpty(dt.Rows[i]["ThumbId"].ToString()))
                    {
                        accountHeading.ThumbId = new Guid(dt.Rows[i]["ThumbId"].ToString());
                    }

                    allAccountHeadings.Add(accountHeading);
                }
                return allAccountHeadings;
            }
            else
            {
                return null;
            }
        }

        public int GetNextFreeAccountHeadingId()
        {
            return Db.CurrentDatabase.GetNextFreeAccountHeadingId();
        }

        public bool HasDocumentsAssociated(int creationAccountId)
        {
            try
            {
                // Counts ledger rows whose AccountHeadingId equals the given id, with the id
                // placed in the query as a quoted literal.
                string sqlTest = "select Count(Id) from ( " +
                                 "	select Id from BusinessAccountLedger where AccountHeadingId = '" + creationAccountId + "' " +
                                 "	) as tab";

                // Any count other than zero means the heading is referenced; a count of 0 gives
                // false.
                if (Convert.ToInt32(Db.CurrentDatabase.GetDataRow(sqlTest)[0].ToString()) != 0)
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                // Exceptions from the query or the conversion are reported as no associated
                // documents.
                return false;
            }
        }
    }
}

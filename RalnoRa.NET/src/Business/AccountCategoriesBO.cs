/*
 * Exposes account category operations as thin pass-throughs to the data layer: insert, update,
 * delete and select go through static Db methods, while id suggestion, move checks, delete checks
 * and tree queries go through Db.CurrentDatabase. Callers can reach it through GetInstance, which
 * hands back one lazily created shared object, though the public constructors still allow separate
 * instances. The only logic of its own is HasDocumentsAssociated, which runs a count query against
 * the ledger table to tell whether a category is in use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Collections;
using RalnoRa.Entities;
using RalnoRa.Data;

namespace RalnoRa.Business
{
    public class AccountCategoriesBO
    {
        static AccountCategoriesBO _instance;
        /// <summary>
        /// Creates the shared instance on the first call and returns that same object on every
        /// later call.
        /// </summary>
        public static AccountCategoriesBO GetInstance()
        {
            if (_instance == null)
            {
                _instance = new AccountCategoriesBO();
            }
            return _instance;
        }

        AccountCategoriesBE _accountCategorie;

        public AccountCategoriesBO() { }

        public AccountCategoriesBO(AccountCategoriesBE accountCategorie)
        {
            _accountCategorie = accountCategorie;
        }

        public int DbInsert(AccountCategoriesBE accountCategorie)
        {
            return Db.AccountCategorieInsert(accountCategorie);
        }

        public int DbUpdate(AccountCategoriesBE accountCategorie)
        {
            return Db.AccountCategorieUpdate(accountCategorie);
        }

        public int DbDelete(AccountCategoriesBE accountCategorie)
        {
            return Db.AccountCategorieDelete(accountCategorie);
        }

        public AccountCategoriesBE DbSelect(int accountCategorieId)
        {
            return Db.AccountCategorieSelect(accountCategorieId);
        }

        public List<AccountCategoriesBE> GetAllAccountCategories()
        {
            return Db.GetAllAccountCategories();
        }

        public ArrayList GetArrayList()
        {
            return Db.GetAccountCategoriesArrayList();
        }

        public DataTable GetTreeList(int parentGroup)
        {
            return Db.GetAccountCategoriesTreeList(parentGroup);
        }

        public int GetNextSugestedId()
        {
            return Db.CurrentDatabase.GetAccountCategoriesNextSugestedId();
        }

        /// <summary>
        /// Passes the source and target group ids straight through; the rule deciding whether the
        /// move is allowed lives in the database layer.
        /// </summary>
        public bool CheckIfAccountCategorieIsPossible(int originalGroup, int destinationGroup)
        {
            return Db.CurrentDatabase.CheckIfAccountCategorieIsPossible(originalGroup, destinationGroup);
        }

        public bool CanDelete(int groupId)
        {
            return Db.CurrentDatabase.CanDeleteAccountCategorie(groupId);
        }

        public DataTable GetAllTopLevelAccountCategorie(bool order)
        {
            return Db.CurrentDatabase.GetAllTopLevelAccountCategorie(order);
        }

        public DataTable GetSubCategoriesForId(int parentId, bool order)
        {
            return Db.CurrentDatabase.GetSubCategoriesForId(parentId, order);
        }
        public bool HasDocumentsAssociated(int creationAccountId)
        {
            try
            {
                // Counts ledger rows whose AccountCategoryId equals the given id; the id is
                // written into the query text as a quoted literal.
                string sqlTest = "select Count(Id) from ( " +
                                 "	select Id from BusinessAccountLedger where AccountCategoryId = '" + creationAccountId + "' " +
                                 "	) as tab";

                // Reads the first column of the returned row, so a count of 3 gives true and a
                // count of 0 gives false.
                if (Convert.ToInt32(Db.CurrentDatabase.GetDataRow(sqlTest)[0].ToString()) != 0)
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                // Any failure while querying or converting, such as no row being returned, is
                // reported as false, meaning no documents.
                return false;
            }
        }
    }
}

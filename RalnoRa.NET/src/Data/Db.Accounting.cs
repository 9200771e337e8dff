/*
 * Gives static access to the account category and account heading operations. Each call is passed
 * straight on to the DbUniversal held in CurrentDatabase, and its result is returned unchanged.
 * Every method reads CurrentDatabase at call time, so Configure or Connect must have set it first,
 * or the call throws a NullReferenceException.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    /// <summary>
    /// Static forwarders of the account category and account heading business objects to
    /// CurrentDatabase.
    /// </summary>
    public static partial class Db
    {
        public static int AccountCategorieInsert(AccountCategoriesBE entity)
        {
            return CurrentDatabase.AccountCategorieInsert(entity);
        }

        public static int AccountCategorieUpdate(AccountCategoriesBE entity)
        {
            return CurrentDatabase.AccountCategorieUpdate(entity);
        }

        public static int AccountCategorieDelete(AccountCategoriesBE entity)
        {
            // The removed category's subcategories are moved up to its parent before the delete,
            // as DbUniversal does.
            return CurrentDatabase.AccountCategorieDelete(entity);
        }

        public static AccountCategoriesBE AccountCategorieSelect(int id)
        {
            return CurrentDatabase.AccountCategorieSelect(id);
        }

        public static List<AccountCategoriesBE> GetAllAccountCategories()
        {
            return CurrentDatabase.GetAllAccountCategories();
        }

        public static ArrayList GetAccountCategoriesArrayList()
        {
            // Builds a new ArrayList holding the same entity objects, so adding or removing items
            // in it does not affect any other list.
            return new ArrayList(CurrentDatabase.GetAllAccountCategories());
        }

        /// <summary>
        /// A parentGroup of 0 returns the whole tree; any other id returns only its descendants,
        /// without the id itself.
        /// </summary>
        public static DataTable GetAccountCategoriesTreeList(int parentGroup)
        {
            return CurrentDatabase.GetAccountCategoriesTreeList(parentGroup);
        }

        public static int AccountHeadingInsert(AccountHeadingBE entity)
        {
            return CurrentDatabase.AccountHeadingInsert(entity);
        }

        public static int AccountHeadingUpdate(AccountHeadingBE entity)
        {
            return CurrentDatabase.AccountHeadingUpdate(entity);
        }

        public static int AccountHeadingDelete(AccountHeadingBE entity)
        {
            return CurrentDatabase.AccountHeadingDelete(entity);
        }

        public static AccountHeadingBE AccountHeadingSelect(int id)
        {
            return CurrentDatabase.AccountHeadingSelect(id);
        }

        public static DataTable AccountHeadingSelectAll()
        {
            return CurrentDatabase.AccountHeadingSelectAll();
        }
    }
}

using System.Collections.Generic;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    /// <summary>
    /// Reads the account categories (table AccountCategory) through the DbUniversal it was given, or
    /// through Db.CurrentDatabase when none is passed.
    /// </summary>
    public class AccountCategoryProvider
    {
        private DbUniversal _currentDb;

        public AccountCategoryProvider()
        {
            this._currentDb = Db.CurrentDatabase;
        }

        public AccountCategoryProvider(DbUniversal context)
        {
            this._currentDb = context;
        }

        /// <summary>Every account category, ordered by Id.</summary>
        public List<AccountCategoriesBE> GetAll()
        {
            return _currentDb.GetAllAccountCategories();
        }
    }
}

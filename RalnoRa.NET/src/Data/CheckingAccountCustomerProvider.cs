using System;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// The customers' checking account registers (table CheckingAccountCustomers).
    /// </summary>
    public class CheckingAccountCustomerProvider
    {
        private readonly DbUniversal _currentDb;

        public CheckingAccountCustomerProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public CheckingAccountCustomerProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// The year of the oldest register; the current year when there is none.
        /// </summary>
        public int GetMinYearRegister()
        {
            object year = _currentDb.ExecuteScalarCommand("SELECT MIN(YEAR(RegisterDate)) FROM CheckingAccountCustomers");
            return year == null || year == DBNull.Value ? DateTime.Now.Year : Convert.ToInt32(year);
        }
    }
}

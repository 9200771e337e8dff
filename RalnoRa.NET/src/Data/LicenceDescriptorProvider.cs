using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    /// <summary>
    /// Licence files kept in the database (table licencerepository), one row per licence number
    /// holding the file's text.
    /// </summary>
    public class LicenceDescriptorProvider
    {
        private readonly DbUniversal _currentDb;

        public LicenceDescriptorProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public LicenceDescriptorProvider(DbUniversal dbContext)
        {
            _currentDb = dbContext;
        }

        /// <summary>
        /// Returns null when no licence with that number is stored.
        /// </summary>
        public LicenceDescriptor Get(string licenceNumber)
        {
            DataRow row = _currentDb.GetDataRow("SELECT licencenumber, data FROM licencerepository WHERE licencenumber = @p_licenceNumber",
                _currentDb.CreateParameter("@p_licenceNumber", licenceNumber));

            if (row == null)
            {
                return null;
            }

            return new LicenceDescriptor
            {
                LicenceNumber = row["licencenumber"].ToString(),
                Data = row["data"].ToString()
            };
        }

        /// <summary>
        /// Inserts the row when isNew is true, otherwise replaces the stored text of that number.
        /// </summary>
        public void Save(LicenceDescriptor descriptor, bool isNew)
        {
            string sql = isNew
                ? "INSERT INTO licencerepository (licencenumber, data) VALUES (@p_licenceNumber, @p_data)"
                : "UPDATE licencerepository SET data = @p_data WHERE licencenumber = @p_licenceNumber";

            _currentDb.ExecuteCommand(sql,
                _currentDb.CreateParameter("@p_licenceNumber", descriptor.LicenceNumber),
                _currentDb.CreateParameter("@p_data", descriptor.Data));
        }

        public List<string> GetAllNumbers()
        {
            List<string> numbers = new List<string>();
            foreach (DataRow row in _currentDb.GetDataTable("SELECT licencenumber FROM licencerepository ORDER BY licencenumber").Rows)
            {
                numbers.Add(row["licencenumber"].ToString());
            }
            return numbers;
        }
    }
}

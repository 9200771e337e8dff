using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    /// <summary>
    /// Which terminal uses which licence (table licenceusage). A terminal holds at most one licence.
    /// </summary>
    public class LicenceUsageProvider
    {
        private readonly DbUniversal _currentDb;

        public LicenceUsageProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public LicenceUsageProvider(DbUniversal dbContext)
        {
            _currentDb = dbContext;
        }

        /// <summary>
        /// Returns null when the terminal has no licence assigned.
        /// </summary>
        public LicenceUsage Get(int terminal)
        {
            DataRow row = _currentDb.GetDataRow("SELECT terminal, licencenumber FROM licenceusage WHERE terminal = @p_terminal",
                _currentDb.CreateParameter("@p_terminal", terminal));

            return row == null ? null : FromDataRow(row);
        }

        public List<LicenceUsage> GetAllForLicence(string licenceNumber)
        {
            List<LicenceUsage> usages = new List<LicenceUsage>();
            foreach (DataRow row in _currentDb.GetDataTable("SELECT terminal, licencenumber FROM licenceusage WHERE licencenumber = @p_licenceNumber ORDER BY terminal",
                _currentDb.CreateParameter("@p_licenceNumber", licenceNumber)).Rows)
            {
                usages.Add(FromDataRow(row));
            }
            return usages;
        }

        /// <summary>
        /// Inserts the row when isNew is true, otherwise moves the terminal to the usage's licence.
        /// </summary>
        public void Save(LicenceUsage usage, bool isNew)
        {
            string sql = isNew
                ? "INSERT INTO licenceusage (terminal, licencenumber) VALUES (@p_terminal, @p_licenceNumber)"
                : "UPDATE licenceusage SET licencenumber = @p_licenceNumber WHERE terminal = @p_terminal";

            _currentDb.ExecuteCommand(sql,
                _currentDb.CreateParameter("@p_terminal", usage.Terminal),
                _currentDb.CreateParameter("@p_licenceNumber", usage.LicenceNumber));
        }

        /// <summary>
        /// Removes the assignment of the usage's terminal.
        /// </summary>
        public void Delete(LicenceUsage usage)
        {
            _currentDb.ExecuteCommand("DELETE FROM licenceusage WHERE terminal = @p_terminal",
                _currentDb.CreateParameter("@p_terminal", usage.Terminal));
        }

        private static LicenceUsage FromDataRow(DataRow row)
        {
            return new LicenceUsage
            {
                Terminal = Convert.ToInt32(row["terminal"]),
                LicenceNumber = row["licencenumber"].ToString()
            };
        }
    }
}

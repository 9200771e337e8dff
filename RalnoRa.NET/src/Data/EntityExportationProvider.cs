using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Business;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    /// <summary>
    /// The accounting export keys (table EntityExportation): for an entity type (Type, the class
    /// name) and its key in this program (XDKey), the account it is exported to (ExportKey),
    /// optionally per account type.
    /// </summary>
    public class EntityExportationProvider
    {
        private readonly DbUniversal _currentDb;

        public EntityExportationProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public EntityExportationProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>Every stored export key.</summary>
        public List<EntityExportation> GetAll()
        {
            List<EntityExportation> result = new List<EntityExportation>();
            DataTable dt = _currentDb.GetDataTable("SELECT type, AccountType, xdkey, exportkey FROM EntityExportation;");
            if (dt == null)
                return result;

            foreach (DataRow row in dt.Rows)
            {
                EntityExportation exportation = new EntityExportation();
                exportation.Type = row["type"].ToString();
                exportation.AccountType = row.IsNull("AccountType") ? "" : row["AccountType"].ToString();
                exportation.XDKey = row["xdkey"].ToString();
                exportation.ExportKey = row["exportkey"].ToString();
                result.Add(exportation);
            }
            return result;
        }

        /// <summary>
        /// The general accounts to configure: one entry per ContaPlusExportationManager.ContaPlusAccountsEnum
        /// member (Type is the enum's name, XDKey the member's), with the stored export key, or an
        /// empty one while it is not configured.
        /// </summary>
        public List<EntityExportation> GetGeneral()
        {
            string type = typeof(ContaPlusExportationManager.ContaPlusAccountsEnum).Name;
            List<EntityExportation> stored = GetAll().Where(e => e.Type.Equals(type, StringComparison.InvariantCultureIgnoreCase)).ToList();
            List<EntityExportation> result = new List<EntityExportation>();
            foreach (string name in Enum.GetNames(typeof(ContaPlusExportationManager.ContaPlusAccountsEnum)))
            {
                EntityExportation exportation = stored.FirstOrDefault(e => e.XDKey == name);
                if (exportation == null)
                {
                    exportation = new EntityExportation { Type = type, XDKey = name, ExportKey = "" };
                }
                result.Add(exportation);
            }
            return result;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Which extra-table record a document or one of its lines refers to (table
    /// DocumentExtraFieldReference: DocGuid, DetailGuid, BaseTypeName, ExtraFieldRegistryId).
    /// </summary>
    public class DocumentExtraFieldReferenceProvider
    {
        private readonly DbUniversal _currentDb;

        public DocumentExtraFieldReferenceProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public DocumentExtraFieldReferenceProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// The references held in rows already read from DocumentExtraFieldReference (a document's
        /// full load reads them at once). A null table gives an empty list.
        /// </summary>
        public List<DocumentExtraFieldReference> GetAll(DataTable table)
        {
            List<DocumentExtraFieldReference> references = new List<DocumentExtraFieldReference>();
            if (table == null)
                return references;

            foreach (DataRow row in table.Rows)
            {
                references.Add(new DocumentExtraFieldReference
                {
                    Id = row.IsNullOrNotExists("Id") ? 0 : Convert.ToInt32(row["Id"]),
                    DocGuid = row.IsNullOrNotExists("DocGuid") ? null : row["DocGuid"].ToString(),
                    DetailGuid = row.IsNullOrNotExists("DetailGuid") ? null : row["DetailGuid"].ToString(),
                    BaseTypeName = row.IsNullOrNotExists("BaseTypeName") ? null : row["BaseTypeName"].ToString(),
                    ExtraFieldRegistryId = row.IsNullOrNotExists("ExtraFieldRegistryId") ? 0 : Convert.ToInt32(row["ExtraFieldRegistryId"])
                });
            }

            return references;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    /// <summary>
    /// The documents already exported to accounting (table DocumentExportation), by document type,
    /// series and number, with the date of the export.
    /// </summary>
    public class DocumentExportationProvider
    {
        private readonly DbUniversal _currentDb;

        public DocumentExportationProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public DocumentExportationProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public List<DocumentExportation> GetAll()
        {
            List<DocumentExportation> result = new List<DocumentExportation>();
            DataTable dt = _currentDb.GetDataTable("SELECT Number, DocumentTypeId, SeriesId, ExportationDate FROM DocumentExportation;");
            if (dt == null)
                return result;

            foreach (DataRow row in dt.Rows)
            {
                DocumentExportation exportation = new DocumentExportation();
                exportation.Number = Convert.ToInt32(row["Number"]);
                exportation.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"]);
                exportation.SeriesId = Convert.ToInt32(row["SeriesId"]);
                if (!row.IsNull("ExportationDate"))
                    exportation.ExportationDate = Convert.ToDateTime(row["ExportationDate"]);
                result.Add(exportation);
            }
            return result;
        }

        /// <summary>
        /// Records the document as exported. The table has no key, so an existing record (isNew
        /// false) is found by type, series and number and only its date changes.
        /// </summary>
        public bool Save(DocumentExportation entity, bool isNew)
        {
            string sql = isNew
                ? "INSERT INTO DocumentExportation (Number, DocumentTypeId, SeriesId, ExportationDate) VALUES (@p_Number, @p_DocumentTypeId, @p_SeriesId, @p_ExportationDate);"
                : "UPDATE DocumentExportation SET ExportationDate = @p_ExportationDate WHERE Number = @p_Number AND DocumentTypeId = @p_DocumentTypeId AND SeriesId = @p_SeriesId;";
            return _currentDb.ExecuteCommand(sql,
                _currentDb.CreateParameter("@p_Number", entity.Number),
                _currentDb.CreateParameter("@p_DocumentTypeId", entity.DocumentTypeId),
                _currentDb.CreateParameter("@p_SeriesId", entity.SeriesId),
                _currentDb.CreateParameter("@p_ExportationDate", entity.ExportationDate)) > 0;
        }
    }
}

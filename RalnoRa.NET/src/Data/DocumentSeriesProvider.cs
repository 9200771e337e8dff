using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Document series (table XConfigDocumentsSeries).
    /// </summary>
    public class DocumentSeriesProvider
    {
        private readonly DbUniversal _currentDb;

        public DocumentSeriesProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public DocumentSeriesProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// The series with this id (given as text); null when there is none.
        /// </summary>
        public XConfigDocumentsSeriesBE Get(string id)
        {
            var row = _currentDb.GetDataRow("SELECT * FROM XConfigDocumentsSeries WHERE Id = @p_id;", _currentDb.CreateParameter("@p_id", id));
            return row == null ? null : DataRowMapper.Fill(new XConfigDocumentsSeriesBE(), row);
        }

        public List<XConfigDocumentsSeriesBE> GetAll()
        {
            return DataRowMapper.FillAll<XConfigDocumentsSeriesBE>(_currentDb.GetDataTable("SELECT * FROM XConfigDocumentsSeries ORDER BY Id;"));
        }

        public void Save(XConfigDocumentsSeriesBE series, bool isNew)
        {
            var columns = new List<string> { "Id", "Description" };
            foreach (var optional in new[] { "Offline", "Inactive", "CertificationNumber", "InitialDate", "SourceBilling" })
            {
                if (_currentDb.ColumnExists("XConfigDocumentsSeries", optional))
                    columns.Add(optional);
            }
            DataRowMapper.Save(_currentDb, "XConfigDocumentsSeries", series, columns, new[] { "Id" }, isNew);
        }

        /// <summary>
        /// Gives the program's certificate number to every series that has none. Databases whose
        /// series keep no certificate number are left as they are.
        /// </summary>
        public void CertifyUncertifiedSeries()
        {
            if (!_currentDb.ColumnExists("XConfigDocumentsSeries", "CertificationNumber"))
                return;
            _currentDb.ExecuteCommand("UPDATE XConfigDocumentsSeries SET CertificationNumber = @p_number WHERE IFNULL(CertificationNumber, 0) = 0;",
                _currentDb.CreateParameter("@p_number", Constant.SoftwareCertificateNumber));
        }
    }
}

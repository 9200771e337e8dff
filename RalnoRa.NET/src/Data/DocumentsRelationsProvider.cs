/*
 * Reads, adds and removes rows of DocumentsRelations through the DbUniversal chosen at
 * construction. Each row ties a document, named by type, series and number, to a related document
 * named the same way. GetAllForDocument maps rows with DataRowMapper.FillAll. Save and Delete both
 * work on the relation's six type, series and number values, and every value is passed as a
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Which document a document was made from, by type, series and number (table
    /// DocumentsRelations).
    /// </summary>
    public class DocumentsRelationsProvider
    {
        /// <summary>
        /// The database every command of this instance runs on, fixed when the instance is
        /// constructed.
        /// </summary>
        private readonly DbUniversal _currentDb;

        public DocumentsRelationsProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public DocumentsRelationsProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public List<DocumentsRelationsBE> GetAllForDocument(int number, int serieId, int documentTypeId)
        {
            // Only the document's own side is matched, so rows where this document is the related
            // one are not returned. Rows come back in ascending Id order.
            var table = _currentDb.GetDataTable("SELECT * FROM DocumentsRelations WHERE Number = @p_number AND SerieId = @p_serieId AND DocumentTypeId = @p_typeId ORDER BY Id;",
                _currentDb.CreateParameter("@p_number", number),
                _currentDb.CreateParameter("@p_serieId", serieId),
                _currentDb.CreateParameter("@p_typeId", documentTypeId));
            return DataRowMapper.FillAll<DocumentsRelationsBE>(table);
        }

        public void Save(DocumentsRelationsBE relation)
        {
            // Id is not given, so the table supplies it, and no check is made for an existing row
            // with the same six values.
            _currentDb.ExecuteCommand(@"INSERT INTO DocumentsRelations (DocumentTypeId, SerieId, Number, RelatedDocumentTypeId, RelatedSerieId, RelatedNumber)
                                        VALUES (@p_typeId, @p_serieId, @p_number, @p_relatedTypeId, @p_relatedSerieId, @p_relatedNumber);",
                _currentDb.CreateParameter("@p_typeId", relation.DocumentTypeId),
                _currentDb.CreateParameter("@p_serieId", relation.SerieId),
                _currentDb.CreateParameter("@p_number", relation.Number),
                _currentDb.CreateParameter("@p_relatedTypeId", relation.RelatedDocumentTypeId),
                _currentDb.CreateParameter("@p_relatedSerieId", relation.RelatedSerieId),
                _currentDb.CreateParameter("@p_relatedNumber", relation.RelatedNumber));
        }

        public void Delete(DocumentsRelationsBE relation)
        {
            // All six values must match, and every row that matches is removed.
            _currentDb.ExecuteCommand(@"DELETE FROM DocumentsRelations WHERE DocumentTypeId = @p_typeId AND SerieId = @p_serieId AND Number = @p_number
                                        AND RelatedDocumentTypeId = @p_relatedTypeId AND RelatedSerieId = @p_relatedSerieId AND RelatedNumber = @p_relatedNumber;",
                _currentDb.CreateParameter("@p_typeId", relation.DocumentTypeId),
                _currentDb.CreateParameter("@p_serieId", relation.SerieId),
                _currentDb.CreateParameter("@p_number", relation.Number),
                _currentDb.CreateParameter("@p_relatedTypeId", relation.RelatedDocumentTypeId),
                _currentDb.CreateParameter("@p_relatedSerieId", relation.RelatedSerieId),
                _currentDb.CreateParameter("@p_relatedNumber", relation.RelatedNumber));
        }
    }
}

/*
 * Stores and reads links between document lines in DocumentsReferences, all through the one
 * DbUniversal picked at construction. Save inserts a link, Delete removes links by the two line
 * Guids and the relation type, and DeleteAllForDocument removes links by destination document.
 * Both GetAllForDocument overloads turn rows into DocumentReferenceBE through FromRow, which
 * expects exactly the columns of SelectReferences. Guids are written as strings and parsed back on
 * read, and relation types are written as their int values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Links between document lines (table DocumentsReferences): which line of which document a
    /// line came from, for how much quantity and by what kind of relation.
    /// </summary>
    public class DocumentReferenceProvider
    {
        /// <summary>
        /// Both joins to DocumentsHeaders are LEFT JOINs, so a link is still returned when its
        /// origin or destination header row is absent; its header columns are then null, and
        /// FromRow leaves that identifier unset. DocReference is taken from the origin header only.
        /// The string ends in a space so that "WHERE ..." can be appended directly.
        /// </summary>
        private const string SelectReferences = @"SELECT r.OriginDocumentGuid, r.OriginBodyGuid, r.Quantity, r.DestinationDocumentGuid, r.DestinationBodyGuid, r.RelationType,
                   o.DocumentTypeId AS OriginDocumentTypeId, o.SerieId AS OriginSerieId, o.Number AS OriginNumber, o.DocReference,
                   d.DocumentTypeId AS DestinationDocumentTypeId, d.SerieId AS DestinationSerieId, d.Number AS DestinationNumber
              FROM DocumentsReferences r
              LEFT JOIN DocumentsHeaders o ON o.Guid = r.OriginDocumentGuid
              LEFT JOIN DocumentsHeaders d ON d.Guid = r.DestinationDocumentGuid ";

        /// <summary>
        /// The database every command of this instance runs on, fixed when the instance is
        /// constructed.
        /// </summary>
        private readonly DbUniversal _currentDb;

        public DocumentReferenceProvider()
        {
            // Db.CurrentDatabase is read once, here, so this instance keeps that database even if
            // the current one changes later.
            _currentDb = Db.CurrentDatabase;
        }

        public DocumentReferenceProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public void Save(DocumentReferenceBE reference)
        {
            // Nothing here looks for an existing identical link before the insert.
            _currentDb.ExecuteCommand(@"INSERT INTO DocumentsReferences (OriginDocumentGuid, OriginBodyGuid, Quantity, DestinationDocumentGuid, DestinationBodyGuid, RelationType)
                                        VALUES (@p_originDocumentGuid, @p_originBodyGuid, @p_quantity, @p_destinationDocumentGuid, @p_destinationBodyGuid, @p_relationType);",
                _currentDb.CreateParameter("@p_originDocumentGuid", reference.OriginDocumentGuid.ToString()),
                _currentDb.CreateParameter("@p_originBodyGuid", reference.OriginBodyGuid.ToString()),
                _currentDb.CreateParameter("@p_quantity", reference.Quantity),
                _currentDb.CreateParameter("@p_destinationDocumentGuid", reference.DestinationDocumentGuid.ToString()),
                _currentDb.CreateParameter("@p_destinationBodyGuid", reference.DestinationBodyGuid.ToString()),
                _currentDb.CreateParameter("@p_relationType", (int)reference.RelationType));
        }

        public void Delete(DocumentReferenceBE reference)
        {
            // The document Guids and the quantity play no part in the match, so every row with
            // this origin line, destination line and relation type is removed.
            _currentDb.ExecuteCommand(@"DELETE FROM DocumentsReferences WHERE OriginBodyGuid = @p_originBodyGuid AND DestinationBodyGuid = @p_destinationBodyGuid
                                        AND RelationType = @p_relationType;",
                _currentDb.CreateParameter("@p_originBodyGuid", reference.OriginBodyGuid.ToString()),
                _currentDb.CreateParameter("@p_destinationBodyGuid", reference.DestinationBodyGuid.ToString()),
                _currentDb.CreateParameter("@p_relationType", (int)reference.RelationType));
        }

        /// <summary>
        /// Removes the links the document made, i.e. those in which it is the destination.
        /// </summary>
        public void DeleteAllForDocument(Guid documentGuid)
        {
            // Rows where the document is only the origin are kept.
            _currentDb.ExecuteCommand("DELETE FROM DocumentsReferences WHERE DestinationDocumentGuid = @p_guid;", _currentDb.CreateParameter("@p_guid", documentGuid.ToString()));
        }

        /// <summary>
        /// The links of the document of the given kinds (all kinds when none are given), where it
        /// is the origin, the destination or either.
        /// </summary>
        public List<DocumentReferenceBE> GetAllForDocument(Guid documentGuid, List<DocumentRelationType> relationTypes = null,
            DocumentRelationDirection direction = DocumentRelationDirection.DocumentRelationAnyDiretion)
        {
            string where;
            // Any direction other than the two named ones falls to the default and checks both
            // columns. The parentheses keep the OR together when the relation-type filter is ANDed
            // on after it.
            switch (direction)
            {
                case DocumentRelationDirection.DocumentRelationAsOrigin:
                    where = "r.OriginDocumentGuid = @p_guid";
                    break;
                case DocumentRelationDirection.DocumentRelationAsDestination:
                    where = "r.DestinationDocumentGuid = @p_guid";
                    break;
                default:
                    where = "(r.OriginDocumentGuid = @p_guid OR r.DestinationDocumentGuid = @p_guid)";
                    break;
            }
            // A null or empty list adds no filter. Otherwise the enum values are written into the
            // SQL as ints, so two types with values 1 and 3 give " AND r.RelationType IN (1, 3)".
            if (relationTypes != null && relationTypes.Count > 0)
                where += " AND r.RelationType IN (" + string.Join(", ", relationTypes.Select(x => (int)x)) + ")";
            // One @p_guid parameter serves both columns in the either-direction case.
            var table = _currentDb.GetDataTable(SelectReferences + "WHERE " + where + ";", _currentDb.CreateParameter("@p_guid", documentGuid.ToString()));
            return table.Rows.Cast<DataRow>().Select(FromRow).ToList();
        }

        /// <summary>
        /// The links in a table read beforehand with the columns of SelectReferences (the full
        /// load of a document reads them with its other detail tables). No table gives none.
        /// </summary>
        public List<DocumentReferenceBE> GetAllForDocument(DataTable table)
        {
            // A null table gives an empty list, and so does a table with no rows.
            if (table == null)
                return new List<DocumentReferenceBE>();
            return table.Rows.Cast<DataRow>().Select(FromRow).ToList();
        }

        /// <summary>
        /// Guid.Parse throws on a null or malformed Guid column, because DBNull becomes "" through
        /// ToString. A null Quantity reads as 0, and a null DocReference reads as null.
        /// </summary>
        private static DocumentReferenceBE FromRow(DataRow row)
        {
            var reference = new DocumentReferenceBE
            {
                OriginDocumentGuid = Guid.Parse(row["OriginDocumentGuid"].ToString()),
                OriginBodyGuid = Guid.Parse(row["OriginBodyGuid"].ToString()),
                Quantity = row.IsNull("Quantity") ? 0m : Convert.ToDecimal(row["Quantity"]),
                DestinationDocumentGuid = Guid.Parse(row["DestinationDocumentGuid"].ToString()),
                DestinationBodyGuid = Guid.Parse(row["DestinationBodyGuid"].ToString()),
                RelationType = (DocumentRelationType)Convert.ToInt32(row["RelationType"]),
                ExternalDocIdentifier = row.IsNull("DocReference") ? null : row["DocReference"].ToString()
            };
            // The origin header joined, so its SerieId and Number are read as well;
            // Convert.ToInt32 throws InvalidCastException if either of them is DBNull.
            if (!row.IsNull("OriginDocumentTypeId"))
                reference.OriginDocIdentifier = new DocumentIdentifier(Convert.ToInt32(row["OriginDocumentTypeId"]), Convert.ToInt32(row["OriginSerieId"]), Convert.ToInt32(row["OriginNumber"]));
            // The destination header follows the same rule, and its identifier stays unset when
            // the join found no header.
            if (!row.IsNull("DestinationDocumentTypeId"))
                reference.DestinationDocIdentifier = new DocumentIdentifier(Convert.ToInt32(row["DestinationDocumentTypeId"]), Convert.ToInt32(row["DestinationSerieId"]), Convert.ToInt32(row["DestinationNumber"]));
            return reference;
        }
    }
}

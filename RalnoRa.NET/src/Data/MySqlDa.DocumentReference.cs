/*
 * Maintains the DocumentsReferences table, whose rows link an origin document line (document guid
 * plus body guid) to a destination document line with a quantity and a relation type. Insert,
 * update and delete each build a parameter array and hand the SQL to ExecuteCommand, returning its
 * result. The select joins both ends to DocumentsHeaders and maps each row into a
 * DocumentReferenceBE with origin, destination and external identifiers. Guids are always sent and
 * read in string form and the relation type as its integer value, and every method logs an
 * exception before rethrowing it.
 */
namespace RalnoRa.Data {
	using Entities;
	using CommonStructures = RalnoRa.Entities.CommonStructures;
	using System;
	using System.Collections.Generic;
	using System.Data;
	using Utils;

	/// <summary>
	/// MySqlDA.DocumentReference.cs
	/// MySQL specific data access methods
	/// Contains DocumentReference Table methods
	/// </summary>
	public partial class MySqlDA : ISqlDA {
		#region DocumentReferenceInsert

		/// <summary>
		/// Writes one link row, with all six columns taken from doc. A null doc fails inside the
		/// try and is logged and rethrown.
		/// </summary>
		public int DocumentReferenceInsert(DocumentReferenceBE doc) {
			MySqlConnector.MySqlParameter[] commandParameters = new MySqlConnector.MySqlParameter[6];
			string mySql = @"insert into DocumentsReferences
                  (
                    OriginDocumentGuid, OriginBodyGuid, Quantity, DestinationDocumentGuid, DestinationBodyGuid, RelationType
                  )
                  values
                  (
                    @p_originDocumentGuid, @p_originBodyGuid, @p_quantity, @p_destinationDocumentGuid, @p_destinationBodyGuid, @p_relationType
                  )";
			try {

				commandParameters[0] = new MySqlConnector.MySqlParameter("@p_originDocumentGuid", doc.OriginDocumentGuid.ToString());
				commandParameters[1] = new MySqlConnector.MySqlParameter("@p_originBodyGuid", doc.OriginBodyGuid.ToString());
				commandParameters[2] = new MySqlConnector.MySqlParameter("@p_quantity", doc.Quantity);
				commandParameters[3] = new MySqlConnector.MySqlParameter("@p_destinationDocumentGuid", doc.DestinationDocumentGuid.ToString());
				commandParameters[4] = new MySqlConnector.MySqlParameter("@p_destinationBodyGuid", doc.DestinationBodyGuid.ToString());
				commandParameters[5] = new MySqlConnector.MySqlParameter("@p_relationType", ((int)doc.RelationType));

				return ExecuteCommand(mySql, commandParameters);
			} catch (Exception ex) {
				Log.Write(ex);
				throw ex;
			} finally {
			}
		}
		#endregion
		#region DocumentReferenceUpdate

		/// <summary>
		/// Rows are located by the origin document and origin body guids only, so the origin pair
		/// cannot be changed here. If several rows share that pair, each of them receives the new
		/// quantity, destination and relation type.
		/// </summary>
		public int DocumentReferenceUpdate(DocumentReferenceBE doc) {
			MySqlConnector.MySqlParameter[] commandParameters = new MySqlConnector.MySqlParameter[6];
			string mySql = @"
                    update DocumentsReferences
                    set
                        Quantity = @p_quantity,
                        DestinationDocumentGuid = @p_destinationDocumentGuid,
                        DestinationBodyGuid = @p_destinationBodyGuid,
                        RelationType = @p_relationType
                    where  
                        OriginDocumentGuid = @p_originDocumentGuid and
                        OriginBodyGuid = @p_originBodyGuid;";
			try {

				commandParameters[0] = new MySqlConnector.MySqlParameter("@p_originDocumentGuid", doc.OriginDocumentGuid.ToString());
				commandParameters[1] = new MySqlConnector.MySqlParameter("@p_originBodyGuid", doc.OriginBodyGuid.ToString());
				commandParameters[2] = new MySqlConnector.MySqlParameter("@p_quantity", doc.Quantity);
				commandParameters[3] = new MySqlConnector.MySqlParameter("@p_destinationDocumentGuid", doc.DestinationDocumentGuid.ToString());
				commandParameters[4] = new MySqlConnector.MySqlParameter("@p_destinationBodyGuid", doc.DestinationBodyGuid.ToString());
				commandParameters[5] = new MySqlConnector.MySqlParameter("@p_relationType", ((int)doc.RelationType));

				return ExecuteCommand(mySql, commandParameters);
			} catch (Exception ex) {
				Log.Write(ex);
				throw ex;
			} finally {
			}
		}
		#endregion
		#region DocumentReferenceDelete

		/// <summary>
		/// A row is removed only when all four guids match, so a link is identified by both its
		/// origin and its destination line; quantity plays no part in the match.
		/// </summary>
		public int DocumentReferenceDelete(DocumentReferenceBE doc) {
			MySqlConnector.MySqlParameter[] commandParameters = new MySqlConnector.MySqlParameter[5];
			string mySql = @"
                    delete from DocumentsReferences
                    where  
                        OriginDocumentGuid = @p_originDocumentGuid and
                        OriginBodyGuid = @p_originBodyGuid and
                        DestinationDocumentGuid = @p_destinationDocumentGuid and 
                        DestinationBodyGuid = @p_destinationBodyGuid";

			try {
				commandParameters[0] = new MySqlConnector.MySqlParameter("@p_originDocumentGuid", doc.OriginDocumentGuid.ToString());
				commandParameters[1] = new MySqlConnector.MySqlParameter("@p_originBodyGuid", doc.OriginBodyGuid.ToString());
				commandParameters[2] = new MySqlConnector.MySqlParameter("@p_destinationDocumentGuid", doc.DestinationDocumentGuid.ToString());
				commandParameters[3] = new MySqlConnector.MySqlParameter("@p_destinationBodyGuid", doc.DestinationBodyGuid.ToString());
				commandParameters[4] = new MySqlConnector.MySqlParameter("@p_relationType", ((int)doc.RelationType));

				return ExecuteCommand(mySql, commandParameters);
			} catch (Exception ex) {
				Log.Write(ex);
				throw ex;
			} finally {
			}
		}
		#endregion

		/// <summary>
		/// Removes every link touching the document, whatever its relation type, by passing Unknown
		/// to the overload below.
		/// </summary>
		public int DocumentReferenceDeleteAll(Guid DocumentGuid) {
			return DocumentReferenceDeleteAll( DocumentGuid, DocumentRelationType.Unknown);
		}
		/// <summary>
		/// The guid is matched against both the origin and the destination column, so links where
		/// the document is at either end are removed. The relation-type clause is appended only
		/// when RelationType is not Unknown; for example, DocumentGuid G with Unknown deletes every
		/// row that has G on either side.
		/// </summary>
		public int DocumentReferenceDeleteAll(Guid DocumentGuid, DocumentRelationType RelationType) {
			MySqlConnector.MySqlParameter[] commandParameters = new MySqlConnector.MySqlParameter[2];
			string mySql = "";

			mySql = "Delete from DocumentsReferences where  (OriginDocumentGuid = @p_originDocumentGuid OR DestinationDocumentGuid = @p_originDocumentGuid)";
			if (RelationType != DocumentRelationType.Unknown) {
				mySql += " and RelationType = @p_relationType";
			}

			try {

				commandParameters[0] = new MySqlConnector.MySqlParameter("@p_originDocumentGuid", DocumentGuid.ToString());
				commandParameters[1] = new MySqlConnector.MySqlParameter("@p_relationType", ((int)RelationType));
				return ExecuteCommand(mySql, commandParameters);
			} catch (Exception ex) {
				Log.Write(ex);
				throw ex;
			} finally {
			}
		}

		#region DocumentReferenceSelect

		/// <summary>
		/// Lists the links in which originDocumentGuid is at either end, not only those where it is
		/// the origin. For a document G, the result holds links from G and links into G, each still
		/// reporting its own origin and destination.
		/// </summary>
		public List<DocumentReferenceBE> DocumentReferenceSelect(Guid originDocumentGuid, DocumentRelationType relationType) {
			MySqlConnector.MySqlParameter[] commandParameters = new MySqlConnector.MySqlParameter[2];
			// The Destination join uses DestinationDocumentGuid, so Destination.* columns describe
			// the destination document's header. Links whose origin or destination has no header
			// row are dropped, and so are links whose origin is the all-zero guid.
			string mySql = @"
                        Select documentsreferences.OriginDocumentGuid,
                               documentsreferences.OriginBodyGuid,
                               documentsreferences.Quantity,
                               documentsreferences.DestinationDocumentGuid,
                               documentsreferences.DestinationBodyGuid,
                               documentsreferences.RelationType,
                               Origin.DocumentTypeId AS OriginDocumentTypeId,
                               Origin.SerieId AS OriginSerieId,
                               Origin.Number AS OriginNumber,
                               Origin.DocReference AS DocReference,
                               Destination.DocumentTypeId AS DestinationDocumentTypeId,
                               Destination.SerieId AS DestinationSerieId,
                               Destination.Number AS DestinationNumber
                        From (documentsreferences INNER JOIN DocumentsHeaders AS Origin ON documentsreferences.OriginDocumentGuid = Origin.Guid)
                             INNER JOIN DocumentsHeaders AS Destination ON documentsreferences.DestinationDocumentGuid = Destination.Guid
                        Where Origin.Guid<>'00000000-0000-0000-0000-000000000000' AND (documentsreferences.OriginDocumentGuid = @p_originDocumentGuid OR documentsreferences.DestinationDocumentGuid = @p_originDocumentGuid)
                                <<RELATIONTYPE>>;";
			// This clause replaces the <<RELATIONTYPE>> marker only when relationType has a
			// non-zero integer value; with 0 the marker becomes empty and links of every relation
			// type are returned.
			string RelationTypeSql = " and documentsreferences.RelationType = @p_relationType ";

			mySql = mySql.Replace("<<RELATIONTYPE>>", ((int)relationType == 0) ? "" : RelationTypeSql);
			try {
				List<DocumentReferenceBE> retVal = new List<DocumentReferenceBE>();
				DocumentReferenceBE myDocumentReference = null;
				commandParameters[0] = new MySqlConnector.MySqlParameter("@p_originDocumentGuid", originDocumentGuid.ToString());
				commandParameters[1] = new MySqlConnector.MySqlParameter("@p_relationType", ((int)relationType));
				DataTable myDataTable = GetDataTable(mySql, commandParameters);
				decimal quantity;

				// A null table from GetDataTable yields an empty list; the method never returns
				// null.
				if (myDataTable != null) {
					for (int i = 0; i < myDataTable.Rows.Count; i++) {
						myDocumentReference = new DocumentReferenceBE();
						// Guid columns are parsed with new Guid, so a value that is not a valid
						// guid string throws, which aborts the whole list through the catch below.
						myDocumentReference.OriginDocumentGuid = new Guid(myDataTable.Rows[i]["OriginDocumentGuid"].ToString());
						myDocumentReference.OriginBodyGuid = new Guid(myDataTable.Rows[i]["OriginBodyGuid"].ToString());
						// Quantity is the only column given a fallback: text that
						// StringUtils.TryGetDecimal cannot parse becomes 0m instead of failing.
						if (!StringUtils.TryGetDecimal (myDataTable.Rows[i]["Quantity"].ToString(), out quantity)) { quantity = 0m; }
						myDocumentReference.Quantity = quantity;
						myDocumentReference.DestinationDocumentGuid = new Guid(myDataTable.Rows[i]["DestinationDocumentGuid"].ToString());
						myDocumentReference.DestinationBodyGuid = new Guid(myDataTable.Rows[i]["DestinationBodyGuid"].ToString());
						myDocumentReference.RelationType = (DocumentRelationType)Convert.ToInt32(myDataTable.Rows[i]["RelationType"].ToString());
						// Type, series and number of the origin come from the Origin header alias.
						myDocumentReference.OriginDocIdentifier = new DocumentIdentifier();
						myDocumentReference.OriginDocIdentifier.Type = Convert.ToInt32(myDataTable.Rows[i]["OriginDocumentTypeId"].ToString());
						myDocumentReference.OriginDocIdentifier.Series = Convert.ToInt32(myDataTable.Rows[i]["OriginSerieId"].ToString());
						myDocumentReference.OriginDocIdentifier.Number = Convert.ToInt32(myDataTable.Rows[i]["OriginNumber"].ToString());
						// DocReference comes from the origin header. It is assigned to
						// ExternalDocumentPrimaryKey.ConcatenatedString, and the key's Expression
						// is stored as the external identifier.
						CommonStructures.ExternalDocumentPrimaryKey externalDocumentPrimaryKey = new CommonStructures.ExternalDocumentPrimaryKey();
						externalDocumentPrimaryKey.ConcatenatedString = myDataTable.Rows[i]["DocReference"].ToString();
						myDocumentReference.ExternalDocIdentifier = externalDocumentPrimaryKey.Expression;
						// The destination identifier is read from the Destination alias columns in
						// the same way as the origin one; any value that is not an integer makes
						// Convert.ToInt32 throw.
						myDocumentReference.DestinationDocIdentifier = new DocumentIdentifier();
						myDocumentReference.DestinationDocIdentifier.Type = Convert.ToInt32(myDataTable.Rows[i]["DestinationDocumentTypeId"].ToString());
						myDocumentReference.DestinationDocIdentifier.Series = Convert.ToInt32(myDataTable.Rows[i]["DestinationSerieId"].ToString());
						myDocumentReference.DestinationDocIdentifier.Number = Convert.ToInt32(myDataTable.Rows[i]["DestinationNumber"].ToString());
						retVal.Add(myDocumentReference);
					}

				}
				return retVal;
			} catch (Exception ex) {
				Log.Write(ex);
				throw ex;
			} finally {
			}
		}

		#endregion
	}
}

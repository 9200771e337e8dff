/*
 * Shares key handling for sales documents and document headers, which both identify a row by Guid.
 * Deletes send the Guid as text under the key Guid, while single-row lookups bind the Guid value
 * to @p_guid in the clause Guid = @p_guid. Any other entity type gets null from both methods.
 * Parameters and CustomQuery have no setter and are never assigned here, so they stay null.
 */
using System;
using RalnoRa.Data;
using RalnoRa.Entities;

namespace RalnoRa.CloudSync
{
    public class DocumentsCloudTableConfigProviderBase
    {
        #region Implementation
        public System.Data.IDbDataParameter[] Parameters { get; }
        public String CustomQuery { get; }

        public String[] WhereClauses => new String[] { };
        public String SyncCollumnName => "SyncStamp";

        public Tuple<string, Object>[] GetDeleteEntityKeyValues(Object entity)
        {
            if (entity is SalesDocument)
            {
                var salesDocumentBE = (entity as SalesDocument);
                // ToString gives the Guid in its default hyphenated form.
                return new Tuple<string, object>[]
                {
                    new Tuple<string, object>("Guid", salesDocumentBE.Guid.ToString())
                };
            }
            else if (entity is DocumentHeaderBE)
            {
                var headerDocumentBE = (entity as DocumentHeaderBE);
                return new Tuple<string, object>[]
                {
                    new Tuple<string, object>("Guid", headerDocumentBE.Guid.ToString())
                };
            }

            // No keys for entity types other than the two above.
            return null;
        }

        /// <summary>
        /// The parameter is created on Db.CurrentDatabase, so one must be set when this runs.
        /// </summary>
        public Tuple<string, System.Data.IDbDataParameter[]> GetSingleEntityParameters(Object entity)
        {
            if (entity is SalesDocument)
            {
                var salesDocumentBE = (entity as SalesDocument);

                string clauseQuery = "Guid = @p_guid";

                var parametersQuery = new System.Data.IDbDataParameter[]
                {
                    Db.CurrentDatabase.CreateParameter("@p_guid", salesDocumentBE.Guid),
                };

                return new Tuple<string, System.Data.IDbDataParameter[]>(clauseQuery, parametersQuery);
            }
            else if (entity is DocumentHeaderBE)
            {
                var headerDocumentBE = (entity as DocumentHeaderBE);

                string clauseQuery = "Guid = @p_guid";

                var parametersQuery = new System.Data.IDbDataParameter[]
                {
                    Db.CurrentDatabase.CreateParameter("@p_guid", headerDocumentBE.Guid),
                };

                return new Tuple<string, System.Data.IDbDataParameter[]>(clauseQuery, parametersQuery);
            }

            return null;
        }
        #endregion
    }
}

/*
 * Maps DocumentCurrencyBE to the XConfigCurrency table, with Date deciding the order. Both the
 * delete record and the single-row fetch key on Id alone. Members that are not overridden here
 * come from CloudTableConfigProviderBase.
 */
using System;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.CloudSync
{
    [CloudSyncConfigMapping(typeof(DocumentCurrencyBE), false, false)]
    public class DocumentCurrencyCloudTableConfigProvider : CloudTableConfigProviderBase<DocumentCurrencyBE>
    {
        public override String TableName => "XConfigCurrency";

        public override String TypeName => "DocumentCurrencyBE";

        /// <summary>
        /// Used as the ORDER BY of the generated select, so with a limit the newest dates are taken
        /// first.
        /// </summary>
        public override String OrderBy => "Date DESC";

        public override Tuple<string, object>[] GetDeleteEntityKeyValues(Object entity)
        {
            // The entity is cast to DocumentCurrencyBE and its Id is used as the delete key.
            var receipt = (entity as DocumentCurrencyBE);

            return new Tuple<string, object>[] 
            {
                new Tuple<string, object>("Id", receipt.Id)
            };
        }

        /// <summary>
        /// The manager puts this clause in the WHERE position, followed by any extra where clauses
        /// the provider has.
        /// </summary>
        public override Tuple<string, System.Data.IDbDataParameter[]> GetSingleEntityParameters(Object entity)
        {
            var documenCurrency = (entity as DocumentCurrencyBE);

            string clauseQuery = "Id = @p_id";            
          
            var parametersQuery = new System.Data.IDbDataParameter[] {
                Db.CurrentDatabase.CreateParameter("@p_id", documenCurrency.Id),
            };

            return new Tuple<string, System.Data.IDbDataParameter[]>(clauseQuery, parametersQuery);
        }
    }
}

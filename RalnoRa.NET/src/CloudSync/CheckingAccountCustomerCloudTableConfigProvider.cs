/*
 * Configures cloud sync for checking-account customer rows identified by Id, keeping the base
 * stamp comparison for choosing rows to send. Ordering and the stamp reset use RegisterDate
 * instead of SyncStamp.
 */
using System;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.CloudSync
{
    [CloudSyncConfigMapping(typeof(CheckingAccountCustomersBE), false, false)]
    public class CheckingAccountCustomerCloudTableConfigProvider : CloudTableConfigProviderBase<CheckingAccountCustomersBE>
    {
        #region implementation

        public override String TableName => "checkingaccountcustomers";

        public override String TypeName => "CheckingAccountCustomersBE";

        public override String OrderBy => "RegisterDate DESC";

        /// <summary>
        /// entity must be a CheckingAccountCustomersBE: as gives null for other types, and reading
        /// Id then throws.
        /// </summary>
        public override Tuple<string, object>[] GetDeleteEntityKeyValues(Object entity)
        {
            var checkingAccountBE = (entity as CheckingAccountCustomersBE);

            return new Tuple<string, object>[] 
            {
                new Tuple<string, object>("Id", checkingAccountBE.Id)
            };
        }

        public override String GetResetCloudSyncStampQuery()
        {
            return @" UPDATE checkingaccountcustomers SET cloudsyncstamp = Date(0)
                          WHERE RegisterDate >= @p_startDate
                              AND RegisterDate <= @p_endDate;";
        }

        public override Tuple<string, System.Data.IDbDataParameter[]> GetSingleEntityParameters(Object entity)
        {
            var checkingAccountBE = (entity as CheckingAccountCustomersBE);

            // Becomes the WHERE condition of the single-row query, with @p_id bound to the
            // entity's Id.
            string clauseQuery = "Id = @p_id";            
          
            var parametersQuery = new System.Data.IDbDataParameter[] 
            {
                Db.CurrentDatabase.CreateParameter("@p_id", checkingAccountBE.Id),
            };

            return new Tuple<string, System.Data.IDbDataParameter[]>(clauseQuery, parametersQuery);
        }
        #endregion
    }
}

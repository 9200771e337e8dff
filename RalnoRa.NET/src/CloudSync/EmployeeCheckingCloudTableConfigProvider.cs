/*
 * Configures cloud sync for employee checking rows identified by Id; ordering, stamp reset, status
 * counts and stamp updates all come from CloudTableConfigProviderBase.
 */
using System;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.CloudSync
{
    [CloudSyncConfigMapping(typeof(EmployeeCheckingBE), false, false)]
    public class EmployeeCheckingCloudTableConfigProvider : CloudTableConfigProviderBase<EmployeeCheckingBE>
    {
        #region implementation
        public override String TableName => "employeechecking";

        /// <summary>
        /// TypeName names the CloudSyncTable built from these rows, while TableName is used
        /// directly in SQL.
        /// </summary>
        public override String TypeName => "EmployeeCheckingBE";        

        /// <summary>
        /// entity must be an EmployeeCheckingBE: as gives null for other types, and reading Id then
        /// throws.
        /// </summary>
        public override Tuple<string, object>[] GetDeleteEntityKeyValues(Object entity)
        {
            var employeeChecking = (entity as EmployeeCheckingBE);

            return new Tuple<string, object>[] 
            {
                new Tuple<string, object>("Id", employeeChecking.Id)
            };
        }

        public override Tuple<string, System.Data.IDbDataParameter[]> GetSingleEntityParameters(Object entity)
        {
            var employeeChecking = (entity as EmployeeCheckingBE);

            // Becomes the WHERE condition of the single-row query, with @p_id bound to the
            // entity's Id.
            string clauseQuery = "Id = @p_id";            
          
            var parametersQuery = new System.Data.IDbDataParameter[] 
            {
                Db.CurrentDatabase.CreateParameter("@p_id", employeeChecking.Id),
            };

            return new Tuple<string, System.Data.IDbDataParameter[]>(clauseQuery, parametersQuery);
        }
        #endregion
    }
}

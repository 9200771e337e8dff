/*
 * Describes payment types for cloud sync against the xconfigpaymenttypes table. It gives the Id
 * pair used to delete a row and the WHERE clause with its parameter that selects one row; unlike
 * item groups and users, it overrides no sync-stamp update.
 */
using Dapper;
using System;
using System.Data;
using RalnoRa.Data;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.CloudSync
{
    [CloudSyncConfigMapping(typeof(Entities.PaymentTypeBE))]
    public class PaymentTypeCloudTableConfigProvider : CloudTableConfigProviderBase<Entities.PaymentTypeBE>
    {
        public override string TableName => "xconfigpaymenttypes";

        public override string TypeName => "PaymentTypeBE";

        /// <summary>
        /// Throws InvalidCastException unless given a PaymentTypeBE.
        /// </summary>
        public override Tuple<string, object>[] GetDeleteEntityKeyValues(object entity)
        {
            var e = (Entities.PaymentTypeBE)entity;

            return new Tuple<string, object>[]
            {
                new Tuple<string, object>("Id", e.Id)
            };
        }

        public override Tuple<string, IDbDataParameter[]> GetSingleEntityParameters(object entity)
        {
            var e = (Entities.PaymentTypeBE)entity;

            // @p_id must match the parameter name created below.
            const string whereClause = "Id = @p_id";
            var parameters = new[]
            {
                Db.CurrentDatabase.CreateParameter("@p_id", e.Id),
            };

            return new Tuple<string, IDbDataParameter[]>(whereClause, parameters);
        }
    }
}

/*
 * Describes the xconfig entity for cloud sync against the xconfig table. It supplies the Id pair
 * used to delete a row and the WHERE clause with its parameter that selects one row; no sync-stamp
 * update is overridden.
 */
using Dapper;
using System;
using System.Data;
using RalnoRa.Data;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.CloudSync
{
    [CloudSyncConfigMapping(typeof(Entities.XConfigBE))]
    public class XConfigCloudTableConfigProvider : CloudTableConfigProviderBase<Entities.XConfigBE>
    {
        public override string TableName => "xconfig";

        public override string TypeName => "XConfigBE";

        public override Tuple<string, object>[] GetDeleteEntityKeyValues(object entity)
        {
            // Throws InvalidCastException unless the object is an XConfigBE.
            var e = (Entities.XConfigBE)entity;

            return new Tuple<string, object>[]
            {
                new Tuple<string, object>("Id", e.Id)
            };
        }

        public override Tuple<string, IDbDataParameter[]> GetSingleEntityParameters(object entity)
        {
            var e = (Entities.XConfigBE)entity;

            // The placeholder must match the @p_id parameter below.
            const string whereClause = "Id = @p_id";
            var parameters = new[]
            {
                Db.CurrentDatabase.CreateParameter("@p_id", e.Id),
            };

            return new Tuple<string, IDbDataParameter[]>(whereClause, parameters);
        }
    }
}

/*
 * Describes users for cloud sync against the users table. It supplies the Id pair for deleting a
 * row, a WHERE clause and parameter selecting one row, and a sync-stamp update that reads the Id
 * out of a row's value list and hands it to a user data provider.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Data;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.CloudSync
{
    [CloudSyncConfigMapping(typeof(Entities.UserBE))]
    public class UserCloudTableConfigProvider : CloudTableConfigProviderBase<Entities.UserBE>
    {
        public override string TableName => "users";

        public override string TypeName => "UserBE";

        public override Tuple<string, object>[] GetDeleteEntityKeyValues(object entity)
        {
            // The cast throws InvalidCastException for anything but a UserBE.
            var e = (Entities.UserBE)entity;

            return new Tuple<string, object>[]
            {
                new Tuple<string, object>("Id", e.Id)
            };
        }

        public override Tuple<string, IDbDataParameter[]> GetSingleEntityParameters(object entity)
        {
            var e = (Entities.UserBE)entity;

            const string whereClause = "Id = @p_id";
            // The parameter is built from Db.CurrentDatabase rather than from a passed-in
            // database, so it follows whichever database is current at call time.
            var parameters = new[]
            {
                Db.CurrentDatabase.CreateParameter("@p_id", e.Id),
            };

            return new Tuple<string, IDbDataParameter[]>(whereClause, parameters);
        }

        public override bool UpdateCloudSyncStamp(CloudSyncTable entity, List<object> values, DbUniversal database)
        {
            var prov = new Data.UserProvider(database);
            // values lines up with Columns by position, so Id's index in Columns locates its
            // value.
            var idIndex = entity.Columns.IndexOf("Id");
            // Only a boxed int unboxes here; any other numeric type throws InvalidCastException.
            return prov.UpdateCloudSyncStamp((int)values[idIndex]);
        }
    }
}

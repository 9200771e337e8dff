/*
 * Describes item groups for cloud sync against the itemsgroups table. It gives the key pair that
 * identifies a row to delete, the WHERE clause and parameter that select one row, and the update
 * of a row's sync stamp, all keyed on the Id column alone.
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
    [CloudSyncConfigMapping(typeof(Entities.ItemGroupBE))]
    public class ItemGroupCloudTableConfigProvider : CloudTableConfigProviderBase<Entities.ItemGroupBE>
    {
        public override string TableName => "itemsgroups";

        public override string TypeName => "ItemGroupBE";

        /// <summary>
        /// The cast throws InvalidCastException unless the object passed in is an ItemGroupBE.
        /// </summary>
        public override Tuple<string, object>[] GetDeleteEntityKeyValues(object entity)
        {
            var e = (Entities.ItemGroupBE)entity;

            return new Tuple<string, object>[]
            {
                new Tuple<string, object>("Id", e.Id)
            };
        }

        public override Tuple<string, IDbDataParameter[]> GetSingleEntityParameters(object entity)
        {
            var e = (Entities.ItemGroupBE)entity;

            // The placeholder must keep the same name as the parameter created below.
            const string whereClause = "Id = @p_id";
            var parameters = new[]
            {
                Db.CurrentDatabase.CreateParameter("@p_id", e.Id),
            };

            return new Tuple<string, IDbDataParameter[]>(whereClause, parameters);
        }

        public override bool UpdateCloudSyncStamp(CloudSyncTable entity, List<object> values, DbUniversal database)
        {
            var prov = new Data.ItemGroupProvider(database);
            // values is read at the position Id holds in Columns, so both lists must share one
            // column order.
            var idIndex = entity.Columns.IndexOf("Id");
            // The unboxing cast only succeeds for a boxed int; a boxed long or decimal throws
            // InvalidCastException.
            return prov.UpdateCloudSyncStamp((int)values[idIndex]);
        }
    }
}

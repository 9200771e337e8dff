/*
 * Turns a provider's table configuration into SQL, runs it on the connection held in _currentDb,
 * and packs the result sets into CloudSyncTable objects. Fill selects rows not yet synced,
 * FillByDate splits a selection into size-limited tables, FillSingleEntity looks up one entity by
 * the provider's clause, and FillDeleteEntity builds a delete record from key values.
 * GenerateQuery writes the main statement first and then one statement per relation in depth-first
 * order, and FromDataSet relies on RelationIndexOf computing that same order. Failures go to
 * CloudSyncService.Instance.NotifyError instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.CloudSync
{
    public class CloudSyncTableConfigManager
    {
        readonly ICloudTableConfigProvider _provider;
        /// <summary>
        /// Cloned from Db.CurrentDatabase only when one exists at construction; otherwise null, and
        /// the fill methods end in their catch blocks.
        /// </summary>
        readonly DbUniversal _currentDb;

        public CloudSyncTableConfigManager(ICloudTableConfigProvider provider)
        {
            _provider = provider;
            if (RalnoRa.Data.Db.CurrentDatabase != null)
                _currentDb = Data.Db.CurrentDatabase.Clone();
        }


        #region Fill

        /// <summary>
        /// Picks rows whose sync column differs from CloudSyncStamp or whose CloudSyncStamp is
        /// NULL; a CustomQuery ignores both clauses. For employeechecking with limit 50 the main
        /// statement is SELECT employeechecking.* FROM employeechecking left join cloudsync on
        /// cloudsync.EntityType = 'employeechecking' WHERE (SyncStamp != ifnull(CloudSyncStamp, 0)
        /// OR CloudSyncStamp IS NULL) ORDER BY SyncStamp DESC LIMIT 50; the relation statements
        /// follow it. Returns null on error.
        /// </summary>
        public CloudSyncTable Fill(Int32 limit = 0)
        {
            CloudSyncTable result = null;

            try
            {
                string mainJoinClause = " left join cloudsync on cloudsync.EntityType = '" + _provider.TableName + "'";
                string mainSQLclause = " (" + _provider.SyncCollumnName + " != ifnull(CloudSyncStamp, 0)\r\n                        OR CloudSyncStamp IS NULL)";

                var query = GenerateQuery(limit, _provider.OrderBy, mainSQLclause, mainJoinClause);
                DataSet data;

                if (_provider.Parameters != null)
                {
                    data = _currentDb.GetDataSet(query, _provider.Parameters);
                }
                else
                {
                    data = _currentDb.GetDataSet(query);
                }

                result = FromDataSet(data);
                data.Dispose();
            }
            catch (Exception ex)
            {
                CloudSyncService.Instance.NotifyError($"Fill: {ex.Message}", ex, CloudSyncServiceCategory.TableConfiguration);
            }

            return result;
        }

        /// <summary>
        /// Passes no unsynced filter, so the generated query returns every row passing
        /// WhereClauses; the date narrows only a CustomQuery. On error the list is empty.
        /// </summary>
        public List<CloudSyncTable> FillByDate(Int32 maxTableSize, DateTime date)
        {
            List <CloudSyncTable> result = new List<CloudSyncTable>();

            try
            {                   
                DataSet data;
                var query = GenerateQuery(0, _provider.OrderBy, "", "", date);

                if (_provider.Parameters != null)
                {
                    data = _currentDb.GetDataSet(query, _provider.Parameters);
                }
                else
                {
                    data = _currentDb.GetDataSet(query);
                }

                result = FromDataSet(maxTableSize, data);
                data.Dispose();
            }
            catch (Exception ex)
            {
                CloudSyncService.Instance.NotifyError($"Fill: {ex.Message}", ex, CloudSyncServiceCategory.TableConfiguration);
            }

            return result;
        }

        internal CloudSyncTable FillSingleEntity(Object entity)
        {
            CloudSyncTable result = null;
            try
            {
                DataSet data;
                var entityParameters = _provider.GetSingleEntityParameters(entity);
                var query = GenerateQuery(0, _provider.OrderBy, entityParameters.Item1);

                if (entityParameters.Item2 != null)
                {
                    data = _currentDb.GetDataSet(query, entityParameters.Item2);
                }
                else
                {
                    data = _currentDb.GetDataSet(query);
                }

                result = FromDataSet(data);
            }
            catch (Exception ex)
            {
                CloudSyncService.Instance.NotifyError($"FillSingleEntity: {ex.Message}", ex, CloudSyncServiceCategory.TableConfiguration);
            }

            return result;
        }

        /// <summary>
        /// Result set 0 holds the main rows; each relation's rows are found at the index
        /// RelationIndexOf gives.
        /// </summary>
        public CloudSyncTable FromDataSet(DataSet data)
        {
            CloudSyncTable result = new CloudSyncTable(_provider.TypeName);
            result.FillColumns(data.Tables[0].Columns);

            foreach (DataRow row in data.Tables[0].Rows)
            {
                result.AddRow(row);
            }

            if (_provider.TableRelations != null)
                foreach (TableRelation relation in _provider.TableRelations)
                {
                    result.AddRelatedData(FromRelatedTable(data, relation));
                }

            return result;
        }

        /// <summary>
        /// Cuts the main rows into tables of limit rows. counter counts rows in the current table,
        /// and the row that would exceed limit closes it and starts the next table with counter 1.
        /// With limit 2 and rows r1 to r5 the tables are [r1, r2], [r3, r4] and [r5], the last one
        /// added by the check after the loop.
        /// </summary>
        public List<CloudSyncTable> FromDataSet(Int32 limit, DataSet data)
        {
            List<CloudSyncTable> result = new List<CloudSyncTable>();
            CloudSyncTable table = new CloudSyncTable(_provider.TypeName);
            Int32 counter = 0;

            table.FillColumns(data.Tables[0].Columns);

            foreach (DataRow row in data.Tables[0].Rows)
            {
                if (counter++ < limit)
                    table.AddRow(row);
                else
                {
                    result.Add(table);
                    table = new CloudSyncTable(_provider.TypeName);
                    table.FillColumns(data.Tables[0].Columns);
                    table.AddRow(row);
                    counter = 1;
                }
            }

            if (table.Values.Count > 0)
                result.Add(table);


            // Each chunk gets the complete related result sets, not just the rows linked to its
            // own main rows.
            if (_provider.TableRelations != null)
                foreach (TableRelation relation in _provider.TableRelations)
                {
                    foreach (CloudSyncTable item in result)
                    {
                        item.AddRelatedData(FromRelatedTable(data, relation));
                    }
                }


            return result;
        }

        /// <summary>
        /// Returns a one-element list with the relation's table and, nested in it, its inner
        /// relations; an unknown relation falls back to index 0, the main result set.
        /// </summary>
        internal List<CloudSyncTable> FromRelatedTable(DataSet data, TableRelation tableRelation)
        {
            List<CloudSyncTable> result = new List<CloudSyncTable>();

            DataTable dataTable = data.Tables[RelationIndexOf(tableRelation)];
            CloudSyncTable relatedTable = new CloudSyncTable(tableRelation.TypeName);
            relatedTable.FillColumns(dataTable.Columns);

            foreach (DataRow row in dataTable.Rows)
            {
                relatedTable.AddRow(row);
            }

            if (tableRelation.InnerTableRelation != null)
                foreach (TableRelation innertableRelation in tableRelation.InnerTableRelation)
                {
                    relatedTable.AddRelatedData(FromRelatedTable(data, innertableRelation));
                }

            result.Add(relatedTable);
            return result;
        }

        /// <summary>
        /// The main query is 0, then relations follow depth-first, parent before children. For
        /// top-level [A with inner [A1, A2], B] the indexes are A 1, A1 2, A2 3, B 4. Relations
        /// match on OriginTable and DestinationTable, so the first equal pair wins.
        /// </summary>
        public Int32 RelationIndexOf(TableRelation tableRelation)
        {
            if (!RelationIndexOfRecursion(tableRelation, _provider.TableRelations, out Int32 counter))
                return 0;

            return counter;            
        }

        /// <summary>
        /// An unmatched relation adds what its subtree returned, which is 1 plus the number of
        /// relations in it; a null subtree returns 1. Finding B above: A misses, [A1, A2] returns
        /// 3, and counter becomes 4.
        /// </summary>
        private Boolean RelationIndexOfRecursion(TableRelation toFind, List<TableRelation> currentNode, out Int32 counter)
        {
            counter = 1;

            if (currentNode != null)
            {
                foreach (TableRelation tableRelation in currentNode)
                {
                    if (toFind.DestinationTable.Equals(tableRelation.DestinationTable) &&
                        toFind.OriginTable.Equals(tableRelation.OriginTable))
                        return true;


                    if (RelationIndexOfRecursion(toFind, tableRelation.InnerTableRelation, out Int32 innerCounter))
                    {
                        counter += innerCounter;
                        return true;
                    }

                    counter += innerCounter;
                }
            }

            return false;
        }

        /// <summary>
        /// With a CustomQuery only limit and filterByDate count. &lt;&lt;LIMIT&gt;&gt; becomes
        /// LIMIT n for a positive n, &lt;&lt;WHERE&gt;&gt; becomes an AND on DATE(table.SyncDate)
        /// equal to the yyyy-MM-dd date, and no relation statements are added. Otherwise the
        /// statement is assembled piece by piece.
        /// </summary>
        internal string GenerateQuery(Int32 limit = 0, string orderBy = "", string mainSQLclause = "", string mainJoinClause = "", DateTime? filterByDate = null)
        {
            string result = string.Empty;

            if (_provider.CustomQuery != null)
            {
                string limitClause = limit > 0 ? string.Format(" LIMIT {0}", limit) : string.Empty;
                result = _provider.CustomQuery;
                result = result.Replace("<<LIMIT>>", limitClause);

                string whereDate = filterByDate.HasValue ?string.Format(" AND DATE({0}.SyncDate) = DATE('{1:yyyy-MM-dd}')", _provider.TableName, filterByDate.Value) : string.Empty;
                result = result.Replace("<<WHERE>>", whereDate);
            }
            else
            {
                string mainQuery = "SELECT " + _provider.TableName + ".* FROM " + _provider.TableName;

                if (mainJoinClause != string.Empty)
                {
                    mainQuery += mainJoinClause;
                }

                // WhereClauses are ANDed after mainSQLclause, or form the WHERE alone when it is
                // empty.
                if (mainSQLclause != string.Empty)
                {
                    mainQuery += " WHERE " + mainSQLclause;

                    if (_provider.WhereClauses != null && _provider.WhereClauses.Length > 0)
                    {
                        for (int i = 0; i < _provider.WhereClauses.Length; i++)
                        {
                            mainQuery += " AND " + _provider.WhereClauses[i];
                        }
                    }

                }
                else if (_provider.WhereClauses != null && _provider.WhereClauses.Length > 0)
                {
                    string clauses = string.Join(" AND ", _provider.WhereClauses);
                    mainQuery += " WHERE " + clauses;
                }

                if (orderBy != string.Empty)
                {
                    mainQuery += " ORDER BY " + orderBy;
                }

                if (limit != 0)
                {
                    mainQuery += string.Format(" LIMIT {0}", limit);
                }

                result += mainQuery + ";";

                if (_provider.TableRelations != null)
                    foreach (TableRelation relation in _provider.TableRelations)
                    {
                        // Relation queries reuse mainQuery, with its filter, ORDER BY and LIMIT,
                        // as a derived table named after the main table, so a top-level relation's
                        // OriginTable must be that name.
                        string relatedQuery = GenerateQueryRelated(relation, "(" + mainQuery + ") AS " + _provider.TableName);
                        result += relatedQuery;
                    }
            }          
            
            return result; 
        }

        /// <summary>
        /// Columns pair by index, so DestinationColumns needs at least as many entries as
        /// OriginColumns. For OriginTable doc, DestinationTable line, columns [Id] and [HeaderId]
        /// and parent query P, it emits SELECT line.* FROM P INNER JOIN line ON line.HeaderId =
        /// doc.Id, followed by a GROUP BY over line's GroupBy columns if there are any.
        /// </summary>
        private string GenerateQueryRelated(TableRelation relation, string parentQuery)
        {
            string result = string.Empty;
            string clausesRelation = string.Empty;

            for (int i = 0; i < relation.OriginColumns.Count; i++)
            {
                if (!clausesRelation.Equals(string.Empty))
                {
                    clausesRelation += " AND ";
                }

                clausesRelation += relation.DestinationTable + "." + relation.DestinationColumns[i] + " = " + relation.OriginTable + "." + relation.OriginColumns[i];
            }

            string relationQuery = @" " + parentQuery + @"
                                INNER JOIN " + relation.DestinationTable + " ON " + clausesRelation + " ";

            string groupByClause = string.Empty;
            if (relation.GroupBy != null && relation.GroupBy.Count > 0)
            {
                string groupsColumnsQuery = string.Empty;
                for (int i = 0; i < relation.GroupBy.Count; i++)
                {
                    if (!groupsColumnsQuery.Equals(string.Empty))
                    {
                        groupsColumnsQuery += ", ";
                    }

                    groupsColumnsQuery += relation.DestinationTable + "." + relation.GroupBy[i];
                }

                groupByClause = " GROUP BY " + groupsColumnsQuery;
            }

            result += "SELECT " + relation.DestinationTable + ".* FROM " + relationQuery + groupByClause + ";";

            // Inner relations join onto the whole parenthesised chain, so their OriginTable may be
            // any table already in it.
            if (relation.InnerTableRelation != null)
            {
                foreach (TableRelation relationInner in relation.InnerTableRelation)
                {
                    string innerQuery = GenerateQueryRelated(relationInner, "(" + relationQuery + ")");
                    result += innerQuery;
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a table flagged Delete that carries only the provider's key pairs, such as (Id,
        /// 42); if reading the keys fails, the table is still returned, without values.
        /// </summary>
        internal CloudSyncTable FillDeleteEntity(Object entity)
        {
            CloudSyncTable result = new CloudSyncTable(_provider.TypeName)
            {
                Delete = true
            };

            try
            {
                var deleteKeys = _provider.GetDeleteEntityKeyValues(entity);

                for (int i = 0; i < deleteKeys.Length; i++)
                {
                    result.AddValue(deleteKeys[i].Item1, deleteKeys[i].Item2, false, false);
                }
            }
            catch (Exception ex)
            {
                CloudSyncService.Instance.NotifyError($"FillDeleteEntity: {ex.Message}", ex, CloudSyncServiceCategory.TableConfiguration);
            }

            return result;
        }
        #endregion
    }
}

/*
 * Runs report queries on the current database or on an external connection and returns the results
 * named after the query's DataTableName. Each entry point merges the parameter groups and extra
 * parameters into one list, builds the final SQL from a clone of the query, then binds only the
 * holders that this SQL names. GetSql must run before GetDbParameters, because the filters it adds
 * bring in holders that then need binding. A null query gives null, and errors are logged and
 * thrown on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Text.RegularExpressions;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Data
{
    /// <summary>
    /// Runs the queries of the reports: fills the @WHERE and @OTHERS tokens of the ReportQuery,
    /// adds the filters of the dynamic (entity) parameters, binds the parameters that the SQL
    /// names and returns the result named after ReportQuery.DataTableName.
    /// </summary>
    public class ReportDataProvider
    {
        /// <summary>
        /// Created on first call and then shared by every caller. The class keeps no other state.
        /// </summary>
        static ReportDataProvider _instance;

        public static ReportDataProvider GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ReportDataProvider();
            }
            return _instance;
        }

        #region Queries on the current database

        public DataTable ExecuteQuery(ReportQuery query)
        {
            // Null lists are fine here, because GetParameters treats a null list as empty.
            return ExecuteQuery(query, null, null);
        }

        public DataTable ExecuteQuery(ReportQuery query, List<ReportParameterGroup> parameterGroups)
        {
            return ExecuteQuery(query, parameterGroups, null);
        }

        /// <summary>
        /// A null query gives null. Errors are logged and thrown on to the report.
        /// </summary>
        public DataTable ExecuteQuery(ReportQuery query, List<ReportParameterGroup> parameterGroups, List<ReportParameter> extraParameters)
        {
            if (query == null)
                return null;

            try
            {
                // The current database is read on every call, so a switch of the current database
                // applies from the next query on.
                DbUniversal currentDb = Db.CurrentDatabase;
                List<ReportParameter> parameters = GetParameters(parameterGroups, extraParameters);
                string sql = GetSql(query, parameters);

                // The finished SQL is passed in, so a parameter whose holder the SQL never names
                // is left unbound.
                DataTable dataTable = currentDb.GetDataTable(sql, GetDbParameters(currentDb, parameters, sql));
                if (dataTable != null)
                {
                    dataTable.TableName = query.DataTableName;
                }
                return dataTable;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // A bare throw keeps the original stack trace after the error is logged.
                throw;
            }
        }

        public DataSet ExecuteMultipleQuery(ReportQuery query, List<ReportParameterGroup> parameterGroups)
        {
            return ExecuteMultipleQuery(query, parameterGroups, null);
        }

        /// <summary>
        /// For SQL of several statements: one table per result, in order. The first table takes
        /// DataTableName, the next ones DataTableName followed by their index.
        /// </summary>
        public DataSet ExecuteMultipleQuery(ReportQuery query, List<ReportParameterGroup> parameterGroups, List<ReportParameter> extraParameters)
        {
            if (query == null)
                return null;

            try
            {
                DbUniversal currentDb = Db.CurrentDatabase;
                List<ReportParameter> parameters = GetParameters(parameterGroups, extraParameters);
                string sql = GetSql(query, parameters);

                DataSet dataSet = currentDb.GetDataSet(sql, GetDbParameters(currentDb, parameters, sql));
                if (dataSet != null)
                {
                    dataSet.DataSetName = query.DataTableName;
                    for (int i = 0; i < dataSet.Tables.Count; i++)
                    {
                        // For example, a DataTableName of "Sales" with three results gives tables
                        // Sales, Sales1 and Sales2.
                        dataSet.Tables[i].TableName = i == 0 ? query.DataTableName : query.DataTableName + i;
                    }
                }
                return dataSet;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        #endregion

        #region Queries on an external connection

        /// <summary>
        /// Runs the query on the database that the external connection names (MySQL, SQL Server or
        /// Access). The values of the parameters are taken as the current database would bind them.
        /// </summary>
        public DataTable ExecuteExternalQuery(ReportQuery query, List<ReportParameterGroup> parameterGroups, ExternalConnectionConfig connectionConfig)
        {
            if (query == null || connectionConfig == null)
                return null;

            try
            {
                List<ReportParameter> parameters = GetParameters(parameterGroups, null);
                string sql = GetSql(query, parameters);
                // The values are built with the current database's provider. Only their names and
                // values are copied onto the external command below.
                DbParameter[] values = GetDbParameters(Db.CurrentDatabase, parameters, sql);

                DbConnection connection = connectionConfig.CreateConnection();
                // Only for Access does a missing connection fall back to an OleDb connection made
                // from the config's connection string. For any other type, no connection gives
                // null.
                if (connection == null && connectionConfig.ConnType == ExtConnType.Access)
                {
                    connection = new OleDbConnection(connectionConfig.GetConnectionString());
                }
                if (connection == null)
                    return null;

                // The connection is disposed both on return and when an exception leaves the
                // block.
                using (connection)
                {
                    connection.Open();
                    using (DbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = sql;
                        foreach (DbParameter value in values)
                        {
                            DbParameter parameter = command.CreateParameter();
                            parameter.ParameterName = value.ParameterName;
                            // A null value becomes DBNull.Value, since ADO.NET treats a parameter
                            // with a null Value as not supplied rather than as SQL NULL.
                            parameter.Value = value.Value ?? DBNull.Value;
                            command.Parameters.Add(parameter);
                        }

                        DataTable dataTable = new DataTable(query.DataTableName);
                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            // Load reads every row and the column schema from the reader before it
                            // is disposed.
                            dataTable.Load(reader);
                        }
                        return dataTable;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        #endregion

        #region Helpers

        private static List<ReportParameter> GetParameters(List<ReportParameterGroup> parameterGroups, List<ReportParameter> extraParameters)
        {
            List<ReportParameter> parameters = new List<ReportParameter>();
            if (parameterGroups != null)
            {
                foreach (ReportParameterGroup group in parameterGroups)
                {
                    if (group != null && group.Parameters != null)
                        parameters.AddRange(group.Parameters);
                }
            }
            if (extraParameters != null)
                parameters.AddRange(extraParameters);
            // Group parameters come first, in group order, and extras follow. This order decides
            // which parameter binds a holder that several of them share.
            parameters.RemoveAll(p => p == null);
            return parameters;
        }

        /// <summary>
        /// The query text with each dynamic parameter's "ParamField = ParamHolder" added to the
        /// where clause, unless the SQL already names that holder. The caller's query is left as
        /// it is.
        /// </summary>
        private static string GetSql(ReportQuery query, List<ReportParameter> parameters)
        {
            // Without the clone, every run of the same query object would append its filters to
            // the query again.
            ReportQuery finalQuery = (ReportQuery)query.Clone();
            string sql = finalQuery.Sql ?? string.Empty;

            // Without the @WHERE token no filter is added. Dynamic parameters are still bound
            // whenever the SQL names their holders.
            if (sql.Contains(ReportQuery.WHERE_CLAUSE))
            {
                foreach (ReportParameter parameter in parameters)
                {
                    if (!parameter.Dynamic || string.IsNullOrEmpty(parameter.ParamField) || string.IsNullOrEmpty(parameter.ParamHolder))
                        continue;
                    // FinalQuery already holds the filters added earlier in this loop. So two
                    // dynamic parameters with the same holder add only one filter.
                    if (NamesHolder(finalQuery.FinalQuery, parameter.ParamHolder))
                        continue;

                    string filter = parameter.ParamField + " = " + parameter.ParamHolder;
                    // For example, with "SELECT * FROM t WHERE a=1 @WHERE" the first filter
                    // becomes "AND x = @x". Without that WHERE it becomes "WHERE x = @x", and a
                    // second one appends " AND y = @y".
                    if (!string.IsNullOrWhiteSpace(finalQuery.WhereClause))
                        finalQuery.WhereClause = finalQuery.WhereClause + " AND " + filter;
                    else if (HasWhereBefore(sql, sql.IndexOf(ReportQuery.WHERE_CLAUSE, StringComparison.Ordinal)))
                        finalQuery.WhereClause = "AND " + filter;
                    else
                        finalQuery.WhereClause = "WHERE " + filter;
                }
            }

            return finalQuery.FinalQuery;
        }

        /// <summary>
        /// True when the SELECT that holds the @WHERE token already has its own WHERE before it.
        /// Walks back from the token and skips what stands in brackets.
        /// </summary>
        private static bool HasWhereBefore(string sql, int position)
        {
            // Example: in "SELECT * FROM t WHERE id IN (SELECT id FROM u) @WHERE" the bracketed
            // part is skipped, the outer WHERE is found, and the result is true. An unmatched "("
            // means the token sits inside a bracket that has no WHERE before it.
            int depth = 0;
            for (int i = position - 1; i >= 0; i--)
            {
                char c = sql[i];
                if (c == ')')
                    depth++;
                else if (c == '(')
                {
                    if (depth == 0)
                        return false;
                    depth--;
                }
                else if (depth == 0 && char.IsLetter(c) && (i == 0 || !IsWordChar(sql[i - 1])))
                {
                    int end = i;
                    while (end < sql.Length && IsWordChar(sql[end]))
                        end++;
                    string word = sql.Substring(i, end - i);
                    if (word.Equals("WHERE", StringComparison.OrdinalIgnoreCase))
                        return true;
                    if (word.Equals("SELECT", StringComparison.OrdinalIgnoreCase))
                        return false;
                }
            }
            return false;
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }

        private static bool NamesHolder(string sql, string paramHolder)
        {
            // The lookahead stops a holder from matching inside a longer name: "@id" is not found
            // in "@idList". Escape lets holders with regex characters match literally.
            return Regex.IsMatch(sql, Regex.Escape(paramHolder) + @"(?![\w])", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// One DbParameter for each holder that the SQL names; a holder given twice is bound once,
        /// by the first parameter that has it.
        /// </summary>
        private static DbParameter[] GetDbParameters(DbUniversal currentDb, List<ReportParameter> parameters, string sql)
        {
            List<DbParameter> dbParameters = new List<DbParameter>();
            // Holders are compared without regard to case, the same way NamesHolder matches them.
            HashSet<string> bound = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (ReportParameter parameter in parameters)
            {
                if (string.IsNullOrEmpty(parameter.ParamHolder) || bound.Contains(parameter.ParamHolder))
                    continue;
                if (!NamesHolder(sql, parameter.ParamHolder))
                    continue;

                // A parameter that yields null is not marked as bound. A later parameter with the
                // same holder can still bind it.
                DbParameter dbParameter = parameter.GetDbParameter(currentDb);
                if (dbParameter != null)
                {
                    dbParameters.Add(dbParameter);
                    bound.Add(parameter.ParamHolder);
                }
            }

            return dbParameters.ToArray();
        }

        #endregion
    }
}

/*
 * Reads and writes rows of the Reports table as ReportBE objects through one DbUniversal instance
 * chosen at construction. Every query result goes through GetFromDataRow, and Delete, Insert and
 * Update all build their parameters with GetParameters, so the names there must match the
 * placeholders in each SQL text. Get, Delete, Insert and Update log and rethrow failures, while
 * the list and dictionary reads log and return null instead. Save picks Insert or Update from the
 * caller's isNew flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data.Providers
{
    public class ReportProvider : IEntityProvider<ReportBE>
    {


        /// <summary>
        /// Every query and parameter goes through this one instance, which only the constructors
        /// set, so a null database passed in fails at the first call rather than here.
        /// </summary>
        private DbUniversal _currentDb;
        /// <summary>
        /// this function is used for using Db.CurrentDatabase
        /// </summary>
        public ReportProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// Use this constructor to indicate the database you are working on
        /// </summary>
        /// <param name="currentDb">database pass on as parameter, this is used when we want to use transactions</param>
        public ReportProvider(DbUniversal currentDb)
        {
            _currentDb = currentDb;
        }


        public ReportBE Get(string KeyId)
        {
            // Convert.ToInt32 turns "12" into 12 and a null string into 0, and throws
            // FormatException for text that is not a whole number, before any query runs.
            return Get(Convert.ToInt32(KeyId));
        }

        public ReportBE Get(int reportId)
        {
            IDbDataParameter[] parameters =
               {
                        _currentDb.CreateParameter("@p_id", reportId)

            };
            const string sql =
                    @"Select *
                    From Reports
                    Where
                        Id = @p_id;";

            try
            {

                // GetDataRow yielding null means no row matched, which becomes a null result
                // rather than an exception; Select * matters because GetFromDataRow checks each
                // mapped column by name and DataRow.IsNull throws for a column the row lacks.
                DataRow dr = _currentDb.GetDataRow(sql, parameters);
                if (dr != null)
                {
                    return GetFromDataRow(dr);
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        /// <summary>
        /// Copies each column only when it is not DBNull, so a NULL column leaves that property at
        /// its ReportBE default; rows from both GetDataRow and GetDataTable are mapped here.
        /// </summary>
        private static ReportBE GetFromDataRow(DataRow dr)
        {
            var report = new ReportBE();
            if (!dr.IsNull("Id"))
            {
                report.Id = Convert.ToInt32(dr["Id"]);
            }
            if (!dr.IsNull("Name"))
            {
                report.Name = Convert.ToString(dr["Name"].ToString());
            }
            if (!dr.IsNull("ReportURI"))
            {
                report.ReportURI = Convert.ToString(dr["ReportURI"].ToString());
            }
            if (!dr.IsNull("Visible"))
            {
                report.Visible = DbUtil.GetBoolean(dr["Visible"]);
            }
            if (!dr.IsNull("Parameters"))
            {
                report.Parameters = Convert.ToString(dr["Parameters"].ToString());
            }
            if (!dr.IsNull("TerminalId"))
            {
                report.TerminalId = Convert.ToInt32(dr["TerminalId"]);
            }

            return report;
        }

        public List<ReportBE> GetAll()
        {
            try
            {
                // A null table gives an empty list, whereas any exception is logged and gives
                // null, so callers must handle both an empty and a null result.
                DataTable dtbl = _currentDb.GetDataTable("select * from Reports order by id;");
                var listReports = new List<ReportBE>();

                if (dtbl == null)
                {
                    return listReports;
                }

                for (int i = 0; i < (dtbl.Rows.Count); i++)
                {
                    var item = GetFromDataRow(dtbl.Rows[i]);

                    listReports.Add(item);
                }
                return listReports;

            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }

        public Dictionary<string, ReportBE> GetDicAllReports()
        {
            try
            {
                DataTable dtbl = _currentDb.GetDataTable("select * from Reports order by id;");
                var listReports = new Dictionary<string, ReportBE>();

                if (dtbl == null)
                {
                    return listReports;
                }

                for (int i = 0; i < (dtbl.Rows.Count); i++)
                {
                    var item = GetFromDataRow(dtbl.Rows[i]);

                    // Keys join Name and TerminalId with a comma, so Name Daily with TerminalId 3
                    // gives "Daily,3" and a NULL Name gives ",3"; a repeated pair makes Add throw,
                    // which the catch turns into a null result for the whole dictionary.
                    listReports.Add(item.Name + "," + item.TerminalId, item);
                }
                return listReports;

            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }

        public List<ReportBE> GetAll(int terminalId)
        {
            try
            {
                IDbDataParameter[] parameters = { _currentDb.CreateParameter("@p_terminalId", terminalId) };
                DataTable dtbl = _currentDb.GetDataTable("select * from Reports where TerminalId = @p_terminalId order by id;", parameters);
                var listReports = new List<ReportBE>();

                if (dtbl == null)
                {
                    return listReports;
                }

                for (int i = 0; i < (dtbl.Rows.Count); i++)
                {
                    var item = GetFromDataRow(dtbl.Rows[i]);

                    listReports.Add(item);
                }
                return listReports;

            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }



        public bool Delete(ReportBE Entity)
        {
            // Only @p_id is referenced by this statement; the other parameters are passed along
            // unused. An Id with no row affects nothing, so the method returns false rather than
            // throwing.
            var parameters = GetParameters(Entity);
            const string SQL = @"Delete from Reports
                    Where
                        Id = @p_id;";

            try
            {
                return _currentDb.ExecuteCommand(SQL, parameters) > 0;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        public bool Save(ReportBE Entity, bool isNew)
        {
            // Update matches on Id, so an entity whose Id is not in the table updates nothing and
            // returns false instead of being inserted.
            if (isNew == false)
            {
                return Update(Entity);
            }
            return Insert(Entity);
        }

        public bool Insert(ReportBE report)
        {
            var parameters = GetParameters(report);
            // Id is absent from the column list, so the row's Id comes from the database and
            // report.Id is not changed by this call.
            const string SQL = @"Insert into Reports(
                    Name,
                    ReportURI,
                    Visible,
                    Parameters,
                    TerminalId)
                values(
                    @p_name,
                    @p_reportURI,
                    @p_visible,
                    @p_parameters,
                    @p_terminalId);";

            try
            {
                return _currentDb.ExecuteCommand(SQL, parameters) > 0;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        public bool Update(ReportBE report)
        {
            var parameters = GetParameters(report);
            const string SQL = @"Update Reports
                    Set 
                        Name = @p_name,
                        ReportURI = @p_reportURI,
                        Visible = @p_visible,
                        Parameters = @p_parameters,
                        TerminalId = @p_terminalId
                    Where 
                        Id = @p_id;";

            try
            {
                // All five data columns are overwritten, so any property the caller left unset
                // writes its default or null into the row.
                return _currentDb.ExecuteCommand(SQL, parameters) > 0;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        private IDbDataParameter[] GetParameters(ReportBE report)
        {
            // These names are shared with the SQL texts of Delete, Insert and Update; renaming one
            // means changing the matching placeholder too.
            return new IDbDataParameter[]
                            {
                                _currentDb.CreateParameter("@p_id", report.Id),
                                _currentDb.CreateParameter("@p_name", report.Name),
                                _currentDb.CreateParameter("@p_reportURI", report.ReportURI),
                                _currentDb.CreateParameter("@p_visible", report.Visible),
                                _currentDb.CreateParameter("@p_parameters", report.Parameters),
                                _currentDb.CreateParameter("@p_terminalId", report.TerminalId)
                            };
        }



        public void Fill(ReportBE Entity)
        {
            // Always throws NotSupportedException, so reports must be loaded with Get or GetAll
            // instead.
            throw new NotSupportedException();
        }
    }
}

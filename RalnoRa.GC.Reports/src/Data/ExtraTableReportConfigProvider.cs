/*
 * Stores per-report configuration for extra tables in the ExtraTableReportConfig table, joined to
 * DynamicReport rows by Guid. Each configuration object is kept as JSON in ConfigData, serialized
 * by Save and deserialized by the GetAll reads. The DynamicReport columns (name, description,
 * report data, user, permission) fill the rest of each ExtraTablesDynamicReport. The reads, Save
 * and the Deletes catch exceptions, log them and report failure as an empty or partial list or a
 * false result; Insert instead runs its saves inside one transaction and rethrows. Both Deletes
 * remove config rows and their linked DynamicReport rows in one statement.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data.Common;
using MySqlConnector;
using Newtonsoft.Json;
using RalnoRa.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
#endregion

namespace RalnoRa.GC.Reports.Data
{
    public class ExtraTableReportConfigProvider
    {
        /// <summary>
        /// Database handle for every query; GetAll(string) and GetAllDynamicReportData build
        /// MySqlParameter objects directly instead of asking it.
        /// </summary>
        private DbUniversal _currentDb;

        public ExtraTableReportConfigProvider()
        {
            // Captures whatever Db.CurrentDatabase refers to at construction.
            this._currentDb = Db.CurrentDatabase;
        }

        public ExtraTableReportConfigProvider(DbUniversal context)
        {
            this._currentDb = context;
        }

        public List<ExtraTablesDynamicReport> GetAll()
        {
            List<ExtraTablesDynamicReport> result = new List<ExtraTablesDynamicReport>();

            DynamicReportProvider<ExtraTablesDynamicReport> _reportProvider =
                new DynamicReportProvider<ExtraTablesDynamicReport>();

            try
            {
                // LEFT JOIN keeps config rows that have no matching DynamicReport; their report
                // columns come back null, and the null checks below leave those properties unset.
                var sql = "SELECT * FROM extratablereportconfig " +
                    " LEFT JOIN DynamicReport ON extratablereportconfig.DynamicReportGuid = DynamicReport.Guid ";

                var rows = _currentDb.GetDataTable(sql);

                for (int i = 0; i < rows.Rows.Count; i++)
                {
                    var row = rows.Rows[i];
                    ExtraTablesDynamicReport report = new ExtraTablesDynamicReport();
                    // Read with no null check, unlike the fields below.
                    report.Guid = row["Guid"].ToString();

                    if (!row.IsNull("ConfigData"))
                    {
                        // ConfigData holds the JSON written by Save; malformed JSON throws here
                        // and, through the catch, ends the loop, so the result keeps only earlier
                        // rows (for example, bad JSON in row 2 of 3 returns 1 report).
                        report.Configuration = JsonConvert.DeserializeObject<ExtraTablesDynamicReportConfig>(row["ConfigData"].ToString());
                    }

                    if (!row.IsNull("Name"))
                    {
                        report.Name = row["Name"].ToString();
                    }

                    if (!row.IsNull("Description"))
                    {
                        report.Description = row["Description"].ToString();
                    }

                    if (!row.IsNull("ReportData"))
                    {
                        report.ReportData = row["ReportData"].ToString();
                    }

                    if (!row.IsNull("UserId"))
                    {
                        // Convert.ToInt32 accepts any numeric column type; a value outside the int
                        // range throws OverflowException and ends the loop just like a parse
                        // failure.
                        report.UserId = Convert.ToInt32(row["UserId"]);
                    }

                    if (!row.IsNull("PermissionType"))
                    {
                        report.PermissionType = Convert.ToInt32(row["PermissionType"]);
                    }

                    result.Add(report);
                }

                return result;
            }
            catch (Exception e)
            {
                // The partially filled list is returned, so callers cannot tell a failure from
                // fewer matches.
                Log.Write(e);
                return result;
            }

        }

        /// <summary>
        /// Get list of all extra tables types 
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public List<ExtraTablesDynamicReport> GetAll(string typeName)
        {
            List<ExtraTablesDynamicReport> result = new List<ExtraTablesDynamicReport>();


            try
            {
                // Built as a MySqlParameter directly rather than through
                // _currentDb.CreateParameter.
                var colParams = new MySqlParameter[1];

                colParams[0] = new MySqlParameter("@p_typeName", typeName);

                // Same join as GetAll(), filtered to one TypeName; rows are mapped the same way,
                // and the same partial-result behaviour applies on errors.
                var sqlStr = "SELECT * FROM extratablereportconfig " +
                    " LEFT JOIN DynamicReport ON extratablereportconfig.DynamicReportGuid = DynamicReport.Guid " +
                    " WHERE TypeName = @p_typeName";


                var rows = this._currentDb.GetDataTable(sqlStr, colParams);

                ExtraTablesDynamicReport report;
                for (int i = 0; i < rows.Rows.Count; i++)
                {
                    var row = rows.Rows[i];


                    report = new ExtraTablesDynamicReport();
                    report.Guid = row["Guid"].ToString();

                    if (!row.IsNull("ConfigData"))
                    {
                        report.Configuration = JsonConvert.DeserializeObject<ExtraTablesDynamicReportConfig>(row["ConfigData"].ToString());
                    }

                    if (!row.IsNull("Name"))
                    {
                        report.Name = row["Name"].ToString();
                    }

                    if (!row.IsNull("Description"))
                    {
                        report.Description = row["Description"].ToString();
                    }

                    if (!row.IsNull("ReportData"))
                    {
                        report.ReportData = row["ReportData"].ToString();
                    }

                    if (!row.IsNull("UserId"))
                    {
                        report.UserId = Convert.ToInt32(row["UserId"]);
                    }                    

                    if (!row.IsNull("PermissionType"))
                    {
                        report.PermissionType = Convert.ToInt32(row["PermissionType"]);
                    }

                    result.Add(report);

                }
                return result;
            }
            catch (Exception e)
            {
                Log.Write(e);
                return result;
            }


        }

        /// <param name="report"></param>
        /// <param name="isNew"></param>
        /// <returns></returns>
        public bool Save(ExtraTablesDynamicReport report, bool isNew)
        {
            try
            {
                // isNew chooses between an upsert and a plain update.
                if (isNew)
                {

                    var colParams = new DbParameter[4];

                    // MySQL upsert: inserts a new config row, or, if its key already exists,
                    // rewrites all four columns, so saving the same report twice as new does not
                    // fail.
                    var sqlStr = "INSERT INTO ExtraTableReportConfig (ExtraTableGuid, DynamicReportGuid, TypeName, ConfigData) " +
                                "values(@p_extraTableGuid, @p_dynamicReportGuid, @p_typeName, @p_configData) " +
                                "ON DUPLICATE KEY UPDATE ExtraTableGuid = @p_extraTableGuid, DynamicReportGuid = @p_dynamicReportGuid, " +
                                "TypeName = @p_typeName, ConfigData = @p_configData";

                    // Configuration must be set because ExtraTableGuid is read from it; a null
                    // Configuration throws, and the catch below turns that into a false result.
                    colParams[0] = _currentDb.CreateParameter("@p_extraTableGuid", report.Configuration.ExtraTableGuid);
                    colParams[1] = _currentDb.CreateParameter("@p_dynamicReportGuid", report.Guid);
                    colParams[2] = _currentDb.CreateParameter("@p_typeName", report.TypeName);
                    // The whole Configuration object is stored as JSON; GetAll deserializes it
                    // back into ExtraTablesDynamicReportConfig.
                    colParams[3] = _currentDb.CreateParameter("@p_configData", JsonConvert.SerializeObject(report.Configuration));

                    this._currentDb.ExecuteCommand(sqlStr, colParams);
                }
                else
                {

                    var colParams = new DbParameter[4];

                    // Matches on the ExtraTableGuid/DynamicReportGuid pair and changes only
                    // TypeName and ConfigData; a pair with no existing row updates nothing, yet
                    // the method still returns true.
                    var sqlStr = "UPDATE ExtraTableReportConfig SET TypeName = @p_typeName, ConfigData = @p_configData " +
                    "WHERE  ExtraTableGuid = @p_extraTableGuid " +
                    "AND DynamicReportGuid = @p_dynamicReportGuid;";

                    colParams[0] = this._currentDb.CreateParameter("@p_extraTableGuid", report.Configuration.ExtraTableGuid);
                    colParams[1] = this._currentDb.CreateParameter("@p_dynamicReportGuid", report.Guid);
                    colParams[2] = this._currentDb.CreateParameter("@p_typeName", report.TypeName);
                    colParams[3] = this._currentDb.CreateParameter("@p_configData", JsonConvert.SerializeObject(report.Configuration));

                    this._currentDb.ExecuteCommand(sqlStr, colParams);

                }

                // True means the command ran without throwing, not that a row changed.
                return true;
            }
            catch (Exception e)
            {
                Log.Write(e);
                return false;
            }
        }

        /// <param name="report"></param>
        /// <returns></returns>
        public bool Delete(ExtraTablesDynamicReport report)
        {

            var colParams = new DbParameter[2];


            // MySQL multi-table delete: removes the config row and its joined DynamicReport row in
            // one statement; because of the INNER JOIN, a config row whose report is missing is
            // not deleted.
            var sqlStr = "DELETE extratablereportconfig , dynamicreport" +
                                " FROM extratablereportconfig " +
                                " INNER JOIN dynamicreport ON extratablereportconfig.DynamicReportGuid = dynamicreport.Guid " +
                                " WHERE  ExtraTableReportConfig.ExtraTableGuid = @p_extraTableGuid" +
                                " AND ExtraTableReportConfig.DynamicReportGuid = @p_dynamicReportGuid;";

            try
            {

                // Both keys come from the report, so Configuration must be non-null; otherwise the
                // exception is logged and false is returned.
                colParams[0] = _currentDb.CreateParameter("@p_extraTableGuid", report.Configuration.ExtraTableGuid);
                colParams[1] = _currentDb.CreateParameter("@p_dynamicReportGuid", report.Guid);
                this._currentDb.ExecuteCommand(sqlStr, colParams);
                return true;
            }
            catch (Exception e)
            {
                Log.Write(e);
                return false;
            }
        }

        /// <summary>
        /// Deletes all dynamic reports associated with the specified extra
        /// table (this is used when deleting extra tables)
        /// </summary>
        /// <param name="extraTableGuid"></param>
        /// <returns></returns>
        public bool Delete(string extraTableGuid)
        {

            var colParams = new DbParameter[1];


            // The LEFT JOIN removes every config row for the extra table, including ones with no
            // report, plus each linked DynamicReport; for example, two configs with one linked
            // report delete two config rows and one report row.
            var sqlStr = "DELETE extratablereportconfig , dynamicreport" +
                                " FROM extratablereportconfig " +
                                " LEFT JOIN dynamicreport ON extratablereportconfig.DynamicReportGuid = dynamicreport.Guid " +
                                " WHERE  ExtraTableReportConfig.ExtraTableGuid = @p_extraTableGuid;";

            try
            {

                colParams[0] = _currentDb.CreateParameter("@p_extraTableGuid", extraTableGuid);                
                this._currentDb.ExecuteCommand(sqlStr, colParams);
                return true;
            }
            catch (Exception e)
            {
                Log.Write(e);
                return false;
            }
        }


        /// <summary>
        /// Gets all DynamicReportData specified by the type
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public List<DynamicReportData> GetAllDynamicReportData(string typeName)
        {
            List<DynamicReportData> result = new List<DynamicReportData>();

            try
            {
                var colParams = new MySqlParameter[1];

                colParams[0] = new MySqlParameter("@p_typeName", typeName);

                // The INNER JOIN returns only configs that have a report, and only that report's
                // ReportData column.
                var sqlStr = "SELECT DynamicReport.ReportData FROM extratablereportconfig " +
                    " INNER JOIN DynamicReport ON extratablereportconfig.DynamicReportGuid = DynamicReport.Guid " +
                    " WHERE TypeName = @p_typeName";

                var rows = this._currentDb.GetDataTable(sqlStr, colParams);

                DynamicReportData report;
                for (int i = 0; i < rows.Rows.Count; i++)
                {
                    var row = rows.Rows[i];

                    // Rows with null ReportData are skipped, so the result can be shorter than the
                    // row count.
                    if (!row.IsNull("ReportData"))
                    {
                        // ReportData is JSON; a parse failure ends the loop through the catch,
                        // returning the reports read so far.
                        report = JsonConvert.DeserializeObject<DynamicReportData>(row["ReportData"].ToString());
                        result.Add(report);
                    }
                       

                }
                return result;
            }
            catch (Exception e)
            {
                Log.Write(e);
                return result;
            }


        }

        /// <summary>
        /// Writes each report as new inside one transaction, so all saves commit together.
        /// </summary>
        public void Insert(List<ExtraTablesDynamicReport> data)
        {
            try
            {
                // Started on the shared handle, so the Save calls below run inside it.
                this._currentDb.StartTransaction();

                foreach (var item in data)
                {
                    Save(item, true);
                }

                this._currentDb.CommitTransaction();
            }
            catch (Exception e)
            {
                Log.Write(e);
                // Rolls back, then rethrows so the caller sees the original exception; unlike the
                // other methods, this one does not swallow errors.
                this._currentDb.RollbackTransaction();
                throw;
            }
        }
       
    }
}

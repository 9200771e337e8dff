/*
 * Reads and writes the dynamicreporttypes table, which links a report Guid to one or more type
 * names, through the DbUniversal handle chosen at construction. Queries build SQL text from the
 * static table and column names and pass every value as a parameter. The string and Guid lookups
 * log errors and return what they gathered, while GetAll(int), Save, both Deletes and Insert let
 * database exceptions reach the caller. DynamicReportTypes is the Guid-and-name pair that
 * GetAll(int) returns and Insert writes back through Save.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RalnoRa.Data;
using RalnoRa.Utils;

#endregion

namespace RalnoRa.GC.Reports.Data
{
    public class DynamicReportTypesProvider
    {
        /// <summary>
        /// Database handle used by every query, fixed once the constructor runs.
        /// </summary>
        private DbUniversal _currentDb;

        public DynamicReportTypesProvider()
        {
            // Captures whatever Db.CurrentDatabase refers to now; a later change to
            // Db.CurrentDatabase is not seen by this instance.
            this._currentDb = Db.CurrentDatabase;
        }

        public DynamicReportTypesProvider(DbUniversal context)
        {
            this._currentDb = context;
        }
     
    
        #region CRUD

        /// <summary>
        /// To get all list of current report types specified by the type name parameter
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public List<string> GetAll(string typeName)
        {
            // Returned even on failure, holding only the Guids read before the error.
            List<string> data = new List<string>();

            try
            {
                var colParams = new DbParameter[1];

                // Only the type name is a parameter; table and column names come from the static
                // fields, and each matching row adds its Guid column as one string entry.
                var sqlStr = "SELECT * FROM " + _tableName + " WHERE " + _typeName + "=@p_typeName ";

                colParams[0] = this._currentDb.CreateParameter("@p_typeName", typeName);

                DataTable results = this._currentDb.GetDataTable(sqlStr, colParams);

                if (results != null)
                {
                    foreach (DataRow dr in results.Rows)
                    {
                        // Per-row catch: a row that fails is logged and skipped, and the loop goes
                        // on with the next one.
                        try
                        {
                            if (!dr.IsNull(_guid))
                            {
                                data.Add(dr[_guid].ToString());
                            }                          
                        }
                        catch (Exception e)
                        {
                            Log.Write(e.Message);
                        }
                    }
                }
            }
            catch (Exception e)
            {

                // Query failures are logged rather than thrown, so the caller gets an empty list
                // and cannot tell it from no matches.
                Log.Write(e.Message);

            }

            return data;

        }


        /// <summary>
        /// To get all list of current report types specified by the Guid parameter
        /// </summary>
        /// <param name="reportGuid"></param>
        public List<KeyValuePair<Guid,string>> GetAllTypes(Guid reportGuid)
        {
            List<KeyValuePair<Guid, string>> data = new List<KeyValuePair<Guid, string>>();

            try
            {
                var colParams = new DbParameter[1];

                // Selects every type name stored for the Guid; for example, rows A and B give [(g,
                // A), (g, B)], each pair keyed by the requested Guid.
                var sqlStr = "SELECT TypeName FROM dynamicreporttypes where Guid = @p_guid";

                colParams[0] = this._currentDb.CreateParameter("@p_guid", reportGuid);

                DataTable results = this._currentDb.GetDataTable(sqlStr, colParams);

                if (results != null)
                {
                    foreach (DataRow dr in results.Rows)
                    {
                        try
                        {
                            if (!dr.IsNull("TypeName"))
                            {
                                data.Add(new KeyValuePair<Guid, string>(reportGuid, dr["TypeName"].ToString()));
                            }
                        }
                        catch (Exception e)
                        {
                            Log.Write(e.Message);
                        }
                    }
                }
            }
            catch (Exception e)
            {

                Log.Write(e.Message);

            }

            return data;

        }

        /// <summary>
        /// Returns all DynamicReportTypes based on the report type
        /// </summary>
        /// <param name="reportType"></param>
        /// <returns></returns>
        public List<DynamicReportTypes> GetAll(int reportType)
        {
            var data = new List<DynamicReportTypes>();

            // The inner join keeps only type rows whose Guid has a DynamicReport entry with the
            // requested ReportType; a type row without such a report is not returned.
            var sqlStr = "SELECT dynamicreporttypes.Guid, TypeName  FROM dynamicreporttypes INNER JOIN DynamicReport ON dynamicreporttypes.Guid = DynamicReport.Guid " +
                                " WHERE ReportType = @p_reportType";

            DbParameter[] colParams = new DbParameter[1];

            colParams[0] = this._currentDb.CreateParameter("@p_reportType", reportType);

            // No try/catch in this method: database errors propagate to the caller.
            var results = this._currentDb.GetDataTable(sqlStr, colParams);

            if (results != null)
            {
                foreach (DataRow dr in results.Rows)
                {
                    var rowData = new DynamicReportTypes();

                    if (!dr.IsNull(_guid))
                    {
                        // Parsed from the column's string form; a value that is not a valid Guid
                        // throws FormatException, ending the method. A null column leaves the
                        // field at its default.
                        rowData.Guid = new Guid(dr[_guid].ToString());
                    }

                    if (!dr.IsNull(_typeName))
                    {
                        rowData.TypeName = dr[_typeName].ToString();
                    }

                    // Added even when both columns were null.
                    data.Add(rowData);
                }
            }

            return data;

        }

        /// <summary>
        /// Saves current report under the specified typename
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="typeName"></param>
        public void Save(string guid, string typeName)
        {
            var colParams = new DbParameter[2];

            // MySQL upsert: inserts the pair, or, when it collides with an existing unique key,
            // updates that row to the same values instead of failing.
            var sqlStr = "INSERT INTO " + _tableName + " (" + _guid + ", " + _typeName + ") VALUES (@p_guid, @p_typeName) " +
                "ON DUPLICATE KEY UPDATE Guid = @p_guid, TypeName = @p_typeName";

            // set parameters

            colParams[0] = this._currentDb.CreateParameter("@p_guid", guid);
            colParams[1] = this._currentDb.CreateParameter("@p_typeName", typeName);
            this._currentDb.ExecuteCommand(sqlStr, colParams);

        }

        /// <summary>
        /// Deletes the report specified by a guid
        /// </summary>
        /// <param name="guid"></param>
        public void Delete(string guid)
        {
            DbParameter[] colParams = new DbParameter[1];

            // Removes every type row for the Guid, whatever its type name.
            var sqlStr = "DELETE FROM " + _tableName + " WHERE " + _guid + "=@p_guid ";

            colParams[0] = this._currentDb.CreateParameter("@p_guid", guid);

            this._currentDb.ExecuteCommand(sqlStr, colParams);

        }

        /// <param name="guid"></param>
        /// <param name="typeName"></param>
        public void Delete(string guid, string typeName)
        {
            DbParameter[] colParams = new DbParameter[2];

            // Removes only the one Guid/type pair, leaving the Guid's other types in place.
            var sqlStr = "DELETE FROM " + _tableName + " WHERE " + _guid + "=@p_guid  AND " + _typeName + "=@p_typeName";

            colParams[0] = this._currentDb.CreateParameter("@p_guid", guid);
            colParams[1] = this._currentDb.CreateParameter("@p_typeName", typeName);

            this._currentDb.ExecuteCommand(sqlStr, colParams);

        }

        /// <summary>
        /// Saves each pair with its own command and no transaction; if one throws, earlier pairs
        /// stay written and the rest are not attempted.
        /// </summary>
        public void Insert(List<DynamicReportTypes> data)
        {
            foreach (var item in data)
            {
                Save(item.Guid.ToString(), item.TypeName);
            }
        }
        #endregion
       
        #region Private variables

        /// <summary>
        /// These names are both spliced into SQL text and used to read columns from result rows, so
        /// changing one changes both uses.
        /// </summary>
        private static string _tableName = "dynamicreporttypes";
        private static string _guid = "Guid";
        private static string _typeName = "TypeName";

        #endregion
    }

    /// <summary>
    /// Plain pair of a report Guid and a type name, as read by GetAll(int) and written by Insert.
    /// </summary>
    public class DynamicReportTypes
    {
        private Guid _guid;

        private string _typeName;

        public Guid Guid
        {
            get { return this._guid; }
            set { this._guid = value; }
        }

        public string TypeName
        {
            get
            {
                return this._typeName;
            }
            set
            {
                this._typeName = value;
            }
        }
    }
}

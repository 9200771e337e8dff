/*
 * Holds static state shared across reports. It registers this assembly with the dynamic
 * initializer and keeps a per-user cache of report parameter configurations read from the Config
 * table. LoadParametersConfig fills ParametersConfig, keyed by each configuration's Id after
 * deserialization. Because the dictionary is not cleared first, a second load adds to the earlier
 * entries and overwrites those with the same Id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using RalnoRa.Data;
using RalnoRa.GC.Reports.Model;

namespace RalnoRa.GC.Reports.Utils
{
    public static class ReportGlobalVars
    {
        public static void AddTypeBuilder()
        {
           RalnoRa.Utils.DynamicInitializer.AddAssembly(Assembly.GetExecutingAssembly());
        }

        public static string ReportParamConfigKey = "ReportParamConfig_";
        public static Dictionary<string, ReportParametersConfig> ParametersConfig = new Dictionary<string, ReportParametersConfig>();

        public static void LoadParametersConfig()
        {
            try
            {
                // Only rows whose Id starts with ReportParamConfig and whose SecondaryId equals
                // the current user's Id are read.
                string query = $"SELECT Id, SecondaryId, Data, Description, UserId, PermissionType  FROM Config " +
                               $" WHERE Id LIKE 'ReportParamConfig%' AND SecondaryId = {Framework.SystemSettings.CurrentUser.Id.ToString()}";
                DataTable result = Db.CurrentDatabase.GetDataTable(query);

                if (result != null)
                {
                    for (int i = 0; i < result.Rows.Count; i++)
                    {
                        DataRow row = result.Rows[i];

                        ReportParametersConfig paramConfig = new ReportParametersConfig();
                        if (!row.IsNull("Id"))
                            paramConfig.SetId(row["Id"].ToString());

                        // Rows with null or empty Data are skipped, and a later row whose Id is
                        // already present replaces the earlier configuration.
                        if (!row.IsNull("Data"))
                        {
                            string data = row["Data"].ToString();
                            if (!String.IsNullOrEmpty(data))
                            {
                                paramConfig.Deserialize(data);
                                if (ParametersConfig.ContainsKey(paramConfig.Id))
                                    ParametersConfig[paramConfig.Id] = paramConfig;
                                else
                                    ParametersConfig.Add(paramConfig.Id, paramConfig);
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Any failure, whether from the query or from deserializing a row, is logged and
                // not rethrown, and any configurations added before the failure stay in
                // ParametersConfig.
                RalnoRa.Utils.Log.Write(e);
            }
        }

    }
}

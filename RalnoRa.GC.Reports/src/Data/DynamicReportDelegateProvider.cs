/*
 * Converts stored reports and charts into DynamicReportBase objects and back, so that report data
 * can be read from one database and written into another. The Get methods read through providers
 * bound to the current database and copy the shared fields across. For charts they also put the
 * settings entity into ExtraData as JSON. The Insert methods take an explicit DbUniversal context,
 * rebuild the stored types, write them there, and for charts turn ExtraData back into settings.
 * The lists the Get methods return have the shape the Insert methods accept, and references follow
 * the same read and insert pattern through DynamicReportTypesProvider.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Model;
using Newtonsoft.Json;

namespace RalnoRa.GC.Reports.Data
{
    public static class DynamicReportDelegateProvider
    {
        /// <summary>
        /// Loads every row of the Report type from the current database, with no user or group
        /// filter, and copies each into a new DynamicReportBase stamped with the Report type.
        /// </summary>
        public static List<DynamicReportBase> GetDynamicReports()
        {
            DynamicReportProvider<DynamicReportData> provider = new DynamicReportProvider<DynamicReportData>();
            List<DynamicReportBase> reports = new List<DynamicReportBase>();
            // GetAll logs its own query errors and returns what it gathered, so a failed read
            // shows up here as an empty or short list rather than an exception.
            foreach (DynamicReportData r in provider.GetAll((int)RalnoRa.Utils.GCReportType.Report))
            {
                DynamicReportBase report = new DynamicReportBase
                {
                    Guid = r.Guid,
                    Name = r.Name,
                    Description = r.Description,
                    PermissionType = r.PermissionType,
                    UserId = r.UserId,
                    ReportType = (int)RalnoRa.Utils.GCReportType.Report,
                    ReportData = r.ReportData
                };
                reports.Add(report);
            }
            return reports;
        }

        /// <summary>
        /// Same copy as GetDynamicReports for rows of the DynamicChart type, with each chart's
        /// settings carried along as JSON in ExtraData.
        /// </summary>
        public static List<DynamicReportBase> GetDyamicCharts()
        {
            DynamicReportProvider<DynamicChartData> provider = new DynamicReportProvider<DynamicChartData>();
            List<DynamicReportBase> reports = new List<DynamicReportBase>();
            List<DynamicChartData> data = provider.GetAll((int)RalnoRa.Utils.GCReportType.DynamicChart);
            ConfigProvider cProvider = new ConfigProvider();
            foreach(DynamicChartData r in data)
            {
                // The settings object is handed to ConfigProvider.Get here, before ExtraData is
                // built from it below.
                cProvider.Get(r.SettingsEntity);
                DynamicReportBase report = new DynamicReportBase
                {
                    Guid = r.Guid,
                    Name = r.Name,
                    Description = r.Description,
                    PermissionType = r.PermissionType,
                    UserId = r.UserId,
                    ReportType = (int)RalnoRa.Utils.GCReportType.DynamicChart,
                    ReportData = r.ReportData
                };
                // Charts without settings keep ExtraData unset; InsertDynamicCharts then leaves
                // their SettingsEntity unset too.
                if (r.SettingsEntity != null)
                {
                    report.ExtraData = JsonConvert.SerializeObject(r.SettingsEntity);
                }
                reports.Add(report);
            }
            return reports;
        }

        /// <summary>
        /// Rebuilds DynamicReportData rows from the given objects and writes them through a
        /// provider bound to the given context. Insert saves each row as new, which turns into an
        /// update on a duplicate key, so importing the same Guid twice overwrites the first copy.
        /// </summary>
        public static void InsertDynamicReports(DbUniversal context, List<DynamicReportBase> reports)
        {
            List<DynamicReportData> datas = new List<DynamicReportData>();
            foreach (DynamicReportBase report in reports)
            {
                DynamicReportData data = new DynamicReportData
                {
                    Guid = report.Guid,
                    Name = report.Name,
                    PermissionType = report.PermissionType,
                    UserId = report.UserId,
                    Description = report.Description,
                    ReportData = report.ReportData
                };
                datas.Add(data);
            }
            DynamicReportProvider<DynamicReportData> provider = new DynamicReportProvider<DynamicReportData>(context);
            provider.Insert(datas);
        }

        /// <summary>
        /// Writes charts into the given database. ExtraData is turned back into
        /// DynamicChartSettings, stored there through ConfigProvider. An empty ExtraData leaves
        /// SettingsEntity unset, and invalid JSON throws before anything is written.
        /// </summary>
        public static void InsertDynamicCharts(DbUniversal context, List<DynamicReportBase> reports)
        {
            List<DynamicChartData> datas = new List<DynamicChartData>();
            List<DynamicChartSettings> settings = new List<DynamicChartSettings>();
            ConfigProvider cProvider = new ConfigProvider(context);
            foreach (DynamicReportBase report in reports)
            {
                DynamicChartData data = new DynamicChartData
                {
                    Guid = report.Guid,
                    Name = report.Name,
                    PermissionType = report.PermissionType,
                    UserId = report.UserId,
                    Description = report.Description,
                    ReportData = report.ReportData
                };

                if (!string.IsNullOrEmpty(report.ExtraData))
                {
                    // Each deserialized settings object is attached to its chart and also kept in
                    // a separate list for saving once all charts are in.
                    data.SettingsEntity = JsonConvert.DeserializeObject<DynamicChartSettings>(report.ExtraData);
                    settings.Add(data.SettingsEntity);
                }
                datas.Add(data);
            }
            DynamicReportProvider<DynamicChartData> provider = new DynamicReportProvider<DynamicChartData>(context);
            provider.Insert(datas);
            // Settings are saved only after every chart row went in, so if Insert throws no
            // settings are written.
            settings.ForEach(s => cProvider.Save(s));
        }

        /// <summary>
        /// Looks up one report by its Guid. Returns null when no row matches, or when the read
        /// failed, because the provider logs the error and returns null.
        /// </summary>
        public static DynamicReportBase GetDynamicReport(Guid guid)
        {
            DynamicReportProvider<DynamicReportData> provider = new DynamicReportProvider<DynamicReportData>();
            // Guid.ToString() gives the hyphenated lowercase text form, and that string is the
            // value matched against the Guid column.
            DynamicReportData data = provider.Get(guid.ToString());
            if (data != null)
            {
                DynamicReportBase report = new DynamicReportBase
                {
                    Guid = data.Guid,
                    Name = data.Name,
                    Description = data.Description,
                    PermissionType = data.PermissionType,
                    UserId = data.UserId,
                    ReportType = (int)RalnoRa.Utils.GCReportType.Report,
                    ReportData = data.ReportData
                };
                return report;
            }
            return null;
        }

        /// <summary>
        /// Looks up one chart by its Guid, returning null when there is no row or the read failed.
        /// </summary>
        public static DynamicReportBase GetDynamicChart(Guid guid)
        {
            DynamicReportProvider<DynamicChartData> provider = new DynamicReportProvider<DynamicChartData>();
            DynamicChartData data = provider.Get(guid.ToString());
            ConfigProvider cProvider = new ConfigProvider();
            if (data != null)
            {
                DynamicReportBase report = new DynamicReportBase
                {
                    Guid = data.Guid,
                    Name = data.Name,
                    Description = data.Description,
                    PermissionType = data.PermissionType,
                    UserId = data.UserId,
                    ReportType = (int)RalnoRa.Utils.GCReportType.Report,
                    ReportData = data.ReportData
                };
                cProvider.Get(data.SettingsEntity);
                // Unlike GetDyamicCharts, this serializes without a null check, so a chart without
                // settings gets the JSON text null in ExtraData.
                report.ExtraData = JsonConvert.SerializeObject(data.SettingsEntity);
                return report;
            }
            return null;
        }

        /// <summary>
        /// Returns the Guid and type-name pairs for the given report, as produced by
        /// DynamicReportTypesProvider.GetAllTypes on a provider built without a context.
        /// </summary>
        public static List<KeyValuePair<Guid, string>> GetReportReference(Guid reportGuid)
        {
            RalnoRa.GC.Reports.Data.DynamicReportTypesProvider provider = new DynamicReportTypesProvider();
            return provider.GetAllTypes(reportGuid);
        }

        /// <summary>
        /// Writes the report references into the database of the given context.
        /// </summary>
        public static void InsertReportReference(DbUniversal context, List<KeyValuePair<Guid, string>> references)
        {
            List<DynamicReportTypes> datas = new List<DynamicReportTypes>();
            foreach (KeyValuePair<Guid, string> reference in references)
            {
                // Each pair becomes one DynamicReportTypes row, with the Key stored as Guid and
                // the Value stored as TypeName.
                datas.Add(new DynamicReportTypes { Guid = reference.Key, TypeName = reference.Value });
            }
            DynamicReportTypesProvider provider = new DynamicReportTypesProvider(context);
            provider.Insert(datas);
        }

    }
}

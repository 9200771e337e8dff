/*
 * Builds a one-row store summary widget from three sources: the store name and id from the cloud
 * configuration, today's net sales from closed documents, and the cashier total summed over
 * TerminalsOnlineIncomeReport. StoreDetailWidgetReport computes the row and keeps it both as a
 * StoreDetailWidgetData and as a dictionary with the same seven keys. StoreDetail shows those
 * dictionaries through its Values and describes five of the keys in ValuesConfiguration. The
 * configuration is read once, in the report's constructor, and only when not in middleware mode,
 * so name and storeId are filled only if that read succeeded.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Entities;
using RalnoRa.Framework; 
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;
using RalnoRa.Data;
using System.Data;

namespace RalnoRa.GC.Widgets
{
    /// <summary>
    /// Property names are lowercase and match the dictionary keys built by the report and the Name
    /// values in ValuesConfiguration.
    /// </summary>
    [Serializable]
    public class StoreDetailWidgetData
    {
        public string name { get; set; }
        public decimal sales { get; set; }
        public decimal cashier { get; set; }
        public DateTime startDate { get; set; }
        public DateTime syncDate { get; set; }
        public bool online { get; set; }
        public int storeId { get; set; }
    }   

    public class StoreDetailWidgetReport : ReportBase, ICloudWidgetDataHolder
    {
        private List<StoreDetailWidgetData> _values;
        /// <summary>
        /// Store settings loaded in the constructor; stays a fresh TaltaNex when the report is
        /// built in middleware mode.
        /// </summary>
        private TaltaNex _config;
        /// <summary>
        /// Result of ConfigProvider.Get; stays false in middleware mode, which leaves name and
        /// storeId unset in the row.
        /// </summary>
        private bool _hasCloudConfig;
        /// <summary>
        /// Null until GetValuesFromDataTable or SetValues runs, so StoreDetail.Values can be null.
        /// </summary>
        private List<Dictionary<string, object>> _widgetValues;

        public StoreDetailWidgetReport(bool isMiddleWare = false)
        {
            _config = new TaltaNex();
            if (!isMiddleWare)
            {
                // Reads through a clone of the current database object rather than the shared one.
                var configProvider = new ConfigProvider(Db.CurrentDatabase.Clone());
                _hasCloudConfig = configProvider.Get(_config);
            }
        }

        /// <summary>
        /// Read from the configuration even when the load failed, unlike the name written into the
        /// row.
        /// </summary>
        public override string Name { get { return _config.Store; } }

        public override System.Collections.IList Values {
            get {
                return _values;
            }
        }

        public override Type ValuesType {
            get {
                return typeof(StoreDetailWidgetData);
            }
        }

        /// <summary>
        /// Nets today's closed sales documents: CashierFlow 1 adds CurrencyRate times TotalAmount
        /// and CashierFlow 2 subtracts it. For example, a flow 1 document of 100 at rate 1 and a
        /// flow 2 document of 30 at rate 1 give Sales 70. The WHERE on DocType columns drops
        /// documents with no matching type, and with no matching documents SUM yields a single NULL
        /// row.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            return new ReportQuery
            {
                Sql = @"SELECT 
		                 SUM(CASE
				             WHEN DocType.CashierFlow = 1 THEN CurrencyRate * TotalAmount
				             WHEN DocType.CashierFlow = 2 THEN -1 * CurrencyRate * TotalAmount
				             else 0.000
			             END) AS Sales
	                     FROM documentsbodys
	                     LEFT JOIN xconfigdocumentstypes DocType
		                     ON DocType.Id = documentsbodys.DocumentTypeId
                         WHERE
                             DocType.DocumentType = 0
                             AND DocType.CashierFlow <> 0
                             AND DATE(CloseDate) = DATE(now())"
            };
        }

        /// <summary>
        /// Always produces exactly one row, even for an empty table.
        /// </summary>
        public override System.Collections.IList GetValuesFromDataTable(DataTable data)
        {
            _values = new List<StoreDetailWidgetData>();
            _widgetValues = new List<Dictionary<string, object>>();
            var readValue = new StoreDetailWidgetData();

            if (_hasCloudConfig)
            {
                readValue.name = _config.Store;
                readValue.storeId = _config.StoreId;
            }

            readValue.cashier = 0;

            // Refreshes a separate report on each load; every entry of its Values must be a
            // TotbyTerminalData, or the foreach cast throws.
            var allreport = new TerminalsOnlineIncomeReport();
            allreport.Refresh();
            foreach (TotbyTerminalData terminal in allreport.Values)
            {
                readValue.cashier += terminal.Total;
            }

            // An empty result gives 0, and a NULL Sales, as when no document matched today, skips
            // the assignment and leaves the default 0. The sales lookup finds the Sales alias
            // because DataRow matches column names without regard to case when there is no exact
            // match.
            if (data.Rows.Count == 0)
            {
                readValue.sales = 0;
            }
            else
            {
                var row = data.Rows[0];
                if (!row.IsNull("sales"))
                {
                    readValue.sales = Convert.ToDecimal(row["sales"].ToString());
                }
            }

            // online is set to true on every load; startDate and syncDate are not assigned here
            // and stay at default(DateTime).
            readValue.online = true;

            _values.Add(readValue);

            // These keys must stay equal to those built in SetValues and to the Names used by
            // StoreDetail.ValuesConfiguration.
            var widgetValue = new Dictionary<string, object>();
            widgetValue.Add("name", readValue.name);
            widgetValue.Add("sales", readValue.sales);
            widgetValue.Add("cashier", readValue.cashier);
            widgetValue.Add("startDate", readValue.startDate);
            widgetValue.Add("syncDate", readValue.syncDate);
            widgetValue.Add("online", readValue.online);
            widgetValue.Add("storeId", readValue.storeId);

            _widgetValues.Add(widgetValue);

            return _values;
        }

        /// <summary>
        /// Rebuilds the dictionaries from the given list, so WidgetValues matches Values
        /// afterwards. The cast throws unless the argument is a List&lt;StoreDetailWidgetData&gt;.
        /// </summary>
        public override void SetValues(System.Collections.IList values)
        {
            _values = (List<StoreDetailWidgetData>)values;
            _widgetValues = new List<Dictionary<string, object>>();
            foreach (StoreDetailWidgetData readValue in values)
            {
                var widgetValue = new Dictionary<string, object>();
                widgetValue.Add("name", readValue.name);
                widgetValue.Add("sales", readValue.sales);
                widgetValue.Add("cashier", readValue.cashier);
                widgetValue.Add("startDate", readValue.startDate);
                widgetValue.Add("syncDate", readValue.syncDate);
                widgetValue.Add("online", readValue.online);
                widgetValue.Add("storeId", readValue.storeId);

                _widgetValues.Add(widgetValue);
            }
        }


        public List<Dictionary<string, object>> WidgetValues { get { return _widgetValues; } }

        /// <summary>
        /// Returns UTC on every read, unlike the local time of SaleZoneAreaOnlineReport;
        /// assignments are ignored.
        /// </summary>
        public DateTime SessionDate { get { return DateTime.UtcNow; } set { } }
    }

    /// <summary>
    /// Dashboard widget over a StoreDetailWidgetReport, shown as an iframe widget.
    /// </summary>
    public class StoreDetail : CloudWidgetBase
    {
        private StoreDetailWidgetReport report;

        /// <summary>
        /// Builds its own report; outside middleware mode this reads the store configuration from
        /// the database at construction.
        /// </summary>
        public StoreDetail(bool isMidleWare = false)
        {
            report = new StoreDetailWidgetReport(isMidleWare);
        }

        /// <summary>
        /// Wraps a report created elsewhere, keeping whatever configuration that report loaded.
        /// </summary>
        public StoreDetail(StoreDetailWidgetReport _report)
        {
            report = _report;
        }

        public override ReportBase Report { get { return report; } }

        public override string Name
        {
            get
            {
                // Checks each step because Values is null before the report loads. When the
                // configuration was not loaded, the name key exists with a null value, so this
                // returns null rather than the fallback.
                if (Values != null
                    && Values.Count > 0
                    && Values[0] != null
                    && Values[0].ContainsKey("name"))
                {
                    return (string)Values[0]["name"];
                }

                return "StoreDetail";
            }
        }

        public override WidgetTypeId Type { get { return WidgetTypeId.IframeWidget; } }

        public override IWidgetConfiguration Configuration
        {
            get
            {
                // Returns a new configuration object on every read.
                return new WidgetConfiguration
                {
                    ShowLabel = true,
                    SupportsConfig = false,
                    SupportsRefresh = true
                };
            }
        }

        public override List<Dictionary<string, object>> Values
        {
            get
            {
                // Hands out the report's own list, not a copy.
                return report.WidgetValues;
            }
        }

        public override List<List<IWidgetValueConfiguration>> ValuesConfiguration
        {
            get
            {
                // One group of five columns; online and storeId are in the dictionaries but have
                // no entry here. Each Name must match a dictionary key.
                return new List<List<IWidgetValueConfiguration>>
                {
                    new List<IWidgetValueConfiguration>
                    {
                        new WidgetValueConfiguration
                        {
                            DisplayName = Language.Translate(103),
                            DataType = WidgetValueDataKind.Text,
                            Name = "name",
                            DisplayType = WidgetValueDisplayKind.Simple,
                            ShowEmpty = true,
                        },
                        new WidgetValueConfiguration
                        {
                            DisplayName = Language.Translate(10167),
                            DataType = WidgetValueDataKind.Number,
                            Name = "sales",
                            DisplayType = WidgetValueDisplayKind.Simple,
                            ShowEmpty = true,
                        },
                        new WidgetValueConfiguration
                        {
                            DisplayName = Language.Translate(10169),
                            DataType = WidgetValueDataKind.Number,
                            Name = "cashier",
                            DisplayType = WidgetValueDisplayKind.Simple,
                            ShowEmpty = true,
                        },
                        new WidgetValueConfiguration
                        {
                            DisplayName = Language.Translate(45138),
                            DataType = WidgetValueDataKind.Text,
                            Name = "startDate",
                            DisplayType = WidgetValueDisplayKind.Simple,
                            ShowEmpty = true,
                        },
                        new WidgetValueConfiguration
                        {
                            DisplayName = Language.Translate(45139),
                            DataType = WidgetValueDataKind.Time,
                            Name = "syncDate",
                            DisplayType = WidgetValueDisplayKind.Simple,
                            ShowEmpty = true,
                        }
                    },
                };
            }
        }

    }

    public class StoreDetailFactory : ICloudWidgetFactory
    {
        /// <summary>
        /// The parameterless constructor runs outside middleware mode, so the store configuration
        /// is read before FillWidgetParamValues runs.
        /// </summary>
        public ICloudWidget CreateWidgetData(DashboardWidget widget)
        {
            var ret = new StoreDetail();
            ret.FillWidgetParamValues(widget, isMiddleWare: false);
            return ret;
        }
    }
}

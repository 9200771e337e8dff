/*
 * Shows the lines recorded for one table object of a sale zone area in a table-view widget.
 * SaleZoneAreaDetail wraps a SaleZoneAreaDetailReport, whose query reads tmpdocumentstables rows
 * for the object id in its @saleZoneArea parameter. GetValuesFromDataTable maps each row to a
 * SaleZoneAreaDetailData and a matching dictionary, and the widget's Values reads those
 * dictionaries. SaleZoneAreaDetailFactory creates one widget per dashboard entry and passes the
 * entry to FillWidgetParamValues. The link template on SaleZoneAreaData.Id points at this widget
 * type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
    [ClassTranslation(45133)]
    public class SaleZoneAreaDetail : CloudWidgetBase
    {
        /// <summary>
        /// Each widget has its own report, so Values below reads only this instance's results.
        /// </summary>
        private SaleZoneAreaDetailReport report = new SaleZoneAreaDetailReport();
        
        public override ReportBase Report => report;

        public override string Name => report.Title;

        public override WidgetTypeId Type => WidgetTypeId.TableView;

        public override IWidgetConfiguration Configuration => new WidgetConfiguration
        {
            ShowLabel = true,
            SupportsConfig = false,
            SupportsRefresh = true
        };

        /// <summary>
        /// Empty until GetValuesFromDataTable has run on the report.
        /// </summary>
        public override List<Dictionary<string, object>> Values => report.WidgetValues;
        
        public override List<List<IWidgetValueConfiguration>> ValuesConfiguration
        {
            get
            {
                // A single group. Each Name must equal a SaleZoneAreaDetailData field set in
                // GetValuesFromDataTable. Quantity is a plain Number with no DataFormat; the money
                // columns are Currency in EUR.
                return new List<List<IWidgetValueConfiguration>>()
                {
                    new List<IWidgetValueConfiguration>()
                    {
                        new WidgetValueConfiguration
                        {
                            DisplayName = Language.Translate(4295),
                            DataType = WidgetValueDataKind.Text,
                            Name = "Description",
                            DisplayType = WidgetValueDisplayKind.Big,
                            ShowEmpty = true,
                        },
                        new WidgetValueConfiguration()
                        {
                            DisplayName = Language.Translate(10202),
                            DataType =  WidgetValueDataKind.Currency,
                            DataFormat = "EUR",
                            Name = "Total",
                            DisplayType = WidgetValueDisplayKind.Big,
                            ShowEmpty = true,
                        },
                        new WidgetValueConfiguration()
                        {
                            DisplayName = Language.Translate(32190),
                            DataType =  WidgetValueDataKind.Number,
                            Name = "Quantity",
                            DisplayType = WidgetValueDisplayKind.Big,
                            ShowEmpty = true,
                        },
                        new WidgetValueConfiguration()
                        {
                            DisplayName = Language.Translate(61),
                            DataType =  WidgetValueDataKind.Currency,
                            DataFormat = "EUR",
                            Name = "Price",
                            DisplayType = WidgetValueDisplayKind.Big,
                            ShowEmpty = true,
                        },
                        new WidgetValueConfiguration()
                        {
                            DisplayName = Language.Translate(4162),
                            DataType =  WidgetValueDataKind.Currency,
                            DataFormat = "EUR",
                            Name = "Net",
                            DisplayType = WidgetValueDisplayKind.Big,
                            ShowEmpty = true,
                        },
                        new WidgetValueConfiguration()
                        {
                            DisplayName = Language.Translate(1053),
                            DataType =  WidgetValueDataKind.Currency,
                            DataFormat = "EUR",
                            Name = "Taxes",
                            DisplayType = WidgetValueDisplayKind.Big,
                            ShowEmpty = true,
                        },
                        new WidgetValueConfiguration()
                        {
                            DisplayName = Language.Translate(4287),
                            DataType =  WidgetValueDataKind.Currency,
                            DataFormat = "EUR",
                            Name = "Discount",
                            DisplayType = WidgetValueDisplayKind.Big,
                            ShowEmpty = true,
                        },
                    }
                };
            }
        }
    }

    /// <summary>
    /// Each call returns a new widget with its own report, after passing the dashboard entry to
    /// FillWidgetParamValues.
    /// </summary>
    public class SaleZoneAreaDetailFactory : ICloudWidgetFactory
    {
        public ICloudWidget CreateWidgetData(DashboardWidget widget)
        {
            var retVal = new SaleZoneAreaDetail();
            retVal.FillWidgetParamValues(widget);
            return retVal;
        }
    }

    public class SaleZoneAreaDetailReport : ReportBase, ICloudWidgetDataHolder
    {
        /// <summary>
        /// Typed rows and their dictionary form, kept in the same order; GetValuesFromDataTable
        /// replaces both lists, and SetValues replaces only the first.
        /// </summary>
        private List<SaleZoneAreaDetailData> _values;
        private List<Dictionary<string, object>> _widgetValues;
        
        private ReportParameter<Date> _sessionDate;
        private ReportParameter<int> _saleZoneAreaId;

        public SaleZoneAreaDetailReport()
        {
            _values = new List<SaleZoneAreaDetailData>();
            _widgetValues = new List<Dictionary<string, object>>();
            
            // Named Id, the same name as the SaleZoneAreaData property that links to this widget.
            _saleZoneAreaId = new ReportParameter<int>
            {
                Value = 0,
                ParamHolder = "@saleZoneArea",
                Caption = Language.Translate(4124),
                IsVisibleOnWidget = true,
                Name = "Id"
            };

            var paramGroup = new ReportParameterGroup("SessionDate");

            // The initial value comes from the SessionDate property, which returns the current
            // date and time at construction.
            _sessionDate = new ReportParameter<Date>()
            {
                Value = SessionDate,
                ParamHolder = "@sessiondate",
                Caption = Language.Translate(42896),
                IsVisibleOnWidget = true,
                Name = "sessiondate"
            };

            paramGroup.Parameters = new List<ReportParameter>() {_sessionDate};
            
            ParameterGroups.Add(paramGroup);

            // Groups are added in order: the session date first, then the area id in its own
            // group.
            var tableGroup = new ReportParameterGroup("SalesZone")
            {
                Parameters = new List<ReportParameter>() {_saleZoneAreaId}
            };

            ParameterGroups.Add(tableGroup);
        }

        /// <summary>
        /// Title followed by the area id; for example, the translated caption then 12 when the
        /// parameter holds 12. A null ParamValue leaves only the caption and a trailing space.
        /// </summary>
        public override string Name => $"{Language.Translate(45133)} {_saleZoneAreaId.ParamValue ?? string.Empty}";

        public override IList Values => _values;

        public override Type ValuesType => typeof(SaleZoneAreaDetailData);
        
        /// <summary>
        /// The column aliases are the names GetValuesFromDataTable looks up, so a renamed alias
        /// leaves that field at its default. DataTableName names the result table
        /// tmpdocumentstables.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            return new ReportQuery()
            {
                Sql = "SELECT    ItemDescription as Description,    Quantity,    RetailPrice as Price,    Total,    TotalNetAmount as Net,    TotalTaxAmount as Taxes,    DiscountValue as Discount from tmpdocumentstables where SaleZoneAreaObjectId = @saleZoneArea",
                DataTableName = "tmpdocumentstables"
            };
        }
    
        /// <summary>
        /// Rebuilds both lists. Null or empty input returns the new empty list, so the widget shows
        /// no rows.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            _values = new List<SaleZoneAreaDetailData>();
            _widgetValues = new List<Dictionary<string, object>>();
            
            if (data == null || data.Rows.Count == 0)
            {
                return _values;
            }
        
            foreach (DataRow dr in data.Rows)
            {
                var item = new SaleZoneAreaDetailData();

                // Each field is set only when this check passes; otherwise Description stays null
                // and a number stays 0. Numbers are parsed from their text under the current
                // culture, so non-numeric text throws FormatException.
                if (!dr.IsNullOrNotExists("Description"))
                {
                    item.Description = dr["Description"].ToString();
                }
                
                if (!dr.IsNullOrNotExists("Quantity"))
                {
                    item.Quantity = Convert.ToDecimal(dr["Quantity"].ToString());
                }

                if (!dr.IsNullOrNotExists("Total"))
                {
                    item.Total = Convert.ToDecimal(dr["Total"].ToString());
                }
                
                if (!dr.IsNullOrNotExists("Price"))
                {
                    item.Price = Convert.ToDecimal(dr["Price"].ToString());
                }
                
                if (!dr.IsNullOrNotExists("Net"))
                {
                    item.Net = Convert.ToDecimal(dr["Net"].ToString());
                }
                
                if (!dr.IsNullOrNotExists("Taxes"))
                {
                    item.Taxes = Convert.ToDecimal(dr["Taxes"].ToString());
                }
                
                if (!dr.IsNullOrNotExists("Discount"))
                {
                    item.Discount = Convert.ToDecimal(dr["Discount"].ToString());
                }
                
                // Both lists receive the row at the same index.
                _values.Add(item);
                _widgetValues.Add(item.ToDictionary());
            }

            return _values;
        }
        /// <summary>
        /// values must be a List&lt;SaleZoneAreaDetailData&gt; or the cast throws
        /// InvalidCastException; WidgetValues keeps its earlier content.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<SaleZoneAreaDetailData>)values;
        }

        public List<Dictionary<string, object>> WidgetValues => _widgetValues;

        /// <summary>
        /// Every read returns DateTime.Now including its time part, and assignments are discarded,
        /// so setting this property does not change the report.
        /// </summary>
        public DateTime SessionDate
        {
            get => DateTime.Now; 
            set{}
        }
    }
}

/*
 * Supplies the cloud dashboard layouts and builds widget data from a widget id.
 * RegisterCloudWidgets gives CloudWidgetService one factory per widget type. GetWidget then
 * resolves the id to a DashboardWidget configuration through FindWidget and asks
 * CloudWidgetService for a factory keyed by that configuration's WidgetTypeName, so registration
 * has to run before widgets are requested. The default dashboard depends on the licensed program:
 * restaurant, disco, or a POS layout for anything else. Each layout is built once per service
 * instance and then cached in a field. GetDashboards adds that default in front of the stored
 * dashboards only when none of them has OwnerId 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Utils.Localization;
using RalnoRa.Framework.Services;
using RalnoRa.Data;
using RalnoRa.Utils;
using RalnoRa.GC.Reports.Model;
using RalnoRa.License;

namespace RalnoRa.GC.Widgets
{
	/// <summary>
	/// Each instance keeps its own dashboard provider, its own mandatory widget list and its own
	/// cached default layouts, so two instances never share those objects.
	/// </summary>
	public class CloudDashboardService : ICloudDashboardService
	{
		/// <summary>
		/// Fixed ids of the mandatory widgets. FindWidget compares a requested id against these
		/// with exact string equality before it looks at the default layout or the stored
		/// configuration.
		/// </summary>
		const string MONTH_DAILY_SALES_WIDGET_ID = "1827DDD8-88A9-4F07-83A2-9CFCCE2C2D83";
		const string STORE_DETAIL_WIDGET_ID = "1FAC5F64-1C94-45E8-9740-9E401D2A15A6";
		const string BAR_CARD_RESUME_WIDGET_ID = "B6667547-6A6E-48A8-89D0-0E783D02A673";
		const string BAR_TRANSACTIONS_WIDGET_ID = "CCC52EE0-41B9-4477-B643-829F40C02981";
		const string DOCUMENTS_SERIES_WIDGET_ID = "C7670D5F-0D7D-44A2-8CBE-A737C994EC2B";

		/// <summary>
		/// Created with the result of Db.CurrentDatabase.Clone() when the service instance is
		/// constructed. GetDashboards reads the stored dashboards through it.
		/// </summary>
		CloudDashboardProvider _cloudDashboardProvider = new CloudDashboardProvider(Db.CurrentDatabase.Clone());

		/// <summary>
		/// FindWidget checks these widgets first. Each has a 1x1 layout at position (0, 0). None of
		/// their ids appears in the three default layouts, so they are found only by id and are
		/// never placed on a default dashboard.
		/// </summary>
		List<DashboardWidget> _mandatoryWidgets = new List<DashboardWidget>()
		{
			//Pos mensual
			new DashboardWidget()
			{
				Id = MONTH_DAILY_SALES_WIDGET_ID,
				WidgetTypeName = typeof(MonthDailySales).Name,
				Layout = new WidgetLayout()
				{
					Colspan = 1,
					Rowspan = 1,
					Position = new WidgetPosition(0, 0)
				}
			},
			// Detalle de tienda
			new DashboardWidget()
			{
				Id = STORE_DETAIL_WIDGET_ID,
				WidgetTypeName = typeof(StoreDetail).Name,
				Layout = new WidgetLayout()
				{
					Colspan = 1,
					Rowspan = 1,
					Position = new WidgetPosition(0, 0)
				}
			},
			// Saldo activo
			new DashboardWidget()
			{
				Id = BAR_CARD_RESUME_WIDGET_ID,
				WidgetTypeName = typeof(BarCardResume).Name,
				Layout = new WidgetLayout()
				{
					Colspan = 1,
					Rowspan = 1,
					Position = new WidgetPosition(0, 0)
				}
			},
			// Transacciones de bar
			new DashboardWidget()
			{
				Id = BAR_TRANSACTIONS_WIDGET_ID,
				WidgetTypeName = typeof(BarTransactions).Name,
				Layout = new WidgetLayout()
				{
					Colspan = 1,
					Rowspan = 1,
					Position = new WidgetPosition(0, 0)
				}
			},
			// Series de venta
			new DashboardWidget()
			{
				Id = DOCUMENTS_SERIES_WIDGET_ID,
				WidgetTypeName = typeof(DocumentSeries).Name,
				Layout = new WidgetLayout()
				{
					Colspan = 1,
					Rowspan = 1,
					Position = new WidgetPosition(0, 0)
				}
			}
		};
		/// <summary>
		/// Returns the field's own list instance, so a caller that adds or removes items changes
		/// what FindWidget can find.
		/// </summary>
		public List<DashboardWidget> MandatoryWidgets { get { return _mandatoryWidgets; } }

		/// <summary>
		/// Lazily built default layouts, one per program type. GetDefaultDashboard checks the
		/// license program on every call, so a change of program switches which cache is read and
		/// never rebuilds one that already exists.
		/// </summary>
		private CloudDashboard _defaultPosDashboard;
		private CloudDashboard _defaultDiscoDashboard;
		private CloudDashboard _defaultRestDashboard;

		/// <summary>
		/// GetWidget later asks CloudWidgetService for a factory by the string in WidgetTypeName,
		/// which the layouts here set from typeof(...).Name. When no factory comes back, GetWidget
		/// returns null.
		/// </summary>
		public static void RegisterCloudWidgets()
		{
			CloudWidgetService.Register<DynamicWidgetTable>(new DynamicWidgetTableFactory());
			CloudWidgetService.Register<DynamicWidgetChart>(new DynamicWidgetChartFactory());
			CloudWidgetService.Register<DynamicWidgetDynamicTable>(new DynamicWidgetDynamicTableFactory());
			CloudWidgetService.Register<DynamicWidgetDynamicChart>(new DynamicWidgetDynamicChartFactory());
			CloudWidgetService.Register<DaySalesResume>(new DaySalesResumeFactory());
			CloudWidgetService.Register<DayTerminalSales>(new DayTerminalSalesFactory());
			CloudWidgetService.Register<PaymentsByTerminal>(new PaymentsByTerminalFactory());
			CloudWidgetService.Register<MonthDailySales>(new MonthDailySalesFactory());
			CloudWidgetService.Register<DaySalesmanTransaction>(new DaySalesmanTransactionFactory());
			CloudWidgetService.Register<MonthAnalysis>(new MonthAnalysisFactory());
			CloudWidgetService.Register<RestTablesResume>(new RestTablesResumeFactory());
			CloudWidgetService.Register<MonthResume>(new MonthResumeFactory());
			CloudWidgetService.Register<SaleZoneAreaOnline>(new SaleZoneAreaOnlineFactory());
			CloudWidgetService.Register<SaleZoneAreaDetail>(new SaleZoneAreaDetailFactory());
			CloudWidgetService.Register<StoreDetail>(new StoreDetailFactory());
			CloudWidgetService.Register<BarCardResume>(new BarCardResumeFactory());
			CloudWidgetService.Register<BarTransactions>(new BarTransactionsFactory());
			CloudWidgetService.Register<DocumentSeries>(new DocumentSeriesFactory());
			CloudWidgetService.Register<RalnoRa.GC.Reports.Model.BarsOnlineIncome>(new RalnoRa.GC.Reports.Model.BarsOnlineIncomeFactory());
			CloudWidgetService.Register<RalnoRa.GC.Reports.Model.TerminalsOnlineIncome>(new RalnoRa.GC.Reports.Model.TerminalsOnlineIncomeFactory());
            CloudWidgetService.Register<RalnoRa.GC.Reports.Model.CardOnlineStatus>(new RalnoRa.GC.Reports.Model.CardOnlineStatusFactory());
			CloudWidgetService.Register<RalnoRa.GC.Reports.Model.CardOnlineStatusChart>(new RalnoRa.GC.Reports.Model.CardOnlineStatusChartFactory());
			CloudWidgetService.Register<RalnoRa.GC.Reports.Model.BarsOnlineIncomeChart>(new RalnoRa.GC.Reports.Model.BarsOnlineIncomeChartFactory());
            CloudWidgetService.Register<RalnoRa.GC.Reports.Model.SeriesOnlineIncome>(new RalnoRa.GC.Reports.Model.SeriesOnlineIncomeFactory());
        }

        /// <summary>
        /// RESTAURANT and DISCO each have their own layout. Every other value of
        /// XDLicence.XDProgram falls back to the POS layout.
        /// </summary>
        private CloudDashboard GetDefaultDashboard()
		{
			switch (XDLicence.XDProgram)
			{
				case XDProg.RESTAURANT:
					return GetDefaultRestDashboard();					
				case XDProg.DISCO:
					return GetDefaultDiscoDashboard();
				default:
					return GetDefaultPosDashboard();
			}
		}

		/// <summary>
		/// Disco layout with nine widgets on three columns. It reuses the DaySalesResume,
		/// MonthResume and MonthAnalysis ids from the other layouts, so those ids resolve to the
		/// same widget types whichever program is licensed, only at different positions.
		/// </summary>
		private CloudDashboard GetDefaultDiscoDashboard()
		{
			
			// The layout is built only on the first call, and later calls return the same
			// instance. Changes made to the returned object therefore last for the lifetime of
			// this service.
			if(_defaultDiscoDashboard == null)
			{
				var dashboard = new CloudDashboard();
                dashboard.Columns = 3;
                // All three layouts share this Id. That is consistent with GetCloudDashboard
                // returning the default layout whatever id it is asked for.
                dashboard.Id = "defaultDashboard";
				// Language.Translate is called with a fixed numeric key only while the layout is
				// being built. The cached dashboard keeps that first translated name.
				dashboard.Name = Language.Translate(45105);
				dashboard.Widgets = new List<DashboardWidget>() {
					new DashboardWidget()
					{
						// FindWidget uses FirstOrDefault, so if an id were repeated within a
						// layout, the later widget's configuration would never be found.
						Id = "DCE7171F-F961-48CB-A37D-D73DB5ECC213",
						WidgetTypeName = typeof(RalnoRa.GC.Reports.Model.BarsOnlineIncome).Name,
						Layout = new WidgetLayout()
						{
							Colspan = 1,
							Rowspan = 1,
							Position = new WidgetPosition(1, 1)
						}
					},
					new DashboardWidget()
					{
						Id = "DCE7171F-F961-48CB-A37D-D73DB5ECC214",
						WidgetTypeName = typeof(RalnoRa.GC.Reports.Model.TerminalsOnlineIncome).Name,
						Layout = new WidgetLayout()
						{
							Colspan = 1,
							Rowspan = 1,
							Position = new WidgetPosition(1, 2)
						}
					},
					new DashboardWidget()
					{
						Id = "DCE7171F-F961-48CB-A37D-D73DB5ECC215",
						WidgetTypeName = typeof(RalnoRa.GC.Reports.Model.CardOnlineStatus).Name,
						Layout = new WidgetLayout()
						{
							Colspan = 1,
							Rowspan = 1,
							Position = new WidgetPosition(1, 3)
						}
					},
					new DashboardWidget()
					{
						Id = "DCE7171F-F961-48CB-A37D-D73DB5ECC216",
						WidgetTypeName = typeof(RalnoRa.GC.Reports.Model.CardOnlineStatusChart).Name,
						Layout = new WidgetLayout()
						{
							Colspan = 1,
							Rowspan = 1,
							Position = new WidgetPosition(2, 1)
						}
					},
					new DashboardWidget()
					{
						Id = "DCE7171F-F961-48CB-A37D-D73DB5ECC217",
						WidgetTypeName = typeof(RalnoRa.GC.Reports.Model.BarsOnlineIncomeChart).Name,
						Layout = new WidgetLayout()
						{
							Colspan = 1,
							Rowspan = 1,
							Position = new WidgetPosition(2, 2)
						}
					},
					new DashboardWidget()
					{
						Id = "DCE7171F-F961-48CB-A37D-D73DB5ECC218",
						WidgetTypeName = typeof(RalnoRa.GC.Reports.Model.SeriesOnlineIncome).Name,
						Layout = new WidgetLayout()
						{
							Colspan = 1,
							Rowspan = 1,
							Position = new WidgetPosition(2, 3)
						}
					},
					// Potencial de venta medio mes
					new DashboardWidget()
					{
						Id = "DCE7171F-F961-48CB-A37D-D73DB5ECC212",
						WidgetTypeName = typeof(DaySalesResume).Name,
						Layout = new WidgetLayout()
						{
							Colspan = 1,
							Rowspan = 1,
							Position = new WidgetPosition(3, 1)
						}
					},
					// Informe resumen actual
					new DashboardWidget()
					{
						Id = "F9CF2641-2644-4453-A4D4-30EF2D7FAA34",
						WidgetTypeName = typeof(MonthResume).Name,
						Layout = new WidgetLayout()
						{
							Colspan = 1,
							Rowspan = 1,
							Position = new WidgetPosition(3, 2)
						}
					},
					// Ventas diarias
					new DashboardWidget()
					{
						Id = "B591926B-195A-45B9-91EF-793822494A35",
						WidgetTypeName = typeof(MonthAnalysis).Name,
						Layout = new WidgetLayout()
						{
							Colspan = 2,
							Rowspan = 1,
							Position = new WidgetPosition(4, 1)
						}
					}
				};

				// The cache is filled only after the widget list is complete, so a partly built
				// dashboard is never stored.
				_defaultDiscoDashboard = dashboard;
			}

			return _defaultDiscoDashboard;
		}

		/// <summary>
		/// The restaurant layout is the POS layout plus RestTablesResume in the third column of row
		/// 3, next to the two-column MonthAnalysis widget.
		/// </summary>
		private CloudDashboard GetDefaultRestDashboard()
		{
			if(_defaultRestDashboard == null)
			{
				var dashboard = new CloudDashboard();
                dashboard.Columns = 3;
                dashboard.Id = "defaultDashboard";
				dashboard.Name = Language.Translate(45105);
				dashboard.Widgets = new List<DashboardWidget>() {
					// Potencial de venta medio mes
					new DashboardWidget()
					{
						Id = "DCE7171F-F961-48CB-A37D-D73DB5ECC212",
						WidgetTypeName = typeof(DaySalesResume).Name,
						Layout = new WidgetLayout()
						{
							Colspan = 1,
							Rowspan = 1,
							Position = new WidgetPosition(1, 1)
						}
					},
					// Ventas del día por terminal
					new DashboardWidget()
					{
						Id = "C7C5AA4A-BE0C-436C-A575-350835C165A8",
						WidgetTypeName = typeof(DayTerminalSales).Name,
						Layout = new WidgetLayout()
						{
							Colspan = 1,
							Rowspan = 1,
							Position = new WidgetPosition(1, 2)
						}
					},
					// Pagos por terminal
					new DashboardWidget()
					{
						Id = "D6942425-0DED-4ADE-BCC4-CE78E6276AFA",
						WidgetTypeName = typeof(PaymentsByTerminal).Name,
						Layout = new WidgetLayout()
						{
							Colspan = 1,
							Rowspan = 1,
							Position = new WidgetPosition(1, 3)
						}
					},
					// Persona más vendedor
					new DashboardWidget()
					{
						Id = "C3FAB44C-C409-4344-9A04-7C2C32E50409",
						WidgetTypeName = typeof(DaySalesmanTransaction).Name,
						Layout = new WidgetLayout()
						{
							Colspan = 1,
							Rowspan = 1,
							Position = new WidgetPosition(2, 1)
						}
					},
					// Informe resumen actual
					new DashboardWidget()
					{
						Id = "F9CF2641-2644-4453-A4D4-30EF2D7FAA34",
						WidgetTypeName = typeof(MonthResume).Name,
						Layout = new WidgetLayout()
						{
							Colspan = 1,
							Rowspan = 1,
							Position = new WidgetPosition(2, 2)
						}
					},
					// Ventas diarias
					new DashboardWidget()
					{
						Id = "B591926B-195A-45B9-91EF-793822494A35",
						WidgetTypeName = typeof(MonthAnalysis).Name,
						Layout = new WidgetLayout()
						{
							Colspan = 2,
							Rowspan = 1,
							Position = new WidgetPosition(3, 1)
						}
					},
					// Desocupacón de mesas
					new DashboardWidget()
					{
						Id = "36876AC8-40E6-4607-BB00-C2846BD0AA12",
						WidgetTypeName = typeof(RestTablesResume).Name,
						Layout = new WidgetLayout()
						{
							Colspan = 1,
							Rowspan = 1,
							Position = new WidgetPosition(3, 3)
						}
					}
				};
				_defaultRestDashboard = dashboard;
			}

			return _defaultRestDashboard;
		}

		/// <summary>
		/// POS layout with six widgets. It is used for every licensed program other than RESTAURANT
		/// and DISCO. Its last widget spans two of the three columns.
		/// </summary>
		private CloudDashboard GetDefaultPosDashboard()
		{
			if(_defaultPosDashboard == null)
			{
				var dashboard = new CloudDashboard();
                dashboard.Columns = 3;
                dashboard.Id = "defaultDashboard";
				dashboard.Name = Language.Translate(45105);
				dashboard.Widgets = new List<DashboardWidget>() {
					// Potencial de venta medio mes
					new DashboardWidget()
					{
						Id = "DCE7171F-F961-48CB-A37D-D73DB5ECC212",
						WidgetTypeName = typeof(DaySalesResume).Name,
						Layout = new WidgetLayout()
						{
							Colspan = 1,
							Rowspan = 1,
							Position = new WidgetPosition(1, 1)
						}
					},
					// Ventas del día por terminal
					new DashboardWidget()
					{
						Id = "C7C5AA4A-BE0C-436C-A575-350835C165A8",
						WidgetTypeName = typeof(DayTerminalSales).Name,
						Layout = new WidgetLayout()
						{
							Colspan = 1,
							Rowspan = 1,
							Position = new WidgetPosition(1, 2)
						}
					},
					// Pagos por terminal
					new DashboardWidget()
					{
						Id = "D6942425-0DED-4ADE-BCC4-CE78E6276AFA",
						WidgetTypeName = typeof(PaymentsByTerminal).Name,
						Layout = new WidgetLayout()
						{
							Colspan = 1,
							Rowspan = 1,
							Position = new WidgetPosition(1, 3)
						}
					},
					// Persona más vendedor
					new DashboardWidget()
					{
						Id = "C3FAB44C-C409-4344-9A04-7C2C32E50409",
						WidgetTypeName = typeof(DaySalesmanTransaction).Name,
						Layout = new WidgetLayout()
						{
							Colspan = 1,
							Rowspan = 1,
							Position = new WidgetPosition(2, 1)
						}
					},
					// Informe resumen actual
					new DashboardWidget()
					{
						Id = "F9CF2641-2644-4453-A4D4-30EF2D7FAA34",
						WidgetTypeName = typeof(MonthResume).Name,
						Layout = new WidgetLayout()
						{
							Colspan = 1,
							Rowspan = 1,
							Position = new WidgetPosition(2, 2)
						}
					},
					// Ventas diarias
					new DashboardWidget()
					{
						Id = "B591926B-195A-45B9-91EF-793822494A35",
						WidgetTypeName = typeof(MonthAnalysis).Name,
						Layout = new WidgetLayout()
						{
							Colspan = 2,
							Rowspan = 1,
							Position = new WidgetPosition(3, 1)
						}
					}
				};
				_defaultPosDashboard = dashboard;
			}

			return _defaultPosDashboard;
		}

		/// <summary>
		/// FindWidget runs first. If it finds no configuration, the id itself is used as the
		/// factory key and the widget is built with a null configuration. The result is null when
		/// no factory answers the key that was tried.
		/// </summary>
		public ICloudWidget GetWidget(string id)
		{
			ICloudWidget cloudWidget = null;
			ICloudWidgetFactory factory;
			DashboardWidget widgetConfig = FindWidget(id);
			// Si no está en la lista es un widget genérico
			if (widgetConfig == null)
			{
				// Generic widget: the id doubles as the registered type key. Example: an id that
				// matches no configuration but matches a registered type name still yields that
				// widget, built with no configuration.
				factory = CloudWidgetService.GetService(id);
				if (factory != null)
				{
					cloudWidget = factory.CreateWidgetData(null);
				}
			}
			else
			{
				// A configured widget is built by the factory for its WidgetTypeName, and the
				// configuration is passed along so the factory can read its parameters.
				factory = CloudWidgetService.GetService(widgetConfig.WidgetTypeName);
				if (factory != null)
				{
					cloudWidget = factory.CreateWidgetData(widgetConfig);
				}
			}
			return cloudWidget;
		}

		/// <summary>
		/// Both overloads ignore their argument and return the licensed program's default layout,
		/// so no user or dashboard id selects anything different.
		/// </summary>
		public CloudDashboard GetCloudDashboard(int userId)
		{
			return this.GetDefaultDashboard();
		}

		public CloudDashboard GetCloudDashboard(string dashboardId)
		{
			return this.GetDefaultDashboard();
		}

		/// <summary>
		/// Example: stored [A owner 5, B owner 0] returns [A, B]; stored [A owner 5] returns
		/// [default, A]; an empty store returns [default]. Stored dashboards keep the order in
		/// which GetAll returns them.
		/// </summary>
		public List<CloudDashboard> GetDashboards()
		{
            List<CloudDashboard> dashboards = new List<CloudDashboard>();
            var alldDashboards = _cloudDashboardProvider.GetAll();
            // A stored dashboard with OwnerId 0 counts as the default and takes the place of the
            // built-in layout.
            var defaultDashboard = alldDashboards.FirstOrDefault(x => x.OwnerId == 0);
			if(defaultDashboard == null)
			{
				dashboards.Add(this.GetDefaultDashboard());
			}
			alldDashboards.ForEach(x => 
			{
				dashboards.Add(x);
			});

            return dashboards;
		}

		#region Private
		// Si no esta, busca en la configuración
		DashboardWidget FindWidget(string id)
		{
			// Search order is the mandatory widgets, then the current default layout, then the
			// stored configuration. Only the last step creates a new object.
			DashboardWidget widget = MandatoryWidgets.FirstOrDefault(x => x.Id == id);
			if(widget == null)
			{
				widget = GetDefaultDashboard().Widgets.FirstOrDefault(x => x.Id == id);
			}
            if(widget != null)
            {
                return widget;
            }
			// A blank widget holding only the id goes to ConfigProvider.Get, and the same object
			// is returned when Get reports true. On false the method returns null, which makes
			// GetWidget treat the id as a generic widget type.
			widget = new DashboardWidget() { Id = id };
			ConfigProvider provider = new ConfigProvider();
            if(provider.Get(widget))
            {
                return widget;
            }
            return null;
        }
		#endregion
	}
}

/*
 * Adapts a report into a table widget. The constructor creates the report from its type and turns
 * each distinct report parameter into a widget parameter configuration, which also decides whether
 * the widget supports configuration. ValuesConfiguration builds one descriptor per visible report
 * column and, as a side effect, fills two maps: code-to-text lookups for columns whose data
 * template names a known list, and the columns that need amount-with-currency formatting. Values
 * walks the report rows, reads every property by reflection, swaps codes for text through those
 * maps and formats currency amounts. Values runs ValuesConfiguration itself when the code map is
 * null or empty, and clears that map when it finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
	[ClassTranslation(40517)]
	public class DynamicWidgetTable : CloudWidgetBase
	{
		readonly DynamicWidgetTableReport _widgetReport = new DynamicWidgetTableReport();
		private string _name;
		private ReportBase _report;
		/// <summary>
		/// Per column name, maps a raw cell value to its display text; GenerateValueConfiguration
		/// fills it, and Values reads it and then sets it to null.
		/// </summary>
		private Dictionary<string, Dictionary<object, string>> _columnsConfig;
		/// <summary>
		/// Columns whose CellTemplate is the amount-with-currency template, keyed by field name, so
		/// Values knows which cells to format.
		/// </summary>
		private Dictionary<string, Column> _cellConfig;
		/// <summary>
		/// True when at least one report parameter has AllowConfig set; it is OR-ed together during
		/// construction.
		/// </summary>
		private bool _supportsConfig;

		public DynamicWidgetTable(Type reportType, string name)
		{
			_name = name;
			// The as cast leaves _report null when the created object is not a ReportBase; Name
			// checks for that case.
			_report = DynamicInitializer.NewInstance(reportType, false) as ReportBase;
			// Must run after _report is assigned, because AddParametersConfigurations reads the
			// _report field rather than its argument.
			AddParametersConfigurations(_report);
		}

		public override ReportBase Report { get { return _report; } }

		public override String Name
		{
			get
			{
				// Fallback order: the explicit name, then translation 40517 (the same id as the
				// class attribute) when there is no report, then the report's title.
				if (!string.IsNullOrEmpty(_name))
				{
					return _name;
				}
				if (_report == null)
				{
					return Language.Translate(40517);
				}
				return _report.Title;
			}
		}
		public override WidgetTypeId Type { get { return WidgetTypeId.SimpleTable; } }
		public override IWidgetConfiguration Configuration
		{
			get
			{
				// A new object is built on every get; SupportsConfig reflects the parameters found
				// at construction.
				return new WidgetConfiguration
				{
					ShowLabel = true,
					SupportsConfig = this._supportsConfig,
					SupportsRefresh = true
				};
			}
		}

		/// <summary>
		/// Gets the list of diplaying values.
		/// </summary>
		public override List<Dictionary<String, Object>> Values
		{
			get
			{
				// The discard reads ValuesConfiguration only for its side effect of rebuilding
				// _columnsConfig and _cellConfig; without it the lookups below would meet a null
				// map after the first call, since the map is cleared at the end.
				if (_columnsConfig == null || _columnsConfig.Count == 0)
					_ = ValuesConfiguration;
				List<Dictionary<String, Object>> valuesRet = new List<Dictionary<String, Object>>();
				foreach (object item in _report.Values)
				{
					var dictValues = new Dictionary<String, Object>();
					// Every public property of ValuesType becomes a key in the row, including
					// properties whose columns are hidden; those keep their raw values because no
					// maps are built for them.
					foreach (var rProperty in _report.ValuesType.GetProperties())
					{
						object value =  item.GetPropertyValue(rProperty.Name);
						// A value is replaced only when its column has a map that holds that exact
						// key; the keys are boxed objects, so the boxed types must match (a boxed
						// int 3 does not equal a boxed long 3).
						if (value != null && this._columnsConfig.ContainsKey(rProperty.Name) && this._columnsConfig[rProperty.Name].ContainsKey(value))
							value = this._columnsConfig[rProperty.Name][value];
						if (this._cellConfig.ContainsKey(rProperty.Name))
						{
							Column column = this._cellConfig[rProperty.Name];
							// Amount-with-currency cells end up as formatted strings, replacing
							// any value taken from the code map.
							if (column.CellTemplate == "cell_amount_w_currencyField")
							{
								var parameter = (AmountWithCurrencyFieldCellTemplateAttribute)column.CellTemplateParameters;
								value = AmountWithCurrencyFieldToCellConverter(item, parameter, value);
							}
						}
						dictValues.Add(rProperty.Name, value);
					}
					valuesRet.Add(dictValues);
				}
				// Clearing the map makes the next Values read rebuild both maps from the current
				// global lists.
				this._columnsConfig = null;
				return valuesRet;
			}
		}
		public override List<List<IWidgetValueConfiguration>> ValuesConfiguration
		{
			get
			{
				// Both maps are recreated before GenerateValueConfiguration refills them with Add,
				// so entries from an earlier build cannot collide with new ones.
				_columnsConfig = new Dictionary<string, Dictionary<object, string>>();
				_cellConfig = new Dictionary<string, Column>();
				var confValue = new List<List<IWidgetValueConfiguration>>();
				List<IWidgetValueConfiguration> confValuesColumns = new List<IWidgetValueConfiguration>();
				foreach (var item in _report.Columns.Where(c => c.Visible))
				{
					confValuesColumns.Add(GenerateValueConfiguration(item));
				}

				// The descriptors are returned as a single row inside the outer list.
				confValue.Add(confValuesColumns);
				return confValue;
			}
		}

		/// <summary>
		/// Gathers parameters from all groups; a name that appears in several groups yields one
		/// configuration, taken from its first occurrence.
		/// </summary>
		private void AddParametersConfigurations(ReportBase report)
		{
			HashSet<string> addedParameters = new HashSet<string>();
			if (this._report.HasParameters())
			{
				IEnumerable<ReportParameter> allParamaters = this._report.ParameterGroups.SelectMany(pg => pg.Parameters);

				foreach (var parameter in allParamaters)
				{
					// OR-ed before the duplicate check, so AllowConfig on a repeated parameter
					// still counts.
					this._supportsConfig |= parameter.AllowConfig;
					if (!addedParameters.Contains(parameter.Name))
					{
						addedParameters.Add(parameter.Name);
						var parameterConfig = this.GetParameterConfiguration(parameter);
						ParametersConfiguration.Add(parameterConfig);
					}
				}
			}
		}

		/// <summary>
		/// A parameter is shown only if it is visible and its view type is not Hidden; options are
		/// filled only for the combo box, multiple choice and autocomplete view types, and other
		/// types leave Options unset.
		/// </summary>
		private WidgetParameterConfiguration GetParameterConfiguration(ReportParameter parameter)
		{
			var configuration = new WidgetParameterConfiguration
			{
				Name = parameter.Name,
				DataType = this.GetParameterDataType(parameter.ParameterType),
				DisplayName = parameter.Description,
				IsEnabled = parameter.IsEnabled,
				IsVisible = parameter.IsVisible && parameter.ViewType != ReportParameter.ParameterViewType.Hidden,
				IsReadonly = parameter.IsReadOnly
			};
			switch (parameter.ViewType)
			{
				case ReportParameter.ParameterViewType.ComboBox:
					configuration.OptionsKind = WidgetParameterConfigurationOptionsKind.ComboBox;
					configuration.Options = this.GetParameterOptions(parameter);
					break;
				case ReportParameter.ParameterViewType.MultiChoiceComboBox:
					configuration.OptionsKind = WidgetParameterConfigurationOptionsKind.MultipleChoice;
					configuration.Options = this.GetParameterOptions(parameter);
					break;
				case ReportParameter.ParameterViewType.AutoComplete:
					configuration.OptionsKind = WidgetParameterConfigurationOptionsKind.AutoComplete;
					configuration.Options = this.GetParameterOptions(parameter);
					break;
			}
			return configuration;
		}

		/// <summary>
		/// Reads options by reflection: only when the parameter's runtime type is generic and
		/// accepts ReportParameterList&lt;T&gt; built from its first type argument. Each item of
		/// ValueList gives a Key and a Value, both converted with ToString. Any other parameter
		/// gets an empty dictionary, and two items whose Key text repeats make Add throw.
		/// </summary>
		private Dictionary<string, string> GetParameterOptions(ReportParameter parameter)
		{
			var options = new Dictionary<string, string>();
			var parameterType = parameter.GetType();
			if (parameterType.IsGenericType)
			{
				var parameterGenericType = parameterType.GetGenericArguments().FirstOrDefault();
				if (parameterGenericType != null)
				{
					var reportListType = typeof(ReportParameterList<>).MakeGenericType(parameterGenericType);
					if (parameterType.IsAssignableFrom(reportListType))
					{
						if (parameterType.GetProperty("ValueList").GetValue(parameter) is System.Collections.IEnumerable enumerableList)
						{
							foreach (var value in enumerableList)
							{
								options.Add(value.GetPropertyValue("Key").ToString(), value.GetPropertyValue("Value").ToString());
							}
						}
					}
				}
			}
			return options;
		}

		/// <summary>
		/// Checks run in order: DateTime, Date, TimeSpan, then any type IsNumeric accepts (reported
		/// as Int), and String for everything else; every branch assigns, so Undefined is never
		/// returned.
		/// </summary>
		private WidgetValueDataKind GetParameterDataType(Type type)
		{
			WidgetValueDataKind widgetDataType = WidgetValueDataKind.Undefined;
			if (type == typeof(DateTime))
			{
				widgetDataType = WidgetValueDataKind.DateTime;
			}
			else if (type == typeof(Date))
			{
				widgetDataType = WidgetValueDataKind.Date;
			}
			else if (type == typeof(TimeSpan))
			{
				widgetDataType = WidgetValueDataKind.Time;
			}
			else if (type.IsNumeric())
			{
				widgetDataType = WidgetValueDataKind.Int;
			}
			else
			{
				widgetDataType = WidgetValueDataKind.String;
			}
			return widgetDataType;
		}

		/// <summary>
		/// Starts from defaults, then applies the first matching rule: the amount-with-currency
		/// template, the entity-link template, no data template, and finally the data template
		/// switch.
		/// </summary>
		private WidgetValueConfiguration GenerateValueConfiguration(Column item)
		{
			WidgetValueConfiguration configValues = new WidgetValueConfiguration();
			configValues.DataFormat = string.Empty;
			configValues.DisplayName = item.FieldCaption;
			configValues.DisplayType = WidgetValueDisplayKind.Text;
			configValues.Name = item.FieldName;
			configValues.ShowEmpty = false;
			configValues.Sortable = false;

			if (item.CellTemplate == "cell_amount_w_currencyField")
			{
				// Registers the column for formatting in Values and returns without setting
				// DataType.
				this._cellConfig.Add(item.FieldName, item);
				return configValues;
			}
			else if (item.CellTemplate == "cell_entityLink")
			{
				var cellTemplateParameter = item.CellTemplateParameters as EntityLinkCellTemplateAttribute;
				var entityLinkParameter = cellTemplateParameter.Parameters as EntityLinkParameters;
				Type entityLinkType = entityLinkParameter.EntityLinkType;
				// Only a link type whose direct base class is CloudWidgetBase gets a Link; types
				// derived further down do not.
				if (entityLinkType.BaseType == typeof(CloudWidgetBase))
				{
					configValues.Link = entityLinkType.Name;
				}
				return configValues;
			}

			// With no data template, DateTime columns are shown as Date and all other columns as
			// String.
			if (item.CellTemplateAttribute == null || item.CellTemplateAttribute.DataTemplate == null)
			{

				if (item.PropertyType == typeof(DateTime))
				{
					configValues.DataType = WidgetValueDataKind.Date;
				}
				else
				{
					configValues.DataType = WidgetValueDataKind.String;
				}
				return configValues;
			}

			switch (item.CellTemplateAttribute.DataTemplate)
			{
				case "cell_amount":
					{
						configValues.DataType = WidgetValueDataKind.Amount;
						break;
					}
				case "cell_quantity":
				case "cell_decimalToInt":
					{
						configValues.DataType = WidgetValueDataKind.Int;
						break;
					}
				case "cell_percentage":
				case "cell_tax":
				case "cell_percentage_completed":
					{
						configValues.DataType = WidgetValueDataKind.Percentage;
						break;
					}
				case "cell_int_to_bool":
					{
						configValues.DataType = WidgetValueDataKind.Boolean;
						break;
					}
				case "cell_dateTime":
					{
						configValues.DataType = WidgetValueDataKind.DateTime;
						break;
					}
				case "cell_dateTime2":
					{
						configValues.DataType = WidgetValueDataKind.Time;
						break;
					}
				case "cell_countries":
					{
						configValues.DataType = WidgetValueDataKind.String;
						// Each list template adds a code-to-text map under the column name; Add
						// throws if two visible columns with list templates share a FieldName.
						this._columnsConfig.Add(configValues.Name, Localization.GetISO31661Alpha2().ToDictionary(x => (object)x.Key, y => y.Value));
						break;
					}
				case "cell_paymentTypes":
					{
						configValues.DataType = WidgetValueDataKind.String;
						this._columnsConfig.Add(configValues.Name, GlobalVars.GlobalListPaymentType.ToDictionary(x => (object)x.Id, y => y.Description));
						break;
					}
				case "cell_paymentModes":
					{
						configValues.DataType = WidgetValueDataKind.String;
						this._columnsConfig.Add(configValues.Name, GlobalVars.GlobalListPaymentMode.ToDictionary(x => (object)x.Id, y => y.Description));
						break;
					}
				case "cell_salesmans":
					{
						configValues.DataType = WidgetValueDataKind.String;
						this._columnsConfig.Add(configValues.Name, GlobalVars.GlobalListEmployee.ToDictionary(x => (object)x.Id, y => y.Name));
						break;
					}
				case "cell_documentsSeries":
					{
						configValues.DataType = WidgetValueDataKind.String;
						this._columnsConfig.Add(configValues.Name, GlobalVars.GlobalListXConfigDocumentsSeries.ToDictionary(x => (Object)x.Id, y => y.Description));
						break;
					}
				case "cell_documentsTypes":
					{
						configValues.DataType = WidgetValueDataKind.String;
						this._columnsConfig.Add(configValues.Name, GlobalVars.GlobalListXConfigDocumentsTypes.ToDictionary(x => (Object)x.Id, y => y.Description));
						break;
					}
				case "cell_regions":
					{
						configValues.DataType = WidgetValueDataKind.String;
						this._columnsConfig.Add(configValues.Name, GlobalVars.GlobalListRegions.ToDictionary(x => (Object)x.Id, y => y.Description));
						break;
					}
				case "cell_barcodeType":
					{
						configValues.DataType = WidgetValueDataKind.String;
						this._columnsConfig.Add(configValues.Name, GlobalVars.GlobalListItemBarcodeTypeBE.ToDictionary(x => (Object)x.Id, y => y.Description));
						break;
					}
				case "cell_family":
					{
						configValues.DataType = WidgetValueDataKind.String;
						this._columnsConfig.Add(configValues.Name, GlobalVars.GlobalListItemGroups.ToDictionary(x => (Object)x.Id, y => y.Description));
						break;
					}
				case "cell_unitOfSaleItem":
					{
						configValues.DataType = WidgetValueDataKind.String;
						this._columnsConfig.Add(configValues.Name, GlobalVars.GlobalListItemUnit.ToDictionary(x => (Object)x.Id, y => y.Description));
						break;
					}
				case "cell_currencyName":
					{
						configValues.DataType = WidgetValueDataKind.String;
						this._columnsConfig.Add(configValues.Name, GlobalVars.GlobalCurrencyList.ToDictionary(x => (Object)x.Id, y => y.Description));
						break;
					}
				case "cell_currencyKey":
					{
						configValues.DataType = WidgetValueDataKind.String;
						this._columnsConfig.Add(configValues.Name, GlobalVars.GlobalCurrencyList.ToDictionary(x => (Object)x.Id, y => y.KeyId));
						break;
					}
				case "cell_accountType":
					{
						configValues.DataType = WidgetValueDataKind.String;
						this._columnsConfig.Add(configValues.Name, GlobalVars.GlobalListAccountType.ToDictionary(x => (Object)x.Id, y => y.Description));
						break;
					}
				case "cell_balanceType":
					{
						configValues.DataType = WidgetValueDataKind.String;
						this._columnsConfig.Add(configValues.Name, GlobalVars.GlobalListBalanceType.ToDictionary(x => (Object)x.Id, y => y.Description));
						break;
					}
				case "cell_accountHeading":
					{
						configValues.DataType = WidgetValueDataKind.String;
						this._columnsConfig.Add(configValues.Name, GlobalVars.GlobalListAccountHeading.ToDictionary(x => (Object)x.Id, y => y.Name));
						break;
					}
				case "cell_accountCategory":
					{
						configValues.DataType = WidgetValueDataKind.String;
						this._columnsConfig.Add(configValues.Name, GlobalVars.GlobalListAccountCategories.ToDictionary(x => (Object)x.Id, y => y.Name));
						break;
					}
				case "cell_businessAccount":
					{
						configValues.DataType = WidgetValueDataKind.String;
						this._columnsConfig.Add(configValues.Name, GlobalVars.GlobalListBusinessAccount.ToDictionary(x => (Object)x.Id, y => y.Name));
						break;
					}
				case "cell_taxItem":
					{
						configValues.DataType = WidgetValueDataKind.String;

						// Tax codes are fetched afresh on each build, filtered by the configured
						// region.
						var taxCodes = new TaxCodeProvider().GetListByRegion(GlobalVars.GlobalXConfigBE.RegionId);

						this._columnsConfig.Add(configValues.Name, taxCodes.ToDictionary(x => (Object)x.Id, y => y.Description));
						break;
					}
				case "cell_warehouses":
					{
						configValues.DataType = WidgetValueDataKind.String;
						this._columnsConfig.Add(configValues.Name, GlobalVars.GlobalListWarehouses.ToDictionary(x => (Object)x.Id, y => y.Description));
						break;
					}
				case "cell_BalanceTypeSelector":
					{
						configValues.DataType = WidgetValueDataKind.String;
						// Uses the same balance type list as cell_balanceType but maps to
						// SmallDescription.
						this._columnsConfig.Add(configValues.Name, GlobalVars.GlobalListBalanceType.ToDictionary(x => (Object)x.Id, y => y.SmallDescription));
						break;
					}
				default:
					configValues.DataType = WidgetValueDataKind.String;
					break;
			}
		return configValues;
		}

		/// <summary>
		/// Formats an amount with the row's currency; any exception is logged, and an empty string
		/// is returned.
		/// </summary>
		private string AmountWithCurrencyFieldToCellConverter(object item, AmountWithCurrencyFieldCellTemplateAttribute amountWithCurrency, object propertyValue)
		{
			string retValue = string.Empty;
			try
			{
				// Starts from the global currency; a row currency replaces it only when
				// CurrencyField names a property of type DocumentCurrencyBE or int, and an int id
				// not found in the list keeps the global currency.
				DocumentCurrencyBE currencyBE = GlobalVars.GlobalCurrency;
				AmountCellTemplateParameters parameters = new AmountCellTemplateParameters();
				if (amountWithCurrency.Parameters != null && amountWithCurrency.Parameters is AmountCellTemplateParameters)
				{
					parameters = (AmountCellTemplateParameters)amountWithCurrency.Parameters;
					// Parameters without a CurrencyField throw; the catch below turns that into an
					// empty result.
					if (!string.IsNullOrEmpty(parameters.CurrencyField))
					{
						var currencyProperty = item.GetType().GetProperty(parameters.CurrencyField);
						if (currencyProperty.PropertyType == typeof(DocumentCurrencyBE))
						{
							currencyBE = (DocumentCurrencyBE)currencyProperty.GetValue(item, null);
						}
						else if (currencyProperty.PropertyType == typeof(int))
						{
							int currencyId = (int)currencyProperty.GetValue(item, null);
							foreach (DocumentCurrencyBE c in GlobalVars.GlobalCurrencyList)
							{
								if (c.Id == currencyId)
								{
									currencyBE = c;
									break;
								}
							}
						}
					}
					else
						throw new Exception("Invalid Currency Field");
				}

				// Prices use DecimalItemPlaces, other amounts use DecimalPlaces. For example, with
				// DecimalPlaces 2 the inner format becomes "{0:#,###,###,###,##0.00}", and 1234.5
				// gives "1,234.50" (separators follow the current culture).
				if (parameters.IsPrice && currencyBE.DecimalItemPlaces > 0)
				{
					retValue = string.Format(String.Format("{{0:#,###,###,###,##0.{0}}}", new string('0', currencyBE.DecimalItemPlaces)), System.Convert.ToDecimal(propertyValue));
				}
				else if (currencyBE.DecimalPlaces > 0)
				{
					retValue = string.Format(String.Format("{{0:#,###,###,###,##0.{0}}}", new string('0', currencyBE.DecimalPlaces)), System.Convert.ToDecimal(propertyValue));
				}
				else
				{
					// With zero decimal places the amount is rounded to a whole number, for
					// example 1234.6 gives "1,235".
					retValue = string.Format("{0:#,###,###,###,##0}", System.Convert.ToDecimal(propertyValue));
				}

				// SymbolPosition 0 puts the symbol before the amount, separated by a space; any
				// other value puts it after.
				if (currencyBE.SymbolPosition == 0)
				{
					retValue = string.Format("{1} {0}", retValue, currencyBE.Symbol);
				}
				else
				{
					retValue = string.Format("{0} {1}", retValue, currencyBE.Symbol);
				}
			}
			catch (Exception ex)
			{
				Log.Write("Erro no conversor AmountWithCurrencyFieldToCellConverter: " + ex.Message);
			}
			return retValue;
		}
	}
}

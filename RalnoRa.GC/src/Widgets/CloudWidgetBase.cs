/*
 * Gives every dashboard widget a parameter list and parameter values that always include a
 * SessionDate entry, and pushes those values into the widget's report. SetParameters stores the
 * incoming values, adding SessionDate if it is absent. It then matches them by name, ignoring
 * case, against the parameters in the report's groups and sets each match with a type-specific
 * conversion. Refresh only delegates to the report, so parameters should be set before it is
 * called.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
	public abstract class CloudWidgetBase : ICloudWidget
	{
		#region Fields
		/// <summary>
		/// The default list holds only the hidden SessionDate entry, so a widget with no
		/// configuration assigned still declares it.
		/// </summary>
		private List<WidgetParameterConfiguration> _parametersConfiguration = new List<WidgetParameterConfiguration>() {
			new WidgetParameterConfiguration()
			{
				DataType = WidgetValueDataKind.DateTime,
				DisplayName = Language.Translate(45300),
				Name = SESSIONDATE,
				IsVisible = false,
				IsEnabled = false,
				IsReadonly = false
			}
		};

		private Dictionary<string, string> _parametersValues = new Dictionary<string, string>();
		private List<Dictionary<string, object>> _values = new List<Dictionary<string, object>>();

		protected const string SESSIONDATE = "SessionDate";
		#endregion

		#region Properties
		[JsonIgnore]
		public abstract ReportBase Report { get; }

		/// <summary>
		/// The setter goes through SetParameterConfiguration, so any assigned list also ends up
		/// with a hidden SessionDate entry.
		/// </summary>
		public List<WidgetParameterConfiguration> ParametersConfiguration
		{
			get => _parametersConfiguration;
			set => SetParameterConfiguration(value);
		}

		/// <summary>
		/// This setter stores the dictionary as it is; unlike SetParameters, it neither adds
		/// SessionDate nor pushes values into the report.
		/// </summary>
		public virtual Dictionary<string, string> ParametersValues
		{
			get => _parametersValues;
			set => _parametersValues = value;
		}

		public virtual List<List<IWidgetValueConfiguration>> ValuesConfiguration => null;

		public abstract string Name { get; }

		public abstract Framework.WidgetTypeId Type { get; }

		public abstract IWidgetConfiguration Configuration { get; }

		public virtual Dictionary<string, object> CustomProperties { get; set; }

		public abstract List<Dictionary<string, object>> Values { get; }
		#endregion


		#region Methods
		public void Refresh()
		{
			Report.Refresh();
		}

		/// <summary>
		/// A given list is changed in place: a SessionDate entry is appended if none exists,
		/// otherwise the first one found is hidden. A null list becomes a new list holding only
		/// that entry.
		/// </summary>
		private void SetParameterConfiguration(List<WidgetParameterConfiguration> parametersConfiguration)
		{
			if (parametersConfiguration != null)
			{
				if (!parametersConfiguration.Any(pc => pc.Name.Equals(SESSIONDATE, StringComparison.CurrentCultureIgnoreCase)))
				{
					parametersConfiguration.Add(new WidgetParameterConfiguration()
					{
						DataType = WidgetValueDataKind.DateTime,
						DisplayName = Language.Translate(45300),
						Name = SESSIONDATE,
						IsVisible = false,
						IsEnabled = false,
						IsReadonly = false
					});
				}
				else
				{
					parametersConfiguration.First(pc => pc.Name.Equals(SESSIONDATE, StringComparison.CurrentCultureIgnoreCase)).IsVisible = false;
				}
			}
			else
			{
				parametersConfiguration = new List<WidgetParameterConfiguration>() {
					new WidgetParameterConfiguration()
					{
						DataType = WidgetValueDataKind.DateTime,
						DisplayName = Language.Translate(45300),
						Name = SESSIONDATE,
						IsVisible = false,
						IsEnabled = false,
						IsReadonly = false
					}
				};
			}
			this._parametersConfiguration = parametersConfiguration;
		}

		/// <summary>
		/// A null dictionary becomes empty. A missing SessionDate gets the current UTC time as
		/// round-trip text ("o"), which Date.Parse reads back as today's local date, so the report
		/// is never left without a date value.
		/// </summary>
		public void SetParameters(Dictionary<string, string> parameters)
		{
			if (parameters == null)
				parameters = new Dictionary<string, string>();

			if (!parameters.Keys.Any(key => key.Equals(SESSIONDATE, StringComparison.CurrentCultureIgnoreCase)))
				parameters.Add(SESSIONDATE, DateTime.UtcNow.ToString("o"));

			this._parametersValues = parameters;

			this.OverrideDefaultParametersWithValues();
		}

		private void OverrideDefaultParametersWithValues()
		{
			if (this._parametersValues == null || this._parametersValues.Count == 0)
				return;

			// Keys compare without regard to case, so "SessionDate" finds a parameter named
			// "sessiondate". Add throws if two groups hold parameters with the same name.
			var reportParams = new Dictionary<string, ReportParameter>(StringComparer.InvariantCultureIgnoreCase);

			foreach (var paramGroup in Report.ParameterGroups.Where(g => g.Parameters != null))
			{
				foreach (var param in paramGroup.Parameters.Where(param => !string.IsNullOrEmpty(param.Name)))
				{
					reportParams.Add(param.Name, param);
				}
			}

			// Values whose key matches no report parameter, or that are blank, are skipped, and
			// that parameter keeps its default.
			foreach (var parameter in this._parametersValues.Where(parameter => reportParams.ContainsKey(parameter.Key) && !string.IsNullOrWhiteSpace(parameter.Value)))
			{
				var param = reportParams[parameter.Key];
				// Text is converted according to the parameter's type. Convert.ToInt32 throws on
				// non-numeric text, Date parameters go through Date.Parse, and every other type
				// gets the raw string.
				if (param.ParameterType == typeof(int))
					param.SetParameterValue(Convert.ToInt32(parameter.Value), true);
				else if (param.ParameterType == typeof(Date))
					param.SetParameterValue(Date.Parse(parameter.Value), true);
				else
					param.SetParameterValue(parameter.Value, true);
			}
		}
		#endregion
	}
}

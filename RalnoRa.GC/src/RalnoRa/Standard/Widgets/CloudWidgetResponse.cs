/*
 * Wraps any ICloudWidget as a settable snapshot: the constructor reads each of the source's eight
 * properties once and stores the results. Reassigning a source property later is not seen here,
 * but the lists, dictionaries and configuration object it returned are assigned, not cloned, so
 * they stay shared with the source.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Framework;
using RalnoRa.GC.Widgets;

namespace RalnoRa.Standard.Widgets
{
	public class CloudWidgetResponse : ICloudWidget
	{
		/// <summary>
		/// The source must be non-null; each of its getters is called exactly once.
		/// </summary>
		public CloudWidgetResponse(ICloudWidget widget)
		{
			Name = widget.Name;
			Type = widget.Type;
			Configuration = widget.Configuration;
			ParametersConfiguration = widget.ParametersConfiguration;
			ParametersValues = widget.ParametersValues;
			ValuesConfiguration = widget.ValuesConfiguration;
			Values = widget.Values;
			CustomProperties = widget.CustomProperties;
		}

		public string Name { get; set; }
		public WidgetTypeId Type { get; set; }
		public  IWidgetConfiguration Configuration { get; set; }
		public List<WidgetParameterConfiguration> ParametersConfiguration { get; set; }
		public  Dictionary<string, string> ParametersValues { get; set; }
		public  List<List<IWidgetValueConfiguration>> ValuesConfiguration { get; set; }
		public  List<Dictionary<string, object>> Values { get; set; }
		public  Dictionary<string, object> CustomProperties { get; set; }

		public void Refresh()
		{
		}

		public void SetParameters(Dictionary<string, string> parameters)
		{
		}
	}
}

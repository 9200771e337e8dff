/*
 * Stores the settings of a dynamically defined chart and persists them as JSON through the IConfig
 * contract. Id is fixed, while SecondaryId returns the chart guid, or an empty string when no guid
 * is set. Deserialize parses a JSON string into a temporary instance and copies its values onto
 * this one, so any existing reference to this object sees the loaded values. SeriesSettings groups
 * the point view and the number formats for the series.
 */
using Newtonsoft.Json;
using System;
using RalnoRa.Entities;
using RalnoRa.Framework.Charts;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    public class DynamicChartSettings : IConfig
    {
        private string _name;
        private bool _animate;
        private string _value;
        private bool _showLabel;
        private bool _showLegend;
        private string _argument;
        private bool _addToRibbon;
        private string _chartTitle;
        private string _Description;
        private string _serieMember;
        private bool _showSeriesLegend;
        private string _dynamicChartGuid;
        private string _dynamicReportGuid;
        private SeriesType _selectedSeries;
        private DiagramType _selectedDiagram;
        private PaletteName _selectedPalette;
        private SeriesSettings _seriesSettings;

        /// <summary>
        /// AddToRibbon starts true; Json.NET creates instances through this parameterless
        /// constructor, so JSON text without AddToRibbon also yields true.
        /// </summary>
        public DynamicChartSettings()
        {
            _addToRibbon = true;
        }

        public DynamicChartSettings(string dynamicChartGuid)
        {
            _addToRibbon = true;
            _dynamicChartGuid = dynamicChartGuid;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public bool Animate
        {
            get { return _animate; }
            set { _animate = value; }
        }
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
        public bool ShowLabel
        {
            get { return _showLabel; }
            set { _showLabel = value; }
        }
        public bool ShowLegend
        {
            get { return _showLegend; }
            set { _showLegend = value; }
        }
        public string Argument
        {
            get { return _argument; }
            set { _argument = value; }
        }
        public bool AddToRibbon
        {
            get { return _addToRibbon; }
            set { _addToRibbon = value; }
        }
        public string ChartTitle
        {
            get { return _chartTitle; }
            set { _chartTitle = value; }
        }
        public string SerieMember
        {
            get { return _serieMember; }
            set { _serieMember = value; }
        }
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
        /// <summary>
        /// True only when a serie member is set and differs from the translated text of resource
        /// 38102, which this code treats as no series member.
        /// </summary>
        public bool HasSeriesMember => (!string.IsNullOrEmpty(_serieMember) && !_serieMember.Equals(Language.Translate(38102)));
        public bool ShowSeriesLegend
        {
            get { return _showSeriesLegend; }
            set { _showSeriesLegend = value; }
        }
        public string DynamicChartGuid
        {
            get { return _dynamicChartGuid; }
            set { _dynamicChartGuid = value; }
        }
        public string DynamicReportGuid
        {
            get { return _dynamicReportGuid; }
            set { _dynamicReportGuid = value; }
        }
        public SeriesType SelectedSeries
        {
            get { return _selectedSeries; }
            set { _selectedSeries = value; }
        }
        public DiagramType SelectedDiagram
        {
            get { return _selectedDiagram; }
            set { _selectedDiagram = value; }
        }
        public PaletteName SelectedPalette
        {
            get { return _selectedPalette; }
            set { _selectedPalette = value; }
        }
        public SeriesSettings SeriesSettings
        {
            get { return _seriesSettings; }
            set { _seriesSettings = value; }
        }

        /// <summary>
        /// MemberwiseClone copies fields shallowly: strings and enums are independent, but the
        /// clone shares the same SeriesSettings object, so changing its formats affects both
        /// copies.
        /// </summary>
        public DynamicChartSettings Clone()
        {
            return (DynamicChartSettings)this.MemberwiseClone();
        }

        #region IConfig Members

        public string Id => "DynamicChartSettings";

        /// <summary>
        /// Empty rather than null when no guid was given, as after the parameterless constructor.
        /// </summary>
        public string SecondaryId => _dynamicChartGuid != null ? _dynamicChartGuid.ToString() : string.Empty;

        public string Serialize()
        {
            if (this != null)
            {
                // Json.NET writes the public properties, including computed ones such as Id,
                // SecondaryId and HasSeriesMember.
                return JsonConvert.SerializeObject(this);
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns false only when parsing throws; text that parses to null, such as "null", leaves
        /// every property untouched and still returns true.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            try
            {
                var temp = JsonConvert.DeserializeObject<DynamicChartSettings>(objectString);

                if (temp != null)
                {
                    // Copying values one by one onto this instance keeps existing references to it
                    // valid with the loaded values.
                    Name = temp.Name;
                    Animate = temp.Animate;
                    Value = temp.Value;
                    ShowLabel = temp.ShowLabel;
                    ShowLegend = temp.ShowLegend;
                    Argument = temp.Argument;
                    AddToRibbon = temp.AddToRibbon;
                    ChartTitle = temp.ChartTitle;
                    SerieMember = temp.SerieMember;
                    Description = temp.Description;
                    ShowSeriesLegend = temp.ShowSeriesLegend;
                    DynamicReportGuid = temp.DynamicReportGuid;
                    SelectedSeries = temp.SelectedSeries;
                    SelectedDiagram = temp.SelectedDiagram;
                    SelectedPalette = temp.SelectedPalette;
                    DynamicChartGuid = temp.DynamicChartGuid;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion
    }

    /// <summary>
    /// Bundles how series points are drawn with the number formats for values and arguments; the
    /// formats stay null unless the three-argument constructor or the setters fill them.
    /// </summary>
    public class SeriesSettings
    {
        private MyPointView _PointView;
        private MyNumericFormat _ValueNumOptions;
        private MyNumericFormat _ArgNumOptions;

        public MyNumericFormat ValueNumOptions
        {
            get { return _ValueNumOptions; }
            set { _ValueNumOptions = value; }
        }
        public MyNumericFormat ArgNumOptions
        {
            get { return _ArgNumOptions; }
            set { _ArgNumOptions = value; }
        }
        public MyPointView PointView
        {
            get { return _PointView; }
            set { _PointView = value; }
        }

        /// <summary>
        /// Only this constructor picks MyPointView.Default; the one-argument constructor uses
        /// whatever view is passed.
        /// </summary>
        public SeriesSettings()
        {
            PointView = MyPointView.Default;
        }

        public SeriesSettings(MyPointView pv)
        {
            _PointView = pv;
        }

        public SeriesSettings(MyPointView pv, MyNumericFormat valueNumOption, MyNumericFormat argNumOptions)
        {
            _PointView = pv;
            _ValueNumOptions = valueNumOption;
            ArgNumOptions = argNumOptions;
        }
    }
}

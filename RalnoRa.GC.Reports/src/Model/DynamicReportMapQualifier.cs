/*
 * Holds the settings of one map qualifier: the data field it reads, a tooltip field, and display
 * settings such as header, legend, width, numeric ranges with colours, and the qualifier type.
 * With Newtonsoft.Json only QualifierField and ToolTipDataField are written and read. Every other
 * property is JsonIgnore, so after deserialization those properties keep the field initializer
 * defaults below.
 */
using System.Collections.Generic;
using System.Drawing;
using Newtonsoft.Json;
using RalnoRa.GC.Reports.MapControl;

namespace RalnoRa.GC.Reports.Model
{
    public class DynamicReportMapQualifier
    {
        #region Declaraciones

        private string _header;

        private string _description;

        private string _format;

        private string _qualifierField;

        private string _toolTipDataField;

        private bool _useLegendCaption;

        /// <summary>
        /// Width is 200 until it is set, and a deserialized instance also gets 200.
        /// </summary>
        private double _width = 200;

        /// <summary>
        /// Ranges and Colors start as empty lists rather than null, so they can be enumerated
        /// without a null check until a setter assigns null.
        /// </summary>
        private IEnumerable<double> _ranges = new List<double>();

        private IEnumerable<Color> _colors = new List<Color>();

        /// <summary>
        /// A new or deserialized qualifier is of the List type until Type is set.
        /// </summary>
        private MapQualifierType _type = MapQualifierType.List;

        #endregion

        #region Propiedades

        [JsonIgnore]
        public string Header
        {
            get { return _header; }
            set { _header = value; }
        }

        [JsonIgnore]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        [JsonIgnore]
        public string Format
        {
            get { return _format; }
            set { _format = value; }
        }

        public string QualifierField
        {
            get { return _qualifierField; }
            set { _qualifierField = value; }
        }

        public string ToolTipDataField
        {
            get { return _toolTipDataField; }
            set { _toolTipDataField = value; }
        }

        [JsonIgnore]
        public bool UseLegendCaption
        {
            get { return _useLegendCaption; }
            set { _useLegendCaption = value; }
        }

        [JsonIgnore]
        public double Width
        {
            get { return _width; }
            set { _width = value; }
        }

        [JsonIgnore]
        public IEnumerable<double> Ranges
        {
            get { return _ranges; }
            set { _ranges = value; }
        }

        [JsonIgnore]
        public IEnumerable<Color> Colors
        {
            get { return _colors; }
            set { _colors = value; }
        }

        [JsonIgnore]
        public MapQualifierType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        #endregion
    }
}

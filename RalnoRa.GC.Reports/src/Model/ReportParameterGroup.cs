/*
 * A titled group of report parameters with visibility, an enabled state and an item orientation
 * for layout.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using RalnoRa.Framework;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    public class ReportParameterGroup : BindableBase
    {
        #region Enums

        public enum ItemOrientation
        {
            Vertical = 0,
            Horizontal = 1
        }

        #endregion

        #region Properties
        private bool _isVisible = true;

        private bool _isEnabled = true;

        private ItemOrientation _orientation;

        #endregion

        #region Constructors
        public ReportParameterGroup()
        {
        }

        /// <summary>
        /// The captioned constructor also turns on the group box border; the parameterless one
        /// leaves Caption null, the border off and Parameters null.
        /// </summary>
        public ReportParameterGroup(string GroupCaption)
        {
            this.Caption = GroupCaption;
            this.ShowGroupBoxBorder = true;
        }
        #endregion

        #region Methods

        public string Caption { get; set; }

        public bool ShowGroupBoxBorder { get; set; }

        /// <summary>
        /// JsonIgnore, so a deserialized group has Parameters null until it is set;
        /// GetReportParameters in ReportBase skips such groups.
        /// </summary>
        [JsonIgnore]
        public List<ReportParameter> Parameters { get; set; }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                RaisePropertyChanged("IsVisible");
            }
        }

        public ItemOrientation Orientation
        {
            get { return this._orientation; }
            set { this._orientation = value; }
        }

        /// <summary>
        /// Text form of Orientation: Horizontal gives "Horizontal" and any other value gives
        /// "Vertical". Orientation raises no change notice, so bindings to this text are not told
        /// when it changes.
        /// </summary>
        public string BindingOrientation
        {
            get
            {
                if (_orientation == ItemOrientation.Horizontal)
                    return "Horizontal";
                else
                    return "Vertical";
            }
        }
        #endregion
    }
}

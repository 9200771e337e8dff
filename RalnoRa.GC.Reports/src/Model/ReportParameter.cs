/*
 * Abstract base of a report parameter. It keeps the current value as an object in ic together with
 * its text form ParamValue, plus display settings that raise change notices for bound views.
 * Setting Value stores the object, sets ParamValue to its ToString text and raises ValueChanged.
 * The update methods let a view model or a key and value pair push a value in, and the first two
 * set ParamValue to a key before the value. The two commands are created in the constructor and
 * run the subclass's SelectedChangedExecute and LostFocusExecute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using Newtonsoft.Json;
using RalnoRa.Data;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    public abstract class ReportParameter : BindableBase
    {
        #region Declarations

        /// <summary>
        /// Backing store shared by Value, BaseValue and GetParameterValue; subclasses that write it
        /// directly skip both ParamValue and ValueChanged.
        /// </summary>
        protected object ic;

        private bool _isEnabled = true;

        private bool _isVisible = true;

        private string _caption;

        private double _captionWidth = 100;

        /// <summary>
        /// Width and height stay NaN until they are set.
        /// </summary>
        private double _valueMaxWidth = double.NaN;

        private double _valueHeight = double.NaN;

        private string _mask = "(.*)";

        /// <summary>
        /// Null means IsVisibleOnWidget is derived from IsVisible and ShowOnWidget; any assignment
        /// fixes it to the value given.
        /// </summary>
        private bool? _isVisibleOnWidget = null;

        private bool _isReadOnly = false;

        private bool _dynamic = false;

        private bool _allowConfig = true;

        private ViewModelBase _viewModeBase;

        private bool _allowMultipleSelection = false;

        private bool _showOnWidget = false;

        /// <summary>
        /// Protected, so only subclasses can attach to it; every SetParameterValue call raises it,
        /// even when the value is unchanged.
        /// </summary>
        protected EventHandler<EventArgs> ValueChanged;

        public EventHandler<EventArgs> SelectionChanged;

        public EventHandler<EventArgs> LostFocusCommand;

        private DelegateCommand<CommandParameter> _selectedChanged;

        private DelegateCommand<CommandParameter> _lostFocus;

        #endregion

        #region Enums

        public enum ParameterViewType
        {
            Default = 0,
            Dynamic = 1,
            Lookup = 2,
            ComboBox = 3,
            ListBox = 4,
            Query = 5,
            Hidden = 6,
            MultiChoiceComboBox = 7,
            AutoComplete = 8
        }

        #endregion

        #region Properties

        public DelegateCommand<CommandParameter> SelectedChanged
        {
            get { return this._selectedChanged; }
            set { this._selectedChanged = value; }
        }

        public DelegateCommand<CommandParameter> LostFocus
        {
            get { return this._lostFocus; }
            set { this._lostFocus = value; }
        }

        #endregion

        #region Constructors

        public ReportParameter()
        {
            // The commands bind to the abstract handlers, so the subclass overrides run even
            // though they are wired here in the base constructor.
            this._selectedChanged = new DelegateCommand<CommandParameter>("SelectedChanged", this.SelectedChangedExecute);
            this._lostFocus = new DelegateCommand<CommandParameter>("LostFocus", this.LostFocusExecute);
        }

        ~ReportParameter()
        {
            ValueChanged = null;
            SelectionChanged = null;
            this._selectedChanged = null;
            this._lostFocus = null;
            if (this._viewModeBase != null)
            {
                this._viewModeBase.BaseModelUpdated -= this.UpdateParameter;
            }
        }

        #endregion

        #region Methods

        public string Name { get; set; }

        /// <summary>
        /// Caption raises a change notice; Name and Description do not.
        /// </summary>
        public string Caption
        {
            get
            {
                return _caption;
            }
            set
            {
                _caption = value;
                RaisePropertyChanged("Caption");
            }
        }

        public string Description { get; set; }

        public double CaptionWidth
        {
            get { return _captionWidth; }
            set { _captionWidth = value; }
        }

        public virtual double ValueMaxWidth
        {
            get
            {
                return _valueMaxWidth;
            }
            set
            {
                _valueMaxWidth = value;
            }
        }

        public virtual double ValueHeight
        {
            get
            {
                return _valueHeight;
            }
            set
            {
                _valueHeight = value;
            }
        }

        public string ParamField { get; set; }

        public string ParamHolder { get; set; }

        public string ParamValue { get; set; }

        protected object BaseValue
        {
            get
            {
                return this.ic;
            }
            set
            {
                this.ic = value;
            }
        }

        /// <summary>
        /// The value as an object: setting it goes through SetParameterValue with its text, so a
        /// typed parameter converts the text to its own type.
        /// </summary>
        [JsonIgnore, Browsable(false)]
        public object Value
        {
            get
            {
                return this.ic;
            }
            set
            {
                this.SetParameterValue(value, true);
            }
        }

        /// <summary>
        /// With setParamValue false, ParamValue keeps its text, so callers can set a key string
        /// first. With true, a value of 5 sets ParamValue to 5, and null clears it.
        /// </summary>
        public void SetParameterValue(object value, bool setParamValue = false)
        {
            this.ic = value;

            if (setParamValue)
            {
                if (value != null)
                {
                    ParamValue = ic.ToString();
                }
                else
                {
                    ParamValue = null;
                }
            }

            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, new EventArgs());
            }
        }

        public object GetParameterValue()
        {
            return this.ic;
        }

        public void UpdateParameter(object sender, EventArgs e)
        {
            // The sender must be a ViewModelBase or the cast throws. ParamValue is set from its
            // key before the value is stored, so ValueChanged handlers see both updated.
            ViewModelBase viewModelBase = (ViewModelBase)sender;
            this.ParamValue = viewModelBase.ModelKeyString;
            this.SetParameterValue(viewModelBase.BaseModel);
        }

        public void UpdateParameterFromKeyValue(object sender, EventArgs e)
        {
            // The sender must be a boxed KeyValuePair of string and object; any other sender
            // throws InvalidCastException when it is unboxed.
            var keyValuePair = (KeyValuePair<string, object>)sender;
            ParamValue = keyValuePair.Key;
            SetParameterValue(keyValuePair.Value);
        }

        public void UpdateParameterValue(object value, EventArgs e)
        {
            // Stores the value without touching ParamValue.
            this.SetParameterValue(value);
        }

        public string Mask
        {
            get { return this._mask; }
            set { this._mask = value; }
        }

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

        public bool IsVisibleOnWidget
        {
            get
            {
                // An explicit value wins. Otherwise the parameter shows on a widget only when it
                // is both visible and ShowOnWidget, so the defaults give false. Once this has been
                // set, the bool setter cannot return it to null.
                return _isVisibleOnWidget.HasValue ? _isVisibleOnWidget.Value : _isVisible && this._showOnWidget;
            }
            set
            {
                _isVisibleOnWidget = value;
            }
        }

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set
            {
                _isReadOnly = value;

                RaisePropertyChanged("IsReadOnly");
            }
        }

        public bool Dynamic
        {
            get { return _dynamic; }
            set
            {
                _dynamic = value;

                // Setting true also switches ViewType to Dynamic; setting false leaves ViewType as
                // it is.
                if (value == true)
                    this.ViewType = ParameterViewType.Dynamic;
            }
        }

        public bool AllowMultipleSelection
        {
            // Only combo box parameters allow multiple selection. Setting true while ViewType is
            // anything else stores false, so ViewType must be ComboBox before this is set; the
            // getter also returns false if ViewType changes later.
            get { return this._allowMultipleSelection && this.ViewType == ParameterViewType.ComboBox; }
            set { this._allowMultipleSelection = value && this.ViewType == ParameterViewType.ComboBox; }
        }

        public bool AllowConfig
        {
            get { return this._allowConfig; }
            set { this._allowConfig = value; }
        }

        public ViewModelBase ViewModeBase
        {
            get { return this._viewModeBase; }
            set { this._viewModeBase = value; }
        }

        public virtual string ValueHolder
        {
            get { return string.Empty; }
        }

        public virtual bool ShowOnWidget
        {
            get { return _showOnWidget; }
            set { _showOnWidget = value; }
        }

        [JsonIgnore, Browsable(false)]
        public object Tag { get; set; }

        #endregion

        #region Abstract Members

        public abstract double ValueWidth { get; set; }

        public abstract ParameterViewType ViewType { get; set; }

        public abstract Type ParameterType { get; }

        public abstract void SelectedChangedExecute(CommandParameter param);

        public abstract void LostFocusExecute(CommandParameter param);

        /// <summary>
        /// Subclasses turn the current value into a DbParameter for the given database object.
        /// </summary>
        public abstract DbParameter GetDbParameter(DbUniversal currentDb);

        public abstract ReportParameter Clone();

        #endregion
    }
}

/*
 * Wraps the untyped report parameter base in a typed Value of T. Setting Value copies it into
 * BaseValue and, for value types and strings, into the text ParamValue. When the base raises
 * ValueChanged, BaseValueChanged converts the base's values back into Value. The constructor picks
 * a default input width from T's type name, and Clone copies the whole object and then rewires the
 * ValueChanged handler onto the copy.
 */
using System;
using System.Data.Common;
using System.Runtime.CompilerServices;

using RalnoRa.Data;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
	public class ReportParameter<T> : ReportParameter
	{
        private T _value;

        private ParameterViewType _viewType;
        private double _valueWidth;

        public ReportParameter()
        {
            // Subscribing here lets values set through the base flow into Value; derived classes
            // clear this handler and attach their own.
            this.ValueChanged += BaseValueChanged;

            // The switch uses the CLR type name, so Nullable<DateTime> is "Nullable`1" and falls
            // to the default width of 100. Decimal also gets the "f" mask, and boolean also gets a
            // wider caption.
            switch (this.ParameterType.Name.ToLower())
            {
                case "string":
                    this._valueWidth = 120;
                    break;
                case "datetime":
                    this._valueWidth = 170;
                    break;
                case "boolean":
                    this._valueWidth = 150;
                    this.CaptionWidth = 150;
                    break;
                case "decimal":
                    this._valueWidth = 100;
                    this.Mask = "f";
                    break;
                default:
                    this._valueWidth = 100;
                    break;
            }
        }

        public virtual T Value
        {
            get
            {
                return this._value;
            }
            set
            {
                // BaseValue keeps the same value; its setter raises no ValueChanged.
                this.BaseValue = this._value = value;
                // Reference types other than string, such as Date, leave ParamValue untouched. A
                // null value writes null through the ?. operator, and any exception here is
                // ignored, so the Value change is still raised.
                try
                {
                    if (typeof(T).IsValueType || typeof(T).Equals(typeof(string)))
                    {
                        base.ParamValue = this._value?.ToString();
                    }
                }
                catch
                {
                }
                base.RaisePropertyChanged("Value");
            }
        }

        public override Type ParameterType
        {
            get
            {
                return typeof(T);
            }
        }

        public override ReportParameter.ParameterViewType ViewType
        {
            get
            {
                return this._viewType;
            }
            set
            {
                this._viewType = value;
            }
        }

        /// <summary>
        /// Date values are cast to DateTime before the provider builds the parameter; every other T
        /// is passed as is, named by ParamHolder.
        /// </summary>
        public override DbParameter GetDbParameter(DbUniversal currentDb)
        {
            if (ParameterType == typeof(Date))
            {
                DateTime d = (DateTime)(Value as Date);
                return currentDb.CreateParameter(ParamHolder, d);
            }

            return currentDb.CreateParameter(ParamHolder, Value);
        }

        public override string ToString()
        {
            if (this._value != null)
            {
                return this._value.ToString();
            }
            return "";
        }

        public override void SelectedChangedExecute(CommandParameter param)
        {
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, new EventArgs());
            }
        }

        public override void LostFocusExecute(CommandParameter param)
        {
            if (this.LostFocusCommand != null)
            {
                this.LostFocusCommand(this, new EventArgs());
            }
        }

        #region Model
        public override double ValueWidth
        {
            get { return _valueWidth; }
            set { _valueWidth = value; }
        }

        /// <summary>
        /// The text ParamValue is tried first, with fallbacks after it. For T of int? and
        /// ParamValue "5", Convert.ChangeType cannot target Nullable and throws, so a non-null
        /// BaseValue is converted to the underlying int instead. A null BaseValue resets Value to
        /// default, and a Date is built from its constructor taking ParamValue. Failures in the
        /// fallback leave Value unchanged.
        /// </summary>
        private void BaseValueChanged(object sender, EventArgs e)
        {
            try
            {
                Value = (T)Convert.ChangeType(ParamValue, ParameterType);
            }
            catch
            {
                try
                {
                    if (ParameterType == typeof(Date))
                    {
                        Value = (T)Activator.CreateInstance(typeof(T), new object[] { ParamValue });
                        return;
                    }

                    if (BaseValue != null)
                    {
                        Type type = Nullable.GetUnderlyingType(ParameterType);
                        if (type == null)
                        {
                            Value = (T)Convert.ChangeType(BaseValue, ParameterType);
                        }
                        else
                        {
                            Value = (T)Convert.ChangeType(BaseValue, type);
                        }
                    }
                    else
                    {
                        Value = default(T);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Replaces every ValueChanged subscriber with this object's handler. A clone needs this
        /// because its copied delegate still points at the original.
        /// </summary>
        public void SetEvents()
        {
            ValueChanged = null;
            ValueChanged += BaseValueChanged;
        }

        protected void ClearEvents()
        {
            ValueChanged = null;
        }

        /// <summary>
        /// MemberwiseClone is shallow, so a reference-type value and delegates such as
        /// SelectionChanged stay shared with the original; only ValueChanged is reattached.
        /// </summary>
        public override ReportParameter Clone()
        {
            ReportParameter<T> result = (ReportParameter<T>)MemberwiseClone();

            result.SetEvents();
            return result;
        }
        #endregion
	}
}

/*
 * A typed parameter whose value is picked from a list of key and caption pairs. It swaps the base
 * conversion handler for one that converts BaseValue straight to T. It exposes the caption of the
 * current key and limits its view to a combo box or a list box.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalnoRa.GC.Reports.Model
{
    public class ReportParameterList<T> : ReportParameter<T>
    {
        private List<KeyValuePair<T, string>> _values;

        public ReportParameterList()
        {
            // The base constructor has already attached its own handler, and clearing it leaves
            // only the list version.
            ClearEvents();
            ValueChanged += BaseValueChanged;
        }

        private void BaseValueChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (base.BaseValue != null)
                {
                    base.Value = (T)System.Convert.ChangeType(BaseValue, typeof(T));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The list is created on first read, so the getter never returns null, even after null is
        /// assigned. Adding to the list raises no change notice; only assigning a new list does.
        /// </summary>
        public List<KeyValuePair<T, string>> ValueList
        {
            get
            {
                if (this._values == null)
                {
                    this._values = new List<KeyValuePair<T, string>>();
                }
                return this._values;
            }
            set
            {
                this._values = value;
                base.RaisePropertyChanged("ValueList");
            }
        }

        public List<KeyValuePair<object, string>> ValueStore
        {
            get
            {
                return ValueList.Select(x => new KeyValuePair<object, string>(x.Key, x.Value)).ToList();
            }
        }

        /// <summary>
        /// Caption of the entry whose key equals Value; empty when none matches.
        /// </summary>
        public override string ValueHolder
        {
            get
            {
                // KeyValuePair is a struct, so no match yields a pair with a null caption, hence
                // the fallback. With entries (1, "One") and (2, "Two"), Value 2 gives "Two" and
                // Value 3 gives an empty string.
                var value = ValueList.FirstOrDefault(x => x.Key.Equals(base.Value));

                return value.Value ?? string.Empty;
            }
        }

        private ParameterViewType _viewType = ParameterViewType.ComboBox;
        public override ParameterViewType ViewType
        {
            get
            {
                return _viewType;
            }
            set
            {
                // Any other view type, such as Lookup, is coerced to ComboBox.
                if (value == ParameterViewType.ComboBox || value == ParameterViewType.ListBox)
                    _viewType = value;
                else
                    _viewType = ParameterViewType.ComboBox;
            }
        }

        #region ReportParameter

        /// <summary>
        /// This field replaces the width the base constructor chose from T, so list parameters
        /// start at 150.
        /// </summary>
        private double _valueWidth = 150;
        public override double ValueWidth
        {
            get
            {
                return _valueWidth;
            }
            set
            {
                _valueWidth = value;
            }
        }

        #endregion

        public List<Object> Values { get; set; }

        public void SetEvents()
        {
            ValueChanged = null;
            ValueChanged += BaseValueChanged;
        }

        public override ReportParameter Clone()
        {
            // The copy shares the same pair list instance with the original until either one
            // assigns a new ValueList.
            ReportParameterList<T> result = (ReportParameterList<T>)MemberwiseClone();
            result.SetEvents();
            return result;
        }
    }
}

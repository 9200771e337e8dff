/*
 * Pairs a caption with a value for a report print parameter and reports the value's runtime type.
 */
using System;

namespace RalnoRa.Utils.Printing
{
    public class ReportPrintParameter
    {
        private object _value;
        private string _caption;

        public ReportPrintParameter(string captin, object value)
        {
            _caption = captin;
            _value = value;
        }
        public string Caption
        {
            get
            {
                return _caption;
            }
            set
            {
                _caption = value;
            }
        }
        public object Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        /// <summary>
        /// Returns null for a null value. Otherwise it returns the runtime type, for example
        /// System.Int32 for a boxed 5.
        /// </summary>
        public Type Type
        {
            get
            {
                if (_value != null)
                {
                    return _value.GetType();
                }
                return null;
            }
        }

        /// <summary>
        /// Not set by the constructor. Its value is independent of Value.
        /// </summary>
        public bool IsObject { get; set; }


    }
}

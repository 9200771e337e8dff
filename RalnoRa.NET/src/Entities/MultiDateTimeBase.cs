/*
 * Date wraps a DateTime cut down to its day, and can also carry a function form: a first word plus
 * offsets written as [DAYS,n], [MONTHS,n] or [YEARS,n], split on spaces by the string conversion.
 * Comparison, equality, hashing and serialization read only the wrapped DateTime, so two Dates
 * with different function text but the same day are equal. Arithmetic and the Add methods return
 * new Date objects without the time of day and without the function parts. Parse and TryParse
 * forward to the matching DateTime methods.
 */
using System.Collections.Generic;
using System;

namespace RalnoRa.Framework
{
    public class Date : IComparable, IFormattable,
        System.Runtime.Serialization.ISerializable,
        IComparable<Date>, IEquatable<Date>
    {

        /// <summary>
        /// The day this Date stands for. The constructors store only its date part, but the
        /// DateTimeValue setter stores whatever it is given.
        /// </summary>
        private DateTime _dt;
        /// <summary>
        /// Offsets read from the function text. This is null for Dates built from a DateTime or
        /// from year, month and day.
        /// </summary>
        private List<ValueOperator> _valueOperators;
        /// <summary>
        /// The first space-separated word of the function text. It is null unless the string
        /// conversion or FunctionValue set it.
        /// </summary>
        private string _functionValue;

        //Campos estáticos
        public static readonly Date MaxValue = new Date(DateTime.MaxValue);
        /// <summary>
        /// Like MaxValue above, this is built through the DateTime constructor, which keeps only
        /// the date. MaxValue therefore holds midnight of the last representable day rather than
        /// DateTime.MaxValue itself, while MinValue is already at midnight.
        /// </summary>
        public static readonly Date MinValue = new Date(DateTime.MinValue);

        /// <summary>
        /// One offset of the function form: a unit from TargetValues and a decimal amount,
        /// converted to and from text such as [DAYS,5].
        /// </summary>
        public class ValueOperator{
            private TargetValues _targetValue;
            private decimal _value;

            //Propiedades
            public TargetValues TargetValue{
                get { return _targetValue; }
                set { _targetValue = value; }
            }
            public decimal Value{             
                get { return _value; }
                set { _value = value; }
            }
            //Operadores implicitos
            public static implicit operator String(ValueOperator vo){
                // Writes unit and amount as [UNIT,amount], so Months with 3 gives [MONTHS,3]. A
                // unit outside the three cases leaves resultValue at its initial value.
                string resultValue = "";
                switch (vo.TargetValue)
                {
                    case TargetValues.Days:
                        resultValue = "[DAYS," + vo.Value.ToString() + "]";
                        break;
                    case TargetValues.Months:
                        resultValue = "[MONTHS," + vo.Value.ToString() + "]";
                        break;
                    case TargetValues.Years:
                        resultValue = "[YEARS," + vo.Value.ToString() + "]";
                        break;
                }

                return (resultValue);
            }
            public static implicit operator ValueOperator(string s)
            {
                // The text must start with one of the three prefixes and end with ]; anything else
                // returns null. The amount is the part after the first comma with ] removed, so
                // [YEARS,2] splits into "[YEARS" and "2]" and gives 2. Convert.ToDecimal reads it
                // in the current culture and throws FormatException when it isn't a number.
                ValueOperator resultValue = null;

                if (s.StartsWith("[DAYS,") && s.EndsWith("]"))
                {
                    resultValue = new ValueOperator();
                    resultValue.TargetValue = TargetValues.Days;
                    resultValue.Value = Convert.ToDecimal(s.Split(new char[] { ',' })[1].Replace("]", ""));
                }
                else if (s.StartsWith("[MONTHS,") && s.EndsWith("]"))
                {
                    resultValue = new ValueOperator();
                    resultValue.TargetValue = TargetValues.Months;
                    resultValue.Value = Convert.ToDecimal(s.Split(new char[] { ',' })[1].Replace("]", ""));
                }
                else if (s.StartsWith("[YEARS,") && s.EndsWith("]"))
                {
                    resultValue = new ValueOperator();
                    resultValue.TargetValue = TargetValues.Years;
                    resultValue.Value = Convert.ToDecimal(s.Split(new char[] { ',' })[1].Replace("]", ""));
                }

                return (resultValue);
            }

            //Metodos
            public override String ToString(){
                // Goes through the implicit string conversion above.
                return ((string)this);
            }


        }

        public enum TargetValues{ Days, Months, Years}


        /// <summary>
        /// The DateTime constructor throws ArgumentOutOfRangeException for an impossible year,
        /// month or day.
        /// </summary>
        public Date(int year, int month, int day)
        {
            _dt = new DateTime(year, month, day);
        }

        /// <summary>
        /// A date written as text (its ToString, or yyyy-MM-dd), or else the function-and-offsets
        /// text the string conversion reads. Null gives DateTime.MinValue.
        /// </summary>
        public Date(string text) : this(DateTime.MinValue)
        {
            // Chaining to this(DateTime.MinValue) means null text leaves _dt at MinValue and both
            // function fields null.
            if (text == null)
            {
                return;
            }

            DateTime dateTime;
            // The current culture is tried first, then the invariant culture, so both a
            // culture-specific ToString result and ISO yyyy-MM-dd text parse. Any parsed time of
            // day is dropped.
            if (DateTime.TryParse(text, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out dateTime)
                || DateTime.TryParse(text, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dateTime))
            {
                _dt = dateTime.Date;
                return;
            }

            // Text that isn't a date goes through the implicit string conversion. Only its
            // function word and offsets are copied, so _dt stays at MinValue.
            Date function = text;
            _functionValue = function._functionValue;
            _valueOperators = function._valueOperators;
        }

        public Date(DateTime dateTime)
        {
            // .Date drops the time, so every Date from this constructor is at midnight.
            _dt = dateTime.Date;
        }

        public static TimeSpan operator -(Date d1, Date d2)
        {
            // Gives the difference of the two stored values as a TimeSpan, which is whole days
            // when both came through the constructors.
            return d1._dt - d2._dt;
        }

        public static Date operator -(Date d, TimeSpan t)
        {
            // The result goes through the DateTime constructor, so the time is cut: subtracting 1
            // hour from midnight of day D gives D-1.
            return new Date(d._dt - t);
        }

        public static bool operator !=(Date d1, Date d2)
        {
            // object.Equals handles null: two nulls are equal, one null is not, and otherwise
            // Equals(object) compares only the days.
            return !object.Equals(d1, d2);
        }

        public static Date operator +(Date d, TimeSpan t)
        {
            // The time of day is cut here too: day D plus 36 hours is D+1 at 12:00, stored as D+1.
            return new Date(d._dt + t);
        }

        public static bool operator <(Date d1, Date d2)
        {
            // The ordering operators read _dt from both sides directly, so a null operand throws
            // NullReferenceException; == and != don't.
            return d1._dt < d2._dt;
        }

        public static bool operator <=(Date d1, Date d2)
        {
            return d1._dt <= d2._dt;
        }

        public static bool operator ==(Date d1, Date d2)
        {
            return object.Equals(d1, d2);
        }

        public static bool operator >(Date d1, Date d2)
        {
            return d1._dt > d2._dt;
        }

        public static bool operator >=(Date d1, Date d2)
        {
            return d1._dt >= d2._dt;
        }

        public static implicit operator DateTime(Date d)
        {
            // Returns _dt as stored. That is midnight unless DateTimeValue set a time.
            return d._dt;
        }

        public static implicit operator Date(DateTime d)
        {
            // The time of day is dropped by the DateTime constructor.
            return new Date(d);
        }

        public static implicit operator String(Date mdv){
            
            // The result is the function word followed by each offset, each preceded by a space.
            // For example, word W with Days 1 and Months 2 gives "W [DAYS,1] [MONTHS,2]". This
            // needs _valueOperators to be non-null, which holds for Dates made by the string
            // conversion.
            string resultValue = null;

            resultValue = mdv._functionValue;

            for (int i = 0; i < mdv._valueOperators.Count; i++){
                resultValue += " ";
                resultValue += (string)mdv._valueOperators[i];
            }

            return (resultValue);

        }
        public static implicit operator Date(string s){

            // The resulting day is MinValue; only the function parts carry meaning.
            Date resultValue = new Date(DateTime.MinValue);

            // Splits on single spaces. The first token is the function word, and each later token
            // goes through ValueOperator's string conversion; tokens matching none of the three
            // forms are added as null entries.
            var separatedValues = s.Split(new char[] { ' ' });

            resultValue._functionValue = separatedValues[0];
            resultValue._valueOperators = new List<ValueOperator>();

            for (int i = 0; i < separatedValues.Length; i++)
            {
                if (i != 0){
                    resultValue._valueOperators.Add(separatedValues[i]);
                }
            }

            return (resultValue);

        }

        //Propiedades

        public DateTime DateTimeValue{
            get { return _dt; }
            // The setter stores the value as given, time included, without the constructors'
            // truncation. That time then takes part in comparisons and equality.
            set { _dt = value; }
        }

        public string FunctionValue  {
            get { return _functionValue; }
            set { _functionValue = value; }
        }

        public int Day
        {
            get { return _dt.Day; }
        }

        public DayOfWeek DayOfWeek
        {
            get { return _dt.DayOfWeek; }
        }

        public int DayOfYear
        {
            get { return _dt.DayOfYear; }
        }

        public int Month
        {
            get { return _dt.Month; }
        }

        public static Date Today
        {
            // DateTime.Today is already at midnight.
            get { return new Date(DateTime.Today); }
        }

        public int Year
        {
            get { return _dt.Year; }
        }
        public List<ValueOperator> ValueOperators
        {
            get { return _valueOperators; }
            set { _valueOperators = value; }
        }

        



        //Methods


        public Date AddDays(int value)
        {
            // The Add methods return new Dates and leave this one unchanged. Function text and
            // offsets are not carried over.
            return new Date(_dt.AddDays(value));
        }

        public Date AddMonths(int value)
        {
            // DateTime.AddMonths clamps to the end of the month, so the 31st plus one month in a
            // 30-day month lands on the 30th.
            return new Date(_dt.AddMonths(value));
        }

        public Date AddYears(int value)
        {
            return new Date(_dt.AddYears(value));
        }

        public static int Compare(Date d1, Date d2)
        {
            return d1.CompareTo(d2);
        }

        public int CompareTo(Date value)
        {
            return _dt.CompareTo(value._dt);
        }

        public int CompareTo(object value)
        {
            // A Date argument is compared by day. Anything else goes to
            // DateTime.CompareTo(object), which treats null as smaller and throws
            // ArgumentException for a value that isn't a DateTime.
            return _dt.CompareTo(value is Date ? ((Date)value)._dt : value);
        }

        public static int DaysInMonth(int year, int month)
        {
            return DateTime.DaysInMonth(year, month);
        }

        public bool Equals(Date value)
        {
            // value != null uses the overloaded operator. That operator goes through
            // object.Equals, which returns early on null, so it doesn't loop back into this
            // method.
            return value != null && _dt.Equals(value._dt);
        }

        public override bool Equals(object value)
        {
            return (value is Date) && _dt.Equals(((Date)value)._dt);
        }

        public override int GetHashCode()
        {
            // The hash comes from _dt only, matching Equals, which ignores the function text.
            return _dt.GetHashCode();
        }

        public static bool Equals(Date d1, Date d2)
        {
            // Goes through ==, so it is null-safe.
            return d1 == d2;
        }

        void System.Runtime.Serialization.ISerializable.GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // Only the tick count of _dt is written; the function text and offsets are not.
            info.AddValue("ticks", _dt.Ticks);
        }

        public static bool IsLeapYear(int year)
        {
            return DateTime.IsLeapYear(year);
        }

        public static Date Parse(string s)
        {
            // DateTime.Parse throws FormatException on unreadable text, and the time part is
            // dropped.
            return new Date(DateTime.Parse(s));
        }

        public static Date Parse(string s, IFormatProvider provider)
        {
            return new Date(DateTime.Parse(s, provider));
        }

        public static Date Parse(string s, IFormatProvider provider, System.Globalization.DateTimeStyles style)
        {
            return new Date(DateTime.Parse(s, provider, style));
        }

        public static Date ParseExact(string s, string format, IFormatProvider provider)
        {
            return new Date(DateTime.ParseExact(s, format, provider));
        }

        public static Date ParseExact(string s, string format, IFormatProvider provider, System.Globalization.DateTimeStyles style)
        {
            return new Date(DateTime.ParseExact(s, format, provider, style));
        }

        public static Date ParseExact(string s, string[] formats, IFormatProvider provider, System.Globalization.DateTimeStyles style)
        {
            return new Date(DateTime.ParseExact(s, formats, provider, style));
        }

        public TimeSpan Subtract(Date value)
        {
            return this - value;
        }

        public Date Subtract(TimeSpan value)
        {
            return this - value;
        }

        public String ToLongString()
        {
            return _dt.ToLongDateString();
        }

        public String ToShortString()
        {
            return _dt.ToShortDateString();
        }

        public override String ToString()
        {
            // Uses the current culture's short date pattern.
            return ToShortString();
        }

        public string ToString(IFormatProvider provider)
        {
            // DateTime's default format with a provider includes the time, which shows as midnight
            // here.
            return _dt.ToString(provider);
        }

        public string ToString(string format)
        {
            // "O", "o" and "s" all give yyyy-MM-dd, so these patterns lose their time part. "code"
            // returns the function form, and any other format goes to DateTime.
            if (format == "O" || format == "o" || format == "s"){
                return (ToString("yyyy-MM-dd"));
            }

            if (format == "code"){
                return((string)this);
            }

            return _dt.ToString(format);
        }

        public string ToString(string format, IFormatProvider provider)
        {
            return _dt.ToString(format, provider);
        }

        public static bool TryParse(string s, out Date result)
        {
            DateTime dt;
            bool res = DateTime.TryParse(s, out dt);
            // result is always assigned. On failure DateTime.TryParse sets dt to
            // DateTime.MinValue, so result holds MinValue and the method returns false.
            result = new Date(dt);
            return res;
        }

        public static bool TryParse(string s, IFormatProvider provider, System.Globalization.DateTimeStyles style, out Date result)
        {
            DateTime dt;
            bool res = DateTime.TryParse(s, provider, style, out dt);
            result = new Date(dt);
            return res;
        }

        public static bool TryParseExact(string s, string format, IFormatProvider provider, System.Globalization.DateTimeStyles style, out Date result)
        {
            DateTime dt;
            bool res = DateTime.TryParseExact(s, format, provider, style, out dt);
            result = new Date(dt);
            return res;
        }

        public static bool TryParseExact(string s, string[] formats, IFormatProvider provider, System.Globalization.DateTimeStyles style, out Date result)
        {
            DateTime dt;
            bool res = DateTime.TryParseExact(s, formats, provider, style, out dt);
            result = new Date(dt);
            return res;
        }

    }

}

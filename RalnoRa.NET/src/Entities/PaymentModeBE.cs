/*
 * Describes a payment mode (id, description, mode type and two day values) and works out a due
 * date from a start date. Attributes mark which properties appear in lists and quick searches. The
 * read-only Holder properties turn the stored type and day into display values. CalculateDueDate
 * reads the same fields, so what IncrementDays and PaymentDay mean depends on PaymentModeType.
 */
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using System;
using System.ComponentModel;

namespace RalnoRa.Entities
{
    [UniqueKeyId(new string[] { "Id" })]
    [ClassTranslation(31504)]
    [DataSyncProvider(typeof(RalnoRa.DataSync.Syncers.PaymentModeSynchronizer))]
    public class PaymentModeBE : ExtendableObject
    {
        private int _id;
        private int _paymentKey;
        private string _description;
        private PaymentModeType _paymentModeType;
        private int _incrementDays;
        private int _paymentDay;
        private DateTime _syncStamp;
        
        // Converter that IncrementDaysHolder uses to name a weekday value; clones share this one
        // instance.
        private EnumTypeConverter EnumGetDescription = new EnumTypeConverter(typeof(PaymentModeDayOfTheWeek));

        public PaymentModeBE()
        {
            // SyncStamp starts at the local time the object is built.
            _syncStamp = DateTime.Now;
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(31635)]
        [ColumnWidth(75)]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [Browsable(false)]
        public int PaymentKey
        {
            get { return _paymentKey; }
            set { _paymentKey = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(31636)]
        [ColumnWidth(200)]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        [Browsable(false)]
        public PaymentModeType PaymentModeType
        {
            get { return _paymentModeType; }
            set { _paymentModeType = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [EnumCellTemplate(typeof(PaymentModeType), false, true)]
        [DisplayNameLocalized(39871)]
        [ColumnWidth(200)]
        public int PaymentModeTypeHolder
        {
            // Exposes the enum as an int for the enum cell template. It has no setter, so change
            // PaymentModeType instead.
            get { return (int)_paymentModeType; }
        }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        public int IncrementDays
        {
            get { return _incrementDays; }
            set { _incrementDays = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(39879)]
        public string IncrementDaysHolder
        {
            get
            {
                // In weekday mode IncrementDays holds a weekday number and is shown by name; in
                // every other mode the raw number is shown.
                if (_paymentModeType == PaymentModeType.DayOfTheWeek)
                    return EnumGetDescription.GetDisplayName((PaymentModeDayOfTheWeek)_incrementDays);
                return _incrementDays.ToString();
            }
        }
        
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(39873)]
        public int PaymentDay
        {
            get { return _paymentDay; }
            set { _paymentDay = value; }
        }

        [Browsable(false)]
        public DateTime SyncStamp
        {
            get { return _syncStamp; }
            set { _syncStamp = value; }
        }

        // Shallow copy of all fields, so the clone shares the weekday converter with the original.
        public PaymentModeBE Clone()
        {
            return (PaymentModeBE)this.MemberwiseClone();
        }

        // Any mode other than the three handled below returns the input date unchanged.
        public DateTime CalculateDueDate(DateTime date)
        {
            DateTime dueDate = date;
            if (_paymentModeType == PaymentModeType.Days)
            {
                dueDate = date.AddDays(_incrementDays);
            }
            else if (_paymentModeType == PaymentModeType.DayOfTheMonthAfter)
            {
                // Example: a date of 10 Jan 2024 with PaymentDay 30 gives 9 Feb 2024, a 29-day
                // month. IncrementDays 31 is clamped to 29 Feb, 15 gives 15 Feb, and 5, being
                // before the 9th, moves on to 5 Mar. IncrementDays below 1 makes the DateTime
                // constructor throw.
                dueDate = date.AddDays(_paymentDay);
                int daysinmonth = DateTime.DaysInMonth(dueDate.Year, dueDate.Month);

                if (_incrementDays > daysinmonth)
                    dueDate = new DateTime(dueDate.Year, dueDate.Month, daysinmonth);
                else if (_incrementDays < dueDate.Day)
                {
                    dueDate = dueDate.AddMonths(1);
                    daysinmonth = DateTime.DaysInMonth(dueDate.Year, dueDate.Month);
                    if (_incrementDays > daysinmonth)
                        dueDate = new DateTime(dueDate.Year, dueDate.Month, daysinmonth);
                    else
                        dueDate = new DateTime(dueDate.Year, dueDate.Month, _incrementDays);
                }
                else
                    dueDate = new DateTime(dueDate.Year, dueDate.Month, _incrementDays);
            }
            else if (_paymentModeType == PaymentModeType.DayOfTheWeek)
            {
                // Uses System.DayOfWeek numbering, with Sunday as 0. Adding 7 before the modulo
                // keeps the result in 0..6 for targets 0..6. Example: from Wednesday (3) to target
                // 1 gives (1-3+7)%7 = 5 days, the next Monday; the same weekday gives 0, so the
                // date is due that day.
                int days = ((_incrementDays - (int)date.DayOfWeek) + 7) % 7;
                dueDate = date.AddDays(days);
            }
            return dueDate;
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", _id, _description);
        }
    }
}

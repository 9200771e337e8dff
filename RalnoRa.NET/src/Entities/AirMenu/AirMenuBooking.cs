/*
 * Holds booking settings that Json.NET maps to camelCase keys such as "bookingType". The
 * constructor fills in defaults, so a fresh or partly deserialized object still has usable values.
 * Clone gives a copy whose fields can be changed without touching the source.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RalnoRa.Entities.AirMenu
{
    public class AirMenuBooking
    {
        [JsonProperty("bookingType")]
        public string BookingType { get; set; }
        [JsonProperty("onlyAllowBooking")]
        public bool OnlyAllowBooking { get; set; }
        [JsonProperty("bookingMinimumTimeLimit")]
        public int BookingMinimumTimeLimit { get; set; }
        [JsonProperty("bookingMaximumTimeLimit")]
        public int BookingMaximumTimeLimit { get; set; }
        [JsonProperty("bookingMinuteInterval")]
        public int BookingMinuteInterval { get; set; }
        [JsonProperty("bookingIntervals")]
        public List<AirMenuBookingInterval> BookingIntervals { get; set; }

        public AirMenuBooking()
        {
            BookingType = "disabled";
            BookingMinimumTimeLimit = 30;
            // 24 * 60 * 2 = 2880.
            BookingMaximumTimeLimit = 24 * 60 * 2;
            BookingMinuteInterval = 30;
            BookingIntervals = new List<AirMenuBookingInterval>();
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the clone and the original share one
        /// BookingIntervals list. Adding to or removing from it in one object changes the other.
        /// </summary>
        public AirMenuBooking Clone()
        {
            return (AirMenuBooking)MemberwiseClone();
        }
    }
}

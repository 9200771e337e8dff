/*
 * Describes one booking interval by day, start and duration, and never leaves Day at the enum's
 * zero value.
 */
using Newtonsoft.Json;

namespace RalnoRa.Entities.AirMenu
{
    public class AirMenuBookingInterval
    {
        private AirMenuSchedule _day = AirMenuSchedule.AllWeek;

        [JsonProperty("day")]
        public AirMenuSchedule Day
        {
            get => _day;
            // A zero value, which an absent or zero JSON "day" also yields, is replaced with
            // AllWeek.
            set => _day = value == 0 ? AirMenuSchedule.AllWeek : value;
        }
        [JsonProperty("start")]
        public int Start { get; set; }
        [JsonProperty("duration")]
        public int Duration { get; set; }
    }
}

using System.Linq;
using Newtonsoft.Json;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Qero v2 campaign_point object
    /// </summary>
    public class QeroCampaignPoints
    {
        /// <summary>
        /// Backing fields hold the raw JSON text unchanged; nothing here parses, trims or validates
        /// it, so callers must convert points and bounds themselves and expect null when a field is
        /// absent from the response.
        /// </summary>
        private string _campaignId;
        private string _points;
        private string _available;
        private string _expireTo;
        private string _totalGain;
        private string _expireFrom;
        private string _amountNextCredit;
        /// <summary>
        /// Floor is kept as text like the point values, so comparisons against Points or Available
        /// need numeric conversion first.
        /// </summary>
        private string _floor;

        /// <summary>
        /// The Qero campaign id
        /// </summary>
        [JsonProperty("Campaign_id")]
        public string CampaignId { get => _campaignId; set => _campaignId = value; }

        /// <summary>
        /// Maximum number of points for this campaign, format #.#####
        /// </summary>
        [JsonProperty("points")]
        public string Points { get => _points; set => _points = value; }

        /// <summary>
        /// Points that currently can be used in purchases, format #.#####
        /// </summary>
        [JsonProperty("available")]
        public string Available { get => _available; set => _available = value; }

        /// <summary>
        /// Expire to value
        /// </summary>
        [JsonProperty("expire_to")]
        public string ExpireTo { get => _expireTo; set => _expireTo = value; }

        /// <summary>
        /// Amount of ponits that were gained in all time
        /// </summary>
        [JsonProperty("total_gain")]
        public string TotalGain { get => _totalGain; set => _totalGain = value; }

        /// <summary>
        /// Expire from value
        /// </summary>
        [JsonProperty("expire_from")]
        public string ExpireFrom { get => _expireFrom; set => _expireFrom = value; }
        /// <summary>
        /// Amount of points that will be credited next batch issue
        /// </summary>
        [JsonProperty("amount_next_credit")]
        public string AmountNextCredit { get => _amountNextCredit; set => _amountNextCredit = value; }
        /// <summary>
        /// Amount of points used that can be used before maximum value is exceeded
        /// </summary>
        [JsonProperty("floor")]
        public string Floor { get => _floor; set => _floor = value; }
    }
}

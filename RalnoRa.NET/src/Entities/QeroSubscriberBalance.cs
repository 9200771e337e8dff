/*
 * Carries a subscriber balance read from JSON. Each property is mapped by a JsonProperty attribute
 * to a snake_case key, and Newtonsoft.Json fills the object by calling the parameterless
 * constructor and then the setters. The type holds no logic of its own, so any key missing from
 * the payload leaves its decimal at 0 and its string or list at null.
 */
namespace RalnoRa.Entities
{
    using System.Collections.Generic;

    using Newtonsoft.Json;

    public class QeroSubscriberBalance
    {
        #region Fields

        private decimal _quantity;
        private decimal _points;
        private decimal _available;
        private decimal _totalGain;
        private decimal _maxPointsUsePercentage;
        private string _hash;
        /// <summary>
        /// Stays null unless the payload has a campaign_points array; an empty array gives an empty
        /// list instead.
        /// </summary>
        private List<QeroCampaignPoints> _campaignPoints;
        private string _campaignsURL;
        private string _clientProfile;
        private decimal _sharedCardPoints;
        #endregion

        #region Properties
        /// <summary>
        /// A JSON null for this or any other decimal key makes Newtonsoft.Json throw while
        /// converting, because decimal cannot hold null; a missing key just leaves 0.
        /// </summary>
        [JsonProperty("quantity")]
        public decimal Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                _quantity = value;
            }
        }

        [JsonProperty("points")]
        public decimal Points
        {
            get
            {
                return _points;
            }
            set
            {
                _points = value;
            }
        }

        [JsonProperty("available")]
        public decimal Available
        {
            get
            {
                return _available;
            }
            set
            {
                _available = value;
            }
        }

        [JsonProperty("total_gain")]
        public decimal TotalGain
        {
            get
            {
                return _totalGain;
            }
            set
            {
                _totalGain = value;
            }
        }

        /// <summary>
        /// Stored exactly as the payload gives it; nothing here checks its range or scales it.
        /// </summary>
        [JsonProperty("max_points_use_percentage")]
        public decimal MaxPointsUsePercentage
        {
            get
            {
                return _maxPointsUsePercentage;
            }
            set
            {
                _maxPointsUsePercentage = value;
            }
        }

        /// <summary>
        /// Kept as the string read from JSON; this class neither computes nor checks it.
        /// </summary>
        [JsonProperty("hash")]
        public string Hash
        {
            get
            {
                return _hash;
            }
            set
            {
                _hash = value;
            }
        }

        [JsonProperty("campaign_points")]
        public List<QeroCampaignPoints> CampaignPoints
        {
            get
            {
                return _campaignPoints;
            }
            set
            {
                _campaignPoints = value;
            }
        }

        [JsonProperty("campaigns_url")]
        public string CampaignsURL
        {
            get
            {
                return _campaignsURL;
            }
            set
            {
                _campaignsURL = value;
            }
        }

        [JsonProperty("client_profile")]
        public string ClientProfile
        {
            get
            {
                return _clientProfile;
            }
            set
            {
                _clientProfile = value;
            }
        }

        [JsonProperty("shared_card_points")]
        public decimal SharedCardPoints
        {
            get
            {
                return _sharedCardPoints;
            }
            set
            {
                _sharedCardPoints = value;
            }
        }

        #endregion

        #region Construtor

        /// <summary>
        /// Leaves every field at its default; Newtonsoft.Json calls it and then assigns each key
        /// found in the payload.
        /// </summary>
        public QeroSubscriberBalance() { }

        #endregion
    }
}

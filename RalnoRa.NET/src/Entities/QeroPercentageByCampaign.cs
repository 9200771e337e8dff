/*
 * Pairs a campaign id with a discount percentage, mapped to campaign_id and percentage by
 * Newtonsoft.Json attributes; QeroDiscountsPercentages holds a list of these. Both values are
 * plain strings, and the parameterless constructor leaves them null.
 */
namespace RalnoRa.Entities
{
    public class QeroPercentageByCampaign
    {
        #region variables
        private string _campaignId;
        private string _percentage;

        /// <summary>
        /// id da campanha
        /// </summary>
        [Newtonsoft.Json.JsonProperty("campaign_id")]
        public string CampaignId
        {
            get { return _campaignId; }
            set { _campaignId = value; }
        }

        /// <summary>
        /// percentagem de desconto
        /// </summary>
        [Newtonsoft.Json.JsonProperty("percentage")]
        public string Percentage
        {
            get { return _percentage; }
            set { _percentage = value; }
        }

        #endregion variables

        public QeroPercentageByCampaign()
        {
        }
    }
}

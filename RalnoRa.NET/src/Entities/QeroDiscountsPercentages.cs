/*
 * Holds one product's discount data, mapped to JSON keys by Newtonsoft.Json attributes: a product
 * id, an overall percentage and a list of per-campaign percentages, each a
 * QeroPercentageByCampaign. Percentages stay strings, so no number parsing happens in this class.
 */
using System.Collections.Generic;

namespace RalnoRa.Entities
{
    public class QeroDiscountsPercentages
    {
        #region variables
        private string _productId;
        private string _percentage;
        /// <summary>
        /// The constructor does not create this list, so PercentageByCampaign stays null until it
        /// is set or filled by deserialization from a percentage_by_campaign key.
        /// </summary>
        private List<QeroPercentageByCampaign> _percentageByCampaign;

        /// <summary>
        /// Id do produto
        /// </summary>
        [Newtonsoft.Json.JsonProperty("product_id")]
        public string ProductId
        {
            get { return _productId; }
            set { _productId = value; }
        }

        /// <summary>
        /// Percentagem de desconto
        /// </summary>
        [Newtonsoft.Json.JsonProperty("percentage")]
        public string Percentage
        {
            get { return _percentage; }
            set { _percentage = value; }
        }

        /// <summary>
        /// Percentagem de desconto por campanha
        /// </summary>
        [Newtonsoft.Json.JsonProperty("percentage_by_campaign")]
        public List<QeroPercentageByCampaign> PercentageByCampaign
        {
            get { return _percentageByCampaign; }
            set { _percentageByCampaign = value; }
        }

        #endregion variables

        public QeroDiscountsPercentages()
        {
        }
    }
}

using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json.Linq;

namespace RalnoRa.Entities.AirMenu
{
    /// <summary>
    /// An item of an order; its children are the complements chosen for it.
    /// </summary>
    public class AmItem : AmRelationItemBase
    {
        public decimal AuxPrice { get; set; }

        /// <summary>
        /// The item's extraInfo entries as they came in the order; not written to XML.
        /// </summary>
        [XmlIgnore]
        public List<JObject> ExtraInfo { get; set; }

        public AmItem()
        {
            ExtraInfo = new List<JObject>();
        }
    }
}

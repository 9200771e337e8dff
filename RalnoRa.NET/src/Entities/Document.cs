namespace RalnoRa.Entities
{
    using System;
    using System.ComponentModel;

    using Newtonsoft.Json;

    /// <summary>
    /// Any document, of sale, purchase, stock or receipt: known by its Guid and by its type,
    /// series and number. SerieId and DocNumber are the series and number under the names the
    /// document links (EntityLinkCellTemplate) use.
    /// </summary>
    public abstract class Document : ExtendableObject
    {
        public Guid Guid { get; set; }
        public int Number { get; set; }
        public int Series { get; set; }
        public int Type { get; set; }

        [Browsable(false)]
        [JsonIgnore]
        public int SerieId
        {
            get { return Series; }
            set { Series = value; }
        }

        [Browsable(false)]
        [JsonIgnore]
        public int DocNumber
        {
            get { return Number; }
            set { Number = value; }
        }
    }
}

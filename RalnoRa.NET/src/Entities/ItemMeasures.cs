namespace RalnoRa.Entities
{
    /// <summary>
    /// The names of the up to three measures (for example length, width, height) a unit of
    /// measure is made of (ItemUnitBE.Measures, columns Measure1Description to Measure3Description).
    /// </summary>
    public class ItemMeasures
    {
        public string Measure1Description { get; set; }
        public string Measure2Description { get; set; }
        public string Measure3Description { get; set; }
        public string Formula { get; set; }

        public ItemMeasures Clone()
        {
            return (ItemMeasures)this.MemberwiseClone();
        }
    }
}

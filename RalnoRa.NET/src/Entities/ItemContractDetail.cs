namespace RalnoRa.Entities
{
    /// <summary>
    /// What a contract item covers: a component item (or any, when empty) up to a value and a
    /// quantity.
    /// </summary>
    public class ItemContractDetail
    {
        public int Id { get; set; }
        public string ItemKeyId { get; set; }
        public string ComponentKeyId { get; set; }
        public int DetailType { get; set; }
        public decimal MaxValue { get; set; }
        public decimal MaxQuantity { get; set; }
        public string AttributeCode { get; set; }
    }
}

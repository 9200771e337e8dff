namespace RalnoRa.Entities
{
    /// <summary>
    /// Contiene los datos de un medio de pago
    /// </summary>
    public class DeliveryPaymentTypeBE
    {
        public DeliveryPaymentTypeBE()
        {
        }

        public string Id { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Price is decimal, so amounts stay exact in base ten.
        /// </summary>
        public decimal Price { get; set; }

        public string Type { get; set; }

        public bool Selected { get; set; }
    }
}

/*
 * Base type for a payment method, with an active flag and a mapped payment type id.
 */
using Newtonsoft.Json;

namespace RalnoRa.Entities.AirMenu.Payment
{
    public class AirMenuPayment
    {
        public bool Active { get; set; }
        public int XDPaymentTypeId { get; set; }
        /// <summary>
        /// Get-only, so it is fixed by the subclass constructor. Json.NET writes it under the key
        /// "pamentMethod".
        /// </summary>
        [JsonProperty("pamentMethod")]
        public string PaymentMethodName { get; }

        /// <summary>
        /// Does nothing by default. Subclasses may override it.
        /// </summary>
        public virtual void Clear()
        {

        }

        public AirMenuPayment(string paymentMethodName)
        {
            PaymentMethodName = paymentMethodName;
        }
    }
}

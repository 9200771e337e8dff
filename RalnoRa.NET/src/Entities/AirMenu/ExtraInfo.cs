using System;

namespace RalnoRa.Entities.AirMenu
{
    /// <summary>
    /// The customer and delivery data that come with an order.
    /// </summary>
    public class ExtraInfo
    {
        public string Name { get; set; }
        public string Country { get; set; }
        public string MobilePhone1 { get; set; }
        public string MobilePhone2 { get; set; }
        public string PostalCode { get; set; }
        public string Address { get; set; }
        public int DoorNumber { get; set; }
        public string complement { get; set; }
        public string City { get; set; }
        public string Neighborhood { get; set; }
        public string ReferencePoint { get; set; }
        public string Vat { get; set; }
        public string Obs { get; set; }
        public DateTime DeliveryDate { get; set; }
        public string AM_PROVIDER_ORDER_ID { get; set; }
        public string AM_PROVIDER_NAME { get; set; }
        public string Payment { get; set; }
        /// <summary>
        /// True when the order asks for a billing document (AM_CALL_NotifyPOS).
        /// </summary>
        public bool IssueBillingDocument { get; set; }
        public string NotifyPOS { get; set; }
    }
}

/*
 * A customer or supplier record built on Account: addresses, contacts, bank data, and defaults for
 * prices, payments, discount and credit limit. Clone returns a copy whose collections can be
 * edited without changing the original's collections. Only AllowBalanceCalculation switches on the
 * balance flag, which the providers check before working out BalanceData.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class Entity : Account
    {
        public string Address { get; set; }
        public string AddressLine2 { get; set; }
        public List<EntityAddress> AddressList { get; set; }
        /// <summary>
        /// Balance is worked out by the providers only for entities that allow it.
        /// </summary>
        public void AllowBalanceCalculation(bool allow)
        {
            // BalanceCalculationAllowed has a private setter, and this is the only place in the
            // class that sets it.
            this.BalanceCalculationAllowed = allow;
        }

        public bool BalanceCalculationAllowed { get; private set; }
        /// <summary>
        /// An EntityBalance whose Balance adds the unexpired amount and the four overdue periods.
        /// </summary>
        public EntityBalance BalanceData { get; set; }
        public string BankCardNumber { get; set; }
        public string BankIBAN { get; set; }
        public string BankIdentifierCode { get; set; }
        public string BankName { get; set; }
        public string City { get; set; }
        /// <summary>
        /// MemberwiseClone copies every field shallowly, so RelatedEntity, BalanceData and Types
        /// remain shared with the original.
        /// </summary>
        public Entity Clone()
        {
            var clone = (Entity)this.MemberwiseClone();
            // CustomValues must be non-null here, since the Dictionary constructor throws on a
            // null source. The copy always ignores case, whatever comparer the original used.
            clone.CustomValues = new Dictionary<string, object>(this.CustomValues, StringComparer.InvariantCultureIgnoreCase);
            // The lists are new, but they hold the same address, contact and account objects, so
            // editing an item in the clone also changes it in the original. A null list stays
            // null.
            clone.AddressList = this.AddressList == null ? null : new List<EntityAddress>(this.AddressList);
            clone.ContactList = this.ContactList == null ? null : new List<EntityContactsBE>(this.ContactList);
            clone.AccountList = this.AccountList == null ? null : new List<BankAccount>(this.AccountList);
            return clone;
        }
        public string Complement { get; set; }
        public string ContactName { get; set; }
        public string ContactPhone { get; set; }
        public string Country { get; set; }
        public DateTime DateOfBirth { get; set; }
        public int DefaultPaymentMode { get; set; }
        public int DefaultPaymentType { get; set; }
        public int DefaultRetailPrice { get; set; }
        public int DeliveryRegionId { get; set; }
        public decimal Discount { get; set; }
        public string Email1 { get; set; }
        public string Email2 { get; set; }
        public string EntityID { get; set; }
        /// <summary>
        /// Holds the numbers of EntityBE.TypeEntity: 0 for a customer, 1 for a supplier.
        /// </summary>
        public int EntityType { get; set; }
        public string Fax1 { get; set; }
        public string Fax2 { get; set; }
        public Guid Guid { get; set; }
        public int HoldingTaxType { get; set; }
        public int Id { get; set; }
        public bool IsCustomer { get; set; }
        public bool IsNew { get; set; }
        public bool IsSuplier { get; set; }
        public DateTime LastPurchase { get; set; }
        public string Latitude { get; set; }
        public decimal LimitCredit { get; set; }
        public string Longitude { get; set; }
        public string MobilePhone1 { get; set; }
        public string MobilePhone2 { get; set; }
        public string Neighborhood { get; set; }
        public string Obs { get; set; }
        public string Password { get; set; }
        public string Phone1 { get; set; }
        public string Phone2 { get; set; }
        public string Phone3 { get; set; }
        public string Phone4 { get; set; }
        public Guid PictureId { get; set; }
        public string PortNumber { get; set; }
        public string PostalCode { get; set; }
        public int PriceLine { get; set; }
        public string Reference { get; set; }
        /// <summary>
        /// Clone does not copy the linked entity; the original and the clone both point to the same
        /// instance.
        /// </summary>
        public Entity RelatedEntity { get; set; }
        public int SalesMan { get; set; }
        public int SalesZoneId { get; set; }
        public string State { get; set; }
        public Guid ThumbId { get; set; }
        public string TypeHolder { get; set; }
        public Dictionary<int, EntityTypes> Types { get; set; }
        public string Vat { get; set; }
        public int WarehouseId { get; set; }
        public string WarningMessage { get; set; }
        public string WebSite { get; set; }
        public DateTime SyncStamp { get; set; }
    }
}

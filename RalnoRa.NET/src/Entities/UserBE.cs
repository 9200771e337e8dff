/*
 * Holds one user's personal data, defaults, rights flags and preferences. CheckActionPermission
 * decides whether the user may perform an action, and Clone gives a shallow copy. The other part
 * of this partial class adds the user's group and country to search index data.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public partial class UserBE
    {

        public string Address { get; set; }
        public int BI { get; set; }
        public int ChangePassword { get; set; }
        public string City { get; set; }
        public bool CloseAccount { get; set; }
        public decimal Commission { get; set; }
        public string Country { get; set; }
        public int DefaultAccountId { get; set; }
        public int DefaultDocumentTypeId { get; set; }
        public int DefaultSerieId { get; set; }
        public bool Discount { get; set; }
        public string Email { get; set; }
        public int GroupId { get; set; }
        public int Id { get; set; }
        public bool Inactive { get; set; }
        public bool IsAdmin { get; set; }
        public DateTime LastSale { get; set; }
        public bool Manager { get; set; }
        public decimal MaxDiscount { get; set; }
        public string MobilePhone { get; set; }
        public string Name { get; set; }
        public string Obs { get; set; }
        public bool PartialPayments { get; set; }
        public string Password { get; set; }
        public string Phone { get; set; }
        public Guid PictureId { get; set; }
        public string PostalCode { get; set; }
        public int Profile { get; set; }
        public string SchedulerResource { get; set; }
        public string State { get; set; }
        public bool Supervisor { get; set; }
        public Guid ThumbId { get; set; }
        public bool Transfers { get; set; }
        public string Vat { get; set; }
        public UserPreferences Preferences { get; set; }

        /// <summary>
        /// Administrators may do everything; other users what their group's permissions list.
        /// </summary>
        public bool CheckActionPermission(string actionKey)
        {
            // Administrators pass before any group lookup, so a missing group list never blocks
            // them.
            if (this.IsAdmin)
                return true;
            // The group comes from the global employee group list by GroupId. With no list, no
            // matching group or no permissions, the answer is false. Only the key's presence
            // counts: a permissions entry for "Refund", whatever its value, lets a non-admin do
            // "Refund".
            var group = GlobalVars.GlobalListEmployeeGroup?.FirstOrDefault(x => x.Id == this.GroupId);
            return group != null && group.Permissions != null && group.Permissions.ContainsKey(actionKey);
        }

        public UserBE Clone()
        {
            // MemberwiseClone copies field values only, so any reference-type members are shared
            // between the original and the copy.
            return (UserBE)this.MemberwiseClone();
        }
    }
}

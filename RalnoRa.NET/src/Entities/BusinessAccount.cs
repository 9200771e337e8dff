/*
 * Describes a bank or cashier account of the business (Type) with balance limits, working capital,
 * a password and user permissions; CashierControl decides whether it counts as an online cashier.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class BusinessAccount : ExtendableObject
    {
        public int AccountOwner { get; set; }
        public CashierControl CashierControl { get; set; }
        public string Description { get; set; }
        public int Id { get; set; }
        /// <summary>
        /// A cashier account opened without the user's intervention follows the terminal online.
        /// </summary>
        public bool IsOnlineCashier()
        {
            // Only CashierControl is checked, so the result does not depend on Type being cashier.
            return this.CashierControl == CashierControl.AutomaticOpening;
        }
        public decimal MaxBalance { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        public AccountTypes Type { get; set; }
        public string UserPermissions { get; set; }
        /// <summary>
        /// Kept beside the UserPermissions string; the class does not convert one into the other.
        /// </summary>
        public List<string> UsersPermissionList { get; set; }
        public decimal WarningBalance { get; set; }
        public decimal WorkingCapital { get; set; }
    }
}

using System;
using System.Collections.Generic;

namespace RalnoRa.Entities.AirMenu
{
    /// <summary>
    /// One order of a table as read from the online ordering platform.
    /// </summary>
    public class Order : IDeliveryOrder
    {
        public DateTime OrderDate { get; set; }
        public string Title { get; set; }
        public string MenuRelation { get; set; }
        public string UserName { get; set; }
        public int OrderId { get; set; }
        public int OrderCounter { get; set; }
        public string EmployeeId { get; set; }
        public string PaymentMethod { get; set; }
        public string UserId { get; set; }
        public List<ActiveFlags> activeFlags { get; set; }
        public ExtraInfo ExtraInfo { get; set; }
        public AmTable Table { get; set; }

        /// <summary>
        /// True when one of the order's active flags marks it canceled.
        /// </summary>
        public bool IsCanceled()
        {
            if (activeFlags == null)
                return false;

            return activeFlags.Exists(f => f != null && f.key != null &&
                (f.key.Equals("CANCELED", StringComparison.OrdinalIgnoreCase) || f.key.Equals("CANCELLED", StringComparison.OrdinalIgnoreCase)));
        }
    }
}

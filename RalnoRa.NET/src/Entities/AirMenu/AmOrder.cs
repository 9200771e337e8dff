/*
 * Wraps a list of Order objects with action, status and error details. It can report whether any
 * order in the list is canceled.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Entities.AirMenu
{
    public class AmOrder
    {
        public string Action { get; set; }        
        public string Status { get; set; }        
        public int StatusCode { get; set; }        
        public int ErrorCode { get; set; }        
        public string ErrorName { get; set; }        
        public List<Order> OrdersList { get; set; }

        /// <summary>
        /// Returns true as soon as one order's IsCanceled() is true. A null or empty list gives
        /// false.
        /// </summary>
        public bool HasCancelations()
        {
            if(OrdersList != null)            
            {
                return OrdersList.Exists(x => x.IsCanceled());                             
            }

            return false;
        }

        public AmOrder()
        {
            OrdersList = new List<Order>();
        }

        /// <summary>
        /// Depends on OrdersList being non-null. The constructor creates it, but the public setter
        /// can replace it with null.
        /// </summary>
        public void AddOrder(Order order)
        {
            OrdersList.Add(order);
        }
    }
}

/*
 * Carries one kitchen request: the item key and description, quantity, an observation, the date,
 * and the employee, terminal and sale zone area object ids. The properties only get and set their
 * private fields, and no defaults are assigned, so the strings are null, the numbers zero and the
 * date DateTime.MinValue until set. The quantity is a decimal, so fractional amounts can be
 * stored.
 */
using System;

namespace RalnoRa.Entities
{
    public class KitchenRequestBE
    {
        private int xconfigSaleZoneAreaObjectId;
        private int employeeId;
        private string itemKeyId;
        private string itemDescription;
        private int terminalId;
        private decimal quantity;
        private string observation;
        private DateTime date;

        public int XconfigSaleZoneAreaObjectId
        {
            get { return xconfigSaleZoneAreaObjectId; }
            set { xconfigSaleZoneAreaObjectId = value; }
        }

        public string ItemDescription
        {
            get { return itemDescription; }
            set { itemDescription = value; }
        }

        public string Observation
        {
            get { return observation; }
            set { observation = value; }
        }

        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }

        public decimal Quantity
        {
            get { return quantity; }
            set { quantity = value; }
        }

        public int TerminalId
        {
            get { return terminalId; }
            set { terminalId = value; }
        }

        public string ItemKeyId
        {
            get { return itemKeyId; }
            set { itemKeyId = value; }
        }

        public int EmployeeId
        {
            get { return employeeId; }
            set { employeeId = value; }
        }
    }
}

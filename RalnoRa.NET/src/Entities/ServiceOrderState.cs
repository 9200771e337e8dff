/*
 * Maps a service order state to and from the data layer through explicitly implemented
 * ISimpleObject members, which can be reached only through that interface.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    /// <summary>
    /// A state of a service order (table ServiceOrderStates); entering one may close the order's
    /// pending quotes.
    /// </summary>
    public class ServiceOrderState : RalnoRa.Data.ISimpleObject
    {
        public bool ClosePendingQuotes { get; set; }
        public string Description { get; set; }
        public string KeyId { get; set; }

        string RalnoRa.Data.ISimpleObject.TableName => "ServiceOrderStates";

        /// <summary>
        /// FieldList, Fill and the switch in GetValue all name the same three columns, so a new
        /// column has to be added to all three.
        /// </summary>
        string[] RalnoRa.Data.ISimpleObject.FieldList => new string[] { "KeyId", "Description", "ClosePendingQuotes" };

        string[] RalnoRa.Data.ISimpleObject.PrimaryKeys => new string[] { "KeyId" };

        void RalnoRa.Data.ISimpleObject.Fill(DataRow dr)
        {
            // A null row leaves the object unchanged. So does a DBNull column, which keeps the
            // property's current value instead of resetting it.
            if (dr == null)
                return;
            if (!dr.IsNull("KeyId"))
                KeyId = dr["KeyId"].ToString();
            if (!dr.IsNull("Description"))
                Description = dr["Description"].ToString();
            // Convert.ToBoolean accepts a bool or a number from the row, and any nonzero number
            // gives true.
            if (!dr.IsNull("ClosePendingQuotes"))
                ClosePendingQuotes = Convert.ToBoolean(dr["ClosePendingQuotes"]);
        }

        object RalnoRa.Data.ISimpleObject.GetValue(string field)
        {
            // Field names match regardless of case, so "keyid" returns KeyId. An unknown name
            // gives null rather than an error.
            switch (field.ToUpper())
            {
                case "KEYID":
                    return KeyId;
                case "DESCRIPTION":
                    return Description;
                case "CLOSEPENDINGQUOTES":
                    return ClosePendingQuotes;
                default:
                    return null;
            }
        }
    }
}

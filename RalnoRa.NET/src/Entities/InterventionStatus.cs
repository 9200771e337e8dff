/*
 * Maps an intervention status to its one-column table through ISimpleObject: the explicit members
 * give the table, its field list and key, Fill reads a row and GetValue answers by field name.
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
    /// A state an intervention can be in (table InterventionStatus): its text is its key.
    /// </summary>
    public class InterventionStatus : RalnoRa.Data.ISimpleObject
    {
        public string Status { get; set; }

        string RalnoRa.Data.ISimpleObject.TableName => "InterventionStatus";

        string[] RalnoRa.Data.ISimpleObject.FieldList => new string[] { "Status" };

        string[] RalnoRa.Data.ISimpleObject.PrimaryKeys => new string[] { "Status" };

        void RalnoRa.Data.ISimpleObject.Fill(DataRow dr)
        {
            // A null row or a DBNull status leaves Status unchanged.
            if (dr != null && !dr.IsNull("Status"))
                Status = dr["Status"].ToString();
        }

        object RalnoRa.Data.ISimpleObject.GetValue(string field)
        {
            // Field names match in any case, e.g. "status"; any other name gives null.
            return field.ToUpper() == "STATUS" ? Status : null;
        }
    }
}

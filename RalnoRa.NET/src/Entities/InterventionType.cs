/*
 * Maps an intervention type to its one-column table through ISimpleObject, so its description is
 * both its only field and its primary key; Fill reads it from a row and GetValue returns it by
 * name.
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
    /// A kind of intervention (table InterventionType), known by its description.
    /// </summary>
    public class InterventionType : RalnoRa.Data.ISimpleObject
    {
        public string Description { get; set; }

        string RalnoRa.Data.ISimpleObject.TableName => "InterventionType";

        string[] RalnoRa.Data.ISimpleObject.FieldList => new string[] { "Description" };

        string[] RalnoRa.Data.ISimpleObject.PrimaryKeys => new string[] { "Description" };

        void RalnoRa.Data.ISimpleObject.Fill(DataRow dr)
        {
            // A null row or a DBNull description leaves the current value in place.
            if (dr != null && !dr.IsNull("Description"))
                Description = dr["Description"].ToString();
        }

        object RalnoRa.Data.ISimpleObject.GetValue(string field)
        {
            // Any casing of "Description" returns the value; every other name gives null.
            return field.ToUpper() == "DESCRIPTION" ? Description : null;
        }
    }
}

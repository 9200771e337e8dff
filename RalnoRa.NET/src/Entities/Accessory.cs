namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    /// <summary>
    /// An accessory left with a service order; the known ones are the table accessories.
    /// </summary>
    public class Accessory : RalnoRa.Data.ISimpleObject
    {
        public string Description { get; set; }
        public string SerialNumber { get; set; }

        /// <summary>
        /// An accessory stored as plain text (EquipmentType.DefaultAccessories) is its description.
        /// </summary>
        public static explicit operator Accessory(string description)
        {
            return new Accessory { Description = description };
        }

        string RalnoRa.Data.ISimpleObject.TableName => "accessories";

        string[] RalnoRa.Data.ISimpleObject.FieldList => new string[] { "Description" };

        string[] RalnoRa.Data.ISimpleObject.PrimaryKeys => new string[] { "Description" };

        void RalnoRa.Data.ISimpleObject.Fill(DataRow dr)
        {
            if (dr != null && !dr.IsNull("Description"))
                Description = dr["Description"].ToString();
        }

        object RalnoRa.Data.ISimpleObject.GetValue(string field)
        {
            return field.ToUpper() == "DESCRIPTION" ? Description : null;
        }
    }
}

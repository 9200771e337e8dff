/*
 * Maps a service order task to table ServiceOrderTasks through ISimpleObject: the explicit members
 * name the table, its two columns and its key KeyId, Fill copies the columns from a row and
 * GetValue returns one by name.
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
    /// A task of a service order (table ServiceOrderTasks).
    /// </summary>
    public class InterventionTask : RalnoRa.Data.ISimpleObject
    {
        public string KeyId { get; set; }
        public string Description { get; set; }

        string RalnoRa.Data.ISimpleObject.TableName => "ServiceOrderTasks";

        string[] RalnoRa.Data.ISimpleObject.FieldList => new string[] { "KeyId", "Description" };

        /// <summary>
        /// Only KeyId is the key, so two rows with one KeyId and different descriptions count as
        /// the same task.
        /// </summary>
        string[] RalnoRa.Data.ISimpleObject.PrimaryKeys => new string[] { "KeyId" };

        void RalnoRa.Data.ISimpleObject.Fill(DataRow dr)
        {
            // DBNull columns keep their earlier values.
            if (dr == null)
                return;
            if (!dr.IsNull("KeyId"))
                KeyId = dr["KeyId"].ToString();
            if (!dr.IsNull("Description"))
                Description = dr["Description"].ToString();
        }

        object RalnoRa.Data.ISimpleObject.GetValue(string field)
        {
            // The name is upper-cased before matching, so "keyid" and "KeyId" both return KeyId;
            // unknown names fall through to null.
            switch (field.ToUpper())
            {
                case "KEYID":
                    return KeyId;
                case "DESCRIPTION":
                    return Description;
            }
            return null;
        }
    }
}

/*
 * Adds a customer-name column to the contract sales row, looking the name up in the global entity
 * dictionary by the row's EntityKeyId.
 */
using System;

using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Extends ItemContractSalesBaseData with Customer Data
    /// </summary>
    public class ItemContractSalesData : ItemContractSalesBaseData
    {
        /// <summary>
        /// EntityKeyId entity reference
        /// </summary>
        [DisplayNameLocalized(38056)]
        [EntityType(typeof(RalnoRa.Entities.Entity), "ItemContractRec.EntityKeyId", true)]
        [EntityLinkCellTemplate(typeof(Entity), "EntityKeyId")]
        public string EntityName
        {
            get
            {
                // A key not found in the dictionary yields an empty string; a key that is found
                // returns the entry's Name, read through Account.
                if (GlobalVars.GlobalDictionaryEntities.ContainsKey(this.EntityKeyId))
                    return (GlobalVars.GlobalDictionaryEntities[this.EntityKeyId] as Account).Name;
                else
                    return string.Empty;
            }
        }
    }
}

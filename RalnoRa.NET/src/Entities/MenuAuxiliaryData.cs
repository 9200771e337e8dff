/*
 * Carries a Guid, a Price and a table id. Clone is a shallow MemberwiseClone, so if Price is a
 * reference type the copy shares it.
 */
using System;
using RalnoRa.Framework;

namespace RalnoRa.Entities
{
    public class MenuAuxiliaryData
    {
        #region Properties

        public Guid Guid { get; set; }

        public CommonStructures.Price Price { get; set; }

        public int TableId { get; set; }

        #endregion

        public MenuAuxiliaryData Clone()
        {
            return (MenuAuxiliaryData)this.MemberwiseClone();
        }
    }
}

/*
 * Defines log definitions for items and business-account ledger entries, each giving its entity
 * type and a key function for the audit records.
 */
using System;
using RalnoRa.Entities;

namespace RalnoRa.Utils
{
    [ClassTranslation("DATA_OPERATION_LOG.ITEM")]
    public class ItemBEDataLog : DataOperationLogBase<ItemBE>
    {
        #region Properties

        /// <summary>
        /// Uses an exact type comparison: only an ItemBE itself yields its KeyId. Anything else,
        /// including a subclass, logs an empty key.
        /// </summary>
        public override Func<object, string> GetKeyId => new Func<object, string>((s) =>
        {
            if (s.GetType() == typeof(ItemBE))
            {
                return (s as ItemBE).KeyId;
            }
            return string.Empty;
        });
        #endregion

    }

    [ClassTranslation("ACCOUNTING.DATA_OPERATION_LOG.BA_LEDGER")]
    public class BALedgerDataLog : DataOperationLogBase<BusinessAccountLedgerBE>
    {
        #region Properties

        /// <summary>
        /// The ledger key is the numeric Id as text; other types give an empty string.
        /// </summary>
        public override Func<object, string> GetKeyId => new Func<object, string>((s) =>
        {
            if (s.GetType() == typeof(BusinessAccountLedgerBE))
            {
                return (s as BusinessAccountLedgerBE).Id.ToString();
            }
            return string.Empty;
        });

        #endregion

    }

}

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    /// <summary>
    /// The item contracts of a document's customer: SetItemContracts loads the contracts still in
    /// force, ApplyEntityContracts ties the lines of a contract check-in document to the contract
    /// lines that cover them (references of type ItemContract), which the save then books against
    /// the contract's limits.
    /// </summary>
    public class ItemContractManager
    {
        private readonly DbUniversal _context;
        private List<ItemContractRecord> _contracts = new List<ItemContractRecord>();
        private string _entityKeyId;

        public ItemContractManager(DbUniversal context)
        {
            _context = context ?? Db.CurrentDatabase;
        }

        /// <summary>
        /// Loads the customer's contracts that are neither inactive, credited nor fully charged,
        /// oldest first, keeping those whose state is still valid. No customer: none.
        /// </summary>
        public void SetItemContracts(Entity entity)
        {
            _contracts = new List<ItemContractRecord>();
            _entityKeyId = entity != null ? entity.KeyId : null;
            if (string.IsNullOrEmpty(_entityKeyId))
                return;

            DataTable dt = _context.GetDataTable(
                "SELECT Guid FROM ItemContractRecord WHERE EntityKeyId = @p_entityKeyId AND Inactive = 0 AND Credited = 0 AND FullyCharged = 0 ORDER BY RecordDate;",
                _context.CreateParameter("@p_entityKeyId", _entityKeyId));
            if (dt == null)
                return;

            ItemContractRecordProvider provider = new ItemContractRecordProvider(_context);
            foreach (DataRow row in dt.Rows)
            {
                Guid guid;
                if (!Guid.TryParse(row["Guid"].ToString(), out guid))
                    continue;
                ItemContractRecord record = provider.Get(guid);
                if (record != null && (record.State == ItemContractState.Valid || record.State == ItemContractState.TemporaryValid))
                    _contracts.Add(record);
            }
        }

        /// <summary>
        /// On a new document of the contract check-in type (OtherConfigurations.ItemContractDocumentType)
        /// the contract references are built again for the loaded customer: each line goes to the
        /// first contract line that covers its item and still has room for its quantity and value
        /// (the gross value when the contract counts tax, else the net), counting what earlier lines
        /// of the document took. A line no contract covers gets no reference.
        /// </summary>
        public void ApplyEntityContracts(SalesDocumentManager manager)
        {
            ItemTransactionDocument document = manager.CurrentDocument;
            if (document == null || !document.IsNew)
                return;

            if (document.DocumentReferences == null)
                document.DocumentReferences = new List<DocumentReferenceBE>();
            document.DocumentReferences.RemoveAll(r => r.RelationType == DocumentRelationType.ItemContract);

            string checkInType = GlobalVars.GlobalXConfigBE != null && GlobalVars.GlobalXConfigBE.OtherConfigurations != null
                ? GlobalVars.GlobalXConfigBE.OtherConfigurations.ItemContractDocumentType
                : null;
            // The document takes its type key only when saved, so the type itself is asked.
            string typeKey = document.TypeEntity != null ? document.TypeEntity.KeyId : document.DocumentKeyId;
            if (string.IsNullOrEmpty(checkInType) || typeKey != checkInType
                || document.EntityId != _entityKeyId || document.Details == null)
                return;

            Dictionary<Guid, decimal> usedQuantity = new Dictionary<Guid, decimal>();
            Dictionary<Guid, decimal> usedValue = new Dictionary<Guid, decimal>();

            foreach (SalesDocumentDetail line in document.Details)
            {
                if (line.Item == null || line.State == DetailStateType.Deleted)
                    continue;

                foreach (ItemContractRecord contract in _contracts)
                {
                    decimal lineValue = contract.TaxInclude ? line.TotalAmount : line.TotalNetAmount;
                    if (contract.MaxValue > 0 && contract.TotalValue + Used(usedValue, contract.Guid) + lineValue > contract.MaxValue)
                        continue;

                    ItemContractDetailRecord cover = contract.Details.FirstOrDefault(d => Covers(d, line.Item)
                        && (d.MaxQuantity <= 0 || d.TotalQuantity + Used(usedQuantity, d.Guid) + line.Quantity <= d.MaxQuantity)
                        && (d.MaxValue <= 0 || d.TotalValue + Used(usedValue, d.Guid) + lineValue <= d.MaxValue));
                    if (cover == null)
                        continue;

                    usedQuantity[cover.Guid] = Used(usedQuantity, cover.Guid) + line.Quantity;
                    usedValue[cover.Guid] = Used(usedValue, cover.Guid) + lineValue;
                    usedValue[contract.Guid] = Used(usedValue, contract.Guid) + lineValue;

                    document.DocumentReferences.Add(new DocumentReferenceBE
                    {
                        RelationType = DocumentRelationType.ItemContract,
                        OriginDocumentGuid = contract.Guid,
                        OriginBodyGuid = cover.Guid,
                        DestinationDocumentGuid = document.Guid,
                        DestinationBodyGuid = line.Guid,
                        Quantity = line.Quantity
                    });
                    break;
                }
            }
        }

        private static decimal Used(Dictionary<Guid, decimal> used, Guid guid)
        {
            decimal value;
            return used.TryGetValue(guid, out value) ? value : 0;
        }

        /// <summary>
        /// A contract line covers the item it names (any item when it names none), or every item of
        /// the group or category it names.
        /// </summary>
        private static bool Covers(ItemContractDetailRecord contractLine, ItemBE item)
        {
            string key = contractLine.ComponentKeyId ?? string.Empty;
            switch (contractLine.DetailType)
            {
                case ItemContractDetailType.ItemGroup:
                    return key == item.GroupId.ToString();
                case ItemContractDetailType.ItemCategory:
                    return item.Categories != null && item.Categories.Values.Any(c => c != null && c.Id.ToString() == key);
                default:
                    return key.Length == 0 || key == item.KeyId;
            }
        }
    }
}

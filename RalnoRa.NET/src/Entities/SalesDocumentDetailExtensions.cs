/*
 * Builds sales document lines from stored rows. An optional pass reads each document's attribute,
 * batch, serial number and issue tables and joins them to the lines by line Guid.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using RalnoRa.Data;

    public static class SalesDocumentDetailExtensions
    {
        /// <summary>
        /// Adds to the list a line for each stored row that has an item (filled by FillFromBody),
        /// in the rows' order. With loadFullData each line also gets the attributes, batches,
        /// serial numbers and issues stored for it, read document by document of the rows.
        /// </summary>
        public static void FillFromBodies(this List<SalesDocumentDetail> details, ItemTransactionDocument document, List<DocumentBodyBE> bodies, bool loadFullData, DbUniversal context)
        {
            // A null list adds nothing. An empty list also adds nothing and reads no tables.
            if (bodies == null)
                return;

            // Each map is keyed by line Guid (body.Guid) and is filled from every document before
            // any line is built.
            var attributes = new Dictionary<Guid, List<ItemAttributeElement>>();
            var batches = new Dictionary<Guid, List<ItemBatch>>();
            var serialNumbers = new Dictionary<Guid, List<ItemSerialNumber>>();
            var issues = new Dictionary<Guid, List<ItemIssue>>();

            if (loadFullData)
            {
                var provider = new SalesDocumentProvider(context);
                // Each document is read once, even when many rows share it. A document whose rows
                // all lack an item is not read, since none of its lines would be built.
                foreach (Guid documentGuid in bodies.Where(x => !string.IsNullOrEmpty(x.ItemKeyId)).Select(x => x.DocumentGuid).Distinct())
                {
                    List<DataTable> tables = provider.GetDocumentDetailsData(documentGuid, true, false);
                    // A table name missing from the result gives null, which is passed to the
                    // provider call as it is.
                    Func<string, DataTable> table = name => tables.FirstOrDefault(x => x.TableName == name);
                    // AddAll overwrites by key, so if the same line Guid comes back from two
                    // documents, the later one wins.
                    AddAll(attributes, provider.GetAllAttributes(table("attributes")));
                    AddAll(batches, provider.GetAllBatches(table("batches")));
                    AddAll(serialNumbers, provider.GetAllSerialNumbers(table("serialNumbers")));
                    AddAll(issues, provider.GetAllItemIssues(table("ItemIssues")));
                }
            }

            foreach (DocumentBodyBE body in bodies)
            {
                if (string.IsNullOrEmpty(body.ItemKeyId))
                    continue;

                var detail = new SalesDocumentDetail();
                detail.FillFromBody(document, body);

                List<ItemAttributeElement> lineAttributes;
                if (attributes.TryGetValue(body.Guid, out lineAttributes))
                    detail.AttributesInfo = new ItemDocAttributeInfo { Attributes = ItemAttributeElement.ReorderAttributesByUserConfig(detail.ItemKeyId, lineAttributes) ?? new List<ItemAttributeElement>() };

                List<ItemBatch> lineBatches;
                if (batches.TryGetValue(body.Guid, out lineBatches))
                    detail.Batches = lineBatches;

                List<ItemSerialNumber> lineSerialNumbers;
                if (serialNumbers.TryGetValue(body.Guid, out lineSerialNumbers))
                    detail.ListItemSerialNumber = lineSerialNumbers;

                List<ItemIssue> lineIssues;
                if (issues.TryGetValue(body.Guid, out lineIssues))
                    detail.ItemIssues = lineIssues;

                details.Add(detail);
            }
        }

        private static void AddAll<T>(Dictionary<Guid, List<T>> target, Dictionary<Guid, List<T>> source)
        {
            // Copies each key of source into target and replaces any existing entry; the lists
            // themselves are shared, not copied.
            foreach (var pair in source)
                target[pair.Key] = pair.Value;
        }
    }
}

using System;
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public partial class ItemStockProvider
    {
        /// <summary>
        /// The MySQL query that RebuildItemStockOrders replays: every stock line (and every component
        /// of a composed sales line) of stock-controlled items from @p_taxpointdate onward, in date,
        /// close date and Id order. The columns are read by position: 0 item, 1 warehouse,
        /// 2 quantity, 3 flow, 4 behaviour, 5 date, 6 close date, 7 document, 8 detail, 9 origin
        /// detail, 10 relation type, 11 document type, 12 destination warehouse, 13 net amount
        /// (debit), 14 Id, 15 quantity taken from the origin; then Discount, AttributeCode and
        /// NetPrice by name.
        /// With useDetailDefinition the flow and behaviour stored on each line are used instead of
        /// its document type's. seriesIds limits the lines to those series. With afterInventory
        /// the query first builds the temporary table LastInventory (the last stock count of each
        /// item and warehouse, which the delete query of the rebuild also joins) and leaves out the
        /// lines dated before that count, except those with a destination warehouse.
        /// </summary>
        private string GetRebuildStockQuery(string itemKeyId, bool useDetailDefinition, List<int> seriesIds, bool afterInventory)
        {
            string flow = useDetailDefinition ? "db.StockFlow" : "dt.StockFlow";
            string behaviour = useDetailDefinition ? "db.StockBehavior" : "dt.StockBehaviour";

            string lastInventory = string.Empty, inventoryJoin = string.Empty, inventoryWhere = string.Empty;
            if (afterInventory)
            {
                // Stock counts are the movements of stock documents (type 3) with flow 5. A
                // temporary table may appear only once in a query, so this query joins the same
                // select as a derived table.
                const string lastInventorySelect = @"
                        SELECT iso.ItemKeyID, iso.WarehouseId, MAX(iso.TaxPointDate) AS TaxPointDate
                        FROM ItemStockOrders AS iso
                            INNER JOIN DocumentsHeaders AS dh ON iso.DocumentGuid = dh.Guid
                            INNER JOIN XConfigDocumentsTypes AS docs ON dh.DocumentTypeId = docs.Id
                        WHERE docs.DocumentType = 3 AND docs.StockFlow = 5
                        GROUP BY iso.ItemKeyID, iso.WarehouseId";
                lastInventory = @"
                    DROP TEMPORARY TABLE IF EXISTS LastInventory;
                    CREATE TEMPORARY TABLE LastInventory " + lastInventorySelect + ";";
                inventoryJoin = " LEFT JOIN (" + lastInventorySelect.Replace("{", "{{").Replace("}", "}}") + ") AS LastInventory ON LastInventory.ItemKeyID = {0} AND LastInventory.WarehouseId = db.OriginWarehouse ";
                inventoryWhere = " AND (db.TaxPointDate >= LastInventory.TaxPointDate OR LastInventory.TaxPointDate IS NULL OR db.DestinationWarehouse <> 0) ";
            }

            string seriesWhere = seriesIds == null ? string.Empty : " AND db.SerieId IN (" + string.Join(",", seriesIds) + ") ";

            string lines = string.Format(@"
                    SELECT
                        db.ItemKeyId AS ItemKeyId,
                        db.OriginWarehouse AS OriginWarehouse,
                        db.Quantity AS Quantity,
                        {0} AS StockFlow,
                        {1} AS StockBehaviour,
                        db.TaxPointDate AS TaxPointDate,
                        db.CloseDate AS CloseDate,
                        db.DocumentGuid AS DocumentGuid,
                        db.Guid AS Guid,
                        dr.OriginBodyGuid AS OriginBodyGuid,
                        dr.RelationType AS RelationType,
                        db.DocumentTypeId AS DocumentTypeId,
                        db.DestinationWarehouse AS DestinationWarehouse,
                        db.TotalNetAmount AS TotalNetAmount,
                        db.Id AS Id,
                        dr.Quantity AS OriginQuantity,
                        db.DiscountPercent1 AS Discount,
                        ifnull(iad.StockAttributeCode, '') AS AttributeCode,
                        db.NetPrice AS NetPrice
                    FROM DocumentsBodys AS db
                        INNER JOIN Items ON db.ItemKeyId = Items.KeyId
                        INNER JOIN XConfigDocumentsTypes AS dt ON db.DocumentTypeId = dt.Id
                        LEFT JOIN DocumentsReferences AS dr ON db.Guid = dr.DestinationBodyGuid
                        LEFT JOIN ItemAttributeDetails AS iad ON db.DocumentGuid = iad.DocumentGuid AND db.Guid = iad.DetailGuid
                        {2}
                    WHERE
                        Items.StockControl = 1 AND Items.ItemType <> 12 AND {0} <> 0
                        AND db.TaxPointDate >= @p_taxpointdate
                        AND (db.ParentGuid IS NULL OR db.ParentGuid = '' OR db.ParentGuid = '00000000-0000-0000-0000-000000000000')
                        {3}{4}{5}",
                flow, behaviour, string.Format(inventoryJoin, "db.ItemKeyId"), seriesWhere, inventoryWhere,
                string.IsNullOrEmpty(itemKeyId) ? string.Empty : " AND db.ItemKeyId = @p_itemKeyId ");

            string components = string.Format(@"
                    SELECT
                        ic.CompositionKeyId AS ItemKeyId,
                        db.OriginWarehouse AS OriginWarehouse,
                        ic.Quantity * db.Quantity AS Quantity,
                        {0} AS StockFlow,
                        {1} AS StockBehaviour,
                        db.TaxPointDate AS TaxPointDate,
                        db.CloseDate AS CloseDate,
                        db.DocumentGuid AS DocumentGuid,
                        db.Guid AS Guid,
                        dr.OriginBodyGuid AS OriginBodyGuid,
                        dr.RelationType AS RelationType,
                        db.DocumentTypeId AS DocumentTypeId,
                        db.DestinationWarehouse AS DestinationWarehouse,
                        db.TotalNetAmount AS TotalNetAmount,
                        db.Id AS Id,
                        ic.Quantity * dr.Quantity AS OriginQuantity,
                        db.DiscountPercent1 AS Discount,
                        '' AS AttributeCode,
                        db.NetPrice AS NetPrice
                    FROM ItemsComposition AS ic
                        INNER JOIN DocumentsBodys AS db ON ic.ItemKeyId = db.ItemKeyId
                        INNER JOIN Items ON Items.KeyId = ic.CompositionKeyId
                        INNER JOIN XConfigDocumentsTypes AS dt ON db.DocumentTypeId = dt.Id
                        LEFT JOIN DocumentsReferences AS dr ON db.Guid = dr.DestinationBodyGuid
                        {2}
                    WHERE
                        Items.StockControl = 1 AND {0} <> 0 AND dt.DocumentType = 0
                        AND db.TaxPointDate >= @p_taxpointdate
                        {3}{4}{5}",
                flow, behaviour, string.Format(inventoryJoin, "ic.CompositionKeyId"), seriesWhere, inventoryWhere,
                string.IsNullOrEmpty(itemKeyId) ? string.Empty : " AND ic.CompositionKeyId = @p_itemKeyId ");

            return lastInventory + @"
                SELECT * FROM
                (" + lines + @"
                    UNION ALL" + components + @"
                ) AS tabx
                ORDER BY TaxPointDate, CloseDate, Id;";
        }
    }
}

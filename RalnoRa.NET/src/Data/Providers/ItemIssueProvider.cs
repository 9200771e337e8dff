using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;

namespace RalnoRa.Data.Providers
{
    /// <summary>
    /// The issues (editions) of the items (table ItemIssue), with the quantity in stock of a
    /// warehouse (ItemIssueStock), and the issues taken by the documents' lines (ItemIssueDetail).
    /// Built for a line, the list offers what the line may take: the issues of its origin line
    /// when it has one, and for an outgoing flow that controls stock without negative stock only
    /// the issues still in stock.
    /// </summary>
    public class ItemIssueProvider
    {
        private readonly DbUniversal _currentDb;
        private readonly StockFlow _stockFlow;
        private readonly Guid _originBodyGuid;
        private readonly bool _controlStock;
        private readonly bool _allowNegativeStock;

        public ItemIssueProvider() : this(Db.CurrentDatabase)
        {
        }

        public ItemIssueProvider(DbUniversal context)
        {
            _currentDb = context;
            _allowNegativeStock = true;
        }

        public ItemIssueProvider(StockFlow stockFlow, Guid originBodyGuid, bool controlStock, bool allowNegativeStock) : this(Db.CurrentDatabase)
        {
            _stockFlow = stockFlow;
            _originBodyGuid = originBodyGuid;
            _controlStock = controlStock;
            _allowNegativeStock = allowNegativeStock;
        }

        private const string IssueColumns = "ii.Guid, ii.ItemKeyId, ii.IssueId, ii.ReturnWeek, ii.ReturnYear, IFNULL(iis.AvailableQuantity, 0) AS Quantity, @p_warehouseId AS WarehouseId";

        /// <summary>Every issue of the item, as recorded (quantity and warehouse of its creation).</summary>
        public List<ItemIssue> GetAll(string itemKeyId)
        {
            var result = new List<ItemIssue>();
            DataTable dt = _currentDb.GetDataTable(
                "SELECT Guid, ItemKeyId, IssueId, ReturnWeek, ReturnYear, Quantity, WarehouseId FROM ItemIssue WHERE ItemKeyId = @p_itemKeyId ORDER BY ReturnYear, ReturnWeek, IssueId;",
                _currentDb.CreateParameter("@p_itemKeyId", itemKeyId));
            foreach (DataRow row in dt.Rows)
                result.Add(Read(row));
            return result;
        }

        /// <summary>The issue of the item with this id, as recorded; null when there is none.</summary>
        public ItemIssue Get(string itemKeyId, string issueId)
        {
            DataRow row = _currentDb.GetDataRow(
                "SELECT Guid, ItemKeyId, IssueId, ReturnWeek, ReturnYear, Quantity, WarehouseId FROM ItemIssue WHERE ItemKeyId = @p_itemKeyId AND IssueId = @p_issueId;",
                _currentDb.CreateParameter("@p_itemKeyId", itemKeyId),
                _currentDb.CreateParameter("@p_issueId", issueId));
            return row == null ? null : Read(row);
        }

        /// <summary>The issues of the item the line may take, with their stock in the warehouse.</summary>
        public List<ItemIssue> GetAll(string itemKeyId, int warehouseId)
        {
            string sql = "SELECT " + IssueColumns + " FROM ItemIssue AS ii "
                + "LEFT JOIN ItemIssueStock AS iis ON iis.ItemIssueGuid = ii.Guid AND iis.WarehouseId = @p_warehouseId "
                + "WHERE ii.ItemKeyId = @p_itemKeyId";
            if (_originBodyGuid != Guid.Empty)
                sql += " AND ii.Guid IN (SELECT ItemIssueGuid FROM ItemIssueDetail WHERE DetailGuid = @p_originBodyGuid)";
            if (_stockFlow == StockFlow.outgoing && _controlStock && !_allowNegativeStock)
                sql += " AND IFNULL(iis.AvailableQuantity, 0) > 0";
            sql += " ORDER BY ii.ReturnYear, ii.ReturnWeek, ii.IssueId;";

            var result = new List<ItemIssue>();
            DataTable dt = _currentDb.GetDataTable(sql,
                _currentDb.CreateParameter("@p_warehouseId", warehouseId),
                _currentDb.CreateParameter("@p_itemKeyId", itemKeyId),
                _currentDb.CreateParameter("@p_originBodyGuid", _originBodyGuid.ToString()));
            foreach (DataRow row in dt.Rows)
                result.Add(Read(row));
            return result;
        }

        /// <summary>The issue of the item with this id, with its stock in the warehouse; null when there is none.</summary>
        public ItemIssue Get(string itemKeyId, string issueId, int warehouseId)
        {
            DataRow row = _currentDb.GetDataRow("SELECT " + IssueColumns + " FROM ItemIssue AS ii "
                + "LEFT JOIN ItemIssueStock AS iis ON iis.ItemIssueGuid = ii.Guid AND iis.WarehouseId = @p_warehouseId "
                + "WHERE ii.ItemKeyId = @p_itemKeyId AND ii.IssueId = @p_issueId;",
                _currentDb.CreateParameter("@p_warehouseId", warehouseId),
                _currentDb.CreateParameter("@p_itemKeyId", itemKeyId),
                _currentDb.CreateParameter("@p_issueId", issueId));
            return row == null ? null : Read(row);
        }

        /// <summary>Fills the line's issues, each with the quantity the line took of it.</summary>
        public void FillItemIssue(SalesDocumentDetail detail)
        {
            DataTable dt = _currentDb.GetDataTable(
                @"SELECT ii.Guid, ii.ItemKeyId, ii.IssueId, ii.ReturnWeek, ii.ReturnYear, iid.Quantity, ii.WarehouseId
                  FROM ItemIssueDetail AS iid INNER JOIN ItemIssue AS ii ON ii.Guid = iid.ItemIssueGuid
                  WHERE iid.DetailGuid = @p_detailGuid;",
                _currentDb.CreateParameter("@p_detailGuid", detail.Guid.ToString()));
            var issues = new List<ItemIssue>();
            foreach (DataRow row in dt.Rows)
                issues.Add(Read(row));
            detail.ItemIssues = issues;
        }

        /// <summary>Removes the issues taken by the lines of the document.</summary>
        public void DeleteDetails(Guid documentGuid)
        {
            _currentDb.ExecuteCommand("DELETE FROM ItemIssueDetail WHERE DocumentGuid = @p_documentGuid;",
                _currentDb.CreateParameter("@p_documentGuid", documentGuid.ToString()));
        }

        private static ItemIssue Read(DataRow row)
        {
            return new ItemIssue
            {
                Guid = Guid.Parse(row["Guid"].ToString()),
                ItemKeyId = row["ItemKeyId"].ToString(),
                IssueId = row["IssueId"].ToString(),
                ReturnWeek = row.IsNull("ReturnWeek") ? 0 : Convert.ToInt32(row["ReturnWeek"]),
                ReturnYear = row.IsNull("ReturnYear") ? 0 : Convert.ToInt32(row["ReturnYear"]),
                Quantity = row.IsNull("Quantity") ? 0 : Convert.ToDecimal(row["Quantity"]),
                WarehouseId = row.IsNull("WarehouseId") ? 0 : Convert.ToInt32(row["WarehouseId"]),
                IsNew = false
            };
        }
    }
}

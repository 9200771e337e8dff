using System;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public partial class ItemStockProvider
    {
        /// <summary>
        /// The quantity of the item already ordered on a board (sale zone area object): the sum of
        /// the board's lines of that item in this terminal's working table
        /// (TmpDocumentsBodys + terminal), where the order being taken is kept, deleted lines left
        /// out. 0 when there are none.
        /// </summary>
        public decimal GetBoardQuantityOfItemByKeyId(int boardNumber, ItemBE item)
        {
            string sql = "SELECT SUM(Quantity) FROM TmpDocumentsBodys" + IniFile.Terminal.ToString() +
                         " WHERE SaleZoneAreaObjectId = @p_board AND ItemKeyId = @p_itemKeyId AND (Deleted IS NULL OR Deleted = 0);";

            object result = _currentDb.ExecuteScalarCommand(sql,
                _currentDb.CreateParameter("@p_board", boardNumber),
                _currentDb.CreateParameter("@p_itemKeyId", item.KeyId));

            return result == null || result is DBNull ? 0 : Convert.ToDecimal(result);
        }

        /// <summary>
        /// As GetBoardQuantityOfItemByKeyId, for all the items of one item group.
        /// </summary>
        public decimal GetBoardQuantityOfItemGroupById(int boardNumber, int groupId)
        {
            string sql = "SELECT SUM(Quantity) FROM TmpDocumentsBodys" + IniFile.Terminal.ToString() +
                         " WHERE SaleZoneAreaObjectId = @p_board AND ItemGroupId = @p_groupId AND (Deleted IS NULL OR Deleted = 0);";

            object result = _currentDb.ExecuteScalarCommand(sql,
                _currentDb.CreateParameter("@p_board", boardNumber),
                _currentDb.CreateParameter("@p_groupId", groupId));

            return result == null || result is DBNull ? 0 : Convert.ToDecimal(result);
        }
    }
}

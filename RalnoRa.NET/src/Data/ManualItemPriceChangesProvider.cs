/*
 * Writes and deletes rows of the ManualItemPriceChanges table through the DbUniversal held in
 * _currentDb, which is taken from Db.CurrentDatabase unless a context is passed in. Save inserts
 * one row per call from a ManualItemPriceChanges object, and Delete removes rows by item key.
 * Neither method reads rows back, and neither catches or logs errors, so any exception reaches the
 * caller.
 */
using System.Data.Common;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    public class ManualItemPriceChangesProvider
    {
        #region Properties

        private DbUniversal _currentDb;

        #endregion

        #region Constructors

        public ManualItemPriceChangesProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public ManualItemPriceChangesProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        #endregion

        #region Data methods

        public void Save(ManualItemPriceChanges micc)
        {
            // Each slot holds one of the ten placeholders in the insert, so the array size must
            // change with any added column.
            DbParameter[] colParams = new DbParameter[10];
            string query = @"INSERT INTO ManualItemPriceChanges
		                   (
		                     ItemKeyId, AttributeCode, PreviousPrice, PreviousNetPrice, Price, NetPrice, PriceLine, UserId, TerminalId, ChangeDate
		                   )
		                   VALUES
		                   (
                             @p_itemKeyId, @p_attributeCode, @p_previousPrice, @p_previousNetPrice, @p_price, @p_netPrice, @p_priceLine, @p_userId, @p_terminalId, @p_changeDate
		                   );";

            colParams[0] = _currentDb.CreateParameter("@p_itemKeyId", micc.ItemKeyId);
            // A null AttributeCode is written as an empty string, so this method never stores NULL
            // in that column.
            colParams[1] = _currentDb.CreateParameter("@p_attributeCode", micc.AttributeCode == null ? "" : micc.AttributeCode);
            colParams[2] = _currentDb.CreateParameter("@p_previousPrice", micc.PreviousPrice);
            colParams[3] = _currentDb.CreateParameter("@p_previousNetPrice", micc.PreviousNetPrice);
            colParams[4] = _currentDb.CreateParameter("@p_price", micc.Price);
            colParams[5] = _currentDb.CreateParameter("@p_netPrice", micc.NetPrice);
            colParams[6] = _currentDb.CreateParameter("@p_priceLine", micc.PriceLine);
            colParams[7] = _currentDb.CreateParameter("@p_userId", micc.UserId);
            colParams[8] = _currentDb.CreateParameter("@p_terminalId", micc.TerminalId);
            // ChangeDate comes from the entity rather than the clock, so the caller decides the
            // recorded time.
            colParams[9] = _currentDb.CreateParameter("@p_changeDate", micc.ChangeDate);

            _currentDb.ExecuteCommand(query, colParams);
        }

        /// <summary>
        /// Removes every change row for the given item key at once, whatever its AttributeCode or
        /// ChangeDate.
        /// </summary>
        public void Delete(string itemKeyId)
        {
            DbParameter[] colParams = new DbParameter[1];
            string query = @"DELETE FROM ManualItemPriceChanges
		                   WHERE ItemKeyId = @p_itemKeyId;";

            colParams[0] = _currentDb.CreateParameter("@p_itemKeyId", itemKeyId);

            _currentDb.ExecuteCommand(query, colParams);
        }

        #endregion
    }
}

using System;
using RalnoRa.Entities;

namespace RalnoRa.Data.Providers
{
    /// <summary>
    /// The database print queue (table PrinterQueue): texts waiting for the printer of their
    /// printer order.
    /// </summary>
    public class PrinterQueueProvider
    {
        private DbUniversal _currentDb;

        public PrinterQueueProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// Queues the text and gives the entity the Id of its new row.
        /// </summary>
        public void Insert(PrinterQueueBE printerQueue)
        {
            var id = _currentDb.ExecuteScalarCommand(
                "INSERT INTO PrinterQueue (PrinterOrderId, PrintText) VALUES (@p_printerOrderId, @p_printText); " +
                (_currentDb.DbType == (int)Utils.IniFile.DatabaseType.SQLite ? "SELECT last_insert_rowid();" : "SELECT LAST_INSERT_ID();"),
                _currentDb.CreateParameter("@p_printerOrderId", printerQueue.PrinterOrderId),
                _currentDb.CreateParameter("@p_printText", printerQueue.PrintText));

            printerQueue.Id = Convert.ToInt32(id);
        }
    }
}

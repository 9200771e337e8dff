using System;
using System.Data.Common;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Tickets read from weighing scales (tables ScaleTicketHeader and ScaleTicketDetail). A
    /// ticket turned into a document is marked processed so it is not used again.
    /// </summary>
    public class ScaleTicketProvider
    {
        private readonly DbUniversal _currentDb;

        public ScaleTicketProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public ScaleTicketProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Marks the ticket with this Guid as processed; false when no ticket has it.
        /// </summary>
        public bool SetProcessed(Guid ticketGuid)
        {
            DbParameter[] parameters = { _currentDb.CreateParameter("@p_guid", ticketGuid.ToString()) };

            return _currentDb.ExecuteCommand("UPDATE ScaleTicketHeader SET Processed = 1 WHERE Guid = @p_guid;", parameters) > 0;
        }
    }
}

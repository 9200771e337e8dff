using System;
using System.Collections;
using System.Threading.Tasks;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    /// <summary>
    /// The client used when XConfig's SyncType is Database: instead of a TCP connection, the
    /// message is left in the TerminalSync table, one row for each receiving terminal, with the
    /// whole message (ending with [EOM]) as the row's Flag (MEDIUMTEXT since update 404).
    /// </summary>
    public class DatabaseSyncClient : ISyncClient
    {
        /// <summary>
        /// Leaves the message for every terminal except this one; a failure towards one of them
        /// does not stop the others.
        /// </summary>
        public void SendMessage(DeliverableMessage message, bool asynchronous)
        {
            if (message == null)
            {
                return;
            }

            if (asynchronous)
            {
                Task.Run(() => SendToAllTerminals(message));
            }
            else
            {
                SendToAllTerminals(message);
            }
        }

        /// <summary>
        /// Leaves the message for the server's terminal only.
        /// </summary>
        public void SendIndividualMessage(ServerIdentifier server, DeliverableMessage message, bool asynchronous)
        {
            if (server == null || message == null)
            {
                return;
            }

            if (asynchronous)
            {
                Task.Run(() => Send(server.TerminalId, message));
            }
            else
            {
                Send(server.TerminalId, message);
            }
        }

        private void SendToAllTerminals(DeliverableMessage message)
        {
            ArrayList terminals;
            try
            {
                terminals = new TerminalProvider().GetArrayList();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return;
            }

            foreach (TerminalBE terminal in terminals)
            {
                if (terminal.Id != IniFile.Terminal)
                {
                    Send(terminal.Id, message);
                }
            }
        }

        /// <summary>
        /// False when the row could not be written (the error is logged).
        /// </summary>
        private bool Send(int terminalId, DeliverableMessage message)
        {
            try
            {
                return new TerminalSyncProvider().Save(new TerminalSyncBE { Terminal = terminalId, Flag = message.PrepMessage }, true);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }
    }
}

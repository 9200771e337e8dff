/*
 * Holds one logged command run: the user, the command and view identifiers, the terminal number
 * and a date. It is a plain data carrier; ids are ints except CommandId and ViewId, which are
 * strings, and unset values keep their type defaults.
 */
using System;

namespace RalnoRa.Entities
{
    public class CommandExecutionLog
    {
        public CommandExecutionLog()
        {
        }
        private int _id;

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        private int _userId;

        public int UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        private string _commandId;

        public string CommandId
        {
            get { return _commandId; }
            set { _commandId = value; }
        }

        private string _viewId;

        public string ViewId
        {
            get { return _viewId; }
            set { _viewId = value; }
        }

        private int _terminal;

        public int Terminal
        {
            get { return _terminal; }
            set { _terminal = value; }
        }

        private DateTime _osDate;

        public DateTime OSDate
        {
            get { return _osDate; }
            set { _osDate = value; }
        }
    }
}

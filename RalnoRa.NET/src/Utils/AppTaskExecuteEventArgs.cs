/*
 * Event data that hands one BaseAppTask to handlers and gives them two writable slots, Result and
 * Error, through which an outcome or a caught exception can be passed back to the code that raised
 * the event.
 */
using System;
using RalnoRa.Entities;

namespace RalnoRa.Utils
{
    public class AppTaskExecuteEventArgs : EventArgs
    {
        private BaseAppTask _appTask;    
        private object _result;
        private Exception _error;

        public AppTaskExecuteEventArgs(BaseAppTask appTask)
        {
            // The task has no setter, so handlers cannot replace it.
            this._appTask = appTask;
        }
        public BaseAppTask AppTask
        {
            get
            {
                return _appTask;
            }
        }

        public object Result
        {
            get
            {
                return _result;
            }
            set
            {
                _result = value;
            }
        }
        public Exception Error
        {
            get
            {
                return _error;
            }
            set
            {
                _error = value;
            }
        }
    }
}

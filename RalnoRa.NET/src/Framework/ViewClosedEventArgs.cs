using System;

namespace RalnoRa.Framework
{
    /// <summary>
    /// Sent by a view when it closed: its id and whether the user cancelled it.
    /// </summary>
    public class ViewClosedEventArgs : EventArgs
    {
        public ViewClosedEventArgs(string viewId, bool cancelled = false)
        {
            ViewId = viewId;
            Cancelled = cancelled;
        }

        public string ViewId { get; private set; }

        public bool Cancelled { get; private set; }
    }
}

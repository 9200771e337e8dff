/*
 * Event arguments carrying one integer status, which is fixed once constructed.
 */
using System;

namespace RalnoRa.Entities.AirMenu
{
    public class ProgressEventArgs : EventArgs
    {
        public int Status { get; private set; }

        public ProgressEventArgs(int status)
        {
            Status = status;
        }
    }
}

/*
 * Carries a progress value that the backup and restore code raises as a whole percentage.
 */
using System;

namespace RalnoRa.Business
{
    public class IncrementProgressArgs : EventArgs
    {
        public long Progress
        {
            get;set;
        }
    }
}

using System;

namespace RalnoRa.Exceptions
{
    /// <summary>
    /// A certified document series has issued documents but its counter carries no signature (or the database is new or older than the signed counters): the counters must be signed before the program starts.
    /// </summary>
    public class CountersNotSignedException : Exception
    {
        public CountersNotSignedException() : base("Document counters are not signed.")
        {
        }
    }
}

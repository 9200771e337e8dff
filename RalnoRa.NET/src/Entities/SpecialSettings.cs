namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Switches for test modes and special behaviours.
    /// </summary>
    public class SpecialSettings
    {
        public bool CommunicationSeriesTestMode { get; set; }
        public bool SIBSTestMode { get; set; }
        public bool IncludeCurrentDateAccumulatedTotalsUpdate { get; set; }
    }
}

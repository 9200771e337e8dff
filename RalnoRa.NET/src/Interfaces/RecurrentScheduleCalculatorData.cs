using System;

namespace RalnoRa.Interfaces
{
    /// <summary>
    /// One occurrence of a recurring appointment inside the interval asked for.
    /// </summary>
    public class RecurrentScheduleCalculatorData
    {
        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }
}

namespace RalnoRa.Entities
{
    /// <summary>
    /// Filters for a list of interventions; a null value does not filter. The user range takes
    /// both ends, or one end alone for an open range.
    /// </summary>
    public class InterventionSelectionCriteria
    {
        public int? InitialUserId { get; set; }
        public int? FinalUserId { get; set; }
        public bool? Concluded { get; set; }
        public bool? External { get; set; }
    }
}

namespace RalnoRa.Entities
{
    /// <summary>
    /// One line of a region of a fixed print layout; ResultLine is the line's expression.
    /// </summary>
    public class DokRegionBE
    {
        public string ResultLine { get; set; }
    }
}

namespace RalnoRa.Entities.Qero
{
    /// <summary>
    /// The error body the loyalty service sends with a refused call.
    /// </summary>
    public class QeroProtocolError
    {
        public int status { get; set; }
        public string detail { get; set; }
    }
}

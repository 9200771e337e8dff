namespace RalnoRa.Entities
{
    /// <summary>
    /// A table (board) of the restaurant with its state.
    /// </summary>
    public class BoardBE
    {
    }
}

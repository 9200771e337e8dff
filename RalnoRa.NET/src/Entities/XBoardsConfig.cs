namespace RalnoRa.Entities
{
    /// <summary>
    /// Layout settings of a group of tables.
    /// </summary>
    public class XBoardsConfig
    {
    }
}

namespace RalnoRa.Entities
{
    /// <summary>
    /// What a board (table) holds, sent to the handhelds as camel-case JSON (PostBoardInfoMessage).
    /// </summary>
    public class BoardInfo
    {
    }
}

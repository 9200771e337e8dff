namespace RalnoRa.Entities
{
    /// <summary>
    /// A table layout as the handheld sends it (PostMobileBoardMessage).
    /// </summary>
    public class MobileBoard
    {
    }
}

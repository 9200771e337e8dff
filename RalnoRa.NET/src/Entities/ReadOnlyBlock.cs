/*
 * Pairs a start offset with a length; neither value is checked.
 */
namespace RalnoRa.Entities
{
    public class ReadOnlyBlock
    {
        #region Fields
        public int StartOffset { get; set; }

        public int Length { get; set; }
        #endregion
    }
}

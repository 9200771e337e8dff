/*
 * An empty class with only a parameterless constructor and no state.
 */
namespace RalnoRa.Entities
{
    public class LongText
    {
        #region Construtores
        public LongText()
        {
        }
        #endregion
    }
}

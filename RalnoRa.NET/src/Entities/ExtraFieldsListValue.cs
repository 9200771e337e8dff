/*
 * Pairs an integer Id, hidden in lists, with the text Value that the GenericCrudProperty attribute
 * points to and whose caption is localized.
 */
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Lista de valores para opção list.
    /// </summary>
    [GenericCrudProperty("Value")]
    [ClassTranslation(37821)]
    public class ExtraFieldsListValue
    {
        #region PRIVATE

        private int _id;
        private string _value;

        #endregion

        #region PROPERTIES

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [DisplayNameLocalized(37820)]
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        #endregion
    }
}

/*
 * Carries a product's unit price as whole-number gross and net values under the gross and net JSON
 * keys; QeroProduct holds one as AmountUnit.
 */
namespace RalnoRa.Entities
{
    public class QeroProductAmountUnit
    {
        #region variables
        private int _gross;
        private int _net;

        /// <summary>
        /// Com IVA
        /// </summary>
        [Newtonsoft.Json.JsonProperty("gross")]
        public int Gross
        {
            get { return _gross; }
            set { _gross = value; }
        }

        /// <summary>
        /// Sem IVA
        /// </summary>
        [Newtonsoft.Json.JsonProperty("net")]
        public int Net
        {
            get { return _net; }
            set { _net = value; }
        }

        #endregion variables

        /// <summary>
        /// With no parameterless constructor, Newtonsoft.Json builds this type through this
        /// constructor, matching the gross and net keys to the parameters by name.
        /// </summary>
        public QeroProductAmountUnit(int gross, int net)
        {
            _gross = gross;
            _net = net;
        }
    }
}

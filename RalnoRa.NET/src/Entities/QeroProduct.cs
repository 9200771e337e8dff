namespace RalnoRa.Entities
{
    /// <summary>
    /// A single product line of a movement.
    /// </summary>
    public class QeroProduct
    {
        #region variables
        private string _id;
        /// <summary>
        /// Separator groups product lines as the service sees them; reusing the line value keeps
        /// each line distinct.
        /// </summary>
        private string _separator;
        /// <summary>
        /// Quantity is decimal so weighed or fractional amounts are kept, while unit prices in
        /// AmountUnit are whole ints.
        /// </summary>
        private decimal _quantity;
        private QeroProductAmountUnit _amountUnit;
        /// <summary>
        /// The VAT rate is a decimal; whether it is 23 or 0.23 is not set here, so it must match
        /// what the service expects.
        /// </summary>
        private decimal _iva;
        private string _description;

        /// <summary>
        /// Id do produto
        /// </summary>
        [Newtonsoft.Json.JsonProperty("id")]
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Separador que no qero pode ser o mesmo da linha
        /// </summary>
        [Newtonsoft.Json.JsonProperty("separator")]
        public string Separator
        {
            get { return _separator; }
            set { _separator = value; }
        }

        /// <summary>
        /// Quantidade
        /// </summary>
        [Newtonsoft.Json.JsonProperty("quantity")]
        public decimal Quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }

        /// <summary>
        /// Valores do produto (preco)
        /// </summary>
        [Newtonsoft.Json.JsonProperty("amount_unit")]
        public QeroProductAmountUnit AmountUnit
        {
            get { return _amountUnit; }
            set { _amountUnit = value; }
        }

        /// <summary>
        /// IVA do produto
        /// </summary>
        [Newtonsoft.Json.JsonProperty("iva")]
        public decimal IVA
        {
            get { return _iva; }
            set { _iva = value; }
        }

        /// <summary>
        /// Descrição do produto
        /// </summary>
        [Newtonsoft.Json.JsonProperty("description")]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        #endregion variables

        public QeroProduct()
        {
        }
    }
}

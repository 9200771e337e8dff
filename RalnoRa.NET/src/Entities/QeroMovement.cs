using System;
using System.Collections.Generic;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Body of a sale, return or held sale sent to the service; amounts are ints, so money must be
    /// converted to whole units before assignment, e.g. 12.34 euros becomes 1234 if cents are used.
    /// </summary>
    public class QeroMovement
    {
        #region variables
        private string _secondaryId;
        /// <summary>
        /// Set through ChangeMovementType; the setter also allows any text, which the service may
        /// reject.
        /// </summary>
        private string _type;
        private string _date;
        private string _externalDate;
        /// <summary>
        /// Gross, net and promotional totals are independent ints; nothing here checks that they
        /// agree with the product lines.
        /// </summary>
        private int _amountGross;
        private int _amountNet;
        private int _amountPromotional;
        /// <summary>
        /// Null unless assigned, and then serialized as null rather than an empty list.
        /// </summary>
        private List<QeroProduct> _products;
        private string _identityName;
        private int _creditOut;
        /// <summary>
        /// Only meaningful for RETURN movements, where it must hold the id of the original
        /// purchase.
        /// </summary>
        private string _externalReturnId;
        private string _hash;
        private string _note;

        /// <summary>
        /// Id secundario do movimento
        /// </summary>
        [Newtonsoft.Json.JsonProperty("secondary_id")]
        public string SecondaryId
        {
            get { return _secondaryId; }
            set { _secondaryId = value; }
        }

        /// <summary>
        /// Tipo do movimento: BUY (compra), RETURN (devolução), HOLD (suspenso)
        /// </summary>
        [Newtonsoft.Json.JsonProperty("type")]
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// Data do movimento
        /// </summary>
        [Newtonsoft.Json.JsonProperty("date")]
        public string Date
        {
            get { return _date; }
            set { _date = value; }
        }

        /// <summary>
        /// Data do movimento, que será usada para o calculo da validade
        /// </summary>
        [Newtonsoft.Json.JsonProperty("external_date")]
        public string ExternalDate
        {
            get { return _externalDate; }
            set { _externalDate = value; }
        }

        /// <summary>
        /// Valor total do movimento (com IVA)
        /// </summary>
        [Newtonsoft.Json.JsonProperty("amount_gross")]
        public int AmountGross
        {
            get { return _amountGross; }
            set { _amountGross = value; }
        }

        /// <summary>
        /// Valor total do movimento (sem IVA)
        /// </summary>
        [Newtonsoft.Json.JsonProperty("amount_net")]
        public int AmountNet
        {
            get { return _amountNet; }
            set { _amountNet = value; }
        }

        /// <summary>
        /// Valor total do movimento (sempre inteiro)
        /// </summary>
        [Newtonsoft.Json.JsonProperty("amount_promotional")]
        public int AmountPromotional
        {
            get { return _amountPromotional; }
            set { _amountPromotional = value; }
        }

        /// <summary>
        /// Produtos do documento
        /// </summary>
        [Newtonsoft.Json.JsonProperty("products")]
        public List<QeroProduct> Products
        {
            get { return _products; }
            set { _products = value; }
        }

        /// <summary>
        /// Nome da caixa de onde pertence o documento
        /// </summary>
        [Newtonsoft.Json.JsonProperty("identity_name")]
        public string IdentityName
        {
            get { return _identityName; }
            set { _identityName = value; }
        }

        /// <summary>
        /// Desconto de crédito
        /// </summary>
        [Newtonsoft.Json.JsonProperty("credit_out")]
        public int CreditOut
        {
            get { return _creditOut; }
            set { _creditOut = value; }
        }

        /// <summary>
        /// Id da compra correspondente para uma devolução
        /// </summary>
        [Newtonsoft.Json.JsonProperty("external_return_id")]
        public string ExternalReturnId
        {
            get { return _externalReturnId; }
            set { _externalReturnId = value; }
        }

        /// <summary>
        /// Hash para encriptar os dados do cliente
        /// </summary>
         [Newtonsoft.Json.JsonProperty("hash")]
        public string Hash
        {
            get { return _hash; }
            set { _hash = value; }
        }

        /// <summary>
        /// Nota opcional
        /// </summary>
        [Newtonsoft.Json.JsonProperty("note")]
        public string Note
        {
            get { return _note; }
            set { _note = value; }
        }

        /// <summary>
        /// Guid do documento que interetou no movimento
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Guid OriginGuid
        {
            // JsonIgnore keeps this local link to the source document out of the payload sent to
            // the service.
            get;
            set;
        }

        #endregion variables

        /// <summary>
        /// Leaves Type null; prefer the constructor taking a movement type so the required type
        /// field is set.
        /// </summary>
        public QeroMovement()
        {
        }

        /// <summary>
        /// Devemos sempre passar o tipo para usar esta class
        /// </summary>
        /// <param name="movementType">Tipo do movimento que estamos a lidar para definir a propriedade no campo type</param>
        public QeroMovement(QeroMovementType movementType)
        {
            ChangeMovementType(movementType);
        }

        /// <summary>
        /// Carregar o tipo de movimento correspondente a enum
        /// </summary>
        /// <param name="movementType"></param>
        public void ChangeMovementType(QeroMovementType movementType)
        {
            // A value outside Buy, Return and Hold leaves the current type unchanged rather than
            // clearing it or throwing.
            if (movementType == QeroMovementType.Buy)
                _type = "BUY";
            else if (movementType == QeroMovementType.Return)
                _type = "RETURN";
            else if (movementType == QeroMovementType.Hold)
                _type = "HOLD";
        }
    }
}

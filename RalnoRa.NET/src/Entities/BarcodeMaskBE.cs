/*
 * Holds one barcode mask configuration and stores it as JSON through the IConfig members. All
 * masks share the constant Id and are told apart by SecondaryId, which is the mask id as text.
 * Serialize writes the public properties with Newtonsoft.Json, leaving out those marked
 * JsonIgnore. Deserialize reads such text back into this existing instance field by field.
 * ActiveString and MaskTypeCaption turn Active and MaskType into translated text for display.
 */
using System;
using Newtonsoft.Json;
using RalnoRa.DataSync;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;


namespace RalnoRa.Entities
{
    [DataSyncProvider(typeof(BarcodeMaskSynchronizer))]
    public class BarcodeMaskBE : IConfig
    {
        #region Varaibles

        /// <summary>
        /// Starts true. Newtonsoft.Json builds the temporary object in Deserialize through the
        /// parameterless constructor, so JSON without an Active value leaves the mask active.
        /// </summary>
        private bool _active = true;

        private int _maskId;
        private string _maskName;
        private int _maskOrder;
        private MaskTypes _maskType;
        private string _mask;
        private string _prefix;
        private bool _explicitValue;
        private int _variableLength;
        private bool _useCheckDigit;

        #endregion Variables

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BarcodeMaskBE"/> class.
        /// </summary>
        public BarcodeMaskBE()
        {
        }

        #endregion Constructors

        #region IConfig Members

        [JsonIgnore]
        public string Id
        {
            get { return "BARCODEMASKCONFIG"; }
        }
        [JsonIgnore]
        public string SecondaryId
        {
            // Follows MaskId, so two masks with the same MaskId share one key.
            get { return _maskId.ToString(); }
        }

        public string Serialize()
        {
            if (this != null)
            {
                // Writes every public property that lacks JsonIgnore, including Prefix,
                // VariableLength and UseCheckDigit, so all of these become part of the stored
                // text.
                return JsonConvert.SerializeObject(this);
            }
            else
                return "";
        }

        public bool Deserialize(string objectString)
        {
            BarcodeMaskBE barCodeMask;
            try
            {
                // Malformed JSON throws inside the library and is reported as false, and the
                // current fields stay unchanged.
                barCodeMask = JsonConvert.DeserializeObject<BarcodeMaskBE>(objectString);
            }
            catch (Exception)
            {
                return false;
            }
            // A null result, such as from the JSON literal null, also returns false without
            // touching this instance.
            if (barCodeMask != null)
            {
                this._maskId = barCodeMask.MaskId;
                this._maskName = barCodeMask.MaskName;
                this._maskOrder = barCodeMask.MaskOrder;
                this._mask = barCodeMask.Mask;
                // A negative MaskType in the text is replaced with NotSpecified. Non-negative
                // values outside the enum are kept as they are and show the default caption.
                this._maskType = (barCodeMask.MaskType < 0 ? MaskTypes.NotSpecified : barCodeMask.MaskType);
                this._active = barCodeMask.Active;
                this._explicitValue = barCodeMask.ExplicitValue;
                this._prefix = barCodeMask.Prefix;
                this._variableLength = barCodeMask.VariableLength;
                this._useCheckDigit = barCodeMask.UseCheckDigit;
                return true;
            }
            else
                return false;
        }

        #endregion IConfig Members

        #region Properties

        public int MaskId
        {
            get { return this._maskId; }
            set { this._maskId = value; }
        }

        public string MaskName
        {
            get { return this._maskName; }
            set { this._maskName = value; }
        }

        public int MaskOrder
        {
            get { return this._maskOrder; }
            set { this._maskOrder = value; }
        }

        public string Mask
        {
            get { return this._mask; }
            set { this._mask = value; }
        }

        public bool Active
        {
            get { return this._active; }
            set { this._active = value; }
        }

        public MaskTypes MaskType
        {
            get { return this._maskType; }
            set { this._maskType = value; }
        }

        public bool ExplicitValue
        {
            get { return _explicitValue; }
            set { _explicitValue = value; }
        }

        [JsonIgnore]
        public String ActiveString
        {
            get
            {
                return Language.Translate(this.Active ? 22 : 23);//"Sim" : "Não"
            }
        }

        [JsonIgnore]
        public string MaskTypeCaption
        {
            get
            {
                // Each named MaskTypes member maps to a fixed translation id. Any other value,
                // such as an out-of-range number read from JSON, falls through to the default
                // text.
                switch (this._maskType)
                {
                    case MaskTypes.NotSpecified:
                        return Language.Translate(118); //Não especificado
                    case MaskTypes.Item:
                        return Language.Translate(1054); //Artigo
                    case MaskTypes.Table:
                        return Language.Translate(20039); //Tabela
                    case MaskTypes.User:
                        return Language.Translate(1008); //Utilizador (Segue as configurações do utilizador)
                    case MaskTypes.Customer:
                        return Language.Translate(100); //Cliente
                    case MaskTypes.Suplier:
                        return Language.Translate(1058); //Fornecedor
                    case MaskTypes.Function:
                        return Language.Translate(2109); //Função
                    case MaskTypes.Attribute:
                        return Language.Translate(39484); //Atributo
                    default:
                        return Language.Translate(43286);//Desconhecido
                }
            }
        }

        public string Prefix
        {
            get { return this._prefix; }
            set { this._prefix = value; }
        }
        public int VariableLength
        {
            get { return this._variableLength; }
            set { this._variableLength = value; }
        }

        public bool UseCheckDigit
        {
            get { return this._useCheckDigit; }
            set { this._useCheckDigit = value; }
        }

        #endregion Properties

        #region Methods

        public BarcodeMaskBE Clone()
        {
            // Every field is a value type or an immutable string, so this shallow copy shares
            // nothing that can be changed through the original.
            return MemberwiseClone() as BarcodeMaskBE;
        }

        #endregion Methods
    }
}

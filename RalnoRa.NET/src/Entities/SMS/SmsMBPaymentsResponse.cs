/*
 * Represents a reply listing payments received through the SMS service. It overrides the
 * SmsBaseResponse members and adds a list of SMSPayment rows. GetErrorMessage maps
 * PaymentsErrorCodes values to translated texts and falls back to ErrorDesc for any other code.
 * SMSPayment is a grid row whose attributes set column order, captions, cell templates and hidden
 * columns. Setting its PartnerVat looks the partner up in the global entity list to fill the
 * read-only PartnerKeyId and PartnerName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Entities.SMS
{
    public class SmsMBPaymentsResponse : SmsBaseResponse
    {
        private string _result;
        private int _errorCode;
        private string _errorDesc;
        /// <summary>
        /// Stays null until assigned, so callers must check it before iterating.
        /// </summary>
        private List<SMSPayment> _payments;

        #region Properties

        public override string Result

        {
            get
            {
                return _result;
            }

            set
            {
                _result = value;
            }
        }

        public override int ErrorCode

        {
            get
            {
                return _errorCode;
            }

            set
            {
                _errorCode = value;
            }
        }

        public override string ErrorDesc
        {
            get
            {
                return _errorDesc;
            }

            set
            {
                _errorDesc = value;
            }
        }

        public List<SMSPayment> Payments
        {
            get
            {
                return _payments;
            }

            set
            {
                _payments = value;
            }
        }
        #endregion

        /// <summary>
        /// Interpreta os códigos de erro que são enviados pelo serviço de SMS e traduz na respectiva mensagem
        /// </summary>
        public override string GetErrorMessage()
        {
            string _strTemp = string.Empty;

            // This follows the same pattern as the credits reply but is keyed on
            // PaymentsErrorCodes; the UnexistingCompanyCreditsOrPayments case reuses the same
            // translation id as the credits reply.
            switch (ErrorCode)
            {
                case (int)PaymentsErrorCodes.Success:
                    _strTemp = Utils.Localization.Language.Translate(38136);
                    break;
                case (int)PaymentsErrorCodes.InvalidUserOrCompany:
                    _strTemp = Utils.Localization.Language.Translate(38137);
                    break;
                case (int)PaymentsErrorCodes.UnexistingCompanyCreditsOrPayments:
                    _strTemp = Utils.Localization.Language.Translate(38138);
                    break;
                case (int)PaymentsErrorCodes.UnavailableService:
                    _strTemp = Utils.Localization.Language.Translate(38144);
                    break;
                case (int)PaymentsErrorCodes.Other:
                    _strTemp = Utils.Localization.Language.Translate(38141);
                    break;
                // Codes outside the listed members return ErrorDesc as received, which may be
                // null.
                default:
                    _strTemp = this.ErrorDesc;
                    break;
            }
            return _strTemp;
        }
    }

    /// <summary>
    /// One payment row for a grid. Column order comes from ColumnVisibleIndex, and Browsable(false)
    /// hides the key and Guid members.
    /// </summary>
    public class SMSPayment
    {
        /// <summary>
        /// Each instance gets a fresh Guid when it is constructed; the public setter lets
        /// deserialization or callers replace it.
        /// </summary>
        private Guid _guid = Guid.NewGuid();
        private string _referencia;
        private decimal _valor;
        private DateTime _dataPagamento;
        private string _NIF ;
        private string _username;
        private string _partnerVat;
        private string _partnerKeyId;
        private string _partnerName;
        private decimal _netValue;
        private decimal _comission;
        private decimal _comissionValue;
        private string _documentIdentifier;
        private Guid _documentGuid;
        private Guid _internalDocumentGuid;

        [Browsable(false)]
        public Guid Guid { get => _guid; set => _guid = value; }
        [Utils.ColumnVisibleIndex(1)]
        public string Referencia { get => _referencia; set => _referencia = value; }
        [Utils.ColumnVisibleIndex(2)]
        [Utils.AmountCellTemplate()]
        public decimal Valor { get => _valor; set => _valor = value; }
        [Utils.ColumnVisibleIndex(3)]
        public DateTime DataPagamento { get => _dataPagamento; set => _dataPagamento = value; }
        [Utils.ColumnVisibleIndex(4)]
        public string NIF { get => _NIF; set => _NIF = value; }
        public string ClientName { get; set; }
        /// <summary>
        /// Username carries ColumnVisibleIndex(4), the same index as NIF.
        /// </summary>
        [Utils.ColumnVisibleIndex(4)]
        [DisplayName("Licença")]
        public string Username { get => _username; set => _username = value; }
        /// <summary>
        /// This property is read-only; its backing field changes only as a side effect of assigning
        /// PartnerVat.
        /// </summary>
        [Utils.ColumnVisibleIndex(5)]
        [DisplayName("Cód.Parceiro")]
        [Utils.EntityType(typeof(Entity),"PartnerKeyId",true)]
        [Utils.EntityLinkCellTemplate(typeof(Entity))]
        public string PartnerKeyId { get => _partnerKeyId; }
        /// <summary>
        /// This property is read-only and, like PartnerKeyId, is filled only by the PartnerVat
        /// setter.
        /// </summary>
        [Utils.ColumnVisibleIndex(6)]
        [DisplayName("Nome Parceiro")]
        public string PartnerName { get => _partnerName;  }
        [Utils.ColumnVisibleIndex(7)]
        [Utils.AmountCellTemplate()]
        [DisplayName("Valor líquido")]
        public decimal NetValue { get => _netValue; set => _netValue = value; }
        /// <summary>
        /// Comission uses the percentage template while ComissionValue uses the amount template;
        /// nothing here computes one from the other or from NetValue.
        /// </summary>
        [Utils.ColumnVisibleIndex(8)]
        [Utils.PercentageCellTemplate]
        [DisplayName("Comissão")]
        public decimal Comission { get => _comission; set => _comission = value; }
        [Utils.ColumnVisibleIndex(9)]
        [DisplayName("Valor Comissão")]
        [Utils.AmountCellTemplate()]
        public decimal ComissionValue { get => _comissionValue; set => _comissionValue = value; }
        [Browsable(false)]
        public Guid DocumentGuid { get => _documentGuid; set => _documentGuid = value; }
        /// <summary>
        /// The link template is given typeof(ItemTransactionDocument) and the name of the hidden
        /// DocumentGuid member, so the visible identifier and that Guid should refer to the same
        /// document.
        /// </summary>
        [Utils.ColumnVisibleIndex(10)]

        [DisplayName("Fatura")]
        [Utils.EntityLinkCellTemplate(typeof(ItemTransactionDocument), "DocumentGuid")]
        public string DocumentIdentifier { get => _documentIdentifier; set => _documentIdentifier = value; }
        /// <summary>
        /// Setting the value fills the partner fields from Utils.GlobalVars.GlobalListEntity. That
        /// list must be loaded before rows are built, because LINQ FirstOrDefault throws on a null
        /// source.
        /// </summary>
        [Browsable(false)]
        public string PartnerVat
        {
            get => _partnerVat;
            set
            {
                _partnerVat = value;

                // Takes the first entity whose Vat equals the value exactly. If several entities
                // share a Vat, the earlier list entry wins, and a null value matches only an
                // entity whose Vat is null.
                var _partner = Utils.GlobalVars.GlobalListEntity.FirstOrDefault(x => x.Vat == _partnerVat);
                if (_partner != null)
                {
                    _partnerKeyId = _partner.KeyId;
                    _partnerName = _partner.Name;
                }
                else
                {
                    _partnerKeyId = "";
                    _partnerName = "[Desconhecido]";
                }


            }
        }
        [Browsable(false)]
        public Guid InternalDocumentGuid { get => _internalDocumentGuid; set => _internalDocumentGuid = value; }
    }
}

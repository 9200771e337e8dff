/*
 * Defines the row shape shared by the issued-document reports. Each public property becomes one
 * report column, and its attributes set the localized header, the column width and the cell
 * template used to render or link the value. The sales, purchase and stock variants derive from it
 * without adding columns, and the public-entities variant adds one flag, so a column added here
 * appears in all of them. Link and sensitive-data templates name sibling properties as strings or
 * through nameof. This ties an ID column to its description column by property name, not by
 * position.
 */
using System;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    public class IssuedDocumentsData : ExtendableObject
    {
        /// <summary>
        /// Browsable(false) keeps this out of the visible columns while the value stays on the row
        /// object.
        /// </summary>
        [Browsable(false)]
        public int DocumentTypeId { get; set; }

        /// <summary>
        /// The link template receives TypeKeyId as a plain string literal and Guid through nameof.
        /// Renaming TypeKeyId is not caught by the compiler here and needs this argument changed by
        /// hand.
        /// </summary>
        [DisplayNameLocalized(35268)]//Abreviatura do documento
        [EntityLinkCellTemplate("TypeKeyId", DocTypeField.EntityIdentifier, nameof(Guid))]
        public string DocShotName { get; set; }

        /// <summary>
        /// Series links to the document series configuration type through its cell template rather
        /// than showing as a bare number.
        /// </summary>
        [ColumnWidth(50)]
        [DisplayNameLocalized(35003)]//Série
        [EntityLinkCellTemplate(typeof(XConfigDocumentsSeriesBE))]
        public int Series { get; set; }

        [ColumnWidth(50)]
        [DisplayNameLocalized(35000)]//TipoDoc
        public string TypeKeyId { get; set; }

        [ColumnWidth(50)]
        [DisplayNameLocalized(35002)]//Número
        public int Number { get; set; }

        [DisplayNameLocalized(40752)][ColumnWidth(80)]//Data Documento
        public DateTime CreateDate { get; set; }
        
        /// <summary>
        /// The sensitive-data template pairs this text with Entity.Name and uses EntityKeyId as the
        /// key, so this column and the code column below describe the same customer record.
        /// </summary>
        [DisplayNameLocalized(35017)][ColumnWidth(150)]//Cliente
        [SensitiveDataCellTemplate(typeof(Entity), nameof(Entity.Name), nameof(EntityKeyId))]
        public string EntityDescription { get; set; }

        /// <summary>
        /// EntityKeyId is named as the Entity key by both the link and the EntityType attributes,
        /// and the column carries an ascending custom sort.
        /// </summary>
        [EntityLinkCellTemplate(typeof(Entity))]
        [EntityType(typeof(Entity), nameof(EntityKeyId))]
        [DisplayNameLocalized(35016)][ColumnWidth(70)]//Código Cliente
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.Ascending)]
        public string EntityKeyId { get; set; }

        /// <summary>
        /// Holds the whole Entity object rather than a scalar, and is flagged PrintableInPortrait,
        /// unlike the separate address, city and VAT columns further down.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.PrintableInPortrait)]
        [DisplayNameLocalized(32019)]//Cliente
        public Entity EntityData { get; set; }

        [DisplayNameLocalized(35015)][ColumnWidth(80)]//Data de Vencimento
        public DateTime DueDate { get; set; }

        /// <summary>
        /// Monetary columns here and below are decimal values shown with the amount template; the
        /// discount percentage columns use PercentageCellTemplate instead.
        /// </summary>
        [AmountCellTemplate][DisplayNameLocalized(36935)][ColumnWidth(80)]//Total Ilíquido
        public decimal Total { get; set; }

        [AmountCellTemplate][DisplayNameLocalized(35027)][ColumnWidth(80)]//Valor Total a Pagar
        public decimal TotalToPay { get; set; }

        [AmountCellTemplate][DisplayNameLocalized(35244)][ColumnWidth(80)]//Total Bruto
        public decimal TotalGrossAmount { get; set; }

        [AmountCellTemplate][DisplayNameLocalized(35024)][ColumnWidth(80)]//Total Líquido
        public decimal TotalNetAmount { get; set; }

        [AmountCellTemplate][DisplayNameLocalized(35025)][ColumnWidth(80)]//Total de IVA
        public decimal TotalTaxAmount { get; set; }

        [AmountCellTemplate][DisplayNameLocalized(35026)][ColumnWidth(80)]//Total de Descontos
        public decimal TotalDiscounts { get; set; }

        [AmountCellTemplate][DisplayNameLocalized(35039)][ColumnWidth(80)]//Montante Pago
        public decimal PaidAmount { get; set; }

        [AmountCellTemplate][DisplayNameLocalized(35038)][ColumnWidth(80)]//Valor em Dívida
        public decimal DueValue { get; set; }

        /// <summary>
        /// Deleted is a flag column and, like EntityData, carries the PrintableInPortrait flag.
        /// </summary>
        [DisplayNameLocalized(35043)][BrowsableFlags(BrowsableFlagTypes.PrintableInPortrait)]//Anulado
        public bool Deleted { get; set; }

        [DisplayNameLocalized(35252)][ColumnWidth(50)]//Taxas Incluídas
        public bool HasTaxIncludedPrices { get; set; }

        [AmountCellTemplate][DisplayNameLocalized(35023)][ColumnWidth(80)]//Valor dos Descontos
        public decimal DiscountValue { get; set; }

        /// <summary>
        /// The three discount percentages are separate columns; the first two are 60 wide and the
        /// third 80.
        /// </summary>
        [PercentageCellTemplate][DisplayNameLocalized(35245)][ColumnWidth(60)]//Desconto 1
        public decimal DiscountPercent1 { get; set; }

        [PercentageCellTemplate][DisplayNameLocalized(35246)][ColumnWidth(60)]//Desconto 2
        public decimal DiscountPercent2 { get; set; }

        [PercentageCellTemplate][DisplayNameLocalized(35247)][ColumnWidth(80)]//Desconto 3
        public decimal DiscountPercent3 { get; set; }

        [AmountCellTemplate][DisplayNameLocalized(35248)][ColumnWidth(80)]//Linhas de Descontos
        public decimal LineDiscountAmount { get; set; }

        [AmountCellTemplate][DisplayNameLocalized(35249)][ColumnWidth(60)]//Valor de Arredondamento
        public decimal RoundValue { get; set; }

        [AmountCellTemplate][DisplayNameLocalized(35037)][ColumnWidth(80)]//Total de Retenções de Imposto
        public decimal TotalHoldingTaxes { get; set; }

        [PercentageCellTemplate][DisplayNameLocalized(35036)][ColumnWidth(80)]//Valor de Retenção de Imposto
        public decimal HoldingTaxValue { get; set; }

        [DisplayNameLocalized(35018)][ColumnWidth(200)]//Morada
        public string EntityAddress { get; set; }

        [DisplayNameLocalized(35021)][ColumnWidth(150)]//Localidade
        public string EntityState { get; set; }

        [DisplayNameLocalized(35019)][ColumnWidth(80)]//Código Postal
        public string EntityPostalCode { get; set; }

        [DisplayNameLocalized(35020)][ColumnWidth(150)]//Cidade
        public string EntityCity { get; set; }

        [DisplayNameLocalized(35022)]//NIF
        public string EntityVat { get; set; }

        /// <summary>
        /// CloseUserId is declared as a UserBE key for the link, the EntityType and the
        /// sensitive-data templates. CloseUserName below uses the same key, so both columns refer
        /// to one user.
        /// </summary>
        [EntityLinkCellTemplate(typeof(UserBE))]
        [DisplayNameLocalized(35010)][ColumnWidth(60)]//Utilizador que fechou
        [EntityType(typeof(UserBE), nameof(CloseUserId))]
        [SensitiveDataCellTemplate(typeof(UserBE), nameof(RalnoRa.Entities.UserBE.Id), nameof(CloseUserId))]
        public int CloseUserId { get; set; }

        /// <summary>
        /// The name is tied to UserBE.Name through CloseUserId, matching the ID column above.
        /// </summary>
        [DisplayNameLocalized(35011)][ColumnWidth(150)]//Nome do Utilizador que fechou
        [SensitiveDataCellTemplate(typeof(UserBE), nameof(RalnoRa.Entities.UserBE.Name), nameof(CloseUserId))]
        public string CloseUserName { get; set; }

        [EntityLinkCellTemplate(typeof(PaymentTypeBE))]
        [DisplayNameLocalized(35028)][ColumnWidth(60)]//Tipo de Pagamento
        public int PaymentTypeId { get; set; }

        [EntityLinkCellTemplate(typeof(SalesZone))]
        [DisplayNameLocalized(35323)][ColumnWidth(100)]//Zona de Venda
        public int SalesZoneId { get; set; }

        [DisplayNameLocalized(35324)][ColumnWidth(250)]//Descrição da Zona de Venda
        public string SalesZoneName { get; set; }

        [DisplayNameLocalized(35253)][ColumnWidth(150)]//Descrição do Pagamento
        public string PaymentTypeDescription { get; set; }

        [DisplayNameLocalized(35035)]//Transportadora
        public string CarrierDescription { get; set; }

        [DisplayNameLocalized(35032)][ColumnWidth(200)]//Descrição do local de carga
        public string LoadPlaceDescription { get; set; }

        /// <summary>
        /// Load date, unload date and OsDate all use the same DateCellTemplate arguments, so they
        /// render alike.
        /// </summary>
        [DisplayNameLocalized(35031)][ColumnWidth(80)][DateCellTemplate(true, false)]//Data de Carga
        public DateTime LoadPlaceDate { get; set; }

        [DisplayNameLocalized(35033)][ColumnWidth(80)][DateCellTemplate(true, false)]//Data Descarga
        public DateTime UnloadPlaceDate { get; set; }

        [DisplayNameLocalized(35034)][ColumnWidth(200)]//Descrição do local de Descarga
        public string UnloadPlaceDescription { get; set; }

        [DisplayNameLocalized(35029)][ColumnWidth(500)]//Observações
        public string Observations { get; set; }

        /// <summary>
        /// Terminal links to TerminalBE, while Shift and Session stay plain integer columns.
        /// </summary>
        [EntityLinkCellTemplate(typeof(TerminalBE))]
        [DisplayNameLocalized(35004)][ColumnWidth(60)]//Terminal
        public int Terminal { get; set; }

        [DisplayNameLocalized(35005)][ColumnWidth(60)]//Shift
        public int Shift { get; set; }

        [DisplayNameLocalized(35006)][ColumnWidth(60)]//Sessão
        public int Session { get; set; }

        [DisplayNameLocalized(35008)]
        [ColumnWidth(80)]
        [DateCellTemplate(true, false)]//Data de Servidor/Olm
        public DateTime OsDate { get; set; }

        [DisplayNameLocalized(32176)]//Descrição
        public string TypeDescription { get; set; }

        [DisplayNameLocalized(35012)][ColumnWidth(80)]//Data de Fecho
        public DateTime CloseDate { get; set; }

        /// <summary>
        /// CreationUserId uses the UserBE link and sensitive-data templates with itself as key.
        /// Unlike CloseUserId, it has no EntityType attribute.
        /// </summary>
        [EntityLinkCellTemplate(typeof(UserBE))]
        [DisplayNameLocalized(35251)][ColumnWidth(60)]//Utilizador de criação
        [SensitiveDataCellTemplate(typeof(UserBE), nameof(RalnoRa.Entities.UserBE.Id), nameof(CreationUserId))]
        public int CreationUserId { get; set; }

        /// <summary>
        /// Paired with CreationUserId in the same way the closing user's name is paired with
        /// CloseUserId.
        /// </summary>
        [DisplayNameLocalized(35250)][ColumnWidth(200)]//Nome do utilizador de criação
        [SensitiveDataCellTemplate(typeof(UserBE), nameof(RalnoRa.Entities.UserBE.Name), nameof(CreationUserId))]
        public string CreationUserName { get; set; }

        [DisplayNameLocalized(35030)][ColumnWidth(60)]//Loja
        public int ShopId { get; set; }

        [EntityLinkCellTemplate(typeof(PaymentModeBE))]
        [DisplayNameLocalized(35040)][ColumnWidth(60)]//Modo de Pagamento
        public int PaymentModeId { get; set; }

        [DisplayNameLocalized(35041)][ColumnWidth(60)]//N.º de Cópias
        public int NumberCopies { get; set; }

        /// <summary>
        /// The currency id is shown through a currency-key template rather than as a plain integer.
        /// </summary>
        [DisplayNameLocalized(35042)][CurrencyKeyCellTemplate]//Moeda
        public int CurrencyId { get; set; }

        [DisplayNameLocalized(35254)]//Código do Documento na AT
        public string ATDocCodeID { get; set; }

        [DisplayNameLocalized(35344)]//Referência da Fatura
        public string ExtraDocReference { get; set; } 

        /// <summary>
        /// Declared with new, so it hides any inherited member named Guid when accessed through
        /// this type, and Browsable(false) keeps it out of the columns. The document-abbreviation
        /// link refers to it by nameof.
        /// </summary>
        [Browsable(false)]
        public new string Guid { get; set; }

        /// <summary>
        /// CashierFlow and DocumentType carry only the PrintableInMobile flag and no localized
        /// display name. DocumentType is a separate property from the hidden DocumentTypeId.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.PrintableInMobile)]
        public int CashierFlow { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.PrintableInMobile)]
        public int DocumentType { get; set; }

        /// <summary>
        /// EmissionReason and ExtraDataStatus are both flagged PrintableInPortrait.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.PrintableInPortrait)]
        [DisplayNameLocalized(14069)]//Motivo de emissão
        public string EmissionReason { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.PrintableInPortrait)]
        [DisplayNameLocalized(37353)]//Estado Validado
        public string ExtraDataStatus { get; set; }
    }
}

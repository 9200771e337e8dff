/*
 * Holds one row of series communication data as plain get/set properties, each backed by a private
 * field, with no validation, conversion or change notification. Each shown property carries a
 * Portuguese header label and a column width in attributes, while DocumentTypeId and State are
 * marked to stay out of the visible columns. The document type appears twice: as the key text in
 * DocumentTypeKeyId and as the numeric DocumentTypeId that its EntityType attribute names. The
 * state likewise appears as both the Estado text and the typed State. Nothing in the class keeps
 * either pair in step, so whoever fills a row must set both values of each pair.
 */
using System;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.Utils;


namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Grid row describing a document series as reported to the tax authority, with its sequence
    /// range, validation code and communication state.
    /// </summary>
    [ClassTranslation("Comunicação de Séries")]
    public class SeriesInfoData
    {
        #region Variables

        /// <summary>
        /// No constructor assigns any field, so every string starts as null and the int as 0, and a
        /// new row shows empty cells until its properties are set.
        /// </summary>
        private string _serieField;
        private string _tipoSerieField;
        private string _classeDocField;
        private string _tipoDocField;
        /// <summary>
        /// Holds the key text shown in the linked column, while _documentTypeId below holds the
        /// numeric id; the two are assigned through separate setters.
        /// </summary>
        private string _documentTypeKeyId;
        /// <summary>
        /// The sequence bounds and last issued number are kept as strings, so they sort and compare
        /// as text rather than numerically.
        /// </summary>
        private string _numInicialSeqField;
        /// <summary>
        /// The final bound is text too, so "10" orders before "9". Nothing here compares it with
        /// _numInicialSeqField, so a final bound below the initial one is stored as given.
        /// </summary>
        private string _numFinalSeqField;
        /// <summary>
        /// The date fields are value types, so an unset date reads as DateTime.MinValue rather than
        /// null.
        /// </summary>
        private System.DateTime _dataInicioPrevUtilizField;
        /// <summary>
        /// The last issued number is also text, so comparing it with the bounds above follows
        /// character order, not numeric order.
        /// </summary>
        private string _seqUltimoDocEmitidoField;
        private string _meioProcessamentoField;
        private string _numCertSWFaturField;
        private string _codValidacaoSerieField;
        private System.DateTime _dataRegistoField;
        private string _estadoField;
        private string _motivoEstadoField;
        private string _justificacaoField;
        private System.DateTime _dataEstadoField;
        private string _nifComunicouField;
        private string _validationSerie;
        /// <summary>
        /// Stays 0 until assigned; the EntityType attribute on DocumentTypeKeyId names this
        /// property as its id.
        /// </summary>
        private int _documentTypeId;
        private SerieCommunicationState _state;

        #endregion
        
        #region Properties

        /// <summary>
        /// Each attribute pair below gives a header label and a width; the widths run from 100 to
        /// 150, except ValidationSerie at 500.
        /// </summary>
        [RalnoRa.Utils.DisplayNameLocalized("Série")]
        [ColumnWidth(100)]
        public string Serie
        {
            get { return _serieField; }
            // Setters store the value as given, so null, empty or untrimmed text reaches the grid
            // unchanged.
            set { _serieField = value; }
        }

        [RalnoRa.Utils.DisplayNameLocalized("Tipo de Série")]
        [ColumnWidth(100)]
        public string TipoSerie
        {
            get { return _tipoSerieField; }
            set { _tipoSerieField = value; }
        }

        [RalnoRa.Utils.DisplayNameLocalized("Classe Documento")]
        [ColumnWidth(140)]
        public string ClasseDoc
        {
            get { return _classeDocField; }
            set { _classeDocField = value; }
        }

        [RalnoRa.Utils.DisplayNameLocalized("Tipo de Documento AT")]
        [ColumnWidth(150)]
        public string TipoDoc
        {
            get { return _tipoDocField; }
            set { _tipoDocField = value; }
        }



        /// <summary>
        /// This column is shown as a link to the document type entity, resolved through
        /// DocumentTypeId.
        /// </summary>
        [RalnoRa.Utils.DisplayNameLocalized("Tipo de Documento XD")]
        [EntityType(typeof(XConfigDocumentsTypesBE), "DocumentTypeId", true)]
        [EntityLinkCellTemplate(typeof(XConfigDocumentsTypesBE))]
        [ColumnWidth(150)]
        public string DocumentTypeKeyId
        {
            get { return _documentTypeKeyId; }
            set { _documentTypeKeyId = value; }
        }

        [RalnoRa.Utils.DisplayNameLocalized("Seq. Inicial")]
        [ColumnWidth(100)]
        public string NumInicialSeq
        {
            get { return _numInicialSeqField; }
            set { _numInicialSeqField = value; }
        }

        [RalnoRa.Utils.DisplayNameLocalized("Seq. Final")]
        [ColumnWidth(100)]
        public string NumFinalSeq
        {
            get { return _numFinalSeqField; }
            set { _numFinalSeqField = value; }
        }

        [RalnoRa.Utils.DisplayNameLocalized("Data Inicial")]
        [ColumnWidth(100)]
        public DateTime DataInicioPrevUtiliz
        {
            get { return _dataInicioPrevUtilizField; }
            set { _dataInicioPrevUtilizField = value; }
        }

        [RalnoRa.Utils.DisplayNameLocalized("Seq. Último Doc. Emitido")]
        [ColumnWidth(150)]
        public string SeqUltimoDocEmitido
        {
            get { return _seqUltimoDocEmitidoField; }
            set { _seqUltimoDocEmitidoField = value; }
        }

        [RalnoRa.Utils.DisplayNameLocalized("Meio Processamento")]
        [ColumnWidth(150)]
        public string MeioProcessamento
        {
            get { return _meioProcessamentoField; }
            set { _meioProcessamentoField = value; }
        }

        [RalnoRa.Utils.DisplayNameLocalized("Num. Cert. SW Fatur")]
        [ColumnWidth(150)]
        public string NumCertSWFatur
        {
            get { return _numCertSWFaturField; }
            set { _numCertSWFaturField = value; }
        }

        [RalnoRa.Utils.DisplayNameLocalized("Código Validacão")]
        [ColumnWidth(150)]
        public string CodValidacaoSerie
        {
            get { return _codValidacaoSerieField; }
            set { _codValidacaoSerieField = value; }
        }

        [RalnoRa.Utils.DisplayNameLocalized("Data de Registo")]
        [ColumnWidth(100)]
        public DateTime DataRegisto
        {
            get { return _dataRegistoField; }
            set { _dataRegistoField = value; }
        }

        [RalnoRa.Utils.DisplayNameLocalized("Estado")]
        [ColumnWidth(100)]
        public string Estado
        {
            get { return _estadoField; }
            set { _estadoField = value; }
        }

        [RalnoRa.Utils.DisplayNameLocalized("Motivo Estado")]
        [ColumnWidth(100)]
        public string MotivoEstado
        {
            get { return _motivoEstadoField; }
            set { _motivoEstadoField = value; }
        }

        [RalnoRa.Utils.DisplayNameLocalized("Justificação")]
        [ColumnWidth(100)]
        public string Justificacao
        {
            get { return _justificacaoField; }
            set { _justificacaoField = value; }
        }

        [RalnoRa.Utils.DisplayNameLocalized("Data Estado")]
        [ColumnWidth(100)]
        public DateTime DataEstado
        {
            get { return _dataEstadoField; }
            set { _dataEstadoField = value; }
        }

        [RalnoRa.Utils.DisplayNameLocalized("NIF Comunicou")]
        [ColumnWidth(100)]
        public string NIFComunicou
        {
            get { return _nifComunicouField; }
            set { _nifComunicouField = value; }
        }

        /// <summary>
        /// This is the widest column, sized for long validation messages.
        /// </summary>
        [RalnoRa.Utils.DisplayNameLocalized("Validação")]
        [ColumnWidth(500)]
        public string ValidationSerie
        {
            get { return _validationSerie; }
            // Holds whatever message text the caller sets; nothing in this class builds it.
            set { _validationSerie = value; }
        }

        /// <summary>
        /// The id is kept for searching and linking while hidden from the grid.
        /// </summary>
        [RalnoRa.Utils.BrowsableFlags(BrowsableFlagTypes.SearchableHidden)]
        public int DocumentTypeId
        {
            get { return _documentTypeId; }
            // Setting the id does not change DocumentTypeKeyId, so a row can link to one id while
            // showing another type's key text.
            set { _documentTypeId = value; }
        }

        /// <summary>
        /// This holds the typed communication state, hidden from the grid, which shows the Estado
        /// text instead.
        /// </summary>
        [Browsable(false)]
        public SerieCommunicationState State
        {
            get { return _state; }
            // Setting State leaves Estado untouched, so the grid keeps showing the old text until
            // Estado is set as well.
            set { _state = value; }
        }

        #endregion
    }
}

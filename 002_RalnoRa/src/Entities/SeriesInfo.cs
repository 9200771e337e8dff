namespace RalnoRa.Entities
{
    using System;

    /// <summary>
    /// A document series as the tax authority's series service describes it (field names of
    /// that service): series, document type and class, sequence range, validation code, state
    /// and the dates of registration and use.
    /// </summary>
    public class SeriesInfo
    {
        public string Serie { get; set; }
        public string TipoSerie { get; set; }
        public string ClasseDoc { get; set; }
        public string TipoDoc { get; set; }
        public string NumInicialSeq { get; set; }
        public string NumFinalSeq { get; set; }
        public string SeqUltimoDocEmitido { get; set; }
        public DateTime DataInicioPrevUtiliz { get; set; }
        public string CodValidacaoSerie { get; set; }
        public DateTime DataRegisto { get; set; }
        public string Estado { get; set; }
        public string MotivoEstado { get; set; }
        public string Justificacao { get; set; }
        public DateTime DataEstado { get; set; }
        public string NIFComunicou { get; set; }
        public string MeioProcessamento { get; set; }
        public string NumCertSWFatur { get; set; }
    }
}

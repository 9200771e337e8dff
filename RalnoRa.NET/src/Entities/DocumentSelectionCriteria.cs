/*
 * Carries the filters for choosing documents: Initial and Final pairs bound ranges of date,
 * number, entity and salesman, alongside document type, type, series and a list of invoice types.
 * The nullable members are left null when their filter is not used. DocGuid and Id name a single
 * document or selection.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class DocumentSelectionCriteria
    {
        public DateFilterCriteria? DateFilterCriteria { get; set; }
        public Guid DocGuid { get; set; }
        public int? DocumentType { get; set; }
        public DateTime? FinalDate { get; set; }
        public string FinalEntity { get; set; }
        public int? FinalNumber { get; set; }
        public int? FinalSalesman { get; set; }
        public int Id { get; set; }
        public DateTime? InitialDate { get; set; }
        public string InitialEntity { get; set; }
        public int? InitialNumber { get; set; }
        public int? InitialSalesman { get; set; }
        public List<string> InvoiceTypes { get; set; }
        public int? SeriesId { get; set; }
        public int? TypeId { get; set; }
    }
}

/*
 * Issued sales row for the public-entities report, mapped to SalesDocument. It adds a single
 * Submited flag column to the inherited ones.
 */
using System.ComponentModel;

using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    [ExtendableObjectEquivalent(typeof(SalesDocument))]
    [ClassTranslation("Faturação ao Estado e Entidades Públicas")]
    public class PublicEntitiesIssuedSalesData : IssuedDocumentsData
    {
        [DisplayName("Submetido")]
        public bool Submited { get; set; }
    }
}

/*
 * Holds one document series: its description, start date, certification number and SourceBilling
 * value, and flags for offline use and for being inactive. Custom values come through
 * ExtendableObject.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class XConfigDocumentsSeriesBE : ExtendableObject
    {
        public int CertificationNumber { get; set; }
        public string Description { get; set; }
        public int Id { get; set; }
        public DateTime InitialDate { get; set; }
        public bool Offline { get; set; }
        public int SourceBilling { get; set; }
        public bool Inactive { get; set; }
    }
}

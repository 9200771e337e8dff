/*
 * Extra data for a sales document: a status text, the country that issued the customer's
 * identification, a public entity flag and the invoicing entity.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class SalesDocumentExtraInfo
    {
        public string Status { get; set; }
        public string CustomerIdentificationIssuerCountry { get; set; }
        public bool IsPublicEntity { get; set; }
        public Entity InvoiceEntity { get; set; }
    }
}

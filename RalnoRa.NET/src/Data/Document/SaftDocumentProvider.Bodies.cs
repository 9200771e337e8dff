/*
 * Gets document bodies in a date range for one group of document natures, with each overload
 * picking the natures and passing them with the certification numbers to GetDocumentsBodys.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using RalnoRa.Entities;
using RalnoRa.Exceptions;
using Newtonsoft.Json;
using System.ComponentModel.Design;
using System.Data.Common;
using System.ComponentModel.Composition;

namespace RalnoRa.Data.Document
{
    public partial class SaftDocumentProvider
    {
        public List<DocumentBodyBE> GetMovementOfGoodsBodys(DateTime startDate, DateTime endDate, string certificationNumber)
        {
            // Wraps the single number in a one-element list so both overloads share one path.
            return GetMovementOfGoodsBodys(startDate, endDate, new List<string> { certificationNumber });
        }

        public List<DocumentBodyBE> GetMovementOfGoodsBodys(DateTime startDate, DateTime endDate, List<string> certificationNumbers)
        {
            return GetDocumentsBodys(startDate, endDate, DocumentNature.GetMovementOfGoodsNatures(), certificationNumbers);
        }

        public List<DocumentBodyBE> GetSalesInvoicesBodies(DateTime startDate, DateTime endDate,
           List<string> certificationNumbers)
        {
            // Same path as goods movement, but with the sales-invoice natures.
            return GetDocumentsBodys(startDate, endDate, DocumentNature.GetSalesInvoicesNatures(), certificationNumbers);
        }
    }
}

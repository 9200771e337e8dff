/*
 * Carries the inputs for listing payments: the user, an optional page number and page size, and
 * separate optional filters by payment type and date range.
 */
using System;
using RalnoRa.Framework;

namespace RalnoRa.Entities.SIBS
{
    public class GetPayments
    {
        public Guid UserId { get; set; }
        public int? Page { get; set; }
        public int? ItemsPerPage { get; set; }        
    }

    public class GetPaymentsFilters
    {
        public string PaymentType { get; set; }
        public Date? StartDate { get; set; }
        public Date? EndDate { get; set; }
    }
}

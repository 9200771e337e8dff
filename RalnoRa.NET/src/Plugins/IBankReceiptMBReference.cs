/*
 * Fills an MBReference for an expiration date; the method returns nothing.
 */
using System;
using RalnoRa.Entities;

namespace RalnoRa.Plugins
{
    public interface IBankReceiptMBReference
    {
        void FillBankreceiptReferenceData(MBReference reference, DateTime expirationDate);
    }
}

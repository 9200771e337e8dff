using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    /// <summary>
    /// Document lines as the counter screens keep them (tmp and open bodies): their totals, and
    /// storing them in a given body table. Also checks the stored lines against the document
    /// counters when the database starts.
    /// </summary>
    public class DocumentBodyBO
    {
        private readonly DbUniversal _context;

        public DocumentBodyBO()
            : this(Db.CurrentDatabase)
        {
        }

        public DocumentBodyBO(DbUniversal context)
        {
            _context = context;
        }

        /// <summary>
        /// Totals of a line from quantity, retail price (with tax) and the discount percentage in
        /// Discount ("10" or "10%"): Total is what the customer pays, TotalTaxes the tax inside
        /// it, TotalIncome the part without tax. Quantity 2 at 12.30 with 10% and 23% tax gives
        /// Total 22.14, TotalDiscounts 2.46, TotalTaxes 4.14 and TotalIncome 18.00.
        /// </summary>
        public void CalculateBody(DocumentBodyBE body)
        {
            if (body == null)
            {
                return;
            }

            decimal discount = ParseDiscount(body.Discount);
            decimal rate = body.TaxValue + body.SecondTaxValue;

            decimal gross = Math.Round(body.Quantity * body.RetailPrice, 2, MidpointRounding.AwayFromZero);
            decimal discountAmount = Math.Round(gross * discount / 100m, 2, MidpointRounding.AwayFromZero);
            decimal total = gross - discountAmount;
            decimal net = rate == 0 ? total : Math.Round(total / (1 + rate / 100m), 2, MidpointRounding.AwayFromZero);
            decimal taxes = total - net;

            body.DiscountValue = discount;
            body.DiscountPercent1 = discount;
            body.TotalDiscounts = discountAmount;
            body.Total = total;
            body.TotalTaxes = taxes;
            body.TotalIncome = net;
            body.NetPrice = rate == 0 ? body.RetailPrice : body.RetailPrice / (1 + rate / 100m);

            body.TotalAmount = total;
            body.TotalNetAmount = net;
            body.TotalTaxAmount = taxes;
            // The second tax takes its share of the tax by its rate.
            body.SecondTaxAmount = rate == 0 ? 0 : Math.Round(taxes * body.SecondTaxValue / rate, 2, MidpointRounding.AwayFromZero);
            body.TaxAmount = taxes - body.SecondTaxAmount;
            body.TotalHoldingTaxes = Math.Round(net * body.HoldingTaxValue / 100m, 2, MidpointRounding.AwayFromZero);
        }

        private static decimal ParseDiscount(string discount)
        {
            if (string.IsNullOrWhiteSpace(discount))
            {
                return 0;
            }

            return StringUtils.StringToDecimal(discount.Trim().TrimEnd('%'));
        }

        /// <summary>
        /// Stores a new line in the given body table; returns its Id.
        /// </summary>
        public int DbInsert(DocumentBodyBE body, string dataTable)
        {
            return _context.Connection().DocumentBodyInsert(body, dataTable);
        }

        /// <summary>
        /// Stores the line's values over its row in the given body table.
        /// </summary>
        public int DbUpdate(DocumentBodyBE body, string dataTable)
        {
            ISqlDA connection = _context.Connection();

            if (connection is MySqlDA mySql)
            {
                return mySql.DocumentBodyUpdate(body, dataTable);
            }

            if (connection is SqliteDA sqlite)
            {
                return sqlite.DocumentBodyUpdate(body, dataTable);
            }

            throw new NotSupportedException("Document lines can't be updated on database type " + _context.DbType + ".");
        }

        /// <summary>
        /// For each document counter: lines stored beyond the counter's last number that belong to
        /// no document are the remains of a save that never finished, and would join the next
        /// document of that number, so they are removed; a counter that was never signed gets its
        /// checksum (SHA1 of type, number, series and licence VAT, as FixCountersManager checks it).
        /// </summary>
        public void VerifyDamagedBodiesByCounter()
        {
            var counterProvider = new DocumentCounterProvider(_context);

            foreach (XConfigDocumentsCountersBE counter in counterProvider.GetAll(false))
            {
                try
                {
                    int removed = _context.ExecuteCommand(
                        @"DELETE FROM DocumentsBodys
                          WHERE DocumentTypeId = @p_type AND SerieId = @p_serie AND Number > @p_counter
                            AND NOT EXISTS (SELECT 1 FROM DocumentsHeaders h
                                            WHERE h.DocumentTypeId = @p_type AND h.SerieId = @p_serie AND h.Number = DocumentsBodys.Number);",
                        _context.CreateParameter("@p_type", counter.DocumentId),
                        _context.CreateParameter("@p_serie", counter.SerieId),
                        _context.CreateParameter("@p_counter", counter.Counter));

                    if (removed > 0)
                    {
                        Log.Write("Removed " + removed + " lines without document beyond counter " + counter.Counter +
                                  " of type " + counter.DocumentId + ", series " + counter.SerieId + ".");
                    }

                    if (counter.Counter > 0 && string.IsNullOrEmpty(counter.CheckSum))
                    {
                        string hash = counter.DocumentId.ToString() + counter.Counter.ToString() + counter.SerieId.ToString() + XDLicence.ClientVat;
                        counter.CheckSum = Hash.GetHash(hash, Hash.HashType.SHA1, Encoding.UTF8);
                        counterProvider.Save(counter, false);
                    }
                }
                catch (Exception ex)
                {
                    // One counter that fails is logged; the others are still checked.
                    Log.Write(ex);
                }
            }
        }
    }
}

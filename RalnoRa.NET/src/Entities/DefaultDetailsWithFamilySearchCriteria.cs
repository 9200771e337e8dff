/*
 * Computes a points total for a transaction document by summing contributions from the detail
 * lines whose item group Id matches a group in a pool. GetParams packs SearchPool as the single
 * parameter, and CalculatePointsFor reads the pool back from Params[0], so callers pass it the
 * array GetParams returned. CalculatePointsFor stores its result in TotalPoints, and GetPoints
 * only returns that field, so it must be called after CalculatePointsFor. Under
 * FormulaBaseEnum.Value each matching line adds its chosen field times PointsBase. Otherwise the
 * field is first divided by EachY.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Business;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class DefaultDetailsWithFamilySearchCriteria : IDocumentToPointsAdapter, IPointsCriteria
    {
        #region IPointsAdapter
        public decimal PointsBase { get; set; }
        public decimal EachY { get; set; }
        public decimal TotalPoints { get; set; }
        public FormulaBaseEnum FormulaBase { get; set; }
        public DetailFieldsEnum DetailField { get; set; }
        public SearchTypeEnum SearchType { get; set; }
        public List<ItemGroupBE> SearchPool { get; set; }

        public DefaultDetailsWithFamilySearchCriteria()
        {

        }
        /// <summary>
        /// Returns a fixed marker string instead of a formula expression, because the calculation
        /// is done in code in CalculatePointsFor.
        /// </summary>
        public string GetExpression()
        {
            return "PreCompiled";
        }

        public object[] GetParams()
        {
            return new object[] { SearchPool };
        }

        public void CalculatePointsFor(ItemTransactionDocument Document, bool allowDecimal, object[] Params)
        {
            // Reset first so repeated calls on the same instance do not add to the previous
            // result; an early return below leaves this zero.
            TotalPoints = 0;
            // The pool comes from the passed parameters, not from the SearchPool property; the as
            // cast yields null when Params[0] is another type.
            var groupPool = Params[0] as List<ItemGroupBE>;
            if (FormulaBase == FormulaBaseEnum.Value)
            {

                // A detail is counted once per pool entry with the same Id, so a group listed
                // twice in the pool counts its lines twice.
                foreach (var item in groupPool)
                {
                    foreach (var detail in Document.Details)
                    {
                        if (item.Id == detail.ItemGroup.Id)
                        {
                            // No default case: any other DetailField value adds nothing.
                            switch (DetailField)
                            {
                                case DetailFieldsEnum.NetAmount:
                                    TotalPoints = TotalPoints + (detail.TotalNetAmount * PointsBase);
                                    break;
                                case DetailFieldsEnum.NetPrice:
                                    if (allowDecimal)
                                    {
                                        TotalPoints = TotalPoints + (detail.Quantity * detail.Price.NetPrice * PointsBase);
                                    }
                                    else
                                    {
                                        // Per-line truncation when decimals are off, e.g. Quantity
                                        // 2.5, NetPrice 3.7, PointsBase 2 gives 2 * Truncate(7.4)
                                        // = 2 * 7 = 14 instead of 18.5.
                                        TotalPoints = TotalPoints + (Math.Truncate(detail.Quantity) * Math.Truncate(detail.Price.NetPrice * PointsBase));
                                    }
                                    break;
                                case DetailFieldsEnum.Quantity:
                                    TotalPoints = TotalPoints + (detail.Quantity * PointsBase);
                                    break;
                                case DetailFieldsEnum.TaxIncludedAmount:
                                    TotalPoints = TotalPoints + (detail.TotalAmount * PointsBase);
                                    break;
                                case DetailFieldsEnum.TaxIncludedPrice:
                                    if (allowDecimal)
                                    {
                                        TotalPoints = TotalPoints + (detail.Quantity * detail.Price.TaxIncludedPrice * PointsBase);
                                    }
                                    else
                                    {
                                        TotalPoints = TotalPoints + (Math.Truncate(detail.Quantity) * Math.Truncate(detail.Price.TaxIncludedPrice * PointsBase));
                                    }
                                    break;
                            }
                        }

                    }
                }
            }
            else
            {
                // Dividing by EachY needs a positive divisor; zero or negative leaves the total at
                // 0.
                if (EachY <= 0)
                {
                    return;
                }

                foreach (var item in groupPool)
                {
                    foreach (var detail in Document.Details)
                    {
                        if (item.Id == detail.ItemGroup.Id)
                        {
                            switch (DetailField)
                            {
                                case DetailFieldsEnum.NetAmount:
                                    // E.g. TotalNetAmount 250, EachY 100, PointsBase 5 adds 2.5 *
                                    // 5 = 12.5, which becomes 12 after the final truncation if
                                    // decimals are off.
                                    TotalPoints = TotalPoints + ((detail.TotalNetAmount / EachY) * PointsBase);
                                    break;
                                case DetailFieldsEnum.NetPrice:
                                    if (allowDecimal)
                                    {
                                        TotalPoints = TotalPoints + ((detail.Quantity * (detail.Price.NetPrice / EachY)) * PointsBase);
                                    }
                                    else
                                    {
                                        // Quantity and the per-unit points are truncated
                                        // separately: Quantity 3.9, NetPrice 45, EachY 10,
                                        // PointsBase 2 gives 3 * Truncate(9) = 27.
                                        TotalPoints = TotalPoints + (Math.Truncate(detail.Quantity) * Math.Truncate((detail.Price.NetPrice / EachY) * PointsBase));
                                    }
                                    break;
                                case DetailFieldsEnum.Quantity:
                                    TotalPoints = TotalPoints + ((detail.Quantity / EachY) * PointsBase);
                                    break;
                                case DetailFieldsEnum.TaxIncludedAmount:
                                    TotalPoints = TotalPoints + ((detail.TotalAmount / EachY) * PointsBase);
                                    break;
                                case DetailFieldsEnum.TaxIncludedPrice:
                                    if (allowDecimal)
                                    {
                                        TotalPoints = TotalPoints + ((detail.Quantity * (detail.Price.TaxIncludedPrice / EachY)) * PointsBase);
                                    }
                                    else
                                    {
                                        TotalPoints = TotalPoints + (Math.Truncate(detail.Quantity) * Math.Truncate((detail.Price.TaxIncludedPrice / EachY) * PointsBase));
                                    }
                                    break;
                            }
                        }

                    }
                }
            }

            // The amount and quantity cases are not truncated per line, so the sum is truncated
            // once here: 12.5 + 7.8 = 20.3 becomes 20.
            if (!allowDecimal)
            {
                TotalPoints = Math.Truncate(TotalPoints);
            }
        }

        /// <summary>
        /// Returns the value left by the last CalculatePointsFor call, or 0 or whatever was last
        /// assigned if it has not run.
        /// </summary>
        public decimal GetPoints()
        {
            return TotalPoints;
        }
        #endregion
    }
}

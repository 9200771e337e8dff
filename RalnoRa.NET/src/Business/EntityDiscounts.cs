/*
 * Checks whether a set of entities all carry the same discount, with a missing entity counting as
 * having no discount.
 */
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Data;
using RalnoRa.Framework;

namespace RalnoRa.Business
{
    public class EntityDiscounts
    {
        public static bool AreTheSameFor(params Entity[] entities)
        {
            // With no array or fewer than two entities, there is nothing to compare, so the
            // discounts count as equal.
            if (entities == null || entities.Length < 2)
                return true;

            decimal? baseDiscount = entities[0]?.Discount;
            // A null entry matches only when the first discount is null; for example, discounts 5,
            // 5 and null give false.
            return entities.All(entity => entity == null
                                            ? !baseDiscount.HasValue
                                            : entity.Discount == baseDiscount)
                ;
        }
    }
}

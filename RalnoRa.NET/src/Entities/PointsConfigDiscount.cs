/*
 * Pairs a number of points with a value, with a shallow member-by-member Clone; attributes name
 * the synchronizer for this type.
 */
using System.ComponentModel.Composition;

namespace RalnoRa.Entities
{
    [DataSyncProvider(typeof(RalnoRa.DataSync.Syncers.PointsConfigDiscountSynchronizer))]
    public class PointsConfigDiscount
    {
        public decimal Points { get; set; }

        public decimal Value { get; set; }

        public PointsConfigDiscount Clone()
        {
            return (PointsConfigDiscount)this.MemberwiseClone();
        }

    }
}

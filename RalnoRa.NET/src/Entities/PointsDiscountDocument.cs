/*
 * Describes a points discount document: its header (type, series, number, dates), the entity, an
 * item and quantity, the points movement and balance, totals and a voucher. Related objects sit
 * beside their keys (TypeEntity beside Type, SeriesEntity beside Series, Salesman beside
 * SalesManId, Voucher beside VoucherGuid). This class does not keep each pair in step.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class PointsDiscountDocument
    {
        public Account Account { get; set; }
        public Address Address { get; set; }
        public Guid BodyGuid { get; set; }
        public DateTime CreateDate { get; set; }
        public DocumentCurrencyBE Currency { get; set; }
        public bool Deleted { get; set; }
        public PointsDiscountType DiscountType { get; set; }
        public Entity Entity { get; set; }
        /// <summary>
        /// Read-only and derived. It is null when Entity is null and Entity.KeyId otherwise, so
        /// changing Entity is the only way to change it.
        /// </summary>
        public string EntityId { get { return Entity != null ? Entity.KeyId : null; } }
        public Guid Guid { get; set; }
        public int Id { get; set; }
        public bool IsNew { get; set; }
        public ItemBE Item { get; set; }
        /// <summary>
        /// Unlike EntityId, ItemKeyId is stored on its own and is not taken from Item.
        /// </summary>
        public string ItemKeyId { get; set; }
        public decimal ItemQuantity { get; set; }
        public int Number { get; set; }
        public string Observations { get; set; }
        public DateTime OsDate { get; set; }
        public decimal PointsBalance { get; set; }
        public decimal PointsMovement { get; set; }
        public int SalesManId { get; set; }
        public UserBE Salesman { get; set; }
        public int Series { get; set; }
        public XConfigDocumentsSeriesBE SeriesEntity { get; set; }
        public string StatusReason { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal TotalNetAmount { get; set; }
        public decimal TotalTaxAmount { get; set; }
        public int Type { get; set; }
        public XConfigDocumentsTypesBE TypeEntity { get; set; }
        public Voucher Voucher { get; set; }
        public Guid VoucherGuid { get; set; }
    }
}

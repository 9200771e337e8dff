namespace RalnoRa.Entities.AirMenu
{
    /// <summary>
    /// A relation node that stands for something sold: it carries the plu, price, tax and the
    /// quantity ordered.
    /// </summary>
    public abstract class AmRelationItemBase : AmRelation
    {
        public string Plu { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// The quantity; multiplied by the quantity of the menus the node sits in.
        /// </summary>
        public decimal Count { get; set; }
        /// <summary>
        /// The tax rate; -1 when the order does not give one.
        /// </summary>
        public decimal Tax { get; set; }
    }
}

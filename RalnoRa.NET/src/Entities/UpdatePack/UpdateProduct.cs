namespace RalnoRa.Entities.UpdatePack
{
    /// <summary>
    /// A product the update server offers packs for.
    /// </summary>
    public class UpdateProduct
    {
        public int Id { get; set; }
    }
}

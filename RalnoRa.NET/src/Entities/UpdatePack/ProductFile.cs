namespace RalnoRa.Entities.UpdatePack
{
    /// <summary>
    /// A file that belongs to a product's pack on the update server, by its path in the installation.
    /// </summary>
    public class ProductFile
    {
        public string FileLocation { get; set; }
    }
}

namespace RalnoRa.Entities
{
    /// <summary>
    /// An equipment model.
    /// </summary>
    public class XConfigEquipmentModelsBE
    {
    }
}

/*
 * Exposes one method that returns an entity's identifier as a string.
 */
namespace RalnoRa.Interfaces
{
    public interface IRecordAuditEntity
    {
        string GetEntityIdentifier();
    }
}

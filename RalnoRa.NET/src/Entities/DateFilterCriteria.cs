/*
 * Selects which date a filter uses: CreationDate at 0 or CloseDate at 1.
 */
namespace RalnoRa.Entities
{
    public enum DateFilterCriteria
    {
        CreationDate,
        CloseDate
    }
}

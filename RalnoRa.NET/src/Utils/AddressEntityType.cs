/*
 * Implicit values: Customer 0 and Supplier 1; reordering swaps them.
 */
namespace RalnoRa.Utils
{
    public enum AddressEntityType
    {
        Customer,
        Supplier
    }
}

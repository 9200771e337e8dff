/*
 * Holds a selected grid detail descriptor and applies a filter on request.
 */
namespace RalnoRa.Framework
{
    public interface IDetailDescriptor
    {
        GridDetailDescriptor SelectedDetailDescriptor { get; set; }
        void ApplyFilter();
    }
}

/*
 * Exposes a bindable observable collection of detail descriptors.
 */
using System.Collections.ObjectModel;

namespace RalnoRa.Framework
{
    public interface IDetailDescriptorData
    {
        ObservableCollection<DetailDescriptor> BindingDetailDescriptor { get; set; }
    }
}

/*
 * Notified with the sales document manager, the changed detail and the property name; MEF exports
 * implementers through InheritedExport.
 */
using System.ComponentModel.Composition;
using RalnoRa.Business;
using RalnoRa.Entities;

namespace RalnoRa.Plugins
{
    [InheritedExport(typeof(IDetailValueChange))]
    public interface IDetailValueChange
    {
        void OnDetailValueChanged(SalesDocumentManager manager,
                                         SalesDocumentDetail detail, string propertyName);
    }
}

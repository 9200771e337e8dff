/*
 * Document screen hooks for customer and detail changes and three covenant agreement stages; the
 * covenant methods take the same argument types as Verified, Process and Save in
 * ICovenantAgreementExtensions.
 */
using System.ComponentModel.Composition;
using RalnoRa.Entities;
using RalnoRa.Framework;

namespace RalnoRa.Plugins
{
    [InheritedExport(typeof(IDocumentExtensions))]
    public interface IDocumentExtensions
    {
        void OnCustomerChanged(ViewModelBase viewModel, Entity newEntity);
        void OnSelectedDetailChanged(SalesDocumentDetail detail);
        void OnDetailValueChanged(SalesDocumentDetail detail, string propertyName);
        void OnCovenantAgreementVerified(ViewModelBase viewModel);
        void OnCovenantAgreementProcess(DocumentGenerationSettings settings);
        void OnCovenantAgreementSave(CovenantsAgreement agreement);
    }
}

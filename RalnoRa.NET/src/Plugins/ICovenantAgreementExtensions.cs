/*
 * Hooks into covenant agreement handling: Verified takes the view model, and processing and saving
 * each have a Start method taking the list, a per-item method, and a Finish method taking an error
 * flag and the agreements; InheritedExport exports implementers for MEF.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using RalnoRa.Entities;
using RalnoRa.Framework;

namespace RalnoRa.Plugins
{
    [InheritedExport(typeof(ICovenantAgreementExtensions))]
    public interface ICovenantAgreementExtensions
    {
        void Verified(ViewModelBase viewModel);
        void ProcessStart(List<DocumentGenerationSettings> documentGenerationSettingList);
        void Process(DocumentGenerationSettings settings);
        void ProcessFinish(bool haveErrors, List<CovenantsAgreement> covenantsAgreementList);
        void SaveStart(List<CovenantsAgreement> covenantsAgreementList);
        void Save(CovenantsAgreement agreement);
        void SaveFinish(bool haveErrors, List<CovenantsAgreement> covenantsAgreementList);
    }
}

/*
 * ConvertDocument and Validate return a FunctionResponse per document, while the start and saved
 * notifications return nothing; InheritedExport exports every implementing class for MEF.
 */
using System.ComponentModel.Composition;
using RalnoRa.Entities;

namespace RalnoRa.Plugins
{
    [InheritedExport(typeof(IDocumentConverterExtensions))]
    public interface IDocumentConverterExtensions
    {
        void ConversionProcessStarted();
        FunctionResponse ConvertDocument(ItemTransactionDocument document);
        FunctionResponse Validate(ItemTransactionDocument document);
        void SaveProcessStarted();
        void DocumentSaved(ItemTransactionDocument document);
    }
}

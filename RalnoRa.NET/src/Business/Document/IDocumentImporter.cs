using System;
using System.ComponentModel.Composition;
using RalnoRa.Entities;

namespace RalnoRa.Business.Document
{
    /// <summary>
    /// Brings a document in from outside (a file, a service) as the data of a new document. MEF
    /// exports every implementer (PluginManagerExtension.DocumentImporters); the document screen
    /// offers those whose CanBeLoaded accepts its kind of document, with their name, tool tip and
    /// icons.
    /// </summary>
    [InheritedExport(typeof(IDocumentImporter))]
    public interface IDocumentImporter
    {
        string Name { get; }

        string ToolTip { get; }

        Uri Icon16 { get; }

        Uri Icon32 { get; }

        bool CanBeLoaded(EDocumentType documentType);

        /// <summary>
        /// The imported document, or null when nothing was imported.
        /// </summary>
        ImportedDocumentInfo Import();
    }
}

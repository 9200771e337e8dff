/*
 * Prints or exports a document using a layout; Export returns a string.
 */
using RalnoRa.Entities;
using RalnoRa.Utils.Printing;

namespace RalnoRa.Interfaces
{
    public interface IDocumentPrinter
    {

        void Print(Document doc, Layout layout);

        string Export(Document doc, Layout layout, string destinationFilePath);
    }
}

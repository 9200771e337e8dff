/*
 * Event data for exporting a sales document with a layout to a file path; those three are fixed,
 * while Cancel stays writable so a handler can set it for the raiser.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.Utils.Printing;

namespace RalnoRa.Utils
{
    public class SaleLayoutExportEventArgs : EventArgs
    {
        public Layout Layout { get; private set; }

        public SalesDocument Document { get; private set; }

        public string FilePath { get; private set; }

        public bool Cancel { get; set; }

        public SaleLayoutExportEventArgs(Layout layout, SalesDocument document, string filePath)
        {
            Document = document;
            Layout = layout;
            FilePath = filePath;
        }
    }
}

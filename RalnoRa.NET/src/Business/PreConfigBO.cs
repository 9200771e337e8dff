using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    /// <summary>
    /// The pre-configuration file (Config/preconfig.xml) applied once when a database is created,
    /// or at the next start when UsePreconfig is ON. It lists the printers this terminal starts
    /// with, instead of the default OS printer that a new database gets without the file:
    /// <code>
    /// &lt;PreConfig&gt;
    ///   &lt;Printer Description="Balcão" DriverId="1" Port="" /&gt;
    /// &lt;/PreConfig&gt;
    /// </code>
    /// DriverId is the index of the driver in GlobalVars.KitchenPrintersDriversList; a printer
    /// without a description is named after its driver.
    /// </summary>
    public class PreConfigBO
    {
        private readonly List<DokPrinter> _printers = new List<DokPrinter>();

        /// <summary>
        /// Reads the file. False when it is not there or cannot be read (the reason is logged).
        /// </summary>
        public bool Load(string path)
        {
            _printers.Clear();
            if (!File.Exists(path))
            {
                return false;
            }

            try
            {
                XDocument document = XDocument.Load(path);
                foreach (XElement element in document.Root.Elements("Printer"))
                {
                    DokPrinter printer = new DokPrinter();
                    printer.DriverId = Convert.ToInt32((string)element.Attribute("DriverId") ?? "0");
                    printer.Description = (string)element.Attribute("Description") ?? string.Empty;
                    printer.Port = (string)element.Attribute("Port") ?? string.Empty;
                    _printers.Add(printer);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                _printers.Clear();
                return false;
            }
        }

        /// <summary>Adds the loaded printers to this terminal.</summary>
        public void ApplyPreconfig()
        {
            DokPrinterProvider provider = new DokPrinterProvider();
            foreach (DokPrinter printer in _printers)
            {
                printer.TerminalId = IniFile.Terminal;
                if (string.IsNullOrEmpty(printer.Description))
                {
                    printer.Description = PrinterFixedBO.GetInstance().GetPrinterDriverString(printer.DriverId);
                }
                provider.Insert(printer);
            }
        }
    }
}

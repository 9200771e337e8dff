using System;
using System.Drawing.Printing;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    /// <summary>
    /// Printer set-up shared by the printing code: the driver names and the printer a new
    /// database starts with.
    /// </summary>
    public class PrinterFixedBO
    {
        /// <summary>
        /// Index of "Sistema Operativo" in GlobalVars.KitchenPrintersDriversList: printing goes
        /// through the operating system's spooler.
        /// </summary>
        private const int OsPrinterDriverId = 1;

        private static PrinterFixedBO _instance;

        public static PrinterFixedBO GetInstance()
        {
            if (_instance == null)
            {
                _instance = new PrinterFixedBO();
            }
            return _instance;
        }

        /// <summary>
        /// The driver's name from GlobalVars.KitchenPrintersDriversList; empty for an id outside
        /// the list, or while the list is not loaded.
        /// </summary>
        public string GetPrinterDriverString(int driverId)
        {
            string[] drivers = GlobalVars.KitchenPrintersDriversList;
            if (drivers == null || driverId < 0 || driverId >= drivers.Length)
            {
                return string.Empty;
            }
            return drivers[driverId] ?? string.Empty;
        }

        /// <summary>
        /// Adds, for this terminal, a printer that prints through the operating system to its
        /// default printer.
        /// </summary>
        public void CreateDefaultOsPrinter()
        {
            string port = string.Empty;
            try
            {
                port = new PrinterSettings().PrinterName ?? string.Empty;
            }
            catch (Exception ex)
            {
                // No printing system (e.g. no CUPS under Mono): the printer is added without a port.
                Log.Write(ex);
            }
            DokPrinter printer = new DokPrinter
            {
                Description = string.IsNullOrEmpty(port) ? GetPrinterDriverString(OsPrinterDriverId) : port,
                TerminalId = IniFile.Terminal,
                DriverId = OsPrinterDriverId,
                Port = port
            };
            new DokPrinterProvider().Insert(printer);
        }
    }
}

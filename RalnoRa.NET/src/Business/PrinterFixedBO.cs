using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Text.RegularExpressions;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    /// <summary>
    /// Printer set-up shared by the printing code: the driver names, the printer a new database
    /// starts with, and the checks and translation every .dok layout goes through before the
    /// script engine (PosDevices.PrinterBase) reads it.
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

        /// <summary>
        /// A phrase id written in a layout as [@1234]: TranslateDOK puts the phrase in the current
        /// language in its place.
        /// </summary>
        private static readonly Regex PhraseToken = new Regex(@"\[@(\d+)\]", RegexOptions.Compiled);

        /// <summary>
        /// Puts the text of the current language in place of every [@phraseId] of the layout;
        /// everything else (commands, [$VARIABLES], [#FIELDS], text) is left as it is.
        /// </summary>
        public string TranslateDOK(string dokText)
        {
            if (string.IsNullOrEmpty(dokText))
            {
                return dokText;
            }
            return PhraseToken.Replace(dokText, m => RalnoRa.Utils.Localization.Language.Translate(int.Parse(m.Groups[1].Value)));
        }

        /// <summary>
        /// Checks that the layout is one the script engine can run: IF/ELSE/ENDIF and
        /// DATATABLE/ENDDATATABLE open and close in order and are not nested (the engine keeps one
        /// condition and reads one table block at a time), and every SET names its variable
        /// (SET=[$NAME],value). Throws XDGeneralException naming the first faulty line.
        /// </summary>
        public void ValidateDOK(string dokText)
        {
            if (dokText == null)
            {
                throw new RalnoRa.Utils.Exceptions.XDGeneralException("The layout is empty.");
            }

            bool inIf = false;
            bool inElse = false;
            bool inDataTable = false;
            int ifLine = 0;
            int dataTableLine = 0;
            string[] lines = dokText.Replace("\r\n", "\n").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string commandValue;
                string commandName = GetCommandName(lines[i], out commandValue);
                switch (commandName)
                {
                    case null:
                        break;
                    case "IF":
                        if (inIf)
                        {
                            ThrowInvalidLine(i, lines[i], "IF inside the IF of line " + ifLine);
                        }
                        inIf = true;
                        inElse = false;
                        ifLine = i + 1;
                        break;
                    case "ELSE":
                        if (!inIf || inElse)
                        {
                            ThrowInvalidLine(i, lines[i], "ELSE without IF");
                        }
                        inElse = true;
                        break;
                    case "ENDIF":
                        if (!inIf)
                        {
                            ThrowInvalidLine(i, lines[i], "ENDIF without IF");
                        }
                        inIf = false;
                        inElse = false;
                        break;
                    case "DATATABLE":
                        if (inDataTable)
                        {
                            ThrowInvalidLine(i, lines[i], "DATATABLE inside the DATATABLE of line " + dataTableLine);
                        }
                        if (commandValue.Trim().Length == 0)
                        {
                            ThrowInvalidLine(i, lines[i], "DATATABLE without a table name");
                        }
                        inDataTable = true;
                        dataTableLine = i + 1;
                        break;
                    case "ENDDATATABLE":
                        if (!inDataTable)
                        {
                            ThrowInvalidLine(i, lines[i], "ENDDATATABLE without DATATABLE");
                        }
                        inDataTable = false;
                        break;
                    case "SET":
                        if (commandValue.IndexOf(',') <= 0)
                        {
                            ThrowInvalidLine(i, lines[i], "SET without a variable");
                        }
                        break;
                }
            }

            if (inIf)
            {
                throw new RalnoRa.Utils.Exceptions.XDGeneralException("The layout's IF of line " + ifLine + " has no ENDIF.");
            }
            if (inDataTable)
            {
                throw new RalnoRa.Utils.Exceptions.XDGeneralException("The layout's DATATABLE of line " + dataTableLine + " has no ENDDATATABLE.");
            }
        }

        /// <summary>
        /// The regions of a layout that set a value: one DokRegionBE for each SET line, its
        /// ResultLine being the command's value ("[$NAME],value"). The day close reads them to know
        /// which of its parts the layout prints (DokBlockManager).
        /// </summary>
        public List<DokRegionBE> GetRegionList(string dokText)
        {
            var regions = new List<DokRegionBE>();
            if (string.IsNullOrEmpty(dokText))
            {
                return regions;
            }
            foreach (string line in dokText.Replace("\r\n", "\n").Split('\n'))
            {
                string commandValue;
                if (GetCommandName(line, out commandValue) == "SET")
                {
                    regions.Add(new DokRegionBE { ResultLine = commandValue.Trim() });
                }
            }
            return regions;
        }

        /// <summary>
        /// The upper-case name of the command of a layout line ("&lt;&lt;NAME=value&gt;&gt;", read as
        /// the engine reads it), or null for a line of text.
        /// </summary>
        private static string GetCommandName(string line, out string commandValue)
        {
            commandValue = string.Empty;
            string trimmed = line.Trim();
            if (!trimmed.StartsWith("<<"))
            {
                return null;
            }
            string textLine = trimmed.Substring(2);
            if (textLine.EndsWith(">>"))
            {
                textLine = textLine.Substring(0, textLine.Length - 2);
            }
            int equalPosition = textLine.IndexOf('=');
            if (equalPosition < 0)
            {
                return textLine.Trim().ToUpper();
            }
            commandValue = textLine.Substring(equalPosition + 1);
            return textLine.Substring(0, equalPosition).Trim().ToUpper();
        }

        private static void ThrowInvalidLine(int index, string line, string reason)
        {
            throw new RalnoRa.Utils.Exceptions.XDGeneralException("Layout line " + (index + 1) + " (" + line.Trim() + "): " + reason + ".");
        }
    }
}

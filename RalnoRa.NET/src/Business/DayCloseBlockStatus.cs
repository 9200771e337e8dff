/*
 * Works out which day-close blocks are switched on for the current terminal, then answers
 * per-block queries. Load either marks every block on when day-close email sending is configured,
 * or scans this terminal's day-close printers. For each printer it resolves the report to a region
 * list and merges the flags parsed from those regions into one shared dictionary. GetStatus only
 * reads that dictionary, so Load must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RalnoRa.Entities;
using RalnoRa.Utils;


namespace RalnoRa.Business
{
    public class DayCloseBlockStatus
    {
        public void Load()
        {
            if (GlobalVars.GlobalXConfigBE.CloseDaySendEmail)
            {
                // In email mode the printer configuration is never read, and every enum value is
                // set true.
                foreach (DayCloseBlocks b in Enum.GetValues(typeof(DayCloseBlocks)))
                {
                    _dayCloseBlockState[b] = true;
                }
                return;
            }

            List<XConfigDocumentsPrintersBE> allDayClosePrinters = new List<XConfigDocumentsPrintersBE>();

            LoadAllDayClosePrinters(allDayClosePrinters);

            foreach (var printer in allDayClosePrinters)
            {
                // The report name is lowercased before the lookup, and printers whose report has
                // no entry add nothing.
                string reportKey = printer.Report.ToLower();

                if (GlobalVars.GlobalDictDok.TryGetValue(reportKey, out string regionName))
                {
                    List<DokRegionBE> dokRegions = PrinterFixedBO.GetInstance().GetRegionList(regionName);

                    LoadStatusFromDokRegions(dokRegions);
                }
            }
        }

        private void LoadStatusFromDokRegions(List<DokRegionBE> dokRegions)
        {
            DokBlockManager<DayCloseBlocks> blockManager = new DokBlockManager<DayCloseBlocks>();

            foreach (var dokRegion in dokRegions)
            {
                (DayCloseBlocks dayCloseBlock, bool blockValue) = blockManager.GetEnumFromRegionExpression(dokRegion.ResultLine);
                // Merging acts as a logical OR across all regions and printers: the first value
                // seen for a block is stored, false can later become true, but true is never
                // overwritten. Regions giving false then true leave true, and true then false also
                // leaves true.
                if (!_dayCloseBlockState.ContainsKey(dayCloseBlock))
                {
                    _dayCloseBlockState[dayCloseBlock] = blockValue;
                }
                else
                {
                    if (!_dayCloseBlockState[dayCloseBlock])
                    {
                        _dayCloseBlockState[dayCloseBlock] = blockValue;
                    }
                }
            }
        }

        private static void LoadAllDayClosePrinters(List<XConfigDocumentsPrintersBE> allDayClosePrinters)
        {
            if (GlobalVars.GlobalListPrintersFDIA != null)
            {
                // Matching printers from both lists are kept, and a null list adds nothing.
                allDayClosePrinters.AddRange(from p in GlobalVars.GlobalListPrintersFDIA where p.TerminalId == IniFile.Terminal select p);
            }


            if (GlobalVars.GlobalListPrintersCDIA != null)
            {
                allDayClosePrinters.AddRange(from p in GlobalVars.GlobalListPrintersCDIA where p.TerminalId == IniFile.Terminal select p);
            }
        }


        public bool GetStatus(DayCloseBlocks blocks)
        {
            // A block that Load never set reports false.
            bool result = _dayCloseBlockState.TryGetValue(blocks, out bool status) && status;

            return result;
        }

        readonly Dictionary<DayCloseBlocks, bool> _dayCloseBlockState = new Dictionary<DayCloseBlocks, bool>();
    }
}

/*
 * Picks a document series id by trying a fixed chain of candidates and returning the first one
 * that is active in the global series list. For Select the chain is: the globally selected series,
 * then the terminal default for the document type, then the table and user defaults in the order
 * ConfigPriority sets, then the terminal default. When nothing qualifies, the result falls back to
 * 1. SelectEntity turns the chosen id back into the series object, and SelectForOrders runs a
 * shorter chain.
 */
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    public static class DocumentSeriesSelector
    {
        /// <summary>
        /// Returns null when the chosen id, including the fallback 1, has no entry in
        /// GlobalListXConfigDocumentsSeries.
        /// </summary>
        public static XConfigDocumentsSeriesBE SelectEntity(int documentTypeId = 0, UserBE user = null, SaleZoneAreaObjectBE table = null)
        {
            var selectedId = DocumentSeriesSelector.Select(documentTypeId: documentTypeId, user: user, table: table);

            var serie = GlobalVars.GlobalListXConfigDocumentsSeries.FirstOrDefault(s => s.Id == selectedId);

            return serie;
        }

        public static int Select(int documentTypeId = 0, UserBE user = null, SaleZoneAreaObjectBE table = null)
        {
            // A globally selected series overrides everything else, but only while it is still
            // active; an inactive one is skipped rather than returned.
            if (GlobalVars.GlobalSelectedSerieId > 0 && DocumentSeriesSelector.IsActive(GlobalVars.GlobalSelectedSerieId) == true)
            {
                return GlobalVars.GlobalSelectedSerieId;
            }

            // This test uses != 0 rather than > 0, so a negative id passes it and is then accepted
            // only if an active series with that id exists. With documentTypeId left at its
            // default of 0, the entry keyed 0 is the one consulted.
            if (IniFile.TerminalConfiguration.DicDocDefaultsConfig.ContainsKey(documentTypeId) == true == true && IniFile.TerminalConfiguration.DicDocDefaultsConfig[documentTypeId].SerieId != 0 && DocumentSeriesSelector.IsActive(IniFile.TerminalConfiguration.DicDocDefaultsConfig[documentTypeId].SerieId) == true)
            {
                return IniFile.TerminalConfiguration.DicDocDefaultsConfig[documentTypeId].SerieId;
            }

            // ConfigPriority only decides whether the table default or the user default is tried
            // first. For any other priority value, both are skipped and control goes straight to
            // the terminal default.
            switch (GlobalVars.GlobalXConfigBE.OtherConfigurations.ConfigPriority)
            {
                case ConfigPriorities.TableEmployeeTerminal:
                    if (table != null && table.DefaultSerieId > 0 && DocumentSeriesSelector.IsActive(table.DefaultSerieId) == true)
                    {
                        return table.DefaultSerieId;
                    }

                    if (user != null && user.DefaultSerieId > 0 && DocumentSeriesSelector.IsActive(user.DefaultSerieId) == true)
                    {
                        return user.DefaultSerieId;
                    }

                    break;

                case ConfigPriorities.EmployeeTableTerminal:
                    if (user != null && user.DefaultSerieId > 0 && DocumentSeriesSelector.IsActive(user.DefaultSerieId) == true)
                    {
                        return user.DefaultSerieId;
                    }

                    if (table != null && table.DefaultSerieId > 0 && DocumentSeriesSelector.IsActive(table.DefaultSerieId) == true)
                    {
                        return table.DefaultSerieId;
                    }

                    break;
            }

            if (IniFile.TerminalConfiguration.DefaultSerieId > 0 && DocumentSeriesSelector.IsActive(IniFile.TerminalConfiguration.DefaultSerieId) == true)
            {
                return IniFile.TerminalConfiguration.DefaultSerieId;
            }

            // The fallback 1 is returned without an IsActive check, so it may name an inactive or
            // missing series.
            return 1;
        }

        /// <summary>
        /// Follows the same chain as Select but without the global selection, and it always tries
        /// the table before the user, whatever ConfigPriority says.
        /// </summary>
        public static int SelectForOrders(int documentTypeId = 0, UserBE user = null, SaleZoneAreaObjectBE table = null)
        {
            if (IniFile.TerminalConfiguration.DicDocDefaultsConfig.ContainsKey(documentTypeId) == true == true && IniFile.TerminalConfiguration.DicDocDefaultsConfig[documentTypeId].SerieId != 0 && DocumentSeriesSelector.IsActive(IniFile.TerminalConfiguration.DicDocDefaultsConfig[documentTypeId].SerieId) == true)
            {
                return IniFile.TerminalConfiguration.DicDocDefaultsConfig[documentTypeId].SerieId;
            }

            if (table != null && table.DefaultSerieId > 0 && DocumentSeriesSelector.IsActive(table.DefaultSerieId) == true)
            {
                return table.DefaultSerieId;
            }

            if (user != null && user.DefaultSerieId > 0 && DocumentSeriesSelector.IsActive(user.DefaultSerieId) == true)
            {
                return user.DefaultSerieId;
            }

            if (IniFile.TerminalConfiguration.DefaultSerieId > 0 && DocumentSeriesSelector.IsActive(IniFile.TerminalConfiguration.DefaultSerieId) == true)
            {
                return IniFile.TerminalConfiguration.DefaultSerieId;
            }

            return 1;
        }

        /// <summary>
        /// An id with no matching series counts as inactive. The null lookup makes ?? yield true,
        /// and the negation then gives false; for example, an absent id 7 returns false.
        /// </summary>
        private static bool IsActive(int documentSeriesId)
        {
            var docSeries = GlobalVars.GlobalListXConfigDocumentsSeries.FirstOrDefault(s => s.Id == documentSeriesId);

            return !(docSeries?.Inactive ?? true);
        }
    }
}

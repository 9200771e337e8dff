/*
 * Lists the documents held by the FTP document manager as report rows and lets the user save one
 * of them locally. Refresh fetches the .pdf and .xdd names and parses each into a document
 * identifier. It groups the files by that identifier and shows only the first file of each group.
 * DownloadFile works on the selected row: when its group holds several files it asks which one to
 * fetch, labelling each with its parsed date, then asks for a target path, downloads the file and
 * moves it there. Refresh must run before DownloadFile, since it creates the group map and the
 * manager that the download reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Business;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports
{
    public class BunkerContentReport : Model.ReportBase
    {
        /// <summary>
        /// Visible rows, one per distinct identifier string, rebuilt from scratch on each Refresh.
        /// </summary>
        private List<BunkerFile> _values;
        /// <summary>
        /// All parsed files keyed by identifier string, including those left out of _values;
        /// DownloadFile reads it to find identifiers shared by several files.
        /// </summary>
        private Dictionary<string, List<BunkerFile>> _grupedFiles;
        private BunkerFile _selectedItem;
        private FTPDocumentManager _dcManager;

        public override string Name { get { return Language.Translate(45615 /*Contenido Cofre*/); } }

        public override IList Values { get { return _values; } }

        public override Type ValuesType { get { return typeof(BunkerFile); } }

        /// <summary>
        /// No SQL is used: rows come from the FTP listing in Refresh, so GetValuesFromDataTable
        /// ignores its table and returns the list Refresh built.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            return null;
        }

        public override bool HasMenuOptions { get { return true; } }

        public override object SelectedItem
        {
            get { return _selectedItem; }
            set { _selectedItem = (BunkerFile)value; }
        }

        public override MenuGroup GetMenuOptions(string viewId)
        {
            MenuGroup result = new MenuGroup("BunkerContentReportOptions", Language.Translate(35874 /*Opciones*/));

            result.AppendMenuButton(viewId, "downloadFile", Language.Translate(45616/*Descargar Documento*/), new CommandParameter("DownloadFile"), "16x16/arrow_round_down.png", "32x32/arrow_round_down.png", DownloadFile);

            return result;
        }
        public override IList GetValuesFromDataTable(DataTable data)
        {
            return _values;
        }

        public override void Refresh()
        {
            _values = new List<BunkerFile>();
            _grupedFiles = new Dictionary<string, List<BunkerFile>>();
            _dcManager = new FTPDocumentManager();
            // Only .pdf and .xdd files are listed. A name without '_' or '-' parses to null and
            // is skipped.
            foreach (var fileName in _dcManager.GetDocumentList(new string[] { ".pdf", ".xdd" }))
            {
                DocumentIdentifier docId = ParsFileNameAsDocIdentifier(fileName);
                if (docId == null) continue;
                // Files whose names yield the same identifier string share one list, for example
                // two different names that both parse to "AB 12/345".
                if (!_grupedFiles.ContainsKey(docId.StringIdentifier))
                {
                    _grupedFiles.Add(docId.StringIdentifier, new List<BunkerFile>());
                }
                BunkerFile aFile = new BunkerFile
                {
                    DocumentIdentifier = docId.StringIdentifier,
                    DocumentKeyId = docId.TypeEntity.KeyId,
                    Number = docId.Number,
                    SerieId = docId.Series,
                    Filename = fileName
                };
                _grupedFiles[docId.StringIdentifier].Add(aFile);
                // The count is 1 only right after the first file of an identifier is added, so
                // later files with the same identifier stay out of _values and are reached only
                // through the choice dialog in DownloadFile.
                if (_grupedFiles[docId.StringIdentifier].Count <= 1)
                {
                    _values.Add(aFile);
                }
            }

            ReportRefreshed?.Invoke(this, EventArgs.Empty);
        }

        public override void SetValues(IList values)
        {
            _values = (List<BunkerFile>)values;
        }

        private void DownloadFile(CommandParameter obj)
        {
            if (_selectedItem == null) return;

            string filename = _selectedItem.Filename;

            // Several files share the selected identifier, so the user picks one; the dictionary
            // maps each real file name to the label shown for it. Cancelling the request ends the
            // action, otherwise the chosen key replaces the selected row's file name.
            if (_grupedFiles.ContainsKey(_selectedItem.DocumentIdentifier) && _grupedFiles[_selectedItem.DocumentIdentifier].Count > 1)
            {
                Dictionary<string, string> nameFileChose = _grupedFiles[_selectedItem.DocumentIdentifier].ToDictionary(x => x.Filename, y => ParsFileNameWithDate(y.Filename));

                RequestItemOptions<KeyValuePair<string, string>> files
                    = new RequestItemOptions<KeyValuePair<string, string>>(Language.Translate(10151 /*Seleccionar*/), nameFileChose.First(), nameFileChose, "Value", "");

                if (!MessageDispatcher.RequestData(
                        Language.Translate(45617), //Hay un segundo documento con el mismo Identificador seleccione cuál quiere descargar
                        files))
                    return;

                filename = files.Value.Key;
            }

            string destinityPath = MessageDispatcher.ShowSaveFile(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop),
                filename,
                "PDF | *.pdf");
            if (string.IsNullOrEmpty(destinityPath)) return;

            // DownloadDocument takes only the file name, and the move that follows reads it from
            // the current directory. A canceled save dialog ends the action before the download.
            if (_dcManager.DownloadDocument(filename: filename))
            {
                // File.Move throws when the target already exists, so a file already at the path
                // chosen in the save dialog is deleted first.
                if (System.IO.File.Exists(destinityPath)) System.IO.File.Delete(destinityPath);
                System.IO.File.Move(filename, destinityPath);
                MessageDispatcher.ViewMessage("Download", Language.Translate(12211 /*Descargado con éxito*/));
                return;
            }
            MessageDispatcher.ViewMessage(ViewMessageImage.Warning, "Download", Language.Translate(45618/*Documento no Encontrado,
                                                                                                tenga en cuenta que los DOCUMENTOS que
                                                                                                caen dentro del rango de los últimos
                                                                                                10 días no están disponibles por seguridad*/
                                                                                                )); 
        }

        /// <summary>
        /// Both separators are required, which also guarantees the split yields at least three
        /// parts. Example: "AB_12-345.pdf" splits into AB, 12, 345 and pdf and becomes the
        /// identifier text "AB 12/345"; any further parts, such as a date, are ignored here.
        /// </summary>
        private DocumentIdentifier ParsFileNameAsDocIdentifier(string fileName)
        {
            if (fileName == null) return null;
            if (!fileName.Contains("_")) return null;
            if (!fileName.Contains("-")) return null;
            string[] parts = fileName.Split(new char[]{'-', '_', '.'});
            return new DocumentIdentifier($"{parts[0]} {parts[1]}/{parts[2]}");
        }

        /// <summary>
        /// Builds the label shown in the choice dialog: the same identifier text as
        /// ParsFileNameAsDocIdentifier plus an optional date. Day and month pass through
        /// Convert.ToInt32 and are padded to two digits, so a day part of "7" shows as "07", and a
        /// non-numeric part there throws FormatException.
        /// </summary>
        private string ParsFileNameWithDate(string fileName)
        {
            if (fileName == null) return null;
            if (!fileName.Contains("_")) return null;
            if (!fileName.Contains("-")) return null;
            string[] parts = fileName.Split(new char[] { '-', '_', '.' });
            string numberString = $"{parts[0]} {parts[1]}/{parts[2]}";
            // Parts 3 to 5 are read as year, month and day and shown as "dd-mm-yyyy". The date is
            // added only when part 5 exists.
            if (parts.Length > 5)
            {
                numberString += $" {Language.Translate(45619/*Fecha*/)} {Convert.ToInt32(parts[5] ?? "").ToString("00")}-{Convert.ToInt32(parts[4]).ToString("00")}-{parts[3]}";
            }
            return numberString;
        }
    }
}

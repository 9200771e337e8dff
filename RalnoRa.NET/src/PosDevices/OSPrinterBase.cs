/*
 * Base for printers that lay out DOK layout scripts through the operating system's print spooler
 * with System.Drawing. It does not send raw device commands. PrintFromFile loads a layout from the
 * GlobalDictDok cache or from disk, translates it, fills in global placeholders and passes the
 * text to the inherited Print. The PrintScriptCmd* overrides handle single script commands: they
 * either change shared drawing state (font, brush, alignment, X/Y cursor, width margin) or return
 * a function name and value for the page stage. At the page stage, the PrintPageCmd* overrides
 * fill in variables and call the abstract PrintPageCommand* methods, which subclasses implement to
 * draw. When _printToDb is set, each command line is also recorded through PrintToDatabase, either
 * in a queue file or in _databaseBuffer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Text;

using RalnoRa.Business;
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.PosDevices
{
    /// <summary>
    /// Esta clase abastrae el objeto printerBase que debería implementar la impresora.
    /// </summary>
    public abstract class OSPrinterBase : PrinterBase
    {
        #region Variables
        /// <summary>
        /// Spooler document created in the constructor and disposed and set to null in Dispose.
        /// Once it is null, IsValid hits a NullReferenceException, which it catches, so it returns
        /// false.
        /// </summary>
        protected PrintDocument _printDocument;
        /// <summary>
        /// Holds the lines from PrintToDatabase when queue files are off. Lines are joined by "\n"
        /// with no trailing newline. It is emptied in the constructor and in Dispose.
        /// </summary>
        protected string _databaseBuffer;
        /// <summary>
        /// Current drawing font, rebuilt from _printingFontName and _printingFontSize. Each rebuild
        /// uses a single style, so bold and underline never combine. Any later name or size change
        /// brings the style back to regular.
        /// </summary>
        protected Font _printingFont;
        private string _printingFontName;
        /// <summary>
        /// Starts at 12. FONTSIZE and the PrintingFontSize setter both rebuild _printingFont from
        /// this value.
        /// </summary>
        protected float _printingFontSize;
        /// <summary>
        /// Built from black in the constructor. Setting PrintingColor does not rebuild it, so the
        /// brush and the color are changed separately.
        /// </summary>
        protected Brush _printingBrush;
        private Color _printingColor;
        /// <summary>
        /// Horizontal cursor, starting at 0. ADDX adds to it, while the PrintingX setter replaces
        /// it.
        /// </summary>
        protected float _printingX;
        protected float _printingY;
        /// <summary>
        /// Overwritten at page setup by the page's visible clip width, with 283 used when that
        /// width is zero.
        /// </summary>
        protected float _printingWidth;
        /// <summary>
        /// Set to an absolute value by MARW, not added to like the cursor.
        /// </summary>
        protected float _printingWidthMargin;
        /// <summary>
        /// Always holds "LEFT", "RIGHT" or "MIDDLE". The property setter and the ALIGN command map
        /// any other text to "LEFT".
        /// </summary>
        protected string _printingAlign;
        #endregion

        #region Common Methodss

        /// <summary>
        /// Drawing hooks each subclass implements, fed by the matching PrintPageCmd* override.
        /// Barcode values have placeholders already resolved and print text has date, configuration
        /// and printing variables filled in. Image and QR values arrive unchanged.
        /// </summary>
        protected abstract void PrintPageCommandBarcode(PrintPageEventArgs ev, string scriptValue);
        protected abstract void PrintPageCommandImage(PrintPageEventArgs ev, ref string scriptValue);
        protected abstract void PrintPageCommandPrint(PrintPageEventArgs ev, ref string scriptValue);
        protected abstract void PrintPageCommandQRCode(PrintPageEventArgs ev, ref string scriptValue);

        #endregion

        #region Setters

        /// <summary>
        /// The setter trims and upper-cases before matching, so " middle " gives "MIDDLE" and
        /// "center" gives "LEFT". A null value throws on Trim.
        /// </summary>
        public string PrintingAlignment
        {
            get
            {
                return _printingAlign;
            }
            set
            {
                switch (value.Trim().ToUpper())
                {
                    case "RIGHT":
                        _printingAlign = "RIGHT";
                        break;
                    case "MIDDLE":
                        _printingAlign = "MIDDLE";
                        break;
                    default:
                        _printingAlign = "LEFT";
                        break;
                }
            }
        }

        public Brush PrintingBrush
        {
            get
            {
                return _printingBrush;
            }
            set
            {
                _printingBrush = value;
            }
        }

        /// <summary>
        /// Only stores the color; the brush used for drawing is not rebuilt from it.
        /// </summary>
        public Color PrintingColor
        {
            get
            {
                return _printingColor;
            }
            set
            {
                _printingColor = value;
            }
        }

        /// <summary>
        /// Assigning a font here does not update _printingFontName or _printingFontSize. A later
        /// name or size change therefore rebuilds from those stored values, not from this font.
        /// </summary>
        public Font PrintingFont
        {
            get
            {
                return _printingFont;
            }
            set
            {
                _printingFont = value;
            }
        }

        /// <summary>
        /// Rebuilds the font with the current size in regular style, so any bold or underline set
        /// earlier is lost.
        /// </summary>
        public string PrintingFontName
        {
            get
            {
                return _printingFontName;
            }
            set
            {
                _printingFontName = value;
                _printingFont = new Font(_printingFontName, _printingFontSize);
            }
        }

        /// <summary>
        /// Rebuilds the font with the current name in regular style, dropping bold or underline,
        /// just as the name setter does.
        /// </summary>
        public float PrintingFontSize
        {
            get
            {
                return _printingFontSize;
            }
            set
            {
                _printingFontSize = value;
                _printingFont = new Font(_printingFontName, _printingFontSize);
            }
        }

        /// <summary>
        /// Any value set here is replaced by PrintPageInjectionPointSetup when a page is set up.
        /// </summary>
        public float PrintingWidth
        {
            get
            {
                return _printingWidth;
            }
            set
            {
                _printingWidth = value;
            }
        }

        public float PrintingWidthMargin
        {
            get
            {
                return _printingWidthMargin;
            }
            set
            {
                _printingWidthMargin = value;
            }
        }

        /// <summary>
        /// Sets the cursor absolutely, unlike the relative ADDX command.
        /// </summary>
        public float PrintingX
        {
            get
            {
                return _printingX;
            }
            set
            {
                _printingX = value;
            }
        }

        public float PrintingY
        {
            get
            {
                return _printingY;
            }
            set
            {
                _printingY = value;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// printerPortName becomes _printingPrinter, the name IsValid checks against the installed
        /// printers. All drawing state starts at defaults: "mono" at size 12 regular, black brush,
        /// cursor at 0,0, left alignment, zero width and margin.
        /// </summary>
        protected OSPrinterBase(PrinterOrderBE printerOrder,string printerPortName): base(printerOrder)
        {
            _printDocument = new PrintDocument();
            _printingPrinter = printerPortName;
            _printingFontName = "mono";
            _printingFontSize = 12;
            _printingFont = new Font(_printingFontName, _printingFontSize, FontStyle.Regular);
            _printingText = string.Empty;
            _printingColor = Color.Black;
            _printingBrush = new SolidBrush(_printingColor);
            _printingX = 0;
            _printingY = 0;
            _printingAlign = "LEFT";
            _printingWidth = 0;
            _printingWidthMargin = 0;
            _databaseBuffer=string.Empty;

            // Registered in _printingVars, so PrintPageCmdPrint and PrintToDatabase turn
            // [$PRINTERTYPE] into "G".
            _printingVars.Add(new PrinterVars("PRINTERTYPE", "G"));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Releases each resource only when it is not null. The variable and data table lists are
        /// set to null, but the font and brush fields keep their disposed objects. Any exception is
        /// logged and not rethrown to the caller.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                _printingText = string.Empty;
                _databaseBuffer = string.Empty;

                if (_printingFont != null)
                {
                    _printingFont.Dispose();
                }

                if (_printingBrush != null)
                {
                    _printingBrush.Dispose();
                }

                if (_printDocument != null)
                {
                    _printDocument.Dispose();
                    _printDocument = null;
                }

                if (_printingVars != null)
                {
                    _printingVars.Clear();
                    _printingVars = null;
                }

                if (_printingDataTableList != null)
                {
                    _printingDataTableList.Clear();
                    _printingDataTableList = null;
                }
                
                if (_printQueueFile != null)
                {
                    _printQueueFile.Dispose();
                }
                
			}
			catch (Exception ex)
            {
                Log.Write("Error disposing printers.");
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Always returns false and leaves finalString untouched.
        /// </summary>
        protected override bool ExtractDataFromDataTableEscape(string tempString,StringBuilder finalString)
        {
            return false;
        }

        /// <summary>
        /// Always returns false and leaves finalString untouched, like the escape variant.
        /// </summary>
        protected override bool ExtractDataFromDataTableBarcode(string tempString, StringBuilder finalString)
        {
            return false;
        }

        /// <summary>
        /// Only a fieldX of -3 triggers the common extraction; any other value passes through
        /// unchanged.
        /// </summary>
        protected override void ExtractFromDataTableFieldX(string fieldValue,ref int fieldX)
        {
            if (fieldX==-3)
            {
                ExtractFromDataTableFieldXCommon(fieldValue, ref fieldX);
            }
        }        

        /// <summary>
        /// Copies the installed printer names in the spooler's order. Returns null instead of an
        /// empty array when none are installed, so callers must check for null.
        /// </summary>
        public override string[] GetInstalledPrinters()
        {
            if (PrinterSettings.InstalledPrinters.Count > 0)
            {
                string[] printerNames = new string[PrinterSettings.InstalledPrinters.Count];

                for (int i = 0; i < printerNames.Length; i++)
                    printerNames[i] = PrinterSettings.InstalledPrinters[i].ToString();

                return printerNames;
            }

            return null;
        }

        /// <summary>
        /// A newly constructed PrinterSettings is set to the system default printer, so its
        /// PrinterName is that default.
        /// </summary>
        public override string GetOSDefaultPrinter()
        {
            PrinterSettings pd = new PrinterSettings();
            return pd.PrinterName;

        }

        /// <summary>
        /// Points the document's settings at _printingPrinter and reports whether that name matches
        /// an installed printer. pd refers to the same settings object, so IsValid sees the name
        /// assigned on the next line. The call also changes which printer the document targets, and
        /// any exception yields false.
        /// </summary>
        public override bool IsValid()
        {
            try
            {
                PrinterSettings pd = _printDocument.PrinterSettings;
                _printDocument.PrinterSettings.PrinterName = _printingPrinter;

                if (pd.IsValid)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
		    }
        }

        /// <summary>
        /// Loads the layout, optionally validates it, then translates it and fills in placeholders
        /// in a fixed order before calling Print. A FileNotFoundException becomes a translated
        /// message; all other exceptions propagate after the queue file is disposed.
        /// </summary>
        public override void PrintFromFile(string fileName, bool requiresValidation, XConfigDocumentsSeriesBE xconfigDocumentSerie, DocumentHeaderBE document,Dictionary<string,string> preReplaceVariables=null)
        {
            string openedFile = string.Empty;

            // Empty hook for subclasses, run before any queue file is opened or the layout is
            // read.
            PrintFromFileInjectionPoint();
            // The queue file name is the terminal and the order id joined by an underscore, opened
            // in append mode, so repeated calls for the same order add to one file.
            if (_printToDb && GlobalVars.PrintQueueToFiles)
            {
                _printQueueFileName = Constant.PathServerDatabase + IniFile.Terminal.ToString() + "_" + _printerOrder.Id.ToString();
                _printQueueFile = new System.IO.StreamWriter(_printQueueFileName, true);
            }

            try
            {
                // The cache key is the path with Constant.PathDocLayout removed, then lower-cased;
                // for example PathDocLayout + "Ticket.dok" gives "ticket.dok". When DokDebug is
                // "ON" in any case, the cache is skipped and the file is always read from disk.
                if (!IniFile.DokDebug.ToUpper().Equals("ON") && GlobalVars.GlobalDictDok != null && GlobalVars.GlobalDictDok.ContainsKey(fileName.Replace(Constant.PathDocLayout, string.Empty).ToLower()))
                {
                    openedFile = GlobalVars.GlobalDictDok[fileName.Replace(Constant.PathDocLayout, string.Empty).ToLower()];
                } else
                {
                    // Reads the whole file; a missing file raises FileNotFoundException, which is
                    // translated below.
                    StreamReader sr = new StreamReader(fileName);
                    openedFile = sr.ReadToEnd();
                    sr.Close();
                }

                // Validation runs on the raw text, before translation and placeholder replacement.
                if (requiresValidation)
                {
                    PrinterFixedBO.GetInstance().ValidateDOK(openedFile);
                }
                
                // Translation runs first, so the business and fiscal placeholders are also
                // replaced when translation produces them.
                openedFile = PrinterFixedBO.GetInstance().TranslateDOK(openedFile);
                openedFile = openedFile.Replace("[$BUSINESS_DATA_GLOBAL]", GlobalVars.BusinessDataGlobal);
                openedFile = openedFile.Replace("[$FISCAL_DATA]", Constant.GetFiscalData(xconfigDocumentSerie, document));

                // Each key is wrapped as "[$key]" exactly as given, with no change of case; key
                // "TABLE" with value "12" turns "[$TABLE]" into "12". Keys are applied in
                // dictionary order before Print, so this text is fixed before the page stage.
                if (preReplaceVariables != null)
                {
                    foreach(var keyValue in preReplaceVariables)
                    {
                        openedFile = openedFile.Replace("[$" + keyValue.Key + "]", keyValue.Value);
                    }
                }

                // The queue file is renamed with the printer id suffix only after Print returns,
                // so a file without that suffix is one not completed.
                Print(openedFile);
                // Closing flushes and releases the writer before MoveQueueFileToPrinter handles
                // the file.
                if (_printToDb && GlobalVars.PrintQueueToFiles)
                {
                    _printQueueFile.Close();
                    MoveQueueFileToPrinter();
                }

            }
            catch (FileNotFoundException)
            {
                // The original exception is not attached; only the translated message reaches the
                // caller.
                throw new Exception(Language.Translate(44324));
            }
            finally
            {
                // Also runs when an error occurs. On the success path the writer is already
                // closed, and disposing it again does nothing further.
                if (_printToDb && GlobalVars.PrintQueueToFiles && _printQueueFile != null)
                {
                    _printQueueFile.Dispose();
                }
            }
        }

        /// <summary>
        /// Empty virtual hook; subclasses override it to run code at the start of PrintFromFile.
        /// </summary>
        protected virtual void PrintFromFileInjectionPoint()
        {
        }
        /// <summary>
        /// Matches the PrintPageEventHandler signature and passes the page arguments to the base
        /// engine with true as the flag.
        /// </summary>
        protected void PrintPage(object sender, PrintPageEventArgs ev)
        {
            base.PrintPage(true, ev);
        }

        /// <summary>
        /// Blank or null values draw nothing. Placeholders are resolved only when the text contains
        /// "[$". Any failure is logged, so one bad barcode does not stop the rest of the page.
        /// </summary>
        protected override void PrintPageCmdBarcode(object extraParameter, ref string scriptValue)
        {
            try
            {
                if (scriptValue != null && scriptValue.Trim() != string.Empty)
                {
                    string barcodeToPrint = scriptValue;
                    if (scriptValue.Contains("[$"))
                    {
                        barcodeToPrint = GetPrintingVarsValue(scriptValue);
                    }

                    PrintPageCommandBarcode((PrintPageEventArgs)extraParameter, barcodeToPrint);
                }
            }
            catch (Exception ex)
            {
                Log.Write("BARCODE Generation Error");
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Only throws when output goes to a printer; the "CANCELPRINTING" message text is what
        /// identifies this exception. returnNotBreak is never changed here.
        /// </summary>
        protected override void PrintPageCmdCancelPrinting(ref bool returnNotBreak)
        {
            if(_printToPrinter)
            {
                throw new Exception("CANCELPRINTING");
            }
        }

        /// <summary>
        /// A failed image is logged with the translated text and the path Constant.PathImage plus
        /// the value, and the page goes on.
        /// </summary>
        protected override void PrintPageCmdImage(object extraParameter,ref string scriptValue)
        {
            try
            {
                PrintPageCommandImage((PrintPageEventArgs)extraParameter,ref scriptValue);
            }
            catch (Exception)
            {
                Log.Write(Language.Translate(14131) + ":" + Constant.PathImage + scriptValue);
            }
        }

        /// <summary>
        /// Fills in placeholders in this order: licence info, date and time parts from
        /// DateTime.Now, then configuration values. Next come the terminal and country values,
        /// which skip GetVariableValue, and finally _printingVars. Each date part reads the clock
        /// separately, and GetVariableValue gets the current value as its second argument; at
        /// 09:05:07 that argument for [$HOUR] is "09".
        /// </summary>
        protected override void PrintPageCmdPrint(object extraParameter, ref string scriptValue)
        {
            scriptValue = XDLicence.ReplaceLicenseInfo(scriptValue);
            scriptValue =scriptValue.Replace("[$DAY]", GetVariableValue("[$DAY]", DateTime.Now.ToString("dd")));
            scriptValue = scriptValue.Replace("[$MONTH]", GetVariableValue("[$MONTH]", DateTime.Now.ToString("MM")));
            scriptValue = scriptValue.Replace("[$YEAR]", GetVariableValue("[$YEAR]", DateTime.Now.ToString("yyyy")));
            scriptValue = scriptValue.Replace("[$HOUR]", GetVariableValue("[$HOUR]", DateTime.Now.ToString("HH")));
            scriptValue = scriptValue.Replace("[$MINUTE]", GetVariableValue("[$MINUTE]", DateTime.Now.ToString("mm")));
            scriptValue = scriptValue.Replace("[$SECOND]", GetVariableValue("[$SECOND]", DateTime.Now.ToString("ss")));

            scriptValue = scriptValue.Replace("[$LANG]", GetVariableValue("[$LANG]", IniFile.Lang.ToString()));
            scriptValue = scriptValue.Replace("[$TERMINAL]", GetVariableValue("[$TERMINAL]", IniFile.Terminal.ToString()));
            scriptValue = scriptValue.Replace("[$DBTYPE]", GetVariableValue("[$DBTYPE]", IniFile.DbType.ToString()));
            scriptValue = scriptValue.Replace("[$DBSERVER]", GetVariableValue("[$DBSERVER]", IniFile.DbServer.ToString()));
            scriptValue = scriptValue.Replace("[$DBPORT]", GetVariableValue("[$DBPORT]", IniFile.DbPort.ToString()));
            scriptValue = scriptValue.Replace("[$DBNAME]", GetVariableValue("[$DBNAME]", IniFile.DbName.ToString()));
            scriptValue = scriptValue.Replace("[$DBUSERNAME]", GetVariableValue("[$DBUSERNAME]", IniFile.DbUser.ToString()));
            scriptValue = scriptValue.Replace("[$DBPASSWORD]", GetVariableValue("[$DBPASSWORD]", IniFile.DbPassword.ToString()));
            scriptValue = scriptValue.Replace("[$DBEXTRAOPTIONS]", GetVariableValue("[$DBEXTRAOPTIONS]", IniFile.DbExtraOptions.ToString()));
            scriptValue = scriptValue.Replace("[$DBEXTRAOPTIONS]", IniFile.DbExtraOptions.ToString());
            // These three placeholders are replaced directly, without passing through
            // GetVariableValue.
            scriptValue = scriptValue.Replace("[$TERMINALNAME]", IniFile.TerminalConfiguration.Description);
            scriptValue = scriptValue.Replace("[$TERMINALBAR]", IniFile.TerminalConfiguration.Bar.ToString());

            scriptValue = scriptValue.Replace("[$COUNTRYCODE]", XDLicence.ClientCountryCode.ToString());

            // Variables are applied in list order, so a value that itself contains a later
            // variable's placeholder is also replaced.
            if (_printingVars != null && _printingVars.Count > 0)
            {
                for (int i=0;i<_printingVars.Count;i++)
                {
                    if (_printingVars[i].VarName == "TPAVAR")
                    {
                        // Placeholder names are trimmed and upper-cased, so a variable named "
                        // total" matches "[$TOTAL]". Every CRLF in the TPAVAR value is doubled, so
                        // "a\r\nb" becomes "a\r\n\r\nb".
                        string tpaValue = GetVariableValue("[$" + _printingVars[i].VarName.Trim().ToUpper() + "]", _printingVars[i].VarValue);
                        if (!string.IsNullOrEmpty(tpaValue))
                        {
                            tpaValue = tpaValue.Replace("\r\n", "\r\n\r\n");
                        }
                        scriptValue = scriptValue.Replace("[$" + _printingVars[i].VarName.Trim().ToUpper() + "]", tpaValue);
                    } else
                    {
                        scriptValue = scriptValue.Replace("[$" + _printingVars[i].VarName.Trim().ToUpper() + "]", GetVariableValue("[$" + _printingVars[i].VarName.Trim().ToUpper() + "]", _printingVars[i].VarValue));
                    }
                }                
            }
            
            // Passes the fully substituted text to the subclass for drawing.
            PrintPageCommandPrint((PrintPageEventArgs)extraParameter,ref scriptValue);
        }

        /// <summary>
        /// Blank or null values draw nothing; failures are logged and not rethrown, as for
        /// barcodes.
        /// </summary>
        protected override void PrintPageCmdQRCode(object extraParameter,ref string scriptValue)
        {
            try
            {
                if (scriptValue!=null && scriptValue.Trim() != string.Empty)
                {
                    PrintPageCommandQRCode((PrintPageEventArgs)extraParameter,ref scriptValue);
                }
            }
            catch (Exception ex)
            {
                Log.Write("QRCODE Generation Error");
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Takes the drawable width from the page's visible clip bounds in page units. When
        /// extraParameter is null, the width keeps its old value, and the 283 fallback still
        /// applies if that value is zero.
        /// </summary>
        protected override void PrintPageInjectionPointSetup(object extraParameter)
        {
            PrintPageEventArgs ppea = (PrintPageEventArgs)extraParameter;
            if (ppea != null)
            {
                _printingWidth = ppea.Graphics.VisibleClipBounds.Width;
            }
            //Para que la escritura de la libreria no falle al meter un width =0.
            if (_printingWidth==0)
            {
                _printingWidth = 283;
            }
        }

        /// <summary>
        /// The raw line is recorded before parsing, so it is written even when the value is
        /// invalid. Convert.ToSingle uses the current culture; with X at 10, "5" gives 15. A value
        /// that cannot be parsed returns IGNORE and leaves X unchanged.
        /// </summary>
        protected override void PrintScriptCmdAddX(out string scriptFunction,out string scriptValue,string commandValue, string textLine)
        {
            if (_printToDb)
            {
                PrintToDatabase("<<" + textLine + ">>");
            }
            try
            {
                _printingX = _printingX + System.Convert.ToSingle(commandValue);
                scriptFunction = "ADDX";
                scriptValue = string.Empty;
            }
            catch (Exception)
            {
                scriptFunction = "IGNORE";
                scriptValue = string.Empty;
            }
        }

        /// <summary>
        /// Same as ADDX for the vertical cursor: the value is relative, the line is recorded first,
        /// and invalid input returns IGNORE.
        /// </summary>
        protected override void PrintScriptCmdAddY(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
        {
            if (_printToDb)
            {
                PrintToDatabase("<<" + textLine + ">>");
            }
            try
            {
                _printingY = _printingY + System.Convert.ToSingle(commandValue);
                scriptFunction = "ADDY";
                scriptValue = string.Empty;
            }
            catch (Exception)
            {
                scriptFunction = "IGNORE";
                scriptValue = string.Empty;
            }
        }

        /// <summary>
        /// Returns IGNORE every time because the command only changes the alignment state; the case
        /// mapping matches the PrintingAlignment setter.
        /// </summary>
        protected override void PrintScriptCmdAlign(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
        {
            if (_printToDb)
            {
                PrintToDatabase("<<" + textLine + ">>");
            }

            scriptFunction = "IGNORE";
            scriptValue = string.Empty;
            switch (commandValue.Trim().ToUpper())
            {
                case "RIGHT":
                    _printingAlign = "RIGHT";
                    break;
                case "MIDDLE":
                    _printingAlign = "MIDDLE";
                    break;
                default:
                    _printingAlign = "LEFT";
                    break;
            }
        }

        /// <summary>
        /// When PrintScriptCmdIgnore reports true, its outputs are returned as they are. Otherwise
        /// the barcode text is passed on unchanged, and placeholders are resolved later in
        /// PrintPageCmdBarcode.
        /// </summary>
        protected override void PrintScriptCmdBarcode(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
        {
            if (_printToDb)
            {
                PrintToDatabase("<<" + textLine + ">>");
            }
            if (PrintScriptCmdIgnore(out scriptFunction, out scriptValue))
            {
                return;
            }
            scriptFunction = "BARCODE";
            scriptValue = commandValue;
        }

        /// <summary>
        /// Escape commands get the default handling here and produce no drawing state.
        /// </summary>
        protected override void PrintScriptCmdEscape(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
        {
            PrintScriptCmdDefault(out scriptFunction, out scriptValue, textLine);
        }

        /// <summary>
        /// An empty value returns FONTBOLD with no font change. "TRUE" in any case sets bold and
        /// anything else sets regular, each replacing any underline. The result is IGNORE because
        /// the font has already been changed.
        /// </summary>
        protected override void PrintScriptCmdFontBold(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
        {
            if (_printToDb)
            {
                PrintToDatabase("<<" + textLine + ">>");
            }

            if (PrintScriptCmdIgnore(out scriptFunction, out scriptValue))
            {
                return;
            }

            if (commandValue.Trim().Length == 0)
            {
                scriptFunction = "FONTBOLD";
                scriptValue = string.Empty;
                return;
            }

            try
            {
                if (commandValue.Trim().ToUpper() == "TRUE")
                {
                    _printingFont = new Font(_printingFontName, _printingFontSize, FontStyle.Bold);
                }
                else
                {
                    _printingFont = new Font(_printingFontName, _printingFontSize, FontStyle.Regular);
                }
                scriptFunction = "IGNORE";
                scriptValue = string.Empty;
            }
            catch (Exception)
            {
                scriptFunction = "IGNORE";
                scriptValue = string.Empty;
            }
        }

        /// <summary>
        /// Color commands get only the default handling; neither the brush nor PrintingColor
        /// changes.
        /// </summary>
        protected override void PrintScriptCmdFontColor(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
        {
            PrintScriptCmdDefault(out scriptFunction, out scriptValue, textLine);
        }

        /// <summary>
        /// A blank name is ignored. Otherwise the font is rebuilt at the current size in regular
        /// style, so bold or underline is lost.
        /// </summary>
        protected override void PrintScriptCmdFontName(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
        {
            if (_printToDb)
            {
                PrintToDatabase("<<" + textLine + ">>");
            }

            if (PrintScriptCmdIgnore(out scriptFunction, out scriptValue))
            {
                return;
            }

            if (commandValue.Trim().Length == 0)
            {
                scriptFunction = "IGNORE";
                scriptValue = string.Empty;
                return;
            }

            scriptFunction = "FONTNAME";
            scriptValue = string.Empty;
            _printingFontName = commandValue.Trim();
            _printingFont = new Font(_printingFontName, _printingFontSize);
        }

        /// <summary>
        /// "10.5" sets size 10.5 under the current culture and rebuilds the font in regular style.
        /// A non-numeric value returns IGNORE and keeps the old size and font.
        /// </summary>
        protected override void PrintScriptCmdFontSize(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
        {
            if (_printToDb)
            {
                PrintToDatabase("<<" + textLine + ">>");
            }
            if (PrintScriptCmdIgnore(out scriptFunction, out scriptValue))
            {
                return;
            }

            if (commandValue.Trim().Length == 0)
            {
                scriptFunction = "FONTSIZE";
                scriptValue = string.Empty;
                return;
            }

            try
            {
                _printingFontSize = System.Convert.ToSingle(commandValue.Trim());
                _printingFont = new Font(_printingFontName, _printingFontSize);
                scriptFunction = "FONTSIZE";
                scriptValue = string.Empty;
            }
            catch (Exception)
            {
                scriptFunction = "IGNORE";
                scriptValue = string.Empty;
            }
        }

        /// <summary>
        /// Works like FONTBOLD but with Underline style, which replaces any bold.
        /// </summary>
        protected override void PrintScriptCmdFontUnderline(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
        {
            if (_printToDb)
            {
                PrintToDatabase("<<" + textLine + ">>");
            }
            if (PrintScriptCmdIgnore(out scriptFunction, out scriptValue))
            {
                return;
            }

            if (commandValue.Trim().Length == 0)
            {
                scriptFunction = "FONTBOLD";
                scriptValue = string.Empty;
                return;
            }

            try
            {
                if (commandValue.Trim().ToUpper() == "TRUE")
                {
                    _printingFont = new Font(_printingFontName, _printingFontSize, FontStyle.Underline);
                }
                else
                {
                    _printingFont = new Font(_printingFontName, _printingFontSize, FontStyle.Regular);
                }
                scriptFunction = "IGNORE";
                scriptValue = string.Empty;
            }
            catch (Exception)
            {
                scriptFunction = "IGNORE";
                scriptValue = string.Empty;
            }
        }

        /// <summary>
        /// The value, such as an image name, goes unchanged to PrintPageCmdImage at the page stage.
        /// </summary>
        protected override void PrintScriptCmdImage(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
        {
            if (_printToDb)
            {
                PrintToDatabase("<<" + textLine + ">>");
            }

            scriptFunction = "IMAGE";
            scriptValue = commandValue;
        }

        /// <summary>
        /// Sets the margin absolutely; an unparsable value returns IGNORE and keeps the old margin.
        /// </summary>
        protected override void PrintScriptCmdMarW(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
        {
            if (_printToDb)
            {
                PrintToDatabase("<<" + textLine + ">>");
            }
            try
            {
                _printingWidthMargin = System.Convert.ToSingle(commandValue);
                scriptFunction = "MARW";
                scriptValue = string.Empty;
            }
            catch (Exception)
            {
                scriptFunction = "IGNORE";
                scriptValue = string.Empty;
            }
        }

        /// <summary>
        /// No cut is drawn; the command is only recorded when printing to the database.
        /// </summary>
        protected override void PrintScriptCmdPaperCut(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
        {
            if (_printToDb)
            {
                PrintToDatabase("<<" + textLine + ">>");
            }

            scriptFunction = "IGNORE";
            scriptValue = string.Empty;
        }

        /// <summary>
        /// Reset gets the default handling; the font, cursor and alignment are not reset here.
        /// </summary>
        protected override void PrintScriptCmdPrintReset(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
        {
            PrintScriptCmdDefault(out scriptFunction, out scriptValue, textLine);
        }

        /// <summary>
        /// Throws when there is no order. Placeholders are matched by variable name as stored,
        /// without the upper-casing used in PrintPageCmdPrint, and QRCODE and BARCODE lines are
        /// left unchanged.
        /// </summary>
        protected override void PrintToDatabase(string lineToPrint)
        {
            if (_printerOrder == null)
            {
                throw new Exception("No order specified");
            }

            for (int i = 0; i < _printingVars.Count; i++)
            {
                if (!lineToPrint.StartsWith("<<QRCODE") && !lineToPrint.StartsWith("<<BARCODE"))
                {
                    //Para que no cambie el salto de línea de los IF.
                    if (lineToPrint.StartsWith("<<IF") && !string.IsNullOrEmpty(_printingVars[i].VarValue))
                    {
                        // For IF lines, CR and LF are removed from the value so the condition
                        // stays on one line.
                        lineToPrint = lineToPrint.Replace("[$" + _printingVars[i].VarName + "]", _printingVars[i].VarValue.Replace("\r", string.Empty).Replace("\n", string.Empty));
                    }
                    else
                    {
                        lineToPrint = lineToPrint.Replace("[$" + _printingVars[i].VarName + "]", _printingVars[i].VarValue);
                    }
                }
            }
            // In queue-file mode every call writes exactly one line, because CR and LF are
            // stripped first; a failed write is logged and not rethrown.
            if (GlobalVars.PrintQueueToFiles)
            {
                try
                {
                    lineToPrint = lineToPrint.Replace("\r", string.Empty);
                    lineToPrint = lineToPrint.Replace("\n", string.Empty);
                    _printQueueFile.WriteLine(lineToPrint);
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
            } else
            {
                // Without queue files, lines are joined by "\n" with no trailing separator; "A"
                // then "B" gives "A\nB".
                if (!string.IsNullOrEmpty(_databaseBuffer))
                {
                    _databaseBuffer = _databaseBuffer + "\n";
                }
                _databaseBuffer = _databaseBuffer + lineToPrint;
            }
        }

        #endregion

        #region PayPack 2

        /// <summary>
        /// Empty virtual hook; here it ignores the value.
        /// </summary>
        public virtual void SetMobileDeviceData(object value)
        {
        }

        /// <summary>
        /// Empty override that leaves varValue unchanged.
        /// </summary>
        protected override void SetPrintingVarSetValue(ref string varValue)
        {
        }
        #endregion
    }
}

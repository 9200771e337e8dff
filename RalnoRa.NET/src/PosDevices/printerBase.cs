using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.PosDevices
{
	/// <summary>
	/// Script engine shared by every printer. A script (.dok layout) is read line by line: a line
	/// "&lt;&lt;COMMAND=value&gt;&gt;" is a command, any other line is text to print. Each command is
	/// first turned into a function and a value by a PrintScriptCmd* method (the printer may record
	/// it, change its state or ignore it), then the function is carried out by a PrintPageCmd*
	/// method. IF/ELSE/ENDIF only set the condition flags; every printer checks them itself.
	/// </summary>
	public abstract class PrinterBase : IDisposable
	{
		#region Variables
		/// <summary>Script variables, replaced where [$NAME] appears</summary>
		protected List<PrinterVars> _printingVars = new List<PrinterVars>();
		/// <summary>Script being printed</summary>
		protected string _printingText = string.Empty;
		protected PrinterOrderBE _printerOrder;
		protected string _printingPrinter = string.Empty;
		/// <summary>Record the job (printer queue) instead of printing it</summary>
		protected bool _printToDb;
		protected bool _printToPrinter = true;
		protected int _qrSize;
		/// <summary>An IF is active</summary>
		protected bool _printingConditionFlag;
		/// <summary>The active IF (or its ELSE branch) holds</summary>
		protected bool _printingConditionIsTrue = true;
		protected string _printQueueFileName;
		protected StreamWriter _printQueueFile;
		/// <summary>Tables whose rows a DATATABLE block prints, found by TableName</summary>
		protected List<DataTable> _printingDataTableList = new List<DataTable>();
		/// <summary>Characters per line, used to place right-aligned and centred table fields</summary>
		protected int _printingLineLength = 40;
		#endregion

		protected PrinterBase(PrinterOrderBE printerOrder)
		{
			_printerOrder = printerOrder;
		}

		#region Properties
		public bool PrintToDb { get { return _printToDb; } set { _printToDb = value; } }

		public bool PrintToPrinter { get { return _printToPrinter; } set { _printToPrinter = value; } }
		#endregion

		#region Printer contract
		public abstract string[] GetInstalledPrinters();

		public abstract string GetOSDefaultPrinter();

		public abstract bool IsValid();

		public abstract void Print(string text);

		public abstract void PrintFromFile(string fileName, bool requiresValidation, XConfigDocumentsSeriesBE xconfigDocumentSerie, DocumentHeaderBE document, Dictionary<string, string> preReplaceVariables = null);

		protected abstract void PrintToDatabase(string lineToPrint);

		protected abstract void PrintPageCmdPrint(object extraParameter, ref string scriptValue);

		protected abstract void PrintPageCmdBarcode(object extraParameter, ref string scriptValue);

		protected abstract void PrintPageCmdImage(object extraParameter, ref string scriptValue);

		protected abstract void PrintPageCmdQRCode(object extraParameter, ref string scriptValue);

		/// <summary>
		/// Set returnNotBreak to stop reading the script; otherwise the next line is read.
		/// </summary>
		protected abstract void PrintPageCmdCancelPrinting(ref bool returnNotBreak);

		protected abstract bool ExtractDataFromDataTableEscape(string tempString, StringBuilder finalString);

		protected abstract bool ExtractDataFromDataTableBarcode(string tempString, StringBuilder finalString);

		protected abstract void ExtractFromDataTableFieldX(string fieldValue, ref int fieldX);

		public virtual void Dispose()
		{
			try
			{
				if (_printQueueFile != null)
				{
					_printQueueFile.Dispose();
					_printQueueFile = null;
				}
				if (_printingVars != null)
				{
					_printingVars.Clear();
				}
				if (_printingDataTableList != null)
				{
					_printingDataTableList.Clear();
				}
			}
			catch (Exception ex)
			{
				Log.Write(ex);
			}
		}
		#endregion

		#region Hooks
		/// <summary>Called once before the script is read (page size, margins...)</summary>
		protected virtual void PrintPageInjectionPointSetup(object extraParameter)
		{
		}

		/// <summary>Lets a printer change the value a SET stores</summary>
		protected virtual void SetPrintingVarSetValue(ref string varValue)
		{
		}

		protected bool PlatformIsMac()
		{
			return Platform.IsMac;
		}

		/// <summary>
		/// Renames the closed queue file with the printer id suffix. When that name already exists, as when
		/// the same order is printed twice on the same printer, the new lines are appended to it.
		/// </summary>
		protected void MoveQueueFileToPrinter()
		{
			string queueTargetName = _printQueueFileName + "." + _printerOrder.PrinterId.ToString();
			if (File.Exists(queueTargetName))
			{
				File.AppendAllText(queueTargetName, File.ReadAllText(_printQueueFileName));
				File.Delete(_printQueueFileName);
			}
			else
			{
				File.Move(_printQueueFileName, queueTargetName);
			}
		}
		#endregion

		#region Variables
		/// <summary>
		/// Value of a built-in or script variable: a script variable of the same name (SET, or set by
		/// the caller) wins over the value the printer computed.
		/// </summary>
		protected string GetVariableValue(string variableToken, string defaultValue)
		{
			if (_printingVars != null)
			{
				for (int i = 0; i < _printingVars.Count; i++)
				{
					if (_printingVars[i].VarName != null
						&& ("[$" + _printingVars[i].VarName.Trim().ToUpper() + "]") == variableToken.Trim().ToUpper())
					{
						return _printingVars[i].VarValue ?? string.Empty;
					}
				}
			}
			return defaultValue ?? string.Empty;
		}

		/// <summary>
		/// Replaces every [$NAME] of the script variables in the text, whatever the case of NAME
		/// ([$Value] and [$VALUE] alike).
		/// </summary>
		protected string GetPrintingVarsValue(string scriptValue)
		{
			if (scriptValue == null || _printingVars == null)
			{
				return scriptValue;
			}
			for (int i = 0; i < _printingVars.Count; i++)
			{
				if (_printingVars[i].VarName != null)
				{
					scriptValue = Regex.Replace(scriptValue, Regex.Escape("[$" + _printingVars[i].VarName.Trim() + "]"),
						(_printingVars[i].VarValue ?? string.Empty).Replace("$", "$$"), RegexOptions.IgnoreCase);
				}
			}
			return scriptValue;
		}

		protected void SetPrintingVar(string varName, string varValue)
		{
			varName = varName.Trim();
			if (varName.StartsWith("[$") && varName.EndsWith("]"))
			{
				varName = varName.Substring(2, varName.Length - 3);
			}
			varName = varName.Trim().ToUpper();
			if (_printingVars == null)
			{
				_printingVars = new List<PrinterVars>();
			}
			PrinterVars printerVar = _printingVars.Find(v => v.VarName != null && v.VarName.Trim().ToUpper() == varName);
			if (printerVar == null)
			{
				_printingVars.Add(new PrinterVars(varName, varValue));
			}
			else
			{
				printerVar.VarValue = varValue;
			}
		}
		#endregion

		#region Script reading
		protected void PrintPage()
		{
			PrintPage(false, null);
		}

		/// <summary>
		/// Reads the whole of _printingText. setupPage runs PrintPageInjectionPointSetup first;
		/// extraParameter goes to every PrintPageCmd* (the page event of OS printers).
		/// </summary>
		protected void PrintPage(bool setupPage, object extraParameter)
		{
			if (setupPage)
			{
				PrintPageInjectionPointSetup(extraParameter);
			}

			_printingConditionFlag = false;
			_printingConditionIsTrue = true;

			string[] lines = (_printingText ?? string.Empty).Replace("\r\n", "\n").Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				string commandName;
				string commandValue;
				string textLine;
				if (IsCommandLine(lines[i], out commandName, out commandValue, out textLine) && commandName == "DATATABLE")
				{
					// The lines up to ENDDATATABLE are printed once for each row of the table.
					var rowLines = new List<string>();
					for (i++; i < lines.Length; i++)
					{
						string endName, endValue, endText;
						if (IsCommandLine(lines[i], out endName, out endValue, out endText) && endName == "ENDDATATABLE")
						{
							break;
						}
						rowLines.Add(lines[i]);
					}
					if (!PrintDataTable(commandValue.Trim(), rowLines, extraParameter))
					{
						return;
					}
					continue;
				}

				if (!PrintScriptLine(lines[i], extraParameter))
				{
					return;
				}
			}
		}

		/// <summary>Returns false when the script must stop (CANCELPRINTING)</summary>
		private bool PrintScriptLine(string line, object extraParameter)
		{
			string scriptFunction;
			string scriptValue;
			ParseScriptLine(line, out scriptFunction, out scriptValue);

			bool conditionHolds = !_printingConditionFlag || _printingConditionIsTrue;
			switch (scriptFunction)
			{
				case "PRINT":
					PrintPageCmdPrint(extraParameter, ref scriptValue);
					break;
				case "BARCODE":
					if (conditionHolds)
					{
						PrintPageCmdBarcode(extraParameter, ref scriptValue);
					}
					break;
				case "IMAGE":
					if (conditionHolds)
					{
						PrintPageCmdImage(extraParameter, ref scriptValue);
					}
					break;
				case "QRCODE":
					if (conditionHolds)
					{
						PrintPageCmdQRCode(extraParameter, ref scriptValue);
					}
					break;
				case "CANCELPRINTING":
					if (conditionHolds)
					{
						bool returnNotBreak = false;
						PrintPageCmdCancelPrinting(ref returnNotBreak);
						if (returnNotBreak)
						{
							return false;
						}
					}
					break;
			}
			return true;
		}

		private static bool IsCommandLine(string line, out string commandName, out string commandValue, out string textLine)
		{
			commandName = string.Empty;
			commandValue = string.Empty;
			textLine = string.Empty;

			string trimmed = line.Trim();
			if (!trimmed.StartsWith("<<"))
			{
				return false;
			}
			textLine = trimmed.Substring(2);
			if (textLine.EndsWith(">>"))
			{
				textLine = textLine.Substring(0, textLine.Length - 2);
			}
			int equalPosition = textLine.IndexOf('=');
			if (equalPosition >= 0)
			{
				commandName = textLine.Substring(0, equalPosition).Trim().ToUpper();
				commandValue = textLine.Substring(equalPosition + 1);
			}
			else
			{
				commandName = textLine.Trim().ToUpper();
			}
			return true;
		}

		/// <summary>
		/// Turns one script line into the function to carry out and its value: PRINT for text,
		/// IGNORE for what needs no output.
		/// </summary>
		protected void ParseScriptLine(string line, out string scriptFunction, out string scriptValue)
		{
			string commandName;
			string commandValue;
			string textLine;

			if (!IsCommandLine(line, out commandName, out commandValue, out textLine))
			{
				scriptFunction = "PRINT";
				scriptValue = line.Replace("\r", string.Empty);
				return;
			}

			switch (commandName)
			{
				case "ADDX":
					PrintScriptCmdAddX(out scriptFunction, out scriptValue, commandValue, textLine);
					break;
				case "ADDY":
					PrintScriptCmdAddY(out scriptFunction, out scriptValue, commandValue, textLine);
					break;
				case "ALIGN":
					PrintScriptCmdAlign(out scriptFunction, out scriptValue, commandValue, textLine);
					break;
				case "BARCODE":
					PrintScriptCmdBarcode(out scriptFunction, out scriptValue, commandValue, textLine);
					break;
				case "ESCAPE":
					PrintScriptCmdEscape(out scriptFunction, out scriptValue, commandValue, textLine);
					break;
				case "FONTBOLD":
					PrintScriptCmdFontBold(out scriptFunction, out scriptValue, commandValue, textLine);
					break;
				case "FONTCOLOR":
					PrintScriptCmdFontColor(out scriptFunction, out scriptValue, commandValue, textLine);
					break;
				case "FONTNAME":
					PrintScriptCmdFontName(out scriptFunction, out scriptValue, commandValue, textLine);
					break;
				case "FONTSIZE":
					PrintScriptCmdFontSize(out scriptFunction, out scriptValue, commandValue, textLine);
					break;
				case "FONTUNDERLINE":
					PrintScriptCmdFontUnderline(out scriptFunction, out scriptValue, commandValue, textLine);
					break;
				case "IMAGE":
					PrintScriptCmdImage(out scriptFunction, out scriptValue, commandValue, textLine);
					break;
				case "MARW":
					PrintScriptCmdMarW(out scriptFunction, out scriptValue, commandValue, textLine);
					break;
				case "PAPERCUT":
					PrintScriptCmdPaperCut(out scriptFunction, out scriptValue, commandValue, textLine);
					break;
				case "PRINTRESET":
					PrintScriptCmdPrintReset(out scriptFunction, out scriptValue, commandValue, textLine);
					break;
				case "QRCODE":
					PrintScriptCmdQRCode(out scriptFunction, out scriptValue, commandValue, textLine);
					break;
				case "QRSIZE":
					PrintScriptCmdQRSize(out scriptFunction, out scriptValue, commandValue, textLine);
					break;
				case "IF":
					PrintScriptCmdIf(out scriptFunction, out scriptValue, commandValue, textLine);
					break;
				case "ELSE":
					RecordScriptLine(textLine);
					if (_printingConditionFlag)
					{
						_printingConditionIsTrue = !_printingConditionIsTrue;
					}
					scriptFunction = "IGNORE";
					scriptValue = string.Empty;
					break;
				case "ENDIF":
					RecordScriptLine(textLine);
					_printingConditionFlag = false;
					_printingConditionIsTrue = true;
					scriptFunction = "IGNORE";
					scriptValue = string.Empty;
					break;
				case "SET":
					PrintScriptCmdSet(out scriptFunction, out scriptValue, commandValue, textLine);
					break;
				case "TPAVAR":
					PrintScriptCmdTpaVar(out scriptFunction, out scriptValue, commandValue, textLine);
					break;
				case "CANCELPRINTING":
					RecordScriptLine(textLine);
					scriptFunction = "CANCELPRINTING";
					scriptValue = string.Empty;
					break;
				case "":
				case "!":
					// A comment line.
					scriptFunction = "IGNORE";
					scriptValue = string.Empty;
					break;
				default:
					if (commandName.StartsWith("!"))
					{
						scriptFunction = "IGNORE";
						scriptValue = string.Empty;
					}
					else
					{
						PrintScriptCmdExtra(out scriptFunction, out scriptValue, commandName, commandValue, textLine);
					}
					break;
			}
		}

		/// <summary>
		/// A command the engine does not know: a printer may carry out commands of its own here.
		/// </summary>
		protected virtual void PrintScriptCmdExtra(out string scriptFunction, out string scriptValue, string commandName, string commandValue, string textLine)
		{
			PrintScriptCmdDefault(out scriptFunction, out scriptValue, textLine);
		}

		/// <summary>While printing to the queue, a command line is kept as it was written</summary>
		private void RecordScriptLine(string textLine)
		{
			if (_printToDb)
			{
				PrintToDatabase("<<" + textLine + ">>");
			}
		}

		/// <summary>
		/// A command this printer does not carry out: kept in the queue, ignored otherwise.
		/// </summary>
		protected void PrintScriptCmdDefault(out string scriptFunction, out string scriptValue, string textLine)
		{
			RecordScriptLine(textLine);
			scriptFunction = "IGNORE";
			scriptValue = string.Empty;
		}

		/// <summary>
		/// True (and IGNORE set) when the line sits in the branch of an IF that does not hold.
		/// </summary>
		protected bool PrintScriptCmdIgnore(out string scriptFunction, out string scriptValue)
		{
			scriptFunction = string.Empty;
			scriptValue = string.Empty;
			if (_printingConditionFlag && !_printingConditionIsTrue)
			{
				scriptFunction = "IGNORE";
				return true;
			}
			return false;
		}

		/// <summary>
		/// IF=left|OPERATOR|right with EQ, NE (or DIF), GT, GE, LT, LE; numbers compare as numbers,
		/// anything else as text without case.
		/// </summary>
		protected virtual void PrintScriptCmdIf(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
		{
			RecordScriptLine(textLine);

			string[] parts = commandValue.Split('|');
			string left = parts.Length > 0 ? GetPrintingVarsValue(parts[0]).Trim() : string.Empty;
			string comparison = parts.Length > 1 ? parts[1].Trim().ToUpper() : "EQ";
			string right = parts.Length > 2 ? GetPrintingVarsValue(parts[2]).Trim() : string.Empty;

			int compare;
			decimal leftNumber;
			decimal rightNumber;
			if (decimal.TryParse(left, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out leftNumber)
				&& decimal.TryParse(right, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out rightNumber))
			{
				compare = leftNumber.CompareTo(rightNumber);
			}
			else
			{
				compare = string.Compare(left, right, StringComparison.OrdinalIgnoreCase);
			}

			bool result;
			switch (comparison)
			{
				case "NE":
				case "NEQ":
				case "DIF":
					result = compare != 0;
					break;
				case "GT":
					result = compare > 0;
					break;
				case "GE":
					result = compare >= 0;
					break;
				case "LT":
					result = compare < 0;
					break;
				case "LE":
					result = compare <= 0;
					break;
				default:
					result = compare == 0;
					break;
			}

			_printingConditionFlag = true;
			_printingConditionIsTrue = result;
			scriptFunction = "IGNORE";
			scriptValue = string.Empty;
		}

		/// <summary>SET=[$NAME],value stores a script variable, unless in a branch that does not hold</summary>
		protected virtual void PrintScriptCmdSet(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
		{
			RecordScriptLine(textLine);
			if (PrintScriptCmdIgnore(out scriptFunction, out scriptValue))
			{
				return;
			}
			scriptFunction = "IGNORE";
			scriptValue = string.Empty;

			int commaPosition = commandValue.IndexOf(',');
			if (commaPosition <= 0)
			{
				return;
			}
			string varValue = GetPrintingVarsValue(commandValue.Substring(commaPosition + 1));
			SetPrintingVarSetValue(ref varValue);
			SetPrintingVar(commandValue.Substring(0, commaPosition), varValue);
		}

		/// <summary>
		/// TPAVAR=text prints the card terminal receipt given as text, through the variable TPAVAR.
		/// </summary>
		protected virtual void PrintScriptCmdTpaVar(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
		{
			if (PrintScriptCmdIgnore(out scriptFunction, out scriptValue))
			{
				return;
			}
			SetPrintingVar("TPAVAR", GetPrintingVarsValue(commandValue));
			scriptFunction = "PRINT";
			scriptValue = "[$TPAVAR]";
		}

		protected virtual void PrintScriptCmdQRCode(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
		{
			RecordScriptLine(textLine);
			if (PrintScriptCmdIgnore(out scriptFunction, out scriptValue))
			{
				return;
			}
			scriptFunction = "QRCODE";
			scriptValue = GetPrintingVarsValue(commandValue);
		}

		protected virtual void PrintScriptCmdQRSize(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
		{
			RecordScriptLine(textLine);
			if (PrintScriptCmdIgnore(out scriptFunction, out scriptValue))
			{
				return;
			}
			int qrSize;
			if (int.TryParse(commandValue.Trim(), out qrSize))
			{
				_qrSize = qrSize;
			}
			scriptFunction = "IGNORE";
			scriptValue = string.Empty;
		}

		protected virtual void PrintScriptCmdAddX(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
		{
			PrintScriptCmdDefault(out scriptFunction, out scriptValue, textLine);
		}

		protected virtual void PrintScriptCmdAddY(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
		{
			PrintScriptCmdDefault(out scriptFunction, out scriptValue, textLine);
		}

		protected virtual void PrintScriptCmdAlign(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
		{
			PrintScriptCmdDefault(out scriptFunction, out scriptValue, textLine);
		}

		protected virtual void PrintScriptCmdBarcode(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
		{
			RecordScriptLine(textLine);
			if (PrintScriptCmdIgnore(out scriptFunction, out scriptValue))
			{
				return;
			}
			scriptFunction = "BARCODE";
			scriptValue = commandValue;
		}

		protected virtual void PrintScriptCmdEscape(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
		{
			PrintScriptCmdDefault(out scriptFunction, out scriptValue, textLine);
		}

		protected virtual void PrintScriptCmdFontBold(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
		{
			PrintScriptCmdDefault(out scriptFunction, out scriptValue, textLine);
		}

		protected virtual void PrintScriptCmdFontColor(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
		{
			PrintScriptCmdDefault(out scriptFunction, out scriptValue, textLine);
		}

		protected virtual void PrintScriptCmdFontName(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
		{
			PrintScriptCmdDefault(out scriptFunction, out scriptValue, textLine);
		}

		protected virtual void PrintScriptCmdFontSize(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
		{
			PrintScriptCmdDefault(out scriptFunction, out scriptValue, textLine);
		}

		protected virtual void PrintScriptCmdFontUnderline(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
		{
			PrintScriptCmdDefault(out scriptFunction, out scriptValue, textLine);
		}

		protected virtual void PrintScriptCmdImage(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
		{
			RecordScriptLine(textLine);
			if (PrintScriptCmdIgnore(out scriptFunction, out scriptValue))
			{
				return;
			}
			scriptFunction = "IMAGE";
			scriptValue = commandValue;
		}

		protected virtual void PrintScriptCmdMarW(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
		{
			PrintScriptCmdDefault(out scriptFunction, out scriptValue, textLine);
		}

		protected virtual void PrintScriptCmdPaperCut(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
		{
			PrintScriptCmdDefault(out scriptFunction, out scriptValue, textLine);
		}

		protected virtual void PrintScriptCmdPrintReset(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
		{
			PrintScriptCmdDefault(out scriptFunction, out scriptValue, textLine);
		}
		#endregion

		#region Data tables
		/// <summary>
		/// Prints the row lines once per row of the named table. In a row line, [#FIELD] is the
		/// field's value and [#FIELD,X] puts it at column X (negative X: the printer places it).
		/// Returns false when the script must stop.
		/// </summary>
		private bool PrintDataTable(string tableName, List<string> rowLines, object extraParameter)
		{
			DataTable table = _printingDataTableList == null ? null
				: _printingDataTableList.Find(t => string.Equals(t.TableName, tableName, StringComparison.OrdinalIgnoreCase));
			if (table == null)
			{
				return true;
			}
			foreach (DataRow row in table.Rows)
			{
				foreach (string rowLine in rowLines)
				{
					if (!PrintScriptLine(ExtractDataFromDataTable(rowLine, row), extraParameter))
					{
						return false;
					}
				}
			}
			return true;
		}

		private string ExtractDataFromDataTable(string rowLine, DataRow row)
		{
			var finalString = new StringBuilder();
			int position = 0;
			while (position < rowLine.Length)
			{
				int start = rowLine.IndexOf("[#", position, StringComparison.Ordinal);
				int end = start < 0 ? -1 : rowLine.IndexOf(']', start);
				if (start < 0 || end < 0)
				{
					finalString.Append(rowLine.Substring(position));
					break;
				}
				finalString.Append(rowLine.Substring(position, start - position));
				position = end + 1;

				string[] field = rowLine.Substring(start + 2, end - start - 2).Split(',');
				string fieldName = field[0].Trim();
				if (!row.Table.Columns.Contains(fieldName))
				{
					continue;
				}
				string fieldValue = row[fieldName] == DBNull.Value ? string.Empty : row[fieldName].ToString();

				if (ExtractDataFromDataTableEscape(fieldValue, finalString) || ExtractDataFromDataTableBarcode(fieldValue, finalString))
				{
					continue;
				}

				int fieldX = -4;
				if (field.Length > 1 && !int.TryParse(field[1].Trim(), out fieldX))
				{
					fieldX = -4;
				}
				ExtractFromDataTableFieldX(fieldValue, ref fieldX);
				if (fieldX > finalString.Length)
				{
					finalString.Append(' ', fieldX - finalString.Length);
				}
				finalString.Append(fieldValue);
			}
			return finalString.ToString();
		}

		/// <summary>
		/// Column of a field from its length: -1 right-aligned, -2 centred, -3 from the middle of the
		/// line. Other values are kept.
		/// </summary>
		protected void ExtractFromDataTableFieldXCommon(string fieldValue, ref int fieldX)
		{
			int length = fieldValue == null ? 0 : fieldValue.Length;
			switch (fieldX)
			{
				case -1:
					fieldX = Math.Max(0, _printingLineLength - length);
					break;
				case -2:
					fieldX = Math.Max(0, (_printingLineLength - length) / 2);
					break;
				case -3:
					fieldX = _printingLineLength / 2;
					break;
			}
		}
		#endregion
	}
}

/*
 * Turns print scripts into a list of PrinterBuffer blocks, each holding text or raw escape bytes,
 * and sends them to a raw-byte receipt printer. Setting PRINTER_PORT sorts the port into LPT,
 * USB/raw device, network or serial through flags. Open then uses those flags to open the LPT
 * port, call BRPrinter for fiscal printers, or build a SerialPort from comma-separated settings.
 * Print and PrintFromFile get the script text, run PrintPage, whose Print, Image and Cancel
 * commands fill _printingBuffer, and then flush it with PrintCurrentBuffer. Subclasses decide
 * whether output goes to the database queue or straight to the device, and supply the byte
 * formatting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Threading;
using RalnoRa.CupponPrinting;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.PosDevices
{
	/// <summary>
	/// Base for printers that take text and escape bytes directly. _printingBuffer is shared state:
	/// PrintPage commands append to it, and PrintCurrentBuffer reads it and rewrites its text
	/// blocks in place.
	/// </summary>
	public abstract class PosPrinterBase : PrinterBase
	{
		/// <summary>Buffer of text and escape blocks waiting to be printed</summary>
		protected List<PrinterBuffer> _printingBuffer = new List<PrinterBuffer>();
		/// <summary>Printer port (if usb or nothing or LPT port)</summary>
		protected string _PRINTER_PORT;
		/// <summary>
		/// Serial port built by Open. When Open runs again, this port is closed and disposed before
		/// a new one is created.
		/// </summary>
		protected SerialPort _port;
		/// <summary>
		/// These flags are set by the PRINTER_PORT setter and read by Open and PrintPageCmdPrint.
		/// Only one of the LPT, USB and fiscal paths is taken, checked in that order by Open.
		/// </summary>
		protected bool _portIsLPT;
		protected bool _portIsUsb;
		protected bool _portIsFiscalBr;
		protected string _printerNameBr;
		//Printer buffer size and delay
		protected int _bufferSize;

		/// <summary>
		/// Delay and size come from the part after '#' in PRINTER_PORT; both are reset to 0
		/// whenever a value longer than three characters is assigned.
		/// </summary>
		protected int _bufferDelay;

		protected PosPrinterBase(PrinterOrderBE printerOrder) : base(printerOrder)
		{

		}

		#region Properties

		public bool IsFiscalPrinterBr { get { return _portIsFiscalBr; } set { _portIsFiscalBr = value; } }

		public string PrinterNameBr { get { return _printerNameBr; } set { _printerNameBr = value; } }
		#endregion
		/// <summary>
		/// Only values starting with "ESCAPE:" are handled here, whatever their case. The prefix is
		/// removed and '~' is turned into a space before the rest goes to MakeESCString; for
		/// example "ESCAPE:A~B" passes "A B". Returning false lets the caller treat the value as
		/// plain data.
		/// </summary>
		protected override bool ExtractDataFromDataTableEscape(string tempString, System.Text.StringBuilder finalString)
		{
			if (tempString.ToUpper().StartsWith("ESCAPE:"))
			{
				tempString = tempString.Replace("ESCAPE:", string.Empty);
				tempString = tempString.Replace("~", " ");
				finalString.Append(Function.MakeESCString(tempString).ToString());
				return true;
			}
			return false;
		}

		/// <summary>
		/// Only a negative fieldX is resolved through the common helper; a value of zero or more is
		/// left unchanged.
		/// </summary>
		protected override void ExtractFromDataTableFieldX(string fieldValue, ref int fieldX)
		{
			if (fieldX < 0)
			{
				ExtractFromDataTableFieldXCommon(fieldValue, ref fieldX);
			}
		}

		#region Implementation methods
		public override string[] GetInstalledPrinters()
		{
			throw new NotImplementedException();
		}

		public override string GetOSDefaultPrinter()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Always true; this class does no validity check of its own.
		/// </summary>
		public override bool IsValid()
		{
			return true;
		}
		/// <summary>
		/// Hooked to every SerialPort that Open creates; it only writes the event to the console
		/// and reads no bytes.
		/// </summary>
		private void OnSerialPortDataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			Console.WriteLine("----");
			Console.WriteLine(e.EventType);
			Console.WriteLine("----");
			Console.WriteLine(e.ToString());
		}
		/// <summary>
		/// The checks run in a fixed order: USB or raw device, then Mac, then LPT, then fiscal,
		/// then serial. USB and Mac return true without opening anything, because output for them
		/// is written elsewhere. LPT reuses an already open port. The fiscal branch returns true
		/// whatever BRPrinter does.
		/// </summary>
		public bool Open()
		{
			bool retVal = false;
			if (_portIsUsb)
			{
				return true;
			}

			if (PlatformIsMac())
			{
				return true;
			}

			if (_portIsLPT == true)
			{
				if (RawPrinterHelper.IsLptOpen())
				{
					retVal = true;
				}
				else
				{
					retVal = RawPrinterHelper.OpenLpt(_PRINTER_PORT);
				}
				return retVal;
			}

			if (_portIsFiscalBr)
			{
				// Each known printer name is passed on as it stands; any other name, including
				// null, goes to the overridable default.
				switch (PrinterNameBr)
				{
					case "EPSONFB":
						CupponPrinting.BRPrinter.AbrirPortaSerial("EPSONFB");
						break;
					case "BEMATECHFB":
						CupponPrinting.BRPrinter.AbrirPortaSerial("BEMATECHFB");
						break;
					case "DARUMAFB":
						CupponPrinting.BRPrinter.AbrirPortaSerial("DARUMAFB");
						break;
					case "SWEDAFB":
						CupponPrinting.BRPrinter.AbrirPortaSerial("SWEDAFB");
						break;
					case "ELGINFB":
						CupponPrinting.BRPrinter.AbrirPortaSerial("ELGINFB");
						break;
					default:
						OpenDefaultFiscalPrinter();
						break;
				}

				return true;
			}

			// Close port if already open
			try
			{
				if (_port != null)
				{
					if (_port.IsOpen)
					{
						try
						{
							_port.Close();
						}
						catch (Exception ex)
						{
							Log.Write(ex);
						}
					}
					_port.Dispose();
				}
			}
			catch (Exception)
			{
			}

			// Port settings: port,baudrate,parity,databits,stopbits
			string[] spl;
			int baudRate = 9600;
			int dataBits = 8;
			int iParity = 0;
			Parity parity = Parity.None;
			int iStopBits = 0;
			StopBits stopBits = StopBits.One;

			// "COM3,19200,2,7,2" gives port COM3, 19200 baud, even parity, 7 data bits and two
			// stop bits. _PRINTER_PORT keeps only the bare name afterwards, so a later Open finds
			// one field and uses the defaults of 9600, no parity, 8 bits and one stop bit.
			spl = _PRINTER_PORT.Split(new char[] { ',' });
			if (spl.Length >= 1)
			{
				_PRINTER_PORT = spl[0].Trim();
			}

			if (spl.Length >= 2)
			{
				if (Int32.TryParse(spl[1].Trim(), out baudRate))
				{
					baudRate = int.Parse(spl[1].Trim());
				}
				else
				{
					baudRate = 8;
				}
			}

			if (spl.Length >= 3 && Int32.TryParse(spl[2].Trim(), out iParity))
			{
				iParity = int.Parse(spl[2].Trim());

				// Parity codes: 1 odd, 2 even, 3 mark, 4 space; any other number means none.
				switch (iParity)
				{
					case 1:
						parity = Parity.Odd;
						break;
					case 2:
						parity = Parity.Even;
						break;
					case 3:
						parity = Parity.Mark;
						break;
					case 4:
						parity = Parity.Space;
						break;
					default:
						parity = Parity.None;
						break;
				}
			}

			if (spl.Length >= 4 && Int32.TryParse(spl[3].Trim(), out dataBits))
			{
				dataBits = int.Parse(spl[3].Trim());
			}

			if (spl.Length >= 5 && Int32.TryParse(spl[4].Trim(), out iStopBits))
			{
				iStopBits = int.Parse(spl[4].Trim());
				// Stop-bit codes: 0 none, 2 two, 3 one and a half; any other number means one.
				switch (iStopBits)
				{
					case 0:
						stopBits = StopBits.None;
						break;
					case 2:
						stopBits = StopBits.Two;
						break;
					case 3:
						stopBits = StopBits.OnePointFive;
						break;
					default:
						stopBits = StopBits.One;
						break;
				}
			}


			// With the default of 3 there are at most three attempts, 100 ms apart, and the third
			// failure is rethrown to the caller. A count of 0 or less still allows one attempt.
			int cRetry = OpenRetryCount();
			while (true)
			{
				try
				{
					_port = new SerialPort(_PRINTER_PORT, baudRate, parity, dataBits, stopBits);
					_port.DataReceived += new SerialDataReceivedEventHandler(OnSerialPortDataReceived);
					_port.Open();
					return true;
				}
				catch (Exception)
				{
					cRetry--;
					if (cRetry <= 0)
					{
						throw;
					}
					Thread.Sleep(100);
				}
			}
		}

		/// <summary>
		/// Fiscal printers with no matching name fall back to this, which subclasses can override.
		/// </summary>
		protected virtual void OpenDefaultFiscalPrinter() => CupponPrinting.BRPrinter.AbrirPortaSerial("EPSONFB");

		protected virtual int OpenRetryCount() => 3;

		/// <summary>
		/// Exceptions from page building or output are logged and not passed on, so a caller cannot
		/// tell that printing failed.
		/// </summary>
		public override void Print(string text)
		{
			try
			{
				_printingText = text;
				PrintPage();
				PrintCurrentBuffer();
			}
			catch (Exception ex)
			{
				Log.Write(ex);
			}
		}

		/// <summary>
		/// The fiscal path sends only DATA blocks, each followed by "\n", as a single non-fiscal
		/// text and drops escape blocks. Other paths skip an empty buffer, or one holding a single
		/// blank text block. They then let subclasses build the output string block by block, and
		/// either queue it in the database for this order or send it straight to the device.
		/// </summary>
		public void PrintCurrentBuffer()
		{
			string whatToPrintUsb = "";

			if (_portIsFiscalBr)
			{
				string whatToPrintNonFiscal = string.Empty;
				for (int i = 0; i < _printingBuffer.Count; i++)
				{
					if (_printingBuffer[i].BufferType == PrinterFunctionCode.DATA)
					{
						whatToPrintNonFiscal = whatToPrintNonFiscal + _printingBuffer[i].BufferString + "\n";
					}
				}
				if (!string.IsNullOrEmpty(whatToPrintNonFiscal))
				{
					CupponPrinting.BRPrinter.PrintNonFiscal(PrinterNameBr, whatToPrintNonFiscal);
				}
				return;
			}

			if (_printingBuffer == null || _printingBuffer.Count == 0)
			{
				return;
			}

			if (_printingBuffer.Count == 1
				&& _printingBuffer[0].BufferType == PrinterFunctionCode.DATA
				&& _printingBuffer[0].BufferString.Trim() == "")
			{
				return;
			}

			for (int i = 0; i < _printingBuffer.Count; i++)
			{
				if (_printingBuffer[i].BufferType == PrinterFunctionCode.DATA)
				{
					// The accent-stripped text is written back into the buffer block, so the
					// buffer itself is changed by flushing.
					_printingBuffer[i].BufferString = ReplaceSpecialChars(_printingBuffer[i].BufferString);
					PrintCurrentBufferTypeText(ref whatToPrintUsb, i);
				}
				else
				{
					PrintCurrentBufferTypeEscape(ref whatToPrintUsb, i);
				}
			}

			// Nothing is queued or sent when the subclass hooks added no text.
			if (whatToPrintUsb != "")
			{
				if (this.PrintCurrentBufferCondition())
				{
					//Guardar na fila da BD
					PrinterQueueBE argPrinterQueueBE = new PrinterQueueBE();
					argPrinterQueueBE.PrinterOrderId = _printerOrder.Id;
					argPrinterQueueBE.PrintText = whatToPrintUsb;
					try
					{
						var bll = new Data.Providers.PrinterQueueProvider();
						bll.Insert(argPrinterQueueBE);
					}
					catch (Exception ex)
					{
						Log.Write(ex);
					}
				}
				else
				{
					//se nao for para colocar na bd, imprimir os pedidos de forma normal
					//Apagar os ficheiros que estão sem ser para imprimir paragem
					PrintCurrentBufferDeletePrintFiles();

					//Imprimir na Usb directo
					PrintCurrentBufferToUsb(whatToPrintUsb);
				}
			}
		}

		/// <summary>
		/// True sends the output to the database queue; false prints it directly.
		/// </summary>
		protected abstract bool PrintCurrentBufferCondition();

		/// <summary>
		/// Deletes every "*.print" file in the server database folder, but only when there are more
		/// than ten of them; ten or fewer are left alone. Errors are logged and do not stop
		/// printing.
		/// </summary>
		protected virtual void PrintCurrentBufferDeletePrintFiles()
		{
			try
			{
				var files = System.IO.Directory.GetFiles(RalnoRa.Utils.Constant.PathServerDatabase, "*.print");
				if (files != null
					&& files.Length > 10)
				{
					for (var i = 0; i < files.Length; i++)
					{
						System.IO.File.Delete(files[i]);
					}
				}
			}
			catch (Exception ex)
			{
				Log.Write("Printer LINUX DIRECT");
				Log.Write(ex);
			}
		}

		protected abstract void PrintCurrentBufferToUsb(string whatToPrintUsb);

		protected abstract void PrintCurrentBufferTypeEscape(ref string whatToPrintUsb, int i);

		/// <summary>
		/// Adds "\n" only when text has already been gathered, so it separates blocks without a
		/// leading blank line.
		/// </summary>
		protected virtual void PrintCurrentBufferTypeTextPortUsbOrMac(ref string whatToPrintUsb)
		{
			if (whatToPrintUsb != string.Empty)
			{
				whatToPrintUsb = whatToPrintUsb + "\n";
			}
		}

		protected abstract void PrintCurrentBufferTypeText(ref string whatToPrintUsb, int i);

		protected abstract void PrintEscape(byte[] escapeCode);

		/// <summary>
		/// Steps run in order: the driver hook, then the queue file is opened if needed, then the
		/// text is loaded and expanded, then PrintPage runs, then the result is flushed.
		/// PrintFromFileCondition is called twice and must give the same answer both times, because
		/// the queue file is opened only by the first call and closed in the second. A missing
		/// layout file becomes an exception whose text is the translation of translationId.
		/// </summary>
		protected void PrintFromFile(string fileName, bool requiresValidation, XConfigDocumentsSeriesBE xconfigDocumentSerie, DocumentHeaderBE document, int translationId)
		{
			PrintFromFilePrinterDriverId();

			if (PrintFromFileCondition())
			{
				// Queue file name is the database path plus terminal number, an underscore and the
				// order id, opened for append.
				_printQueueFileName = RalnoRa.Utils.Constant.PathServerDatabase + IniFile.Terminal.ToString() + "_" + _printerOrder.Id.ToString();
				_printQueueFile = new StreamWriter(_printQueueFileName, true);
			}
			try
			{
				//Para o kiosk imprimir a versão que serviu para viisualização/confirmação na caixa
				//Utilizar o dicionário global (GlobalDictDok) que contém os docs
				if (!RalnoRa.Utils.IniFile.DokDebug.ToUpper().Equals("ON")
					&& RalnoRa.Utils.GlobalVars.GlobalDictDok != null
					&& RalnoRa.Utils.GlobalVars.GlobalDictDok.ContainsKey(fileName.Replace(RalnoRa.Utils.Constant.PathDocLayout, "").ToLower()))
				{
					_printingText = RalnoRa.Utils.GlobalVars.GlobalDictDok[fileName.Replace(RalnoRa.Utils.Constant.PathDocLayout, "").ToLower()];
				}
				else
				{
					var streamReader = new StreamReader(fileName);
					_printingText = streamReader.ReadToEnd();
					streamReader.Close();
				}

				if (requiresValidation)
				{
					RalnoRa.Business.PrinterFixedBO.GetInstance().ValidateDOK(_printingText);
				}

				// Translation runs before the business and fiscal placeholders are filled in, so
				// text inserted by those placeholders is not translated.
				_printingText = Function.TranslateDOK(_printingText);
				_printingText = _printingText.Replace("[$BUSINESS_DATA_GLOBAL]", RalnoRa.Utils.GlobalVars.BusinessDataGlobal);
				_printingText = _printingText.Replace("[$FISCAL_DATA]", Constant.GetFiscalData(xconfigDocumentSerie, document));
				PrintPage();

				if (PrintFromFileCondition())
				{
					_printQueueFile.Close();
					//renomear ficheiro acabado de escrever, para ficar pronto a imprimir
					MoveQueueFileToPrinter();
				}
				else
				{
					PrintCurrentBuffer();
				}
			}
			catch (FileNotFoundException)
			{
				throw new Exception(RalnoRa.Utils.Localization.Language.Translate(translationId));
			}
		}

		protected abstract bool PrintFromFileCondition();

		protected virtual void PrintFromFilePrinterDriverId()
		{
		}

		/// <summary>
		/// Converts the image into column-format strips, each 24 rows high, and adds every strip as
		/// its own byte block. A pixel prints when its brightness is 0.5 or less. For each column,
		/// three bytes cover rows 0-7, 8-15 and 16-23 of the strip, with the top row in the highest
		/// bit. An image 50 rows high gives three strips, and the last one holds only rows 48 and
		/// 49, the rest left blank. Errors are logged, and strips already added stay in the buffer.
		/// </summary>
		protected virtual void PrintImage(string bitmapName)
		{
			try
			{
				using (var image = new System.Drawing.Bitmap(Constant.PathImage + bitmapName))
				{
					var printerBitmap = new List<byte>();

					var printerBitmapCommand = System.Text.Encoding.ASCII.GetBytes("\x1b");
					for (var i = 0; i < printerBitmapCommand.Length; i++)
					{
						printerBitmap.Add(printerBitmapCommand[i]);
					}

					printerBitmapCommand = System.Text.Encoding.ASCII.GetBytes("*");
					for (var i = 0; i < printerBitmapCommand.Length; i++)
					{
						printerBitmap.Add(printerBitmapCommand[i]);
					}

					for (var height = 0; height * 24 < image.Height; height++)
					{
						printerBitmap.Clear();
						// Each stripe of 24 rows starts with ESC * mode 33, then the width as a low byte
						// and the top two bits of a high byte: width 300 gives 0x2C, 0x01; a line feed
						// ends it.
						printerBitmap.AddRange(new byte[] { 0x1b, 0x2A });
						printerBitmap.Add(0x21);
						printerBitmap.Add((byte)(image.Width & 0xFF));
						printerBitmap.Add((byte)((image.Width >> 8) & 0x03));
						for (var width = 0; width < image.Width; width++)
						{
							byte currByte = 0x00;
							var k = 0;
							for (; k < 8; k++)
							{
								if ((height * 24) + k >= image.Height) { break; }
								if (image.GetPixel(width, (height * 24) + k).GetBrightness() <= 0.5)
								{
									currByte = (byte)(currByte | (0x01 << (7 - k)));
								}
							}
							printerBitmap.Add(currByte);

							currByte = 0x00;
							for (k = 0; k < 8; k++)
							{
								if (((height * 24) + k) + 8 >= image.Height) { break; }
								if (image.GetPixel(width, ((height * 24) + k) + 8).GetBrightness() <= 0.5)
								{
									currByte = (byte)(currByte | (0x01 << (7 - k)));
								}
							}
							printerBitmap.Add(currByte);

							currByte = 0x00;
							for (k = 0; k < 8; k++)
							{
								if (((height * 24) + k) + 16 >= image.Height) { break; }
								if (image.GetPixel(width, ((height * 24) + k) + 16).GetBrightness() <= 0.5)
								{
									currByte = (byte)(currByte | (0x01 << (7 - k)));
								}
							}
							printerBitmap.Add(currByte);
						}
						printerBitmap.Add(0x0A);
						_printingBuffer.Add(new PrinterBuffer(printerBitmap.ToArray()));
					}
				}
			}
			catch (Exception ex)
			{
				Log.Write(ex);
			}
		}

		/// <summary>
		/// Does nothing while output goes to the database; otherwise the line joins the text
		/// buffer.
		/// </summary>
		protected void PrintLine(string lineToPrint)
		{
			if (_printToDb)
			{
				return;
			}
			PrintToBuffer(lineToPrint);
		}

		protected override void PrintPageCmdBarcode(object extraParameter, ref string scriptValue)
		{
		}

		/// <summary>
		/// The buffer is cleared only when no condition is active or the active condition is true,
		/// but returnNotBreak is set in every case.
		/// </summary>
		protected override void PrintPageCmdCancelPrinting(ref bool returnNotBreak)
		{
			if ((_printingConditionFlag && _printingConditionIsTrue) || !_printingConditionFlag)
			{
				_printingBuffer.Clear();
			}
			returnNotBreak = true;
		}

		protected override void PrintPageCmdImage(object extraParameter, ref string scriptValue)
		{
			scriptValue = scriptValue.Replace("\r", string.Empty).Replace("\n", string.Empty);
			PrintImage(scriptValue);
		}

		/// <summary>
		/// Built-in placeholders are replaced first, then the script variables, then the subclass
		/// special values. A variable named DAY therefore has no effect, because "[$DAY]" is
		/// already gone. The output target is chosen in this order: database, then USB buffer, then
		/// printer line.
		/// </summary>
		protected override void PrintPageCmdPrint(object extraParameter, ref string scriptValue)
		{
			scriptValue = RalnoRa.Utils.XDLicence.ReplaceLicenseInfo(scriptValue);
			scriptValue = scriptValue.Replace("[$DAY]", DateTime.Now.ToString("dd"));
			scriptValue = scriptValue.Replace("[$MONTH]", DateTime.Now.ToString("MM"));
			scriptValue = scriptValue.Replace("[$YEAR]", DateTime.Now.ToString("yyyy"));
			scriptValue = scriptValue.Replace("[$HOUR]", DateTime.Now.ToString("HH"));
			scriptValue = scriptValue.Replace("[$MINUTE]", DateTime.Now.ToString("mm"));
			scriptValue = scriptValue.Replace("[$SECOND]", DateTime.Now.ToString("ss"));
			scriptValue = scriptValue.Replace("[$LANG]", IniFile.Lang.ToString());
			scriptValue = scriptValue.Replace("[$TERMINAL]", IniFile.Terminal.ToString());
			if (IniFile.TerminalConfiguration != null)
			{
				scriptValue = scriptValue.Replace("[$TERMINALNAME]", IniFile.TerminalConfiguration.Description);
				scriptValue = scriptValue.Replace("[$TERMINALBAR]", IniFile.TerminalConfiguration.Bar.ToString());
			}
			scriptValue = scriptValue.Replace("[$DBTYPE]", IniFile.DbType.ToString());
			scriptValue = scriptValue.Replace("[$DBSERVER]", IniFile.DbServer.ToString());
			scriptValue = scriptValue.Replace("[$DBPORT]", IniFile.DbPort.ToString());
			scriptValue = scriptValue.Replace("[$DBNAME]", IniFile.DbName.ToString());
			scriptValue = scriptValue.Replace("[$DBUSERNAME]", IniFile.DbUser.ToString());
			scriptValue = scriptValue.Replace("[$DBPASSWORD]", IniFile.DbPassword.ToString());
			scriptValue = scriptValue.Replace("[$DBEXTRAOPTIONS]", IniFile.DbExtraOptions.ToString());
			scriptValue = scriptValue.Replace("[$DBDRIVER]", IniFile.DbDriver.ToString());
			scriptValue = scriptValue.Replace("[$COUNTRYCODE]", RalnoRa.Utils.XDLicence.ClientCountryCode.ToString());

			if (_printingVars != null && _printingVars.Count > 0)
			{
				for (int printingVariableCounter = 0; printingVariableCounter < _printingVars.Count; printingVariableCounter++)
				{
					PrintPageCmdPrintTPA(extraParameter, ref scriptValue, printingVariableCounter);
				}
			}

			this.PrintPageCmdPrintSpecialValues(extraParameter, ref scriptValue);

			if (_printToDb)
			{
				PrintToDatabase(scriptValue);
			}
			else if (_portIsUsb)
			{
				PrintToBuffer(scriptValue);
			}
			else if (_printToPrinter)
			{
				PrintLine(scriptValue);
			}
		}

		protected virtual void PrintPageCmdPrintSpecialValues(object extraParameter, ref string scriptValue)
		{ }

		/// <summary>
		/// Variable names are trimmed and upper-cased, so " total " replaces "[$TOTAL]" with its
		/// value.
		/// </summary>
		protected virtual void PrintPageCmdPrintTPA(object extraParameter, ref string scriptValue, int z)
			=> scriptValue = scriptValue.Replace("[$" + _printingVars[z].VarName.Trim().ToUpper() + "]", _printingVars[z].VarValue);

		protected override void PrintPageCmdQRCode(object extraParameter, ref string scriptValue)
		{
		}

		/// <summary>
		/// Each byte block is added as its own entry and is never merged. It is skipped when a
		/// print condition is active and false.
		/// </summary>
		protected void PrintToBuffer(byte[] byteLine)
		{
			if ((_printingConditionFlag && !_printingConditionIsTrue))
			{
				return;
			}
			_printingBuffer.Add(new PrinterBuffer(byteLine));
		}

		/// <summary>
		/// Text that follows another text block is appended to it with "\n", so only escape blocks
		/// break the text apart. "A", "B", an escape, then "C" give the blocks "A\nB", the escape
		/// and "C". While output goes to the database, lines are kept even when the print condition
		/// is false.
		/// </summary>
		protected void PrintToBuffer(string textLine)
		{
			if ((_printingConditionFlag && !_printingConditionIsTrue) && !_printToDb)
			{
				return;
			}
			if (_printingBuffer.Count > 0)
			{
				if (_printingBuffer[_printingBuffer.Count - 1].BufferType == PrinterFunctionCode.DATA)
				{
					PrinterBuffer tmpPrinterBuffer = _printingBuffer[_printingBuffer.Count - 1];
					tmpPrinterBuffer.BufferString = tmpPrinterBuffer.BufferString + "\n" + textLine;
				}
				else
				{
					_printingBuffer.Add(new PrinterBuffer(textLine));
				}
			}
			else
			{
				_printingBuffer.Add(new PrinterBuffer(textLine));
			}
		}

		#region PRINTER_PORT property
		public string PRINTER_PORT
		{
			get => _PRINTER_PORT;
			// Needs a non-null value. The Mac check runs first, so the flags it sets are reset
			// again by any value longer than three characters. "COM1#256,50" stores "COM1" with
			// buffer size 256 and delay 50. A value of three characters or fewer is stored as it
			// is and keeps the earlier port flags.
			set
			{
				this.PrinterPortIsMac();

				if (value.Length > 3)
				{
					string[] tmpArray = value.Split('#');
					value = tmpArray[0];
					_bufferSize = 0;
					_bufferDelay = 0;
					if (tmpArray.Length > 1)
					{
						tmpArray = tmpArray[1].Split(new char[] { ',' });
						if (tmpArray.Length >= 2)
						{
							int.TryParse(tmpArray[0], out _bufferSize);
							int.TryParse(tmpArray[1], out _bufferDelay);
						}
					}

					_portIsLPT = false;
					_portIsUsb = false;
					this.PrinterPortDefinePort(value);
				}
				_PRINTER_PORT = value;
			}
		}

		/// <summary>
		/// The caller only passes values longer than three characters, so Substring(0, 3) always
		/// has enough text. On platforms other than Windows, an unrecognised name leaves all flags
		/// false and Open treats it as a serial port. On Windows, every name that does not start
		/// with "COM" is treated as USB.
		/// </summary>
		protected virtual void PrinterPortDefinePort(string value)
		{
			if (value.Substring(0, 3).ToUpper().Trim() == "LPT")
			{
				_portIsLPT = true;
			}
			else if (value.Contains("/dev/usb/lp") || value.Contains("/dev/lp"))
			{
				_portIsUsb = true;
			}
			else if (value.StartsWith("nc ", true, System.Globalization.CultureInfo.InvariantCulture)
				|| value.StartsWith("ip ", true, System.Globalization.CultureInfo.InvariantCulture))
			{
				//RAW INet interface
				_portIsUsb = true;
			}
			else
			{
				//Windows
				if (Environment.OSVersion.Platform == PlatformID.Win32NT
					|| Environment.OSVersion.Platform == PlatformID.Win32S
					|| Environment.OSVersion.Platform == PlatformID.Win32Windows
					|| Environment.OSVersion.Platform == PlatformID.WinCE)
				{
					if (value.Trim().ToUpper().StartsWith("COM")) // nao é usb
					{
					}
					else
					{
						_portIsUsb = true;
					}
				}
			}
		}

		/// <summary>
		/// On Mac the port name is cleared and output goes through the USB path, which Open answers
		/// with true right away.
		/// </summary>
		protected virtual void PrinterPortIsMac()
		{
			if (Platform.IsMac)
			{
				_PRINTER_PORT = string.Empty;
				_portIsLPT = false;
				_portIsUsb = true;
			}
		}

		#endregion

		protected abstract string ReplaceSpecialChars(string line);

		/// <summary>
		/// Replaces accented Latin letters with plain ASCII, and º and ª with a dot, so "Café nº 5"
		/// becomes "Cafe n. 5". The Epson variant also maps Ñ and ñ to N and n, the euro sign to
		/// "EUR", and removes non-breaking spaces.
		/// </summary>
		protected string ReplaceSpecialChars(string line, bool epsonCompatible)
		{
			line = line.Replace("ç", "c");
			line = line.Replace("Ç", "C");
			line = line.Replace("á", "a");
			line = line.Replace("à", "a");
			line = line.Replace("Á", "A");
			line = line.Replace("À", "A");
			line = line.Replace("ã", "a");
			line = line.Replace("Ã", "A");
			line = line.Replace("â", "a");
			line = line.Replace("Â", "A");
			line = line.Replace("é", "e");
			line = line.Replace("è", "e");
			line = line.Replace("É", "E");
			line = line.Replace("È", "E");
			line = line.Replace("ẽ", "e");
			line = line.Replace("Ẽ", "e");
			line = line.Replace("Ê", "E");
			line = line.Replace("ê", "e");
			line = line.Replace("í", "i");
			line = line.Replace("ì", "i");
			line = line.Replace("Í", "I");
			line = line.Replace("Ì", "I");
			line = line.Replace("Î", "I");
			line = line.Replace("î", "i");
			line = line.Replace("õ", "o");
			line = line.Replace("Õ", "O");
			line = line.Replace("ó", "o");
			line = line.Replace("Ó", "O");
			line = line.Replace("ò", "o");
			line = line.Replace("Ò", "o");
			line = line.Replace("ô", "o");
			line = line.Replace("Ô", "O");
			line = line.Replace("ũ", "u");
			line = line.Replace("Ũ", "U");
			line = line.Replace("ú", "u");
			line = line.Replace("Ú", "U");
			line = line.Replace("ù", "u");
			line = line.Replace("Ù", "U");
			line = line.Replace("û", "u");
			line = line.Replace("Û", "U");
			line = line.Replace("º", ".");
			line = line.Replace("ª", ".");

			if (epsonCompatible)
			{
				line = line.Replace("Ñ", "N");
				line = line.Replace("ñ", "n");
				line = line.Replace("€", "EUR");
				line = line.Replace("\xA0", "");
			}

			return line;
		}

		#endregion
	}
}

namespace RalnoRa.PosDevices
{
	/// <summary>Kind of a block waiting in a POS printer buffer</summary>
	public enum PrinterFunctionCode
	{
		/// <summary>Text, lines joined with "\n"</summary>
		DATA,
		/// <summary>Raw bytes (escape sequences, images)</summary>
		ESCAPE
	}

	/// <summary>One block of a POS printer buffer: text or raw bytes</summary>
	public class PrinterBuffer
	{
		public PrinterBuffer(string bufferString)
		{
			BufferType = PrinterFunctionCode.DATA;
			BufferString = bufferString;
		}

		public PrinterBuffer(byte[] bufferBytes)
		{
			BufferType = PrinterFunctionCode.ESCAPE;
			BufferBytes = bufferBytes;
		}

		public PrinterFunctionCode BufferType { get; set; }

		public string BufferString { get; set; }

		public byte[] BufferBytes { get; set; }
	}
}

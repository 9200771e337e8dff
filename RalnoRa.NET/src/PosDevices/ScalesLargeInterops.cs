/*
 * Declares the three native entry points the RubyDelta scale reader calls: open a serial port,
 * read display text into a caller-sized StringBuilder buffer, and close the port.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace RalnoRa.PosDevices
{
	public class ScalesLargeInterops
	{
		public ScalesLargeInterops ( )
		{
		}

		public class RubyDelta
		{
			[DllImport("xGatDll.DLL")]
			public static extern int Displayr ( int dest , int ndest , StringBuilder buf );

			[DllImport("xGatDll.DLL")]
			public static extern int openport ( int Port , int bauds , int parity , int wordlength , int stopbits , int flowcontrol , int device );

			[DllImport("xGatDll.DLL")]
			public static extern int closeport ( );
		}
	}
}

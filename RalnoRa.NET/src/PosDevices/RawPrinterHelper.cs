using System;
using System.IO;
using RalnoRa.Utils;

namespace RalnoRa.PosDevices
{
	/// <summary>
	/// Raw output to a parallel port ("LPT1", or a device file such as /dev/lp0): the port is
	/// opened once for writing and stays open for the following jobs.
	/// </summary>
	public static class RawPrinterHelper
	{
		private static FileStream _lptStream;
		private static string _lptPort;

		public static bool IsLptOpen()
		{
			return _lptStream != null && _lptStream.CanWrite;
		}

		public static bool OpenLpt(string port)
		{
			try
			{
				if (IsLptOpen() && string.Equals(_lptPort, port, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
				if (_lptStream != null)
				{
					_lptStream.Dispose();
				}
				_lptStream = new FileStream(port, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);
				_lptPort = port;
				return true;
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				_lptStream = null;
				_lptPort = null;
				return false;
			}
		}

		/// <summary>Writes to the open port; false (logged) when it is not open or fails</summary>
		public static bool WriteLpt(byte[] data)
		{
			if (!IsLptOpen())
			{
				return false;
			}
			try
			{
				_lptStream.Write(data, 0, data.Length);
				_lptStream.Flush();
				return true;
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				return false;
			}
		}
	}
}

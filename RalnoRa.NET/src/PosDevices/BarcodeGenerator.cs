using RalnoRa.Utils;

namespace RalnoRa.PosDevices
{
	/// <summary>Checks of barcodes before they are printed</summary>
	public static class BarcodeGenerator
	{
		/// <summary>
		/// EAN-8 and EAN-13: the right number of digits and a matching check digit. A free format
		/// code (LIVRE) only needs to be non-empty.
		/// </summary>
		public static bool Verify(BarCodeFormat format, string code)
		{
			if (string.IsNullOrEmpty(code))
			{
				return false;
			}
			int length;
			switch (format)
			{
				case BarCodeFormat.EAN_8:
					length = 8;
					break;
				case BarCodeFormat.EAN_13:
					length = 13;
					break;
				default:
					return true;
			}
			if (code.Length != length)
			{
				return false;
			}
			int sum = 0;
			for (int i = 0; i < length - 1; i++)
			{
				if (!char.IsDigit(code[i]))
				{
					return false;
				}
				// Weights 3 and 1 alternate from the digit next to the check digit.
				int weight = ((length - 1 - i) % 2 == 1) ? 3 : 1;
				sum += (code[i] - '0') * weight;
			}
			return char.IsDigit(code[length - 1]) && (10 - (sum % 10)) % 10 == code[length - 1] - '0';
		}
	}
}

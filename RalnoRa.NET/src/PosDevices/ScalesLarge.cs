/*
 * Reads a large scale once, when an object is built, and turns the stored reply text into a weight
 * string. The abstract base stores the port name, calls the subclass's GetScaleContent from its
 * own constructor and caches the result in ScaleContent. The getters only slice that cached text,
 * so no device read happens after construction. RubyDelta reads through native port calls and cuts
 * six weight characters out of the reply.
 */
using System;
using System.Text;
using RalnoRa.Utils;

namespace RalnoRa.PosDevices
{
	public class ScalesLarge
	{
		public ScalesLarge ( )
		{
		}

		public abstract class ALargeScale
		{
			private string scaleContent;
			private string portName;

			protected abstract string GetScaleContent ( );
			protected string PortName
			{
				get
				{
					return portName;
				}
				set
				{
					portName = value;
				}
			}
			protected string ScaleContent
			{
				get
				{
					return scaleContent;
				}
				set
				{
					scaleContent = value;
				}
			}

			public ALargeScale ( string portName )
			{
				PortName = portName;
				// PortName must be assigned before this call because the subclass read uses it;
				// the overridden method runs before any derived constructor body.
				ScaleContent = GetScaleContent();
			}
			protected string GenerateWeight ( string weightData )
			{
				// Example: "X12345" becomes "012.345", because the first character is always
				// replaced by 0. Any length other than six gives an empty string.
				if ( weightData.Length == 6 )
				{
					string value = $"{weightData [3]}{weightData [4]}{weightData [5]}";
					weightData = $"{0}{weightData [1]}{weightData [2]}" + "." + value;
					return weightData;
				}
				return "";
			}

			protected int GetPortNumber ( string portName )
			{
				// "COM3" yields 3. Off Windows, or without "COM", the result stays -1, and a
				// failed parse yields 0.
				int result = -1;
				if ( Platform.IsWindows && portName.Contains("COM") )
				{
					int.TryParse(portName.Replace("COM", ""), out result);
				}
				return result;
			}
			public virtual string GetWeight ( )
			{
				return "";
			}

			public virtual string GetPrice ( )
			{
				return "";
			}

			public virtual string GetQuantity ( )
			{
				return "";
			}
		}
		public class RubyDelta: ALargeScale
		{
			public RubyDelta ( string portName ): base(portName) { }

			protected override string GetScaleContent ( )
			{
				StringBuilder stringBuilder = new StringBuilder(3500);
				// The port number is shifted down by one, so "COM3" is passed to the native layer
				// as 2.
				int Port = GetPortNumber(PortName) - 1;
				try
				{

					ScalesLargeInterops.RubyDelta.openport(Port, 8, 0, 4, 0, 0, 2);
					string result;
					// A return code of 0 from Displayr is taken as success, and only then is the
					// buffer text used.
					if ( ScalesLargeInterops.RubyDelta.Displayr(83, 0, stringBuilder) == 0 )
					{
						result = stringBuilder.ToString();
					}
					else
					{
						result = "";
					}
					ScalesLargeInterops.RubyDelta.closeport();
					return result;
				}
				catch ( System.IO.IOException )
				{
					return "";
				}
			}

			public override string GetWeight ( )
			{
				// At least 21 characters are needed so that indices 15 to 20 exist.
				if (ScaleContent.Length >= 21 )
				{
					string weightData = ScaleContent.Substring(15, 6);
					return GenerateWeight(weightData);
				}
				return "";
			}

		}
	}
}

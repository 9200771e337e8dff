using System.IO.Ports;
using System.Threading;
using RalnoRa.Utils;

namespace RalnoRa.PosDevices.CheckoutScales
{
  /// <summary>
  /// Class responsible for getting weight from TISA protocol scale.
  /// For every reading attempt, the balance send the weight automaticaly.
  /// 
  /// This class uses a cable converter Cable RJ45 - db9 converter (Male) + RS232(Female - Female).
  /// </summary>
  public class TISA2 : WeightCheckoutScale
  {
    public override SerialPort OwnSerialPort => DefaultSerialPort;

    /// <summary>
    /// Get weight from TISA SBP030-10-A scale.
    /// </summary>
    /// <returns> Weight of the item, or nothing</returns>
    public override string GetWeight(int attempts)
    {
      try
      {
        char[] commandString = new[] { '9', '8', '0', '0', '0', '0', '0', '1', '\r', '\n' };//Get WEIGHT ACTION
        string weightString = string.Empty;

        OwnSerialPort.Open();

        // A single request with no retry and no stability check; the attempts value is not used.
        OwnSerialPort.Write(commandString, 0, commandString.Length);
        Thread.Sleep(500); // Wait the balance to send back the value read.
        weightString = OwnSerialPort.ReadExisting();


        // A reply under 8 characters returns empty. Otherwise characters 3–7 are taken and a
        // leading "0" is added. For example, "98012345" gives "001.234".
        if (weightString.Length >= 8)
        {
          weightString = "0" + weightString.Substring(3, 5);
          return weightString.Substring(0, 3) + "." + weightString.Substring(3, 3);
        }
        else
        {
          return string.Empty;
        }
      }
      catch (System.IO.IOException)
      {
        return string.Empty;
      }
      finally
      {
        if (OwnSerialPort != null)
        {
          OwnSerialPort.Close();
        }
      }
    }
  }
}

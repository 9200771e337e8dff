/*
 * Polls a scale by writing "D\r\n" and reading six characters from index 2 of each reply. It stops
 * at the first attempt that yields them and then formats them as a weight string. Any failure
 * outside an attempt is logged and gives an empty string.
 */
using System;
using System.IO.Ports;
using System.Threading;
using RalnoRa.Utils;

namespace RalnoRa.PosDevices.CheckoutScales
{
  /// <summary>
  /// Class responsible for getting weight to Kingship KSP30 scale.
  /// For every reading attempt, the balance read and validate its value.
  /// </summary>
  public class KingshipKSP30 : WeightCheckoutScale
  {
    /// <summary>
    /// Uses the port that the base class provides.
    /// </summary>
    public override SerialPort OwnSerialPort => DefaultSerialPort;

    /// <summary>
    /// Get weight, for the amount of atemps
    /// </summary>
    /// <param name="attempts">Numbers of attempts to get weight</param>
    /// <returns> Weight of the item</returns>
    public override string GetWeight(int attempts)
    {
      string weightString = "";
      try
      {
        OwnSerialPort.Open();
        // Stops as soon as a six-character value has been captured, or when the attempts run out.
        for (int i = 0; i < attempts && weightString.Length != 6; i++)
        {
          try
          {
            OwnSerialPort.Write("D\r\n");
            // A ScaleReadTimeout of zero or less means a fixed 500 ms wait.
            if (IniFile.ScaleReadTimeout <= 0)
            {
              Thread.Sleep(500);
            }
            else
            {
              Thread.Sleep(IniFile.ScaleReadTimeout);
            }
            string tempWeightString = OwnSerialPort.ReadExisting();
            // A reply shorter than eight characters makes Substring throw, and the catch below
            // treats that as a failed attempt.
            tempWeightString = tempWeightString.Substring(2, 6);
            if (tempWeightString.Length == 6)
            {
              weightString = tempWeightString; //weight
            }
          }
          catch (Exception)
          {
            this.TryReuseThePort(OwnSerialPort);
          }
        }

        OwnSerialPort.Close();

        if (weightString.Length == 6)
        {
          int value = 0;
          // If the first character is not a digit, every occurrence of that character in the value
          // becomes '0', because Replace changes all matches.
          var intPar = int.TryParse(weightString[0].ToString(), out value);
          if (intPar == false)
          {
            weightString = weightString.Replace(weightString[0].ToString(), "0");
          }
          // The character at index 2 is left out, so "01.234" becomes "001.234".
          var decimalValue = (weightString[3].ToString() + weightString[4].ToString() + weightString[5].ToString());
          weightString = (0.ToString() + weightString[0].ToString() + weightString[1].ToString()) + "." + decimalValue;
        }

        return weightString;
      }
      catch (Exception ex)
      {
        Log.Write(ex);
        Log.Write(string.Format("ScaleReadError:{0}", weightString));
        try
        {
          if ((OwnSerialPort != null) && OwnSerialPort.IsOpen)
          {
            OwnSerialPort.Close();
          }
        }
        catch (Exception tryToClose)
        {
          Log.Write(tryToClose);
        }

        return string.Empty;
      }

    }

  }
}

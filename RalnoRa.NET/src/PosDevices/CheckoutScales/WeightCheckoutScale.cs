using System.IO.Ports;
using RalnoRa.Utils;

namespace RalnoRa.PosDevices.CheckoutScales
{
    /// <summary>
    /// A checkout scale read over a serial port. Each driver sends its own request and reads the
    /// weight as text; DefaultSerialPort is the terminal's trade balance port with the scale
    /// settings of the ini file.
    /// </summary>
    public abstract class WeightCheckoutScale
    {
        private SerialPort _defaultSerialPort;

        public abstract SerialPort OwnSerialPort { get; }

        /// <summary>
        /// The weight read, or an empty string when the scale gave no valid reading.
        /// </summary>
        public abstract string GetWeight(int attempts);

        protected SerialPort DefaultSerialPort
        {
            get
            {
                return _defaultSerialPort ?? (_defaultSerialPort = new SerialPort
                {
                    PortName = IniFile.TerminalConfiguration.TradeBalancePort,
                    BaudRate = IniFile.ScaleBaudrate,
                    Parity = (Parity)IniFile.ScaleParity,
                    DataBits = IniFile.ScaleDatabits,
                    StopBits = (StopBits)IniFile.ScaleStopbits,
                    ReadTimeout = IniFile.ScaleReadTimeout,
                    WriteTimeout = IniFile.ScaleWriteTimeout
                });
            }
        }

        /// <summary>
        /// After a failed reading, gets the port ready for the next attempt: reopens it when it
        /// was closed, otherwise drops what is left in its buffers. A port that cannot be reopened
        /// is only logged; the next attempt then fails too.
        /// </summary>
        protected void TryReuseThePort(SerialPort port)
        {
            try
            {
                if (!port.IsOpen)
                {
                    port.Open();
                }
                else
                {
                    port.DiscardInBuffer();
                    port.DiscardOutBuffer();
                }
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
            }
        }
    }

    /// <summary>
    /// A scale that is sent the item's unit price and answers with weight and amount.
    /// </summary>
    public abstract class WeightWithItemPriceCheckoutScale : WeightCheckoutScale
    {
        protected decimal _itemPrice;

        public void SetItemPrice(decimal itemPrice)
        {
            _itemPrice = itemPrice;
        }
    }
}

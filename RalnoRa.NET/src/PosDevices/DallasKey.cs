/*
 * Watches a serial port on a background thread for framed text and turns it into key-inserted and
 * key-removed events. StartListening checks that the port name and the three marker strings are
 * set, then starts Listening on a new thread. Listening opens the port and polls it, passing each
 * chunk read to Port_DataReceived, which joins it with any partial frame held in pending. A chunk
 * equal to RemoveData raises KeyRemoved, and one starting with PreAmble raises KeyInserted once
 * PostAmble has arrived. StopListening closes the port, which ends the polling loop.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Runtime.Serialization;

namespace RalnoRa.PosDevices
{
    /**
     * Class for Dallas key diode
     */
    public class DallasKey
    {
        /// <summary>
        /// Created by Listening on first use and reused while it is still open.
        /// </summary>
        SerialPort port;

        public DallasKey(string serialPort, string preAmble, string postAmble, string removeData, Utils.DallasKeyRemovalAction removalAction)
        {
            this.SerialPort = serialPort;
            this.PreAmble = preAmble;
            this.PostAmble = postAmble;
            this.RemoveData = removeData;
            this.RemovalAction = removalAction;
        }

        public string SerialPort { get; set; }
        public string PreAmble { get; set; }
        public string PostAmble { get; set; }
        public string RemoveData { get; set; }
        public Utils.DallasKeyRemovalAction RemovalAction { get; set; }


        public event EventHandler<KeyInsertedArgs> KeyInserted;
        public event EventHandler<KeyRemovedArgs> KeyRemoved;

        public void OnKeyInserted(object sender, KeyInsertedArgs args)
        {
            if (KeyInserted != null) {
                KeyInserted(sender, args);
            }
        }

        public void OnKeyRemoved(object sender, KeyRemovedArgs args)
        {
            if (KeyRemoved != null) {
                KeyRemoved(sender, args);
            }
        }

        public class KeyInsertedArgs : EventArgs
        {
            public string SerialNumber { get; set; }
        }

        public class KeyRemovedArgs : EventArgs
        {
        }

        Thread thread;
        /// <summary>
        /// Holds text that began with PreAmble but had no PostAmble yet; it is prepended to the
        /// next read and cleared at the start of every call.
        /// </summary>
        string pending = "";
        public void StartListening()
        {
            // Empty markers are rejected, since StartsWith and Contains would match any data with
            // an empty string.
            if(string.IsNullOrEmpty(SerialPort) || string.IsNullOrEmpty(PreAmble) || string.IsNullOrEmpty(PostAmble) || string.IsNullOrEmpty(RemoveData)) {
                throw new InsufficientDataException();
            }

            Thread thread = new Thread(this.Listening);
            thread.Start();
        }

        private void Listening()
        {

            try
            {
                if (port == null || !port.IsOpen)
                {
                    port = new SerialPort(SerialPort);
                    port.Open();
                }

                // The loop ends once StopListening closes the port; an exception while reading
                // leaves it through the catch below.
                while (port.IsOpen)
                {
                    // The port is polled every 100 ms, and each read takes whatever has arrived,
                    // so a frame may arrive split across two polls.
                    Thread.Sleep(100);
                    if (port.IsOpen)
                    {
                        string data = port.ReadExisting();
                        if (!string.IsNullOrEmpty(data))
                        {
                            Port_DataReceived(data);
                        }
                    }
                }
            } catch(Exception ex)
            {
                // Errors are logged and not rethrown, so the listening thread simply ends.
                Utils.Log.Write(ex);
            }
        }


        public void StopListening()
        {
            if(port != null)
            {
                if (port.IsOpen)
                {
                    port.Close();
                }
                else
                {
                    port.Dispose();
                }
            }
            if(thread != null)
            {
                thread.Abort();
            }
        }


        private void Port_DataReceived(string data)
        {
            data = pending + data;
            pending = "";
            // Removal is detected only when the whole joined text is exactly RemoveData.
            if (data.Equals(RemoveData))
            {
                OnKeyRemoved(this, new KeyRemovedArgs() );
                return;
            }
            // Text that neither equals RemoveData nor starts with PreAmble is dropped without an
            // event.
            if(data.StartsWith(PreAmble))
            {
                if (!data.Contains(PostAmble))
                {
                    // For example, with PreAmble "[" and PostAmble "]", a read of "[0A" is stored,
                    // and a later read of "1B]" joins it into "[0A1B]".
                    pending = data;
                    return;
                }
                // Replace strips every occurrence of both markers, so "[0A1B]" yields the serial
                // "0A1B".
                string serial = data.Replace(PreAmble, "").Replace(PostAmble, "");

                KeyInsertedArgs args = new KeyInsertedArgs();
                args.SerialNumber = serial;

                OnKeyInserted(this, args);
                return;
            }
        }


        /**
         * Exceptions
         */


        public class InsufficientDataException : Exception
        {
            public InsufficientDataException() { }
            public InsufficientDataException(string message) : base(message) { }
            public InsufficientDataException(string message, Exception innerException) : base(message, innerException) { }
            protected InsufficientDataException(
              SerializationInfo info,
              StreamingContext context) : base(info, context) { }
        }

    }
}

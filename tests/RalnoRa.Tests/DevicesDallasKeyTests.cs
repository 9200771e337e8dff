/*
 * Checks DallasKey against a DallasKeyReader on a pseudo-terminal. The constructor switches the
 * serial layer to CheckoutScale's port handling and feeds KeyInserted and KeyRemoved into a
 * blocking queue. Each test then makes the reader send frames and takes the events in order.
 * Dispose stops listening before it disposes the reader.
 */
using System;
using System.Collections.Concurrent;
using RalnoRa.PosDevices;
using RalnoRa.Utils;
using Stubs.CheckoutScale;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// The Dallas key reader (PosDevices/DallasKey) on a serial port, the port being the pseudo-terminal of the reader
    /// stand-in (stubs/CheckoutScale/DallasKeyReader): a key touched to the reader is reported with its serial number,
    /// its removal as such.
    /// </summary>
    public class DevicesDallasKeyTests : IDisposable
    {
        /// <summary>
        /// The reader frames a key as "K", the serial number and a carriage return, and a removal
        /// as "R" and a carriage return. DallasKey is built with the same three parts.
        /// </summary>
        private readonly DallasKeyReader _reader = new DallasKeyReader("K", "\r", "R\r");
        private readonly DallasKey _key;
        /// <summary>
        /// Events can be raised off the test thread, so they pass through a thread-safe queue that
        /// the test thread waits on.
        /// </summary>
        private readonly BlockingCollection<string> _events = new BlockingCollection<string>();

        public DevicesDallasKeyTests()
        {
            CheckoutScale.UseAsSerialPort();
            _key = new DallasKey(_reader.PortName, "K", "\r", "R\r", DallasKeyRemovalAction.SuspendOrder);
            _key.KeyInserted += (sender, e) => _events.Add("inserted " + e.SerialNumber);
            _key.KeyRemoved += (sender, e) => _events.Add("removed");
        }

        public void Dispose()
        {
            _key.StopListening();
            _reader.Dispose();
        }

        private string Next()
        {
            string seen;
            // Waits at most 10 seconds for one event, so a silent port fails the test instead of
            // hanging it.
            Assert.True(_events.TryTake(out seen, 10000), "the reader reported nothing");
            return seen;
        }

        [Fact]
        public void AKeyTouchedToTheReaderIsReadAndItsRemovalReported()
        {
            _key.StartListening();
            _reader.Present("0000183A5C2E01");
            Assert.Equal("inserted 0000183A5C2E01", Next());
            _reader.Remove();
            Assert.Equal("removed", Next());
        }

        [Fact]
        public void AKeyWhoseFrameArrivesInTwoPiecesIsReadWhole()
        {
            _key.StartListening();
            _reader.Send("K0000183A");
            // The pause makes the two halves arrive as separate reads. The event must still carry
            // the whole serial number.
            System.Threading.Thread.Sleep(300);
            _reader.Send("5C2E01\r");
            Assert.Equal("inserted 0000183A5C2E01", Next());
        }

        [Fact]
        public void TheReaderIsNotListenedToWithoutItsRemovalFrame()
        {
            // An empty removal frame leaves the key with no removal pattern, and StartListening
            // refuses that with InsufficientDataException.
            var key = new DallasKey(_reader.PortName, "K", "\r", "", DallasKeyRemovalAction.NoAction);
            Assert.Throws<DallasKey.InsufficientDataException>(() => key.StartListening());
        }
    }
}

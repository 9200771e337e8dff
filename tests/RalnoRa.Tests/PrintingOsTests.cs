/*
 * Prints .dok layout files through the mobile OS printers and through a queued subclass. It checks
 * either the job captured by a sync client that keeps every message, or the queue files written in
 * a temporary folder. The constructor swaps the static terminal configuration, image path and
 * default sync client, and Dispose puts back the values the fields captured. Print turns the last
 * captured message back into a MobilePrintJob. The folder holds layouts, images and queue files
 * for each test.
 */
using System;
using System.IO;
using System.Collections.Generic;
using RalnoRa.Business;
using RalnoRa.DataSync;
using RalnoRa.Entities;
using RalnoRa.Entities.DeviceAuth;
using RalnoRa.PosDevices.MobilePrinter;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// The OS printers of .dok layouts (OSPrinterBase), whose printers in this program are the mobile ones
    /// (MobilePrinterFactory): a layout file printed as tagged text (formatted) or as plain lines with images
    /// (unformatted), the job going to the station that serves the mobile device through the LAN sync client, here
    /// one that keeps what it is given.
    /// </summary>
    [Collection("IniFile")] // it sets IniFile.TerminalConfiguration, Constant.PathImage and RalnoRa.Utils.DataSync.DefaultClient
    public class PrintingOsTests : IDisposable
    {
        /// <summary>
        /// Broadcast and per-server messages land in the same list, whatever the server or the
        /// asynchronous flag, so Print reads only the latest one.
        /// </summary>
        private class Client : ISyncClient
        {
            public readonly List<DeliverableMessage> Sent = new List<DeliverableMessage>();
            public void SendMessage(DeliverableMessage message, bool asynchronous) { Sent.Add(message); }
            public void SendIndividualMessage(ServerIdentifier server, DeliverableMessage message, bool asynchronous) { Sent.Add(message); }
        }

        private readonly string _dir = Path.Combine(Path.GetTempPath(), "printing_os_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initializers run before the constructor body, so these hold the values in force
        /// before the overrides, for Dispose to restore.
        /// </summary>
        private readonly TerminalBE _terminal = IniFile.TerminalConfiguration;
        private readonly string _images = Constant.PathImage;
        private readonly Client _client = new Client();

        public PrintingOsTests()
        {
            Directory.CreateDirectory(_dir);
            // "Till 1" is what [$TERMINALNAME] prints in the mobile layout test.
            IniFile.TerminalConfiguration = new TerminalBE { Description = "Till 1" };
            // Image tags and barcodes are looked up as files in this folder.
            Constant.PathImage = _dir;
            RalnoRa.Utils.DataSync.DefaultClient = _client;
        }

        public void Dispose()
        {
            // Restores in reverse order of the constructor and deletes the folder last.
            RalnoRa.Utils.DataSync.DefaultClient = null;
            Constant.PathImage = _images;
            IniFile.TerminalConfiguration = _terminal;
            Directory.Delete(_dir, true);
        }

        private MobilePrintJob Print(MobilePrintingModule module, string layout)
        {
            // The order id is 1, the printer id is 2, and "mobile" is the name. The device data
            // sets which device the job targets (DeviceId "device 7").
            var printer = MobilePrinterFactory.Create(module, new PrinterOrderBE { Id = 1, PrinterId = 2 }, "mobile");
            printer.SetMobileDeviceData(new MobileDevicePrintJobDeviceData("token", "credential", "device 7"));
            // The TOTAL parameter replaces [$TOTAL] with "12.50".
            printer.PrintFromFile(layout, true, null, null, new Dictionary<string, string> { { "TOTAL", "12.50" } });
            // If nothing was sent, the index is -1 and this throws. Otherwise the message's
            // PrepMessage parses into a SyncMessage whose Object is the job.
            return (MobilePrintJob)((SyncMessage)new SyncMessage().ParseMessage(_client.Sent[_client.Sent.Count - 1].PrepMessage)).Object;
        }

        // an OS printer that prints to the queue files (the mobile one turns that off)
        private class QueuedPrinter : OSPrinterMobile
        {
            /// <summary>
            /// With PrintToDb set and GlobalVars.PrintQueueToFiles on, the print goes to queue
            /// files. The empty override leaves out the step OSPrinterMobile runs at that point.
            /// </summary>
            public QueuedPrinter(int order) : base(new PrinterOrderBE { Id = order, PrinterId = 2 }, "queue") { PrintToDb = true; }
            protected override void PrintFromFileInjectionPoint() { }
        }

        [Fact]
        public void OrdersOfTwoTerminalsWhoseNumbersJoinAlikeGoToQueueFilesOfTheirOwn()
        {
            string layout = Path.Combine(_dir, "order.dok"), server = Constant.PathServerDatabase;
            int terminal = IniFile.Terminal;
            File.WriteAllText(layout, "ORDER");
            // Queue files are written under PathServerDatabase, so the separator lets them land
            // directly in the test folder. The finally block restores the global values.
            Constant.PathServerDatabase = _dir + Path.DirectorySeparatorChar;
            GlobalVars.PrintQueueToFiles = true;
            try
            {
                // Terminal and order digits run together read "123" in both cases. The expected
                // two files show that each print gets a file of its own.
                foreach (var till in new[] { new[] { 1, 23 }, new[] { 12, 3 } })    // terminal 1 order 23, terminal 12 order 3
                {
                    IniFile.Terminal = till[0];
                    // Device data is given directly, since this printer is not built through the
                    // factory.
                    new QueuedPrinter(till[1]) { MobileDeviceData = new MobileDevicePrintJobDeviceData("token", "credential", "device 7") }.PrintFromFile(layout, false, null, null);
                }
            }
            finally
            {
                GlobalVars.PrintQueueToFiles = false;
                Constant.PathServerDatabase = server;
                IniFile.Terminal = terminal;
            }
            Assert.Equal(2, Directory.GetFiles(_dir, "*.2").Length);    // the finished queue files of printer 2
        }

        [Fact]
        public void ALayoutIsPrintedAsTheMobileDeviceJobOfItsModule()
        {
            string layout = Path.Combine(_dir, "ticket.dok");
            // [$TOTAL] is 12.50, so the IF against 0 fails and "Nothing to pay" is left out of
            // both jobs.
            File.WriteAllText(layout, "<<ALIGN=MIDDLE>>\n<<FONTBOLD=TRUE>>\n[$TERMINALNAME]\n<<FONTSIZE=10>>\n<<ALIGN=RIGHT>>\nTotal [$TOTAL]\n"
                + "<<IF=[$TOTAL]|EQ|0>>\nNothing to pay\n<<ENDIF>>\n<<IMAGE=logo.png>>\n<<BARCODE=5601234567892>>");
            File.WriteAllBytes(Path.Combine(_dir, "logo.png"), new byte[] { 1, 2, 3 });
            // The barcode's digits name a file in the image folder, which the unformatted module
            // prints as an image.
            File.WriteAllBytes(Path.Combine(_dir, "5601234567892"), new byte[] { 4, 5 });

            MobilePrintJob job = Print(MobilePrintingModule.Formatted, layout);
            Assert.Equal("device 7", job.DeviceData.DeviceId);
            // In the formatted module, ALIGN becomes [C] or [R]. The right alignment carries on to
            // the barcode, which is sent as an ean13 tag, and the image line yields nothing.
            Assert.Equal("\n[C]<font size='big'><b>Till 1</b></font>\n[R]Total 12.50\n[R]<barcode type='ean13'>5601234567892</barcode>\n", job.PrintText);

            job = Print(MobilePrintingModule.UnformattedPrinting, layout);
            // In the unformatted module, text tags are dropped. The logo and the barcode file each
            // print as an image tag holding their file bytes.
            Assert.Equal("\nTill 1\nTotal 12.50\n<image>AQID</image>\n<image>BAU=</image>", job.PrintText);
        }
    }
}

using System.Text;
using RalnoRa.Entities.DeviceAuth;

namespace RalnoRa.DataSync
{
    /// <summary>
    /// A print job for a mobile device: the tagged text built by OSPrinterMobile and the device
    /// (token, credential, device id) that prints it.
    /// </summary>
    public class MobilePrintJob
    {
        public string PrintText { get; set; }
        public MobileDevicePrintJobDeviceData DeviceData { get; set; }
    }

    /// <summary>
    /// Sends the print jobs of mobile printers to the other stations, like SchedulerMessenger; the
    /// station that serves the mobile devices hands each job to its device.
    /// </summary>
    public static class MobilePrinterMessenger
    {
        /// <summary>
        /// Call when a job was built. A failure to send is thrown to the printing code, so the job
        /// is not lost unnoticed.
        /// </summary>
        public static void OnCreate(StringBuilder printJob, MobileDevicePrintJobDeviceData deviceData)
        {
            var createMessage = new SyncMessage();
            createMessage.Object = new MobilePrintJob { PrintText = printJob.ToString(), DeviceData = deviceData };
            createMessage.ObjectType = typeof(MobilePrintJob);
            createMessage.Operation = SyncMessage.OperationType.Create;

            Utils.DataSync.DefaultClient.SendMessage(createMessage.MakeDeliverable(), false);
        }
    }
}

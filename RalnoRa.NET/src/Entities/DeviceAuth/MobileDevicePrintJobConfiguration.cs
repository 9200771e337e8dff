/*
 * Describes how one document type is printed from a mobile device: which document, the current
 * setup, the device data, the printing module, a layout and a copy count. The attributes on the
 * properties give each one a localized caption, a column width and whether it appears in lists.
 * Instances can be copied with Clone, which shares the referenced objects with the original.
 */
using System;
using RalnoRa.Utils;

namespace RalnoRa.Entities.DeviceAuth
{
    [System.Serializable]
    public class MobileDevicePrintJobConfiguration
    {
        #region CONST

        /// <summary>
        /// Fixed port and driver names kept as constants so every user of them compares against the
        /// same text.
        /// </summary>
        public const string MOBILE_PRINTER_PORTNAME = "@!@MobileNetworkPrinter»";
        public const string MOBILE_PRINTER_DRIVERNAME = "OSPRINTER";

        #endregion

        [DisplayNameLocalized(36331)]
        [ColumnWidth(125)]
        [BrowsableFlags(BrowsableFlagTypes.InLists)]
        public PrintJobDocumentType PrintDocType { get; set; }

        [DisplayNameLocalized(46189)]
        [ColumnWidth(125)]
        [BrowsableFlags(BrowsableFlagTypes.InLists)]
        public PrintJobSetup PrintSetupCurrent { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreNotBrowsable)]
        public MobileDevicePrintJobDeviceData DeviceData { get; set; }

        public MobilePrintingModule PrintingModule { get; set; }

        /// <summary>
        /// Starts as an empty string rather than null, so readers of Layout need no null check on a
        /// new instance.
        /// </summary>
        [DisplayNameLocalized(38110)]
        [ColumnWidth(125)]
        [BrowsableFlags(BrowsableFlagTypes.InLists)]
        public string Layout { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to one copy when nothing sets it.
        /// </summary>
        [DisplayNameLocalized(4337)]
        [ColumnWidth(125)]
        [BrowsableFlags(BrowsableFlagTypes.InLists)]
        public int Copies { get; set; } = 1;

        public MobileDevicePrintJobConfiguration()
        {
        }

        /// <summary>
        /// Sets only the document type; Layout stays empty, Copies stays 1 and the reference
        /// properties stay null.
        /// </summary>
        public MobileDevicePrintJobConfiguration(PrintJobDocumentType printDocType)
        {
            PrintDocType = printDocType;
        }

        /// <summary>
        /// Shallow copy: the copy and the original point to the same MobileDevicePrintJobDeviceData
        /// object, so changing DeviceData.Token through one is seen through the other.
        /// </summary>
        public MobileDevicePrintJobConfiguration Clone()
        {
            return (MobileDevicePrintJobConfiguration)MemberwiseClone();
        }
    }
}

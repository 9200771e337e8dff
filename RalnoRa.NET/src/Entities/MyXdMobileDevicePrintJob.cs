/*
 * Holds one credential's print settings as a map from document type to
 * MobileDevicePrintJobConfiguration. Readers get either the live map (PrintJobs, GetPrintJobs) or
 * a deep copy (PrintJobsClone). SetPrintJobs and Clone copy each configuration through
 * ClonePrintJobs. Device data can be stamped on every entry and then queried by device id.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RalnoRa.Entities.DeviceAuth;

namespace RalnoRa.Entities
{
    [Serializable]
    public class MyXdMobileDevicePrintJob
    {
        Dictionary<PrintJobDocumentType, MobileDevicePrintJobConfiguration> _printJobs;

        [JsonIgnore]
        public bool IsNew { get; set; }
        [JsonIgnore]
        public bool IsChanged { get; set; }
        public string CredentialId { get; set; }
        public SmartConnectionType ConnectionType { get; set; }

        public MyXdMobileDevicePrintJob() { }
        public MyXdMobileDevicePrintJob(string credentialId, SmartConnectionType connectionType)
        {
            CredentialId = credentialId;
            ConnectionType = connectionType;
        }

        public Dictionary<PrintJobDocumentType, MobileDevicePrintJobConfiguration> PrintJobs
        {
            get { return _printJobs; }
            set { _printJobs = value; }
        }

        public Dictionary<PrintJobDocumentType, MobileDevicePrintJobConfiguration> PrintJobsClone()
        {
            Dictionary<PrintJobDocumentType, MobileDevicePrintJobConfiguration> printJobs = new Dictionary<PrintJobDocumentType, MobileDevicePrintJobConfiguration>();

            if (_printJobs != null)
            {
                foreach (var item in _printJobs.Values)
                {
                    // The new key is each item's PrintDocType, not the key it was stored under, so
                    // two items with the same PrintDocType make Add throw ArgumentException. A
                    // null map gives an empty result.
                    printJobs.Add(item.PrintDocType, item.Clone());
                }
            }

            return printJobs;
        }

        public Dictionary<PrintJobDocumentType, MobileDevicePrintJobConfiguration> GetPrintJobs()
        {
            // Returns the live map, creating it on first use, so a caller's changes go straight
            // into this object.
            if (_printJobs == null)
            {
                _printJobs = new Dictionary<PrintJobDocumentType, MobileDevicePrintJobConfiguration>();
            }

            return _printJobs;
        }

        public void SetPrintJobs(Dictionary<PrintJobDocumentType, MobileDevicePrintJobConfiguration> printJobs)
        {
            // Passing null when no map is held does nothing. Passing null when a map is held
            // empties that map but keeps it non-null.
            if (printJobs == null && _printJobs == null)
                return;

            ClonePrintJobs(printJobs, ref _printJobs);
        }

        public MyXdMobileDevicePrintJob Clone()
        {
            // MemberwiseClone shares the map, so it is replaced with a deep copy and the clone's
            // entries are independent.
            MyXdMobileDevicePrintJob myObject = (MyXdMobileDevicePrintJob)this.MemberwiseClone();

            if (this._printJobs != null)
            {
                Dictionary<PrintJobDocumentType, MobileDevicePrintJobConfiguration> printJobs = null;

                this.ClonePrintJobs(this._printJobs, ref printJobs);

                myObject.PrintJobs = printJobs;
            }

            return myObject;
        }

        private void ClonePrintJobs(Dictionary<PrintJobDocumentType, MobileDevicePrintJobConfiguration> printJobsSource, ref Dictionary<PrintJobDocumentType, MobileDevicePrintJobConfiguration> printJobsTarget)
        {
            // When source and target are the same map, the source is copied first; otherwise the
            // Clear below would empty it before the loop reads it.
            if (printJobsSource != null && ReferenceEquals(printJobsSource, printJobsTarget))
            {
                printJobsSource = new Dictionary<PrintJobDocumentType, MobileDevicePrintJobConfiguration>(printJobsSource);
            }

            if (printJobsTarget == null)
            {
                printJobsTarget = new Dictionary<PrintJobDocumentType, MobileDevicePrintJobConfiguration>();
            }
            else
            {
                // An existing target is cleared and refilled in place, so code holding a reference
                // to it sees the new entries.
                printJobsTarget.Clear();
            }

            if (printJobsSource == null)
            {
                return;
            }

            foreach (var item in printJobsSource.Values)
            {
                printJobsTarget.Add(item.PrintDocType, item.Clone());
            }
        }

        public void SetTokenAndDeviceInfoForAllPrintJobs(string token, DeviceAuthentication device)
        {
            if (this._printJobs == null)
                return;

            foreach (var item in _printJobs.Values)
            {
                // Every entry gets a new DeviceData with the same token and CredentialId. A null
                // device gives an empty device id.
                item.DeviceData = new MobileDevicePrintJobDeviceData(token, this.CredentialId, device != null ? device.DeviceId : string.Empty);
            }
        }

        public bool HasDataForDevice(DeviceAuthentication device)
        {
            // Returns true as soon as an entry's DeviceData has the same DeviceId. It returns
            // false for a null device, no map or an empty map.
            if (device == null || this._printJobs == null || this._printJobs.Count == 0)
                return false;

            foreach (var item in _printJobs.Values)
            {
                if (item.DeviceData != null && item.DeviceData.DeviceId == device.DeviceId)
                {
                    return true;
                }
            }

            return false;
        }
    }
}

/*
 * Holds pending mobile print jobs in memory, keyed by an increasing job number and tagged with a
 * string built from the document type and sale zone area object id. Producers enqueue through
 * AddBillingJob or AddSubTotalJob. A consumer looks a job up by type and area through Get,
 * receives its number through the out parameter and later passes it to Remove. A lookup removes
 * nothing, so a job stays until Remove is called. Reads and writes of the dictionary take a lock
 * on it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RalnoRa.Entities.DeviceAuth;

namespace RalnoRa.PosDevices.MobilePrinter
{
    public static class OSPrinterMobileJobsQueue
    {
        /// <summary>
        /// Incremented atomically, so the first job gets 1 and no two jobs share a number; zero
        /// never names a real job.
        /// </summary>
        private static int _jobIdCounter;
        private static readonly Dictionary<int, Job> _queue = new Dictionary<int, Job>();

        private sealed class Job
        {
            public int JobId { get; }

            public string Id { get; }

            public MobileDevicePrintJobConfiguration JobConfiguration { get; }

            public Job(int jobId, string id, MobileDevicePrintJobConfiguration jobConfiguration)
            {
                JobId = jobId;
                Id = id;
                JobConfiguration = jobConfiguration;
            }
        }

        private static int Add(string id, MobileDevicePrintJobConfiguration jobConfiguration)
        {
            var jobId = Interlocked.Increment(ref _jobIdCounter);
            lock (_queue)
            {
                _queue.Add(jobId, new Job(jobId, id, jobConfiguration));
            }
            return jobId;
        }

        public static int AddBillingJob(int saleZoneAreaObjectId, MobileDevicePrintJobConfiguration jobConfiguration)
        {
            // The tag has the form "type@@area", so AddBillingJob(12, cfg) stores the job under
            // "Invoice@@12". A second job for the same area gets a new number and coexists with
            // the first.
            return Add($"{PrintJobDocumentType.Invoice}@@{saleZoneAreaObjectId}", jobConfiguration);
        }

        public static int AddSubTotalJob(int saleZoneAreaObjectId, MobileDevicePrintJobConfiguration jobConfiguration)
        {
            return Add($"{PrintJobDocumentType.SubTotal}@@{saleZoneAreaObjectId}", jobConfiguration);
        }

        private static Job Get(string id)
        {
            lock (_queue)
            {
                // Find takes no lock of its own, so it is called only from inside this one.
                return Find(id);
            }
        }
        
        public static MobileDevicePrintJobConfiguration Get(PrintJobDocumentType jobDocumentType, int saleZoneAreaObjectId, out int jobId)
        {
            // Zero signals that no job was found, and Remove rejects it.
            jobId = 0;
            var job = Get($"{jobDocumentType}@@{saleZoneAreaObjectId}");
            if (job == null)
            {
                return null;
            }
            jobId = job.JobId;
            return job.JobConfiguration;
        }
        
        public static MobileDevicePrintJobConfiguration GetBillingJob(int saleZoneAreaObjectId)
        {
            return Get(PrintJobDocumentType.Invoice, saleZoneAreaObjectId, out int _);
        }

        public static MobileDevicePrintJobConfiguration GetSubTotalJob(int saleZoneAreaObjectId)
        {
            return Get(PrintJobDocumentType.SubTotal, saleZoneAreaObjectId, out int _);
        }

        private static Job Find(string id)
        {
            // Scans every entry linearly. With no match, the default KeyValuePair has a null
            // Value, so null is returned. When several jobs share a tag, whichever one the
            // enumeration yields first is returned.
            return _queue.FirstOrDefault(job => job.Value.Id == id).Value;
        }

        public static bool Remove(int jobId)
        {
            // Rejects the zero that Get reports for a miss, and any negative value, without taking
            // the lock.
            if (jobId <= 0)
            {
                return false;
            }
            lock(_queue)
            {
                return _queue.Remove(jobId);
            }
        }
    }

}

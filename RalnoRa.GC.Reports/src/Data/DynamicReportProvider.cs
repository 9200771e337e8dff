/*
 * A thin non-generic front over the generic provider, fixed to DynamicReportBase, so that callers
 * can read, list, save and delete report rows without naming a type argument. It adds no logic of
 * its own.
 */
using System.Collections.Generic;
using RalnoRa.Entities;

namespace RalnoRa.GC.Reports.Data
{
    /// <summary>
    /// Data Provider for dynamic reports
    /// </summary>
    public class DynamicReportProvider
    {
        /// <summary>
        /// Every method forwards to this single instance, which the default constructor binds to
        /// whatever database is current when this object is created.
        /// </summary>
        private DynamicReportProvider<DynamicReportBase> provider;

        /// <summary>
        /// The default Constructor
        /// </summary>
        public DynamicReportProvider()
        {
            provider = new DynamicReportProvider<DynamicReportBase>();
        }

        public DynamicReportBase Get(string guid)
        {
            return provider.Get(guid);
        }

        public List<DynamicReportBase> GetAll(int reportType)
        {
            return provider.GetAll(reportType);
        }

        public List<DynamicReportBase> GetAll(int reportType, int userId, int groupId)
        {
            return provider.GetAll(reportType, userId, groupId);
        }

        public List<string> GetAllGuids(int reportType, int userId, int groupId)
        {
            return provider.GetAllGuids(reportType, userId, groupId);
        }

        public bool Delete(DynamicReportBase Entity)
        {
            return this.provider.Delete(Entity);
        }

        public bool Save(DynamicReportBase Entity, bool isNew)
        {
            return this.provider.Save(Entity, isNew);
        }

        public void Fill(DynamicReportBase Entity)
        {
            this.provider.Fill(Entity);
        }
    }
}

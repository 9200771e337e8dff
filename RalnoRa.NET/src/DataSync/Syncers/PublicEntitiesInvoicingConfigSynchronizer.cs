using System.Collections;
using RalnoRa.Data;
using RalnoRa.Entities;

namespace RalnoRa.DataSync.Syncers
{
    /// <summary>
    /// The public entities invoicing settings changed on another terminal; the list is the stored
    /// config.
    /// </summary>
    public class PublicEntitiesInvoicingConfigSynchronizer : StoredEntitySynchronizer<PublicEntitiesInvoicingConfig>
    {
        public override IEnumerable GetList()
        {
            var config = new PublicEntitiesInvoicingConfig();
            new ConfigProvider().Get(config);
            return new[] { config };
        }
    }
}

using System.Collections.Generic;
using RalnoRa.Entities.SMS;

namespace RalnoRa.Business.SMS
{
    /// <summary>
    /// Reply to the request for payment references: one MBRef for each credit package on offer.
    /// </summary>
    public class SmsGetMBRefsResponse : SmsGatewayResponse
    {
        /// <summary>
        /// Null until set.
        /// </summary>
        public List<MBRef> MBRefs { get; set; }
    }
}

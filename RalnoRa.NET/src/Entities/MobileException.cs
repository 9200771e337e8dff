using System;

namespace RalnoRa.Entities
{
    /// <summary>
    /// A failure reported back to a handheld: Code goes out as ERRORID, Description and
    /// ActionGuid (the action it concerns) only when set.
    /// </summary>
    public class MobileException : Exception
    {
        public int Code { get; set; }
        public string Description { get; set; }
        public string ActionGuid { get; set; }

        public MobileException(int code, string description = null, string actionGuid = null)
            : base(description)
        {
            Code = code;
            Description = description;
            ActionGuid = actionGuid;
        }

        public MobileException(RalnoRa.License.MobileServices code, string description = null, string actionGuid = null)
            : this((int)code, description, actionGuid)
        {
        }
    }
}

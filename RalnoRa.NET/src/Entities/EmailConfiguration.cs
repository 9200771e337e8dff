using System;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Who may use an e-mail account; the numbers are those of PermissionTypes that
    /// EmailConfigurationProvider filters on (0 everybody, 1 its own user, 2 the groups in
    /// UserGroupIds).
    /// </summary>
    public enum EmailPermissionType
    {
        Public = 0,
        CurrentUser = 1,
        UserGroups = 2
    }

    /// <summary>
    /// An e-mail account (a row of EmailConfiguration) and the message it sends by default.
    /// UserGroupIds lists group ids as "[1,5,7]".
    /// </summary>
    public class EmailConfiguration
    {
        public Guid Id { get; set; }
        public int TerminalId { get; set; }
        public int FunctionId { get; set; }
        public int UserId { get; set; }
        public EmailPermissionType PermissionType { get; set; }
        public string UserGroupIds { get; set; }
        public EmailClientType ClientType { get; set; }
        public string SmtpServer { get; set; }
        public int SmtpPort { get; set; }
        public string SenderEmail { get; set; }
        public string SenderName { get; set; }
        public string SmtpUser { get; set; }
        public string SmtpPassword { get; set; }
        public string ReceiverEmail1 { get; set; }
        public string ReceiverEmail2 { get; set; }
        public string ReceiverEmail3 { get; set; }
        public string ReceiverEmail4 { get; set; }
        public string Obs1 { get; set; }
        public string Obs2 { get; set; }
        public string EmailSubject { get; set; }
        public string EmailBody { get; set; }
        public DateTime SyncStamp { get; set; }

        /// <summary>
        /// A copy to change without touching the cached account.
        /// </summary>
        public EmailConfiguration Clone()
        {
            return (EmailConfiguration)MemberwiseClone();
        }
    }
}

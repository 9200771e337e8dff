namespace RalnoRa.Utils
{
    /// <summary>
    /// A ready-made e-mail for IMailingEngine.Send: recipients, subject, body and attachments
    /// (file paths).
    /// </summary>
    public class MessageEntity
    {
        public string[] Recipients { get; set; }

        public string[] CcRecipients { get; set; }

        public string[] BccRecipients { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public bool IsHtml { get; set; }

        public string[] FileAttachments { get; set; }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    /// <summary>
    /// What the scheduled SAF-T task can do with the files it exports: send them by e-mail
    /// through the first public e-mail account of the program's own client, or submit them to the
    /// tax authority. The program has no submission service, so a submission is never enabled and
    /// always reports that nothing was submitted.
    /// </summary>
    public class SendSaftHelper
    {
        /// <summary>
        /// False: nothing in the program submits the file to the tax authority.
        /// </summary>
        public bool IsSubmissionEnabled
        {
            get { return false; }
        }

        /// <summary>
        /// True when a public e-mail account of the program's own client is configured.
        /// </summary>
        public bool IsSendEmailEnabled
        {
            get { return GetEmailConfiguration() != null; }
        }

        /// <summary>
        /// Reports that the file of the month was not submitted, with the reason.
        /// </summary>
        public FunctionResponse SubmitSaft(string year, string month, string path)
        {
            var response = new FunctionResponse(false);
            response.AppendError(string.Format("SAF-T {0}/{1} ({2}) was not submitted: no submission service is available.", month, year, path));
            return response;
        }

        /// <summary>
        /// Sends the files as attachments of one message to the receivers of the account, with its
        /// subject and body. False when there is no account, no receiver or the send fails (logged).
        /// </summary>
        public bool SendEmail(List<string> files)
        {
            var configuration = GetEmailConfiguration();
            if (configuration == null)
                return false;

            var receivers = new[] { configuration.ReceiverEmail1, configuration.ReceiverEmail2, configuration.ReceiverEmail3, configuration.ReceiverEmail4 }
                .Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
            if (receivers.Count == 0 || string.IsNullOrWhiteSpace(configuration.SenderEmail))
                return false;

            try
            {
                using (var message = new MailMessage())
                using (var smtp = new SmtpClient(configuration.SmtpServer, configuration.SmtpPort))
                {
                    message.From = string.IsNullOrEmpty(configuration.SenderName)
                        ? new MailAddress(configuration.SenderEmail)
                        : new MailAddress(configuration.SenderEmail, configuration.SenderName);
                    foreach (var receiver in receivers)
                        message.To.Add(receiver);
                    message.SubjectEncoding = System.Text.Encoding.UTF8;
                    message.Subject = string.IsNullOrEmpty(configuration.EmailSubject) ? "SAF-T" : configuration.EmailSubject;
                    message.Body = configuration.EmailBody ?? string.Empty;
                    foreach (var file in (files ?? new List<string>()).Where(File.Exists))
                        message.Attachments.Add(new Attachment(file));

                    if (!string.IsNullOrEmpty(configuration.SmtpUser))
                        smtp.Credentials = new NetworkCredential(configuration.SmtpUser, configuration.SmtpPassword);
                    smtp.Send(message);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        private static EmailConfiguration GetEmailConfiguration()
        {
            return GlobalVars.GlobalDictionaryEmailConfiguration?.Values
                .FirstOrDefault(x => x.PermissionType == EmailPermissionType.Public && x.ClientType == EmailClientType.XD);
        }
    }
}

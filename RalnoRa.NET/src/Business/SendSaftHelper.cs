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
    /// tax authority through AutoSendSaft (the tax authority's sendSaft.jar) with the company's tax
    /// authority user and password (XConfig UsernameAT, PasswordAT).
    /// </summary>
    public class SendSaftHelper
    {
        /// <summary>
        /// True when the company's tax authority user and password are set.
        /// </summary>
        public bool IsSubmissionEnabled
        {
            get { return !string.IsNullOrWhiteSpace(GlobalVars.GlobalXConfigBE?.UsernameAT) && !string.IsNullOrEmpty(GlobalVars.GlobalXConfigBE.PasswordAT); }
        }

        /// <summary>
        /// True when a public e-mail account of the program's own client is configured.
        /// </summary>
        public bool IsSendEmailEnabled
        {
            get { return GetEmailConfiguration() != null; }
        }

        /// <summary>
        /// Submits the file of the month through AutoSendSaft: a success when the tax authority
        /// answers 200, else its error messages.
        /// </summary>
        public FunctionResponse SubmitSaft(string year, string month, string path)
        {
            var response = new FunctionResponse(false);
            if (!IsSubmissionEnabled)
            {
                response.AppendError(string.Format("SAF-T {0}/{1} ({2}) was not submitted: no tax authority user is set.", month, year, path));
                return response;
            }

            string user = GlobalVars.GlobalXConfigBE.UsernameAT.Trim();
            EventHandler<AutoSaftResponseArgs> answered = (sender, args) =>
            {
                response.Success = args.ResponseCode == 200;
                if (!response.Success)
                    response.AppendError(args.MessageList ?? new List<string>());
            };
            AutoSendSaft.SaftResponse += answered;
            try
            {
                new AutoSendSaft(user, SimpleCrypt.Decrypt(GlobalVars.GlobalXConfigBE.PasswordAT, user)).SendSaft(year, month, path);
            }
            finally
            {
                AutoSendSaft.SaftResponse -= answered;
            }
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

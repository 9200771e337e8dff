/*
 * Sends a SAF-T document through AutoSendSaft and collects what it reports through the static
 * SaftResponse event. The test sets SENDSAFT_ACCOUNTS to "user:password" for the sender and clears
 * it in finally. The first test calls Send twice, once with the right password and once with a
 * wrong one. The second reaches SendSaftTask's private fields and SubmitSaft method by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using RalnoRa.Business;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// Sending a SAF-T file to the tax authority through AutoSendSaft, which runs `java -jar sendSaft.jar`
    /// from the working folder: here the stand-in stubs/SaftSender, copied next to the tests, with the account
    /// the test sets (SENDSAFT_ACCOUNTS).
    /// </summary>
    [Collection("IniFile")]
    public class BusinessSaftSendTests
    {
        /// <summary>
        /// Must match the "user:password" pair the tests put in SENDSAFT_ACCOUNTS.
        /// </summary>
        private const string User = "123456789/1", Password = "senha-AT";

        /// <summary>
        /// Holds three invoices, two of them in January. For period 2026-01 that gives 2 documents,
        /// a net total of 10.00 + 20.00 = 30.00 and a gross total of 12.30 + 24.60 = 36.90. The
        /// February invoice is left out.
        /// </summary>
        private const string Saft = @"<AuditFile xmlns=""urn:OECD:StandardAuditFile-Tax:PT_1.04_01""><Header><TaxRegistrationNumber>123456789</TaxRegistrationNumber>
<StartDate>2026-01-01</StartDate><EndDate>2026-02-28</EndDate></Header><SourceDocuments><SalesInvoices><NumberOfEntries>3</NumberOfEntries>
<Invoice><InvoiceDate>2026-01-05</InvoiceDate><DocumentTotals><NetTotal>10.00</NetTotal><GrossTotal>12.30</GrossTotal></DocumentTotals></Invoice>
<Invoice><InvoiceDate>2026-01-20</InvoiceDate><DocumentTotals><NetTotal>20.00</NetTotal><GrossTotal>24.60</GrossTotal></DocumentTotals></Invoice>
<Invoice><InvoiceDate>2026-02-02</InvoiceDate><DocumentTotals><NetTotal>5.00</NetTotal><GrossTotal>6.15</GrossTotal></DocumentTotals></Invoice>
</SalesInvoices></SourceDocuments></AuditFile>";

        /// <summary>
        /// Sends January 2026 of the file as User with the given password and returns the single
        /// response raised.
        /// </summary>
        private static AutoSaftResponseArgs Send(string password, string file)
        {
            var answers = new List<AutoSaftResponseArgs>();
            EventHandler<AutoSaftResponseArgs> answered = (sender, args) => answers.Add(args);
            // The event is static, so the handler is removed in finally. Otherwise later sends
            // would keep adding to this call's list.
            AutoSendSaft.SaftResponse += answered;
            try
            {
                new AutoSendSaft(User, password).SendSaft("2026", "1", file);
            }
            finally
            {
                AutoSendSaft.SaftResponse -= answered;
            }
            // Single throws unless exactly one response was raised.
            return answers.Single();
        }

        [Fact]
        public void TheMonthOfAFileIsSentWithItsTotalsAndAWrongPasswordIsRefused()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, Saft);
            Environment.SetEnvironmentVariable("SENDSAFT_ACCOUNTS", User + ":" + Password);
            try
            {
                var sent = Send(Password, file);
                Assert.Equal(200, sent.ResponseCode);
                Assert.Equal(new[] { "nif: 123456789", "periodo: 2026-01", "documentos: 2", "totalLiquido: 30.00", "totalBruto: 36.90" }, sent.MessageList);

                var refused = Send("wrong", file);
                // A wrong password comes back as code -2 with one message carrying that code.
                Assert.Equal(-2, refused.ResponseCode);
                Assert.Equal("-2:Autenticação inválida: utilizador ou senha errados", refused.MessageList.Single());
            }
            finally
            {
                Environment.SetEnvironmentVariable("SENDSAFT_ACCOUNTS", null);
                File.Delete(file);
            }
        }

        [Fact]
        public void TheScheduledTaskSubmitsEachProductsFile()
        {
            var files = new List<string> { Path.GetTempFileName(), Path.GetTempFileName() };
            files.ForEach(f => File.WriteAllText(f, Saft));
            var config = GlobalVars.GlobalXConfigBE;
            // The task reads the tax authority login from GlobalVars.GlobalXConfigBE. The password
            // is stored as SimpleCrypt.Encrypt(Password, User).
            GlobalVars.GlobalXConfigBE = new XConfigBE { UsernameAT = User, PasswordAT = SimpleCrypt.Encrypt(Password, User) };
            Environment.SetEnvironmentVariable("SENDSAFT_ACCOUNTS", User + ":" + Password);
            var answers = new List<AutoSaftResponseArgs>();
            EventHandler<AutoSaftResponseArgs> answered = (sender, args) => answers.Add(args);
            AutoSendSaft.SaftResponse += answered;
            try
            {
                // the Portuguese run (country 351, which no licence here gives) has exported two products' files, the second last
                var task = new SendSaftTask(new SendSaftSettings { IsSubmissionEnabled = true }) { StartTime = new DateTime(2026, 1, 31) };
                const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
                // Sets both files as exported and the second as the current file, then calls
                // SubmitSaft directly. Two 200 answers mean each file was submitted once.
                typeof(SendSaftTask).GetField("_allXmlFiles", Private).SetValue(task, files);
                typeof(SendSaftTask).GetField("_saftFullPath", Private).SetValue(task, files[1]);
                Assert.True((bool)typeof(SendSaftTask).GetMethod("SubmitSaft", Private).Invoke(task, null));
                Assert.Equal(new[] { 200, 200 }, answers.Select(a => a.ResponseCode));
            }
            finally
            {
                AutoSendSaft.SaftResponse -= answered;
                Environment.SetEnvironmentVariable("SENDSAFT_ACCOUNTS", null);
                GlobalVars.GlobalXConfigBE = config;
                files.ForEach(File.Delete);
            }
        }
    }
}

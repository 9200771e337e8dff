using System.Collections.Generic;
using System.Linq;
using RalnoRa.Business.SMS;
using RalnoRa.Entities.SMS;
using RalnoRa.Utils;
using Stubs.SmsGateway;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// SmsManager against the SMS gateway stand-in on the port the App.config's SmsGatewayUrl names, for the
    /// account of this licence (number and VAT as XDLicence reads them).
    /// </summary>
    [Collection("IniFile")]
    public class BusinessSmsTests
    {
        private static SmsGateway Gateway(string vat)
        {
            var gateway = new SmsGateway(47347);
            gateway.AddAccount(XDLicence.Number, vat, 10);
            gateway.AddPackage(100, 0.05m);
            gateway.AddPackage(1000, 0.04m);
            gateway.Start();
            return gateway;
        }

        [Fact]
        public void SendingSpendsTheAccountsCreditsAndEachPackageGetsAnMBReference()
        {
            using (Gateway(XDLicence.ClientVat))
            {
                var sms = new SmsManager();
                Assert.True(sms.CheckAccount());

                var sent = sms.SendSms(new XDSms { PhoneNumbers = new List<string> { "912000001", "", "912000002" }, MessageText = new string('a', 170) });
                Assert.Equal(0, sent.ErrorCode);
                Assert.Equal(new[] { "912000001", "912000002" }, sent.SMSIDs.Select(s => s.SMSReceiverNumber));

                // two numbers, two parts of 160 characters each
                Assert.Equal("6", sms.GetCredits().AvailableCreditsInfo.Single().AvailableCredits);

                var refs = sms.GetMBRefs();
                Assert.Equal(0, refs.ErrorCode);
                Assert.Equal(new[] { 100, 1000 }, refs.MBRefs.Select(r => r.Volume));
                Assert.Equal(new[] { "5.00", "40.00" }, refs.MBRefs.Select(r => r.RefMB.Valor));
                Assert.All(refs.MBRefs, r => Assert.Equal(9, r.RefMB.Referencia.Length));

                // a number in international form keeps its '+', and a text with a space leaves the settings as they are
                sent = sms.SendSms(new XDSms { PhoneNumbers = new List<string> { "+351912000003" }, MessageText = "a b" });
                Assert.Equal("+351912000003", sent.SMSIDs.Single().SMSReceiverNumber);
                Assert.NotNull(System.Configuration.ConfigurationManager.AppSettings["SmsGatewayUrl"]);
            }
        }

        [Fact]
        public void WithoutTheAccountsKeyNothingIsSent()
        {
            using (Gateway("not-" + XDLicence.ClientVat))
            {
                var sms = new SmsManager();
                Assert.False(sms.CheckAccount());

                var sent = sms.SendSms(new XDSms { PhoneNumbers = new List<string> { "912000001" }, MessageText = "a" });
                Assert.Equal(14, sent.ErrorCode);
                Assert.Equal(14, sms.GetCredits().ErrorCode);
            }
        }
    }
}

/*
 * Drives the series communication and transport document clients against an ATService from
 * Stubs.ATService, which the test starts on port 47400 with fixed credentials, using the sales
 * database that DocsSalesDatabase provides. The first test saves two sales so the series has a
 * last issued number. It then registers that series' counter, checks that a second registration is
 * refused, and finishes the series. The second test sends one transport document, first with a
 * wrong password and then with the right one, where it is still refused over the issuer's tax
 * number. Each service is disposed at the end of its using block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Stubs.ATService;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// The tax authority's series and transport document services (SeriesCommunicationWebService,
    /// TransportationWebService) against the stand-in stubs/ATService on the port the App.config names.
    /// </summary>
    [Collection("IniFile")]
    public class ServiceATTests : DocsSalesDatabase, IDisposable
    {
        /// <summary>
        /// User serves both as the login and as the second argument to SimpleCrypt.Encrypt when the
        /// stored password is built.
        /// </summary>
        private const string User = "123456789/1", Password = "senha-AT";

        // the dropped database's pooled connections are closed, so the suite stays under the server's connection limit
        void IDisposable.Dispose()
        {
            Dispose();
            MySqlConnector.MySqlConnection.ClearAllPools();
        }

        private static ATService Service()
        {
            // Start must run before any client call, and clients reach this service only if they
            // are configured for port 47400.
            var service = new ATService(User, Password, 47400);
            service.Start();
            return service;
        }

        [Fact]
        public void ACounterIsRegisteredOnceWithItsValidationCodeAndItsSeriesFinishesAtTheLastNumberIssued()
        {
            // Two sales are saved, so the counter read below holds the second sale's number and
            // the series has issued more than one number.
            Assert.True(NewSale(1).Save());
            var sale = NewSale(1);
            Assert.True(sale.Save());
            var doc = sale.CurrentDocument;
            // Turns series communication on, with the user and the encrypted password that the
            // service checks.
            new ConfigProvider(_db).Save(new SeriesCommunicationConfig { Active = true, Username = User, Password = SimpleCrypt.Encrypt(Password, User) });

            using (Service())
            {
                var service = new SeriesCommunicationWebService();
                // Single throws unless exactly one counter matches the sale's type and series.
                var counter = new DocumentCounterProvider(_db).GetAll(true).Single(c => c.DocumentId == doc.Type && c.SerieId == doc.Series);
                var registered = service.RegisterCounter(counter);
                Assert.True(registered.Success, string.Join("; ", registered.ErrorList));
                var stored = new DocumentCounterProvider(_db).Get(counter.Id);
                // Registration writes back to the counter row: its number stays at the last
                // sale's, its state becomes Active, and it gains an 8-character validation code.
                Assert.Equal(doc.Number, stored.Counter);
                Assert.Equal(SeriesCommunicationState.Active, stored.ATSeriesState);
                Assert.Equal(8, stored.DocumentSeriesId.Length);

                // a series already active is refused and keeps its code
                var again = service.RegisterCounter(counter);
                Assert.False(again.Success);
                Assert.Contains("já se encontra registada", again.ErrorList.Single());
                Assert.Equal(stored.DocumentSeriesId, new DocumentCounterProvider(_db).Get(counter.Id).DocumentSeriesId);

                // finishing tells the last number issued, which the service checks against the first
                var finished = service.FinishSeriesOption(doc.Series);
                Assert.True(finished.Success, string.Join("; ", finished.ErrorList));
                Assert.Equal(SeriesCommunicationState.Finished, new DocumentCounterProvider(_db).Get(counter.Id).ATSeriesState);
                // Consulting by the stored code shows the service recorded doc.Number as the last
                // document issued.
                var consult = service.ConsultOperation(new ConsultSeriesRequest { CodValidacaoSerieField = stored.DocumentSeriesId });
                Assert.True(consult.IsValidResponse);
                Assert.Equal(doc.Number.ToString(), consult.InfoSerie.Single().SeqUltimoDocEmitido);
            }
        }

        [Fact]
        public void ATransportDocumentIsRefusedForAWrongPasswordAndForTheTaxNumberAProgramWithoutLicenceLacks()
        {
            var header = new DocumentHeaderBE
            {
                DocumentKeyId = "GT", InvoiceType = "GT", SerieId = 1, Number = 7, CreationDate = DateTime.Now, EntityDescription = "Cliente",
                EntityVat = "500000000", LoadPlaceDescription = "Rua A;Porto;4000-001;PT", UnloadPlaceDescription = "Rua B;Braga;4700-001;PT",
                LoadPlaceDate = DateTime.Now.AddHours(1), UnloadPlaceDate = DateTime.Now.AddHours(3)
            };
            var lines = new List<DocumentBodyBE> { new DocumentBodyBE { ItemDescription = "Bolo", Quantity = 2, UnitOfMeasure = "UN", TotalIncome = 24.6m } };

            using (Service())
            {
                // The transport service reads its credentials from GlobalVars.GlobalXConfigBE
                // rather than ConfigProvider; this first attempt stores a password encrypted from
                // the wrong text.
                GlobalVars.GlobalXConfigBE.UsernameAT = User;
                GlobalVars.GlobalXConfigBE.PasswordAT = SimpleCrypt.Encrypt("outra", User);
                var refused = new TransportationWebService(header, lines).ValidaEnvio();
                // ValidaEnvio returns a string array: index 0 is the outcome, and for a failed
                // login index 2 holds the message.
                Assert.Equal("FAIL", refused[0]);
                Assert.Contains("Autenticação sem sucesso", refused[2]);

                GlobalVars.GlobalXConfigBE.PasswordAT = SimpleCrypt.Encrypt(Password, User);
                var result = new TransportationWebService(header, lines).ValidaEnvio();
                // With the right password the login passes, and the refusal becomes five fields
                // with code 3 and the issuer tax-number message.
                Assert.Equal(new[] { "FAIL", "3", "O NIF do emitente não corresponde ao do utilizador.", "", "" }, result);
            }
        }
    }
}

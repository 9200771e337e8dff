/*
 * Checks DocumentsRelationsProvider on a per-test database built from MySqlInitFirstVersion5's
 * commands and dropped afterwards. One relation is saved, found by its own document's number,
 * series and type, and then deleted.
 */
using System;
using RalnoRa.Data;
using RalnoRa.Entities;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// DocumentsRelationsProvider against the private MariaDB, on the table MySqlInitFirstVersion5
    /// creates.
    /// </summary>
    public class ProvidersDocumentLinksTests : IDisposable
    {
        private readonly DbUniversal _db;
        private readonly string _name;

        public ProvidersDocumentLinksTests()
        {
            int port = int.Parse(Environment.GetEnvironmentVariable("RALNORA_DB_PORT") ?? "3306");
            _name = "t_links_" + Guid.NewGuid().ToString("N").Substring(0, 10);
            _db = new DbUniversal(1, "root", "", _name, "127.0.0.1", port, "", "");
            _db.Open();
            _db.ExecuteCommand("create database `" + _name + "`;");
            _db.ExecuteCommand("use `" + _name + "`;");
            _db.ExecuteCommand(new MySqlInitFirstVersion5((MySqlDA)_db.Connection()).GetExecuteCommands());
        }

        public void Dispose()
        {
            _db.ExecuteCommand("drop database `" + _name + "`;");
            _db.Close();
        }

        [Fact]
        public void RelationIsFoundForItsDocumentOnlyAndDeleted()
        {
            var provider = new DocumentsRelationsProvider(_db);
            var relation = new DocumentsRelationsBE { DocumentTypeId = 1, SerieId = 2, Number = 10, RelatedDocumentTypeId = 5, RelatedSerieId = 2, RelatedNumber = 3 };
            provider.Save(relation);

            // The arguments are number 10, series 2 and type 1, which is the relation's own
            // document rather than the related one.
            var found = provider.GetAllForDocument(10, 2, 1);
            Assert.Single(found);
            Assert.Equal(3, found[0].RelatedNumber);
            // Type 5 is only the related document's type, so this lookup finds nothing.
            Assert.Empty(provider.GetAllForDocument(10, 2, 5));

            provider.Delete(found[0]);
            // After the delete, the same lookup that found the relation comes back empty.
            Assert.Empty(provider.GetAllForDocument(10, 2, 1));
        }
    }
}

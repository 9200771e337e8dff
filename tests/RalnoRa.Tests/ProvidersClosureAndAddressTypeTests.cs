/*
 * Tests the closing-declaration and address-type providers on a database built only from
 * MySqlInitFirstVersion8's main commands. The database is created for each test in the constructor
 * and dropped in Dispose. The declaration test inserts one row and checks it directly with SQL;
 * the address-type test takes the next free id, saves under it, and looks records up by a string
 * key.
 */
using System;
using RalnoRa.Data;
using RalnoRa.Entities;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// CashierAccountSessionDeclarationProvider and AddressTypeProvider against the private
    /// MariaDB, on the tables MySqlInitFirstVersion8 creates.
    /// </summary>
    public class ProvidersClosureAndAddressTypeTests : IDisposable
    {
        private readonly DbUniversal _db;
        private readonly string _name;

        public ProvidersClosureAndAddressTypeTests()
        {
            int port = int.Parse(Environment.GetEnvironmentVariable("RALNORA_DB_PORT") ?? "3306");
            _name = "t_decl_" + Guid.NewGuid().ToString("N").Substring(0, 10);
            _db = new DbUniversal(1, "root", "", _name, "127.0.0.1", port, "", "");
            _db.Open();
            _db.ExecuteCommand("create database `" + _name + "`;");
            _db.ExecuteCommand("use `" + _name + "`;");
            // Only the main commands run here, with no column additions or closing commands.
            _db.ExecuteCommand(new MySqlInitFirstVersion8((MySqlDA)_db.Connection()).GetExecuteCommands());
        }

        public void Dispose()
        {
            _db.ExecuteCommand("drop database `" + _name + "`;");
            _db.Close();
        }

        [Fact]
        public void ClosureDeclarationIsStoredForItsSession()
        {
            var session = Guid.NewGuid();
            var declaration = new CashierAccountSessionDeclaration { CashierAccountSessionGuid = session, PaymentGroupId = 1, CurrencyId = 2, Description = "Cards", Amount = 12.5m };
            new CashierAccountSessionDeclarationProvider(_db).Insert(declaration);

            // Insert assigns the new row's Id to the object, which the select below uses.
            Assert.True(declaration.Id > 0);
            var row = _db.GetDataRow("select * from CashierAccountSessionDeclarations where Id = " + declaration.Id);
            Assert.Equal(session.ToString(), row["CashierAccountSessionGuid"].ToString());
            Assert.Equal(12.5m, Convert.ToDecimal(row["Amount"]));
            // PaymentTypeId was never set on the declaration, yet the stored row reads back as 0.
            Assert.Equal(0, Convert.ToInt32(row["PaymentTypeId"]));
        }

        [Fact]
        public void AddressTypeIsSavedUnderTheNextFreeIdAndFoundByKey()
        {
            var provider = new AddressTypeProvider(_db);
            var type = new AddressType { Id = provider.GetNextFreeAddressTypeId(), Description = "Warehouse" };
            // On an empty table the first free id is 1.
            Assert.Equal(1, type.Id);
            Assert.True(provider.Save(type, true));

            Assert.Equal("Warehouse", provider.Get("1").Description);
            // After 1 is saved the next free id is 2; Get takes the key as text and returns null
            // both for a missing id and for text that is not a number.
            Assert.Equal(2, provider.GetNextFreeAddressTypeId());
            Assert.Null(provider.Get("2"));
            Assert.Null(provider.Get("not a number"));
        }
    }
}

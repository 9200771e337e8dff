using System;
using System.IO;
using RalnoRa.Data;
using RalnoRa.Utils;
using Xunit;

// Mono crashes now and then when test collections load assemblies on several threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalnoRa.Tests
{
    /// <summary>
    /// A database of its own for a test class, made by booting the start on it (`status`): the schema comes from the
    /// program's own InitializeDatabase, and it stays the current database. Dropped at the end.
    /// </summary>
    public class StartedDatabase : IDisposable
    {
        public readonly string Name = "t_start_" + Guid.NewGuid().ToString("N").Substring(0, 10);

        public StartedDatabase()
        {
            string ini = Path.Combine(Path.GetTempPath(), Name + ".ini");
            File.WriteAllLines(ini, new[] {
                "DbType=1", "DbServer=127.0.0.1", "DbPort=" + (Environment.GetEnvironmentVariable("RALNORA_DB_PORT") ?? "3306"),
                "DbUser=root", "DbPassword=", "DbName=" + Name, "Terminal=1", "ConfigID=1"
            });
            string previous = Constant.IniFile;
            try
            {
                Constant.IniFile = ini;
                Assert.Equal(0, RalnoRa.Start.Program.Run(new[] { "status" }));
            }
            finally
            {
                Constant.IniFile = previous;
                File.Delete(ini);
            }
        }

        public void Dispose()
        {
            Db.CurrentDatabase.ExecuteCommand("drop database if exists `" + Name + "`;");
        }
    }

    /// <summary>
    /// The start (Start/Program.Run) against the private MariaDB, each test on a database of its own.
    /// The settings are global, so these tests share a collection with the other IniFile test.
    /// </summary>
    [Collection("IniFile")]
    public class DataBootTests
    {

        /// <summary>Runs the command given; several commands, one a line, are typed on standard input.</summary>
        internal static int Boot(string database, int terminal, string command, out string output)
        {
            string ini = Path.Combine(Path.GetTempPath(), database + ".ini");
            File.WriteAllLines(ini, new[] {
                "DbType=1", "DbServer=127.0.0.1", "DbPort=" + (Environment.GetEnvironmentVariable("RALNORA_DB_PORT") ?? "3306"),
                "DbUser=root", "DbPassword=", "DbName=" + database, "Terminal=" + terminal, "ConfigID=1"
            });
            string previous = Constant.IniFile;
            TextWriter oldOut = Console.Out, oldErr = Console.Error;
            TextReader oldIn = Console.In;
            StringWriter captured = new StringWriter();
            try
            {
                Constant.IniFile = ini;
                Console.SetOut(captured);
                Console.SetError(captured);
                Console.SetIn(new StringReader(command));
                return RalnoRa.Start.Program.Run(command.Contains("\n") ? new string[0] : new[] { command });
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
                Console.SetError(oldErr);
                Constant.IniFile = previous;
                output = captured.ToString();
                File.Delete(ini);
            }
        }

        private static string NewDatabaseName()
        {
            return "t_boot_" + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        private static void Drop(string database)
        {
            Db.CurrentDatabase.ExecuteCommand("drop database if exists `" + database + "`;");
        }

        [Fact]
        public void BootOnEmptyDatabaseCreatesTheSchemaThenASecondBootRunsNoStep()
        {
            string database = NewDatabaseName();
            string output;
            try
            {
                Assert.Equal(0, Boot(database, 1, "status", out output));
                Assert.True(Db.CurrentDatabase.TableExists("DocumentsHeaders"));
                Assert.Equal(1, Convert.ToInt32(Db.CurrentDatabase.ExecuteScalarCommand("select count(*) from entities where keyid='0';")));
                Assert.Contains("version 2.429", output);

                int structureSteps = 0;
                EventHandler<SetSplashCounterArgs> count = (s, e) => structureSteps++;
                Db.ResetSplashCounter += count;
                try
                {
                    // a mistyped date of the report command is reported, and the start goes on
                    Assert.Equal(0, Boot(database, 1, "report IssuedSalesReport InitialDate=2026-13-45", out output));
                }
                finally
                {
                    Db.ResetSplashCounter -= count;
                }
                Assert.Contains("Not a valid value for InitialDate (dates as yyyy-MM-dd): 2026-13-45", output);
                // the structure phase and the run-always steps each reset the counter; a current
                // database skips the structure phase
                Assert.True(structureSteps <= 2, output);
                // a value of another type's parameter (System.Type) and a number out of range are reported too
                Assert.Equal(0, Boot(database, 1, "report AppointmentsByEntitiesReport Type=Entity\nreport IssuedSalesReport DocumentTypeId=99999999999\nstatus\n", out output));
                Assert.Contains("Not a valid value for Type (dates as yyyy-MM-dd): Entity", output);
                Assert.Contains("Not a valid value for DocumentTypeId (dates as yyyy-MM-dd): 99999999999", output);
                Assert.Contains("Terminal: 1", output);
            }
            finally
            {
                Drop(database);
            }
        }

        [Fact]
        public void BootWithUnknownTerminalEndsWithTerminalException()
        {
            string database = NewDatabaseName();
            string output;
            try
            {
                Assert.Equal(1, Boot(database, 9, "status", out output));
                Assert.Contains("TerminalException", output);
                Assert.Contains("Terminal 9 is not configured", output);
            }
            finally
            {
                Drop(database);
            }
        }

        [Fact]
        public void DatabaseNewerThanTheProgramEndsWithMustUpdateVersion()
        {
            string database = NewDatabaseName();
            string output;
            try
            {
                Assert.Equal(0, Boot(database, 1, "status", out output));
                Db.CurrentDatabase.ExecuteCommand("update XConfig set Version = 2.430;");
                Assert.Equal(1, Boot(database, 1, "status", out output));
                Assert.Contains("MustUpdateVersionException", output);
            }
            finally
            {
                Drop(database);
            }
        }
    }
}

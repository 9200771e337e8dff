using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using RalnoRa.Business;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Scales;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using Stubs.CheckoutScale;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// Scale type 30 of WeighingScaleManager: the terminal's generic scales (GenericScalesOrderConfig in the Config table
    /// of the program's own schema step) read through the generic scales helper stand-in (stubs/GenericScales) over the
    /// pipe XDGenericScalesService. The helper runs as a copy of the Mono runtime named RalnoRa.GenericScales, the process
    /// name RalnoRa.NET looks for, and every test starts only once it listens (the pipe's ConnectAsync would wait forever).
    /// </summary>
    [Collection("IniFile")]
    public class DevicesScalesTests : IDisposable
    {
        private readonly string _name = "t_scales_" + Guid.NewGuid().ToString("N").Substring(0, 10);
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "t_scales_" + Guid.NewGuid().ToString("N"));
        private readonly DbUniversal _previous = Db.CurrentDatabase;
        private readonly DbUniversal _db;
        private readonly Guid _weighed = Guid.NewGuid(), _light = Guid.NewGuid();
        private readonly Process _helper;

        public DevicesScalesTests()
        {
            int port = int.Parse(Environment.GetEnvironmentVariable("RALNORA_DB_PORT") ?? "3306");
            _db = new DbUniversal(1, "root", "", _name, "127.0.0.1", port, "", "");
            _db.Open();
            _db.ExecuteCommand("create database `" + _name + "`;");
            _db.ExecuteCommand(new MySqlInitFirstVersion6((MySqlDA)_db.GetUnderlyingConnection()).GetExecuteCommands());
            Db.CurrentDatabase = _db;

            Directory.CreateDirectory(_dir);
            string runtime = Path.Combine(_dir, "RalnoRa.GenericScales");
            File.Copy("/proc/self/exe", runtime);
            _helper = Process.Start(new ProcessStartInfo(runtime, "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RalnoRa.GenericScales.exe") + "\" " + _weighed + "=01.2340 " + _light + "=1.234")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            Assert.Equal("listening", _helper.StandardOutput.ReadLine());
        }

        public void Dispose()
        {
            if (!_helper.HasExited)
            {
                Task.Run(() => new XDGenericScalesPipe().TurnOffServer()).Wait(10000);
            }
            if (!_helper.WaitForExit(10000))
            {
                _helper.Kill();
            }
            Directory.Delete(_dir, true);
            Db.CurrentDatabase = _previous;
            _db.ExecuteCommand("drop database `" + _name + "`;");
            _db.Close();
        }

        // The pipe waits for ever when the helper is gone, so a read that hangs fails the test instead of the run.
        private static string Within(Func<string> read)
        {
            var task = Task.Run(read);
            Assert.True(((IAsyncResult)task).AsyncWaitHandle.WaitOne(30000), "no answer over the pipe");
            return task.GetAwaiter().GetResult();
        }

        private void Configure(params Guid[] scales)
        {
            var config = new GenericScalesOrderConfig { Scales = new List<ScaleDriverConfig>() };
            foreach (Guid scale in scales)
            {
                config.Scales.Add(new ScaleDriverConfig { ScaleGuid = scale, IdDriver = "dibal", ScaleName = scale.ToString() });
            }
            Assert.True(new ConfigProvider(_db).Save(config));
        }

        [Fact]
        public void ReadsTheFirstScaleThatGivesAWeightAndTurnsTheHelperOff()
        {
            // the helper knows no scale by the first guid, so the weight comes from the second
            Configure(Guid.NewGuid(), _weighed);
            Assert.Equal("01.2340", Within(() => new WeighingScaleManager().ReadWeight(30, 1)));

            Within(() => { new XDGenericScalesPipe().TurnOffServer(); return ""; });
            Assert.True(_helper.WaitForExit(10000));
        }

        [Fact]
        public void AReadingShorterThanSevenCharactersIsRefused()
        {
            Configure(_light);
            var refused = Assert.Throws<Exception>(() => Within(() => new WeighingScaleManager().ReadWeight(30, 1)));
            Assert.Equal(Language.Translate(10651), refused.Message);
            Assert.Equal(Language.Translate(10650), refused.InnerException.Message);
        }
    }

    /// <summary>
    /// A checkout scale on the terminal's trade balance port (WeighingScaleManager, scale type 5: DibaG; 25: Filizola; 1: Asep30), the
    /// port being the pseudo-terminal of the checkout scale stand-in (stubs/CheckoutScale).
    /// </summary>
    [Collection("IniFile")]
    public class DevicesScalesCheckoutTests : IDisposable
    {
        private readonly TerminalBE _terminal = IniFile.TerminalConfiguration;
        private readonly CheckoutScale _scale = new CheckoutScale(1.25m);

        public DevicesScalesCheckoutTests()
        {
            CheckoutScale.UseAsSerialPort();
            IniFile.TerminalConfiguration = new TerminalBE { TradeBalancePort = _scale.PortName };
        }

        public void Dispose()
        {
            _scale.Dispose();
            IniFile.TerminalConfiguration = _terminal;
        }

        [Fact]
        public void ReadsTheWeightOnTheScale()
        {
            Assert.Equal("001.250", new WeighingScaleManager().ReadWeight(5, 3));
            _scale.Weight = 12.345m;
            Assert.Equal("012.345", new WeighingScaleManager().ReadWeight(5, 3));
        }

        [Fact]
        public void AFilizolaScaleGivesTheWeightLessTheTare()
        {
            using (var scale = new FilizolaScale(1.25m, 0.25m))
            {
                IniFile.TerminalConfiguration = new TerminalBE { TradeBalancePort = scale.PortName };
                Assert.Equal("0001000", new WeighingScaleManager().ReadWeight(25, 1));
            }
        }

        [Fact]
        public void AnAsep30ScaleIsGivenTheTimeToAnswer()
        {
            using (var scale = new Asep30Scale(1.25m))
            {
                IniFile.TerminalConfiguration = new TerminalBE { TradeBalancePort = scale.PortName };
                Assert.Equal("001.250\r", new WeighingScaleManager().ReadWeight(1, 3));
            }
        }
    }
}

using System;
using System.CodeDom.Compiler;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.CSharp;
using RalnoRa.Business;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Plugins;
using RalnoRa.Plugins.Manager;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>A plug-in the way a plug-in DLL exports one (this test assembly stands for the DLL).</summary>
    [Export(typeof(IDocumentExtensions))]
    public class SyncTestPlugin : IDocumentExtensions
    {
        public static Entity LastCustomer;
        public void OnCustomerChanged(ViewModelBase viewModel, Entity newEntity) { LastCustomer = newEntity; }
        public void OnSelectedDetailChanged(SalesDocumentDetail detail) { }
        public void OnDetailValueChanged(SalesDocumentDetail detail, string propertyName) { }
        public void OnCovenantAgreementVerified(ViewModelBase viewModel) { throw new InvalidOperationException("plug-in fault"); }
        public void OnCovenantAgreementProcess(DocumentGenerationSettings settings) { }
        public void OnCovenantAgreementSave(CovenantsAgreement agreement) { }
    }

    /// <summary>A view plug-in, exported as plug-in DLLs export one.</summary>
    [Export(typeof(IPainelViewExtension))]
    public class SyncTestPainel : IPainelViewExtension
    {
        public Guid PainelId { get; set; }
        public string PainelName { get; set; }
        public string PainelTitle { get; set; }
        public Type ViewType => typeof(SyncTestPlugin);
        public object PainelContent { get; set; }
    }

    /// <summary>
    /// PluginManager on the Config table the program's initializer creates, with a plugins folder of
    /// its own, and the MEF loading the start does into DocumentExtensionManager.
    /// </summary>
    [Collection("IniFile")] // it sets Db.CurrentDatabase and the working folder
    public class SyncPluginTests : IDisposable
    {
        private readonly DbUniversal _db;
        private readonly string _name;
        private readonly string _dir;
        private readonly string _oldDir;

        public SyncPluginTests()
        {
            int port = int.Parse(Environment.GetEnvironmentVariable("RALNORA_DB_PORT") ?? "3306");
            _name = "t_sync_" + Guid.NewGuid().ToString("N").Substring(0, 10);
            _db = new DbUniversal(1, "root", "", _name, "127.0.0.1", port, "", "");
            _db.Open();
            _db.ExecuteCommand("create database `" + _name + "`;");
            _db.ExecuteCommand(new MySqlInitFirstVersion6((MySqlDA)_db.GetUnderlyingConnection()).GetExecuteCommands());
            _oldDir = Directory.GetCurrentDirectory();
            _dir = Path.Combine(Path.GetTempPath(), _name);
            Directory.CreateDirectory(Path.Combine(_dir, "plugins"));
            Directory.SetCurrentDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(_oldDir);
            Directory.Delete(_dir, true);
            DocumentExtensionManager.DocumentPlugins = null;
            _db.ExecuteCommand("drop database `" + _name + "`;");
            _db.Close();
        }

        [Fact]
        public void InstalledPluginsAreListedSavedAndMergedWithTheFolder()
        {
            Db.CurrentDatabase = _db;
            File.WriteAllText(Path.Combine("plugins", "a.dll"), "");
            File.WriteAllText(Path.Combine("plugins", "b.dll"), "");
            var manager = new PluginManager();

            Assert.Equal(new[] { "a.dll", "b.dll" }, manager.GetAllMergedPlugins().Select(p => p.Key).OrderBy(k => k));

            manager.SaveAll(new[] { new PluginIdentifier { Key = "b.dll", Value = false }, new PluginIdentifier { Key = "gone.dll", Value = true } }.ToList());
            var merged = manager.GetAllMergedPlugins();

            // The saved entry keeps its switch and comes first; a saved file no longer on disk is dropped.
            Assert.Equal(new[] { "b.dll", "a.dll" }, merged.Select(p => p.Key));
            Assert.False(merged[0].Value);
            Assert.True(merged[1].Value);
        }

        [Fact]
        public void PluginLoadedWithMefReceivesDocumentEvents()
        {
            // The start loads the plug-ins of plugins/ that PluginManager has on; this test assembly stands for one.
            File.Copy(typeof(SyncTestPlugin).Assembly.Location, Path.Combine("plugins", "test.dll"));
            string database = _name + "_start", output;
            try
            {
                Assert.Equal(0, DataBootTests.Boot(database, 1, "status", out output));
                var customer = new Entity();

                DocumentExtensionManager.EntityChange(null, customer);

                Assert.Same(customer, SyncTestPlugin.LastCustomer);
                // The covenant hooks do not swallow a plug-in's fault.
                Assert.Throws<InvalidOperationException>(() => DocumentExtensionManager.VerifiedCovenantAgreements(null));
                // The other plug-in lists get their exports too.
                Assert.NotNull(PainelViewExtensionManager.GetPainel(typeof(SyncTestPlugin)));

                // Switched off, it is not loaded at the next start.
                new PluginManager().SaveAll(new[] { new PluginIdentifier { Key = "test.dll", Value = false } }.ToList());
                Assert.Equal(0, DataBootTests.Boot(database, 1, "status", out output));
                DocumentExtensionManager.EntityChange(null, new Entity());
                Assert.Same(customer, SyncTestPlugin.LastCustomer);
            }
            finally
            {
                Db.CurrentDatabase.ExecuteCommand("drop database if exists `" + database + "`;");
            }
        }

        [Fact]
        public void PluginWithAMissingDependencyStillGivesEveryTypeThatLoaded()
        {
            // a plug-in DLL built against a library that is not installed with it
            var compiler = new CSharpCodeProvider();
            var library = compiler.CompileAssemblyFromSource(new CompilerParameters { GenerateExecutable = false, OutputAssembly = Path.Combine(_dir, "shared.dll") }, "public class SharedForm { }");
            Assert.False(library.Errors.HasErrors);
            var plugin = compiler.CompileAssemblyFromSource(new CompilerParameters(new[] { library.PathToAssembly }) { GenerateExecutable = false, OutputAssembly = Path.Combine(_dir, "plugins", "partial.dll") },
                "public class PluginForm : SharedForm { } public class PluginHelper { } public class PluginSettings { static PluginSettings() { } }");
            Assert.False(plugin.Errors.HasErrors);
            File.Delete(library.PathToAssembly);

            var types = Assembly.LoadFrom(plugin.PathToAssembly).GetLoadableTypes();

            Assert.Equal(new[] { "PluginHelper", "PluginSettings" }, types.Select(t => t.Name).OrderBy(n => n));
        }
    }
}

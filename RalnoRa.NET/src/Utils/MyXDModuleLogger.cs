/*
 * Sends one log entry per module to the licensing service on a BackgroundWorker, and does nothing
 * while a debugger is attached. Each entry carries the license number, the module's display name
 * and the local time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using RalnoRa.Business;

namespace RalnoRa.Utils
{
    public static class MyXDModuleLogger
    {
        public enum Module
        {
            ServiceOrder,
            ProductionOrder,
            Scales,
            ItemBatches,
            ItemAttributes,
            ItemSerialNumbers,
            XDRetail,
            PowerOn,
            XD360,
            XDOrders,
            XDItems,
            KitchenDisplay,
            BRNFe,
            BRNFCe,
            BRSAT,
            BRNFSe
        }

        public static void Write(Module module)
        {
            if (!System.Diagnostics.Debugger.IsAttached)
            {
                BackgroundWorker bw = new BackgroundWorker();
                // No completion handler is attached, so an exception raised in the worker goes
                // unobserved.
                bw.DoWork += (o, e) => MyXDServiceManager.CreateNew().AddLogEntry(XDLicence.Number, module.GetEnumDisplayName(), DateTime.Now);
                bw.RunWorkerAsync();
            }
        }

        public static void Write(List<Module> modules)
        {
            if (!System.Diagnostics.Debugger.IsAttached)
            {
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += (o, e) =>
                {
                    MyXDServiceManager _myXDSvcManager = MyXDServiceManager.CreateNew();

                    // One service manager serves the whole list, adding entries in list order. The
                    // list is read on the worker thread, so changing it during the call can make
                    // the loop throw.
                    foreach (Module mod in modules)
                    {
                        _myXDSvcManager.AddLogEntry(XDLicence.Number, mod.GetEnumDisplayName(), DateTime.Now);
                    }
                };
                bw.RunWorkerAsync();
            }
        }
    }
}

/*
 * Command-line entry point that reads name=value switches, sets the working directory and
 * configures an UpdaterClient with the app number and both versions. Only when that client reports
 * updates does it go on to set the mirror, the console progress display and the stop/restart
 * actions, and then await the update. Both progress handlers share LastPercent and the console
 * cursor under syncObject, redrawing the percentage at the end of the current line in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using XDUpdaterLibrary;

namespace XDUpdaterClient
{
    static class Program
    {
        private static int App = 0;
        /// <summary>
        /// The defaults are the int extremes, so an omitted version leaves the two values as far
        /// apart as possible.
        /// </summary>
        private static int LocalVersion = Int32.MinValue;
        private static int ServerVersion = Int32.MaxValue;
        private static string Mirror = null;
        private static string BasePath = null;
        private static int LastPercent = -1;
        private static readonly object syncObject = new object();
        private static readonly UpdaterClient client = new UpdaterClient();

        private static void LoadArgs(IEnumerable<string> args)
        {
            foreach (var argument in args)
            {
                var keyValuePair = argument.Split('=');
                // Split never returns null, so this skips arguments with no '=' or with more than
                // one.
                if (keyValuePair == null || keyValuePair.Length != 2) continue;

                var value = keyValuePair[1];

                // Prefix matching means "/Application=5" also sets App. Convert.ToInt32 throws on
                // text that is not a number, which ends the program.
                if (keyValuePair[0].StartsWith("/App", StringComparison.InvariantCultureIgnoreCase))
                {
                    App = Convert.ToInt32(value);
                }
                else if (keyValuePair[0].StartsWith("/LocalVersion", StringComparison.InvariantCultureIgnoreCase))
                {
                    LocalVersion = Convert.ToInt32(value);
                }
                else if (keyValuePair[0].StartsWith("/ServerVersion", StringComparison.InvariantCultureIgnoreCase))
                {
                    ServerVersion = Convert.ToInt32(value);
                }
                else if (keyValuePair[0].StartsWith("/Mirror", StringComparison.InvariantCultureIgnoreCase))
                {
                    Mirror = value;
                }
                else if (keyValuePair[0].StartsWith("/BasePath", StringComparison.InvariantCultureIgnoreCase))
                {
                    BasePath = value;
                }
            }
        }

        private static async Task Main(string[] args)
        {
            LoadArgs(args);

            if (BasePath != null)
            {
                // Set before any client setup, so relative paths used later in this process
                // resolve against BasePath.
                Directory.SetCurrentDirectory(BasePath);
            }

            client.SetupApp(App);

            client.SetupVersions(LocalVersion, ServerVersion);

            if (client.HasUpdates())
            {
                client.SetupMirror(Mirror);

                var general = new Progress<GeneralUpdate>(general =>
                {
                    // Progress<T> in a console app posts callbacks to the thread pool, so the two
                    // handlers can run at once; the lock keeps cursor moves and writes from
                    // interleaving.
                    lock (syncObject)
                    {
                        // From the second operation on, the previous line still shows its last
                        // percentage; stepping back four columns covers " 42%" or "100%" so it
                        // ends at 100%.
                        if (general.CurrentUpdateOperationStep > 1)
                        {
                            if (Console.CursorLeft > 3)
                            {
                                Console.SetCursorPosition(Console.CursorLeft - 4, Console.CursorTop);
                            }
                            else
                            {
                                Console.SetCursorPosition(Console.CursorLeft, Console.CursorTop);
                            }
                            Console.Write("{0}%", 100);
                            LastPercent = 100;
                        }

                        Console.WriteLine();
                        // The three spaces before "0%" reserve room for wider percentages to be
                        // written over them later.
                        Console.Write("Downloading {0}   0%", general.CurrentUpdateOperation);
                    }
                });

                var current = new Progress<int>(current =>
                {
                    lock (syncObject)
                    {
                        if (LastPercent == current) return;
                        // Backing up digits+1 columns covers the old value, since it was no wider:
                        // after "  0%", 5 backs up 2 and writes "5%"; after " 5%", 42 backs up 3
                        // and writes "42%". Zero counts as one digit.
                        var digits = (current > 0 ? current : 1).ToString().Length;
                        if (Console.CursorLeft > digits)
                        {
                            Console.SetCursorPosition(Console.CursorLeft - (digits + 1), Console.CursorTop);
                        }
                        else
                        {
                            Console.SetCursorPosition(Console.CursorLeft, Console.CursorTop);
                        }
                        Console.Write("{0}%", current);
                        LastPercent = current;
                    }
                });

                client.SetupProgressReporting(general, current);

                // The first action stops the app before files change, the second restarts it
                // afterwards; both go by the same App number.
                client.SetupPreAndPostUpdateActions(() =>
                    {
                        Console.WriteLine("Stopping {0}", (AppDescriptor)App);
                        Console.WriteLine();
                        AppManagement.KillApp(App);
                    },
                    () =>
                    {
                        Console.WriteLine();
                        Console.WriteLine("Restarting {0}", (AppDescriptor)App);
                        AppManagement.StartApp(App);
                    });

                await client.Update();
            }
        }
    }
}

/*
 * Stores licence files and terminal-to-licence assignments in the database. A licence file is
 * parsed from disk to get its number, then its full text is inserted, or it replaces the stored
 * copy when that copy is invalid or older. Assignments are usage records keyed by terminal number.
 * Assigning a terminal first checks the licence's record count against
 * XDLicence.MaxTerminalNumber. Every provider that takes a connection gets the one captured when
 * the manager was built, and a failed lookup by terminal counts as no record.
 */
using System;
using RalnoRa.Utils;
using RalnoRa.Data;
using System.IO;
using System.Collections.Generic;
using RalnoRa.Entities;

namespace RalnoRa.Business
{

    public class LicenceManager
    {
        public static List<int> BackofficesForLicence = new List<int>();
        /// <summary>
        /// Read once in the constructor and passed to each provider built with a connection.
        /// </summary>
        private DbUniversal newDbConnection;

        public LicenceManager()
        {
            newDbConnection = Db.CurrentDatabase;
        }




        public void SaveCurrentLicenceToDatabase()
        {
            // Plain string concatenation, so PathLicense must already end with a directory
            // separator for the path to resolve.
            string path = Constant.PathLicense + Constant.LicFile;
            SaveLicenceToDatabase(path);
        }


        public string GetLicenceDataForTerminal(int terminal)
        {

            // Comes from the terminal's usage record, so the returned data belongs to whichever
            // licence the terminal is assigned to.
            string licenceNumber = GetForTerminal(terminal);
            LicenceDescriptorProvider licProvider = new LicenceDescriptorProvider();

            LicenceProvider provider = new LicenceProvider();
            return licProvider.Get(licenceNumber).Data;

        }


        public void SaveLicenceToDatabase(string path)
        {
            try
            {
                // Parsed only for its number, protection date, revision and validity; what gets
                // stored is the raw file text read below.
                RalnoRa.License.LicenceData licenceData = XDLicence.LoadToPreview(path);

                LicenceDescriptorProvider licenceProvider = new LicenceDescriptorProvider(newDbConnection);
                LicenceDescriptor descriptor = licenceProvider.Get(licenceData.Number);

                if (descriptor != null) //Licence to save is in database alredy
                {

                    LicenceProvider provider = new LicenceProvider();
                    License.LicenceData data = provider.GetFromJson(descriptor.Data);


                    // The stored copy is replaced when it no longer validates, or when the file is
                    // newer: a stored revision 3 with a file revision 4 updates, while a valid
                    // copy with equal date and revision leaves the database untouched.
                    if (!data.ValidLicense || licenceData.ActiveProtectionDate > data.ActiveProtectionDate || licenceData.Revision > data.Revision)
                    {
                        //Update
                        LicenceDescriptor newDesc = new LicenceDescriptor();
                        newDesc.LicenceNumber = licenceData.Number;
                        newDesc.Data = File.ReadAllText(path);
                        // false updates the row that already holds this number; the other branch
                        // passes true to insert a new one.
                        licenceProvider.Save(newDesc, false); //New licence is more important - update

                    }
                }
                else
                {
                    //New license - Save

                    LicenceDescriptor newDesc = new LicenceDescriptor();
                    newDesc.LicenceNumber = licenceData.Number;
                    newDesc.Data = File.ReadAllText(path);
                    licenceProvider.Save(newDesc, true);

                }


            }
            catch (Exception e)
            {
                // Any failure, from an unreadable file to a database error, is only logged, so
                // callers get no sign of whether anything was saved.
                Log.Write("Unable to save licence to database.");
                Log.Write(e);
            }
        }

        public bool TerminalsAvailableForLicence(string licenceNumber)
        {
            LicenceUsageProvider provider = new LicenceUsageProvider(newDbConnection);

            // Strict comparison: with a maximum of 5, four assigned terminals still leave room and
            // five do not.
            if (provider.GetAllForLicence(licenceNumber).Count < XDLicence.MaxTerminalNumber)//License Max Terminal number
            {
                return true;
            }

            return false;

        }


        public void AssignTerminal(string licenceNumber, int terminalNumber)
        {

            LicenceUsage usage = new LicenceUsage();
            usage.LicenceNumber = licenceNumber;
            usage.Terminal = terminalNumber;

            LicenceUsageProvider provider = new LicenceUsageProvider(newDbConnection);
            LicenceUsage existen = null;

            try
            {
                // A failed lookup leaves existen null, so the terminal is handled as unassigned
                // and inserted.
                existen = provider.Get(terminalNumber);
            } catch (Exception e) { }

            // A terminal the licence does not hold yet takes one of its places, so it is refused
            // once the licence has MaxTerminalNumber terminals.
            if ((existen == null || existen.LicenceNumber != licenceNumber) && !TerminalsAvailableForLicence(licenceNumber))
            {
                throw new LicenseMismatchException("Licence {0} has no terminal left: the maximum is {1}.", licenceNumber, XDLicence.MaxTerminalNumber);
            }

            if (existen == null)
            {
                provider.Save(usage, true);
            }
            else
            {
                // Overwrites the terminal's existing record, which can move it from another
                // licence to this one.
                provider.Save(usage, false);
            }

        }



        public void ClearAssignment(int terminalNumber)
        {
            LicenceUsageProvider provider = new LicenceUsageProvider(newDbConnection);
            LicenceUsage usage = new LicenceUsage();
            usage.Terminal = terminalNumber;
            // The delete is keyed only by terminal number; no licence number is set.
            provider.Delete(usage);
        }


        public bool IsAlreadyAssigned(int terminalNumber)
        {

            LicenceUsageProvider provider = new LicenceUsageProvider(newDbConnection);
            LicenceUsage existen = null;

            try
            {
                existen = provider.Get(terminalNumber);
            }
            catch (Exception e) { }


            // Null covers both no record and a lookup that threw.
            if (existen == null)
            {
                return false;
            }

            return true;
        }

        public List<LicenceUsage> GetAllForLicence(string licenceNumber)
        {
            LicenceUsageProvider provider = new LicenceUsageProvider(newDbConnection);
            return provider.GetAllForLicence(licenceNumber);

        }

        public string GetForTerminal(int terminalNumber)
        {
            LicenceUsageProvider provider = new LicenceUsageProvider(newDbConnection);
            LicenceUsage existen = null;

            try
            {
                existen = provider.Get(terminalNumber);
            }
            catch (Exception e) { }



            if (existen == null)
            {
                // Null both when the terminal has no record and when the lookup failed.
                return null;
            }

            return existen.LicenceNumber;
        }


        /// <summary>
        /// Removes the given record, then inserts one for the same licence bound to the terminal
        /// from IniFile.Terminal rather than usage.Terminal.
        /// </summary>
        public void Save(LicenceUsage usage)
        {
            LicenceUsage newLicUsage = new LicenceUsage();
            newLicUsage.LicenceNumber = usage.LicenceNumber;
            newLicUsage.Terminal = IniFile.Terminal;

            LicenceUsageProvider provider = new LicenceUsageProvider(newDbConnection);

            provider.Delete(usage);
            provider.Save(newLicUsage, true);
        }


        /// <summary>
        /// Returns the numbers of every stored licence descriptor.
        /// </summary>
        public List<string> GetAllLicenceRepository()
        {
            LicenceDescriptorProvider licProvider = new LicenceDescriptorProvider(newDbConnection);
            return licProvider.GetAllNumbers();

        }
    }
}

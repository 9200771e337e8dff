/*
 * Mutable record of one module use: the license number, module key, terminal and last use date,
 * each a get/set property over its own private field, with no checks on the values.
 */
using System;

namespace RalnoRa.License
{
    public class UsedModule
    {
        private string licenseNumber;
        private int moduleKeyId;
        private int terminalId;
        private DateTime lastUsedDate;


        public string LicenseNumber
        {
            get { return licenseNumber; }
            set { licenseNumber = value; }
        }

        public int ModuleKeyId
        {
            get { return moduleKeyId; }
            set { moduleKeyId = value; }
        }

        public int TerminalId
        {
            get { return terminalId; }
            set { terminalId = value; }
        }

        public DateTime LastUsedDate
        {
            get { return lastUsedDate; }
            set { lastUsedDate = value; }
        }
    }
}

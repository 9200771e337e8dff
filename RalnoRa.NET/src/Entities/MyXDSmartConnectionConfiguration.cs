/*
 * Pairs a credential with its mobile device print job, and can create that print job on demand
 * from the credential.
 */
using System;

namespace RalnoRa.Entities
{
    public class MyXDSmartConnectionConfiguration
    {
        public MyXDCredentials Credentials { get; set; }
        public MyXdMobileDevicePrintJob PrintJob { get; set; }

        public MyXDSmartConnectionConfiguration()
        {

        }

        public MyXDSmartConnectionConfiguration(MyXDCredentials credentials, MyXdMobileDevicePrintJob printJob)
        {
            this.Credentials = credentials;
            this.PrintJob = printJob;
        }

        /// <summary>
        /// Returns the print job. Create a new one if doesn´t have it
        /// </summary>
        /// <returns>The print job.</returns>
        public MyXdMobileDevicePrintJob GetPrintJob()
        {
            // The first call without a print job builds one from the credential's id and type and
            // keeps it, so later calls return the same object. Credentials must be non-null at
            // that point.
            if (this.PrintJob == null)
            {
                this.PrintJob = new MyXdMobileDevicePrintJob(this.Credentials.CredentialId, this.Credentials.Type);
            }

            return this.PrintJob;
        }
    }
}

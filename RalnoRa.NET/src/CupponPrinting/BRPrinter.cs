using System;

namespace RalnoRa.CupponPrinting
{
    /// <summary>
    /// Stand-in for the Brazilian fiscal printers (EPSONFB, BEMATECHFB, DARUMAFB, SWEDAFB,
    /// ELGINFB), which their makers' native libraries drive. Those libraries and the devices are not
    /// part of this program, so no fiscal printer is reached: opening one or printing on it fails,
    /// and the printing code logs the failure as it does for a printer that does not answer.
    /// </summary>
    public static class BRPrinter
    {
        public static void AbrirPortaSerial(string printerName)
        {
            throw new NotSupportedException("Fiscal printer " + printerName + ": its driver library is not part of this build");
        }

        public static void PrintNonFiscal(string printerName, string text)
        {
            throw new NotSupportedException("Fiscal printer " + printerName + ": its driver library is not part of this build");
        }
    }
}

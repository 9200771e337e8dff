using System;
using System.Runtime.InteropServices;

namespace RalnoRa.CupponPrinting
{
    /// <summary>
    /// The Brazilian fiscal printers (PrinterFiscalName), driven through their makers' native
    /// libraries, which must be loadable from the process search path. The port and its settings
    /// come from each library's own configuration file. Non-fiscal text goes out as a management
    /// report (relatório gerencial). A driver call that answers other than 1 throws.
    /// </summary>
    public static class BRPrinter
    {
        /// <summary>Longest text one management report call takes</summary>
        private const int MaxReportChunk = 600;

        public static void AbrirPortaSerial(string printerName)
        {
            switch (printerName)
            {
                case "EPSONFB":
                    Check(printerName, Epson.EPSON_Serial_Abrir_PortaEx());
                    break;
                case "BEMATECHFB":
                    Check(printerName, Bematech.Bematech_FI_AbrePortaSerial());
                    break;
                case "DARUMAFB":
                    Check(printerName, Daruma.Daruma_FI_AbrePortaSerial());
                    break;
                case "SWEDAFB":
                    Check(printerName, Sweda.ECF_AbrePortaSerial());
                    break;
                case "ELGINFB":
                    Check(printerName, Elgin.Elgin_AbrePortaSerial());
                    break;
                default:
                    throw new NotSupportedException("Unknown fiscal printer " + printerName);
            }
        }

        /// <summary>
        /// Prints the text as one management report and closes it (Epson: line by line, the paper
        /// cut at the end).
        /// </summary>
        public static void PrintNonFiscal(string printerName, string text)
        {
            if (printerName == "EPSONFB")
            {
                Check(printerName, Epson.EPSON_NaoFiscal_Abrir_Relatorio_Gerencial("1"));
                foreach (var line in text.Split('\n'))
                {
                    Check(printerName, Epson.EPSON_NaoFiscal_Imprimir_Linha(line));
                }
                Check(printerName, Epson.EPSON_NaoFiscal_Fechar_Relatorio_Gerencial(true));
                return;
            }

            Func<string, int> print;
            Func<int> close;
            switch (printerName)
            {
                case "BEMATECHFB":
                    print = Bematech.Bematech_FI_RelatorioGerencial;
                    close = Bematech.Bematech_FI_FechaRelatorioGerencial;
                    break;
                case "DARUMAFB":
                    print = Daruma.Daruma_FI_RelatorioGerencial;
                    close = Daruma.Daruma_FI_FechaRelatorioGerencial;
                    break;
                case "SWEDAFB":
                    print = Sweda.ECF_RelatorioGerencial;
                    close = Sweda.ECF_FechaRelatorioGerencial;
                    break;
                case "ELGINFB":
                    print = Elgin.Elgin_RelatorioGerencial;
                    close = Elgin.Elgin_FechaRelatorioGerencial;
                    break;
                default:
                    throw new NotSupportedException("Unknown fiscal printer " + printerName);
            }

            for (int i = 0; i < text.Length; i += MaxReportChunk)
            {
                Check(printerName, print(text.Substring(i, Math.Min(MaxReportChunk, text.Length - i))));
            }
            Check(printerName, close());
        }

        private static void Check(string printerName, int result)
        {
            if (result != 1)
            {
                throw new Exception("Fiscal printer " + printerName + " answered " + result);
            }
        }

        private static class Epson
        {
            [DllImport("InterfaceEpson.dll")]
            public static extern int EPSON_Serial_Abrir_PortaEx();

            [DllImport("InterfaceEpson.dll")]
            public static extern int EPSON_NaoFiscal_Abrir_Relatorio_Gerencial(string numeroRelatorio);

            [DllImport("InterfaceEpson.dll")]
            public static extern int EPSON_NaoFiscal_Imprimir_Linha(string linha);

            [DllImport("InterfaceEpson.dll")]
            public static extern int EPSON_NaoFiscal_Fechar_Relatorio_Gerencial(bool cortarPapel);
        }

        private static class Bematech
        {
            [DllImport("BemaFI32.dll")]
            public static extern int Bematech_FI_AbrePortaSerial();

            [DllImport("BemaFI32.dll")]
            public static extern int Bematech_FI_RelatorioGerencial(string texto);

            [DllImport("BemaFI32.dll")]
            public static extern int Bematech_FI_FechaRelatorioGerencial();
        }

        private static class Daruma
        {
            [DllImport("Daruma32.dll")]
            public static extern int Daruma_FI_AbrePortaSerial();

            [DllImport("Daruma32.dll")]
            public static extern int Daruma_FI_RelatorioGerencial(string texto);

            [DllImport("Daruma32.dll")]
            public static extern int Daruma_FI_FechaRelatorioGerencial();
        }

        private static class Sweda
        {
            [DllImport("CONVECF.DLL")]
            public static extern int ECF_AbrePortaSerial();

            [DllImport("CONVECF.DLL")]
            public static extern int ECF_RelatorioGerencial(string texto);

            [DllImport("CONVECF.DLL")]
            public static extern int ECF_FechaRelatorioGerencial();
        }

        private static class Elgin
        {
            [DllImport("Elgin.dll")]
            public static extern int Elgin_AbrePortaSerial();

            [DllImport("Elgin.dll")]
            public static extern int Elgin_RelatorioGerencial(string texto);

            [DllImport("Elgin.dll")]
            public static extern int Elgin_FechaRelatorioGerencial();
        }
    }
}

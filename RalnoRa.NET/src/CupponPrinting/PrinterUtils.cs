/*
 * Declares the contract for a printer driver, plus enums for its type, make and fiscal model.
 * Implementations convert text and escape bytes for LPT or COM ports. The formatting and printing
 * methods, such as Align, the Font ones and PaperCut, are handed caller-supplied delegates, one
 * taking text and one taking raw bytes, and send their output through them. Several also take
 * printToDb and a pair of printing-condition flags, so the caller's printing state comes in with
 * each call.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Drawing.Imaging;
using RalnoRa.Utils;

namespace RalnoRa.CupponPrinting
{
    public interface IPrinter
    {
        PrinterType Type { get; }

        PrinterMake Make { get; }

        PrinterFiscalName FiscalName { get; }

        string StringToLPT(string text);

        byte[] BytesToLPT(byte[] escape);

        string StringToCOM(string text);

        byte[] BytesToCOM(byte[] escape);

        bool AddY(string commandValue, bool printToDb, Action<string> PrintText, Action<byte[]> PrintEscape);

        bool AddX(string commandValue, bool printToDb, Action<string> PrintText, Action<byte[]> PrintEscape);

        void Align(string commandValue, Action<byte[]> PrintEscape);

        void MARW(string commandValue);

        void FontName(string commandValue, Action<byte[]> PrintEscape);

        void FontSize(string commandValue, Action<byte[]> PrintEscape);

        void FontBold(string commandValue, Action<byte[]> PrintEscape);

        void FontUnderline(string commandValue, Action<byte[]> PrintEscape);

        void FontColor(string commandValue, Action<byte[]> PrintEscape);

        void PaperCut(Action<byte[]> PrintEscape);

        bool Print(string scriptValue, Action<string> Print);

        void PrintReset(Action<string> PrintText, Action<byte[]> PrintEscape, bool printingConditionFlag, bool printingConditionIsTrue, bool printToDb);

        void PrintEscape(Action<string> PrintText, Action<byte[]> PrintEscape, string commandValue, bool printingConditionFlag, bool printingConditionIsTrue, bool printToDb);

        void PrintImage(Bitmap bitmap, int scaleWidth, int scaleHeight, Action<byte[]> Print);

        void PrintBarcode(string scriptValue, int scaleWidth, int scaleHeight, Action<byte[]> Print, Action<string> PrintText);

        bool SupportQrCode();
        void PrintQrCode(string scriptValue, int qrSize, Action<byte[]> Print);

        string GetBarcode(string[] tempFieldName, string fieldValue);

        /// <summary>
        /// The ref parameters let an implementation change the script function and value the caller
        /// continues with; SetPrintingVar takes a string and a CupponPrinter.SetOperationEnum.
        /// </summary>
        void ParseExtra(string commandName, string commandValue, string textLine, bool printToDb, bool printingConditionFlag, bool printingConditionIsTrue, Action<string> PrintText, Action<byte[]> PrintEscape, Action<string> PrintToDatabase, Action<string, CupponPrinter.SetOperationEnum> SetPrintingVar, ref string scriptFunction, ref string scriptValue);

        string VerifyPrintBarcode(string text);
    }

    public enum PrinterType
    {
        None,
        G,
        D
    }

    public enum PrinterMake
    {
        Default,

        Epson,

        Zebra
    }

    /// <summary>
    /// None, at 0, is the default for an unset value.
    /// </summary>
    public enum PrinterFiscalName
    {
        None,

        DARUMAFB,

        BEMATECHFB,

        EPSONFB,

        SWEDAFB,

        ELGINFB
    }
}

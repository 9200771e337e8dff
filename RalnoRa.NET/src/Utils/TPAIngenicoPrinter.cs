/*
 * Sends a text message to one or more receipt printers through a CupponPrinter template, and
 * cleans payment-terminal text before it is printed. Under a GC licence, one printer is looked up
 * by its id. Otherwise, printers are picked from a global list by document type. If none match,
 * the code falls back to the entry whose function parameter is empty.
 */
using RalnoRa;
using RalnoRa.CupponPrinting;
using RalnoRa.Data;
using RalnoRa.Entities;
using System.Collections.Generic;
using System.Linq;

namespace RalnoRa.Utils
{
    public static class TPAIngenicoPrinter
    {
        public static void PrintCuppon(int dokPrinterId, string message, int documentTypeId)
        {
            if (XDLicence.IsGC)
            {
                // Only the printer given by dokPrinterId is used on this path, and documentTypeId
                // plays no part.
                var printer = new DokPrinterProvider(null).Get(dokPrinterId);

                // The template inserts the message through TPAVAR and sets CANCUT to false for
                // printer type G. For driver 3 it feeds blank lines and cuts inside its own
                // branch. Otherwise a cut follows the blank lines only while CANCUT is still true.
                new CupponPrinter(printer)
                    .Print(
                        @"<<TPAVAR=[$Value]>>
<<SET=[$CANCUT],TRUE>>
<<IF=[$PRINTERTYPE]|EQ|G>>
<<SET=[$CANCUT],FALSE>>
<<ENDIF>>
<<IF=[$PRINTERDRIVERID]|EQ|3>>
<<SET=[$CANCUT],FALSE>>





<<PAPERCUT>>
<<!
<<ENDIF>>
<<!
<<IF=[$CANCUT]|EQ|TRUE>>




<<PAPERCUT>>
<<!
<<ENDIF>>
<<!",
                        new MessageLine { Value = message }
                    );

                // Returning here keeps the printer-list path below from printing a second time.
                return;
            }

            var printersList = new List<XConfigDocumentsPrintersBE>();

            if (documentTypeId > 0)
            {
                // For example, documentTypeId 5 keeps the entries whose FunctionParameter is the
                // string "5".
                printersList =
                    GlobalVars
                        .GlobalListPrintersFCONTA
                        .Where(o => o.FunctionParameter == documentTypeId.ToString())
                        .ToList();
            }

            // The fallback runs when no printer matched or documentTypeId is 0. A negative id also
            // lands here, because the list stays empty. If no entry has an empty
            // FunctionParameter, nothing is printed.
            if ((printersList != null && printersList.Count == 0) || documentTypeId == 0)
            {
                var firstPrinter = GlobalVars.GlobalListPrintersFCONTA.FirstOrDefault(o => o.FunctionParameter == "");

                if (firstPrinter != null)
                {
                    printersList.Add(firstPrinter);
                }
            }

            foreach (var printer in printersList)
            {
                // This uses the same template as the GC path with bold font switched on first, and
                // each selected printer gets one copy.
                new CupponPrinter(printer)
                    .Print(
                        @"<<FONTBOLD=TRUE>>
<<TPAVAR=[$Value]>>
<<SET=[$CANCUT],TRUE>>
<<IF=[$PRINTERTYPE]|EQ|G>>
<<SET=[$CANCUT],FALSE>>
<<ENDIF>>
<<IF=[$PRINTERDRIVERID]|EQ|3>>
<<SET=[$CANCUT],FALSE>>





<<PAPERCUT>>
<<!
<<ENDIF>>
<<!
<<IF=[$CANCUT]|EQ|TRUE>>




<<PAPERCUT>>
<<!
<<ENDIF>>
<<!",
                        new MessageLine { Value = message }
                    );
            }
        }

        public static string ReplaceTPASpecialChars(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                message = message.Replace("@@logo_CTLS@@", "");

                // problema na impressão do simbolo € em alguns terminais
                if (message.Contains("€"))
                {
                    // Only the first € controls which spaces are removed. The walk starts at that
                    // € and moves left to the nearest space, stopping before index 0.
                    var indexToRemove = message.IndexOf("€");
                    bool spaceRemoved = false;

                    while (indexToRemove > 0)
                    {
                        if (message[indexToRemove].ToString().Equals(" "))
                        {
                            message = message.Remove(indexToRemove, 1);
                            spaceRemoved = true;
                            break;
                        }
                        indexToRemove--;
                    }

                    // This now points at the character just before the removed space, so a second
                    // adjoining space is dropped as well. For example, in "Total  10.00€" the
                    // spaces at 6 and then 5 go, giving "Total10.00€" and finally "Total10.00EUR",
                    // so the two removed characters offset the two that EUR adds.
                    indexToRemove--;

                    if (spaceRemoved)
                    {
                        if (message[indexToRemove].ToString().Equals(" "))
                        {
                            message = message.Remove(indexToRemove, 1);
                        }
                    }
                    // Every € is replaced here, not only the first one.
                    message = message.Replace("€", "EUR");
                }
            }
            return message;
        }
    }
}

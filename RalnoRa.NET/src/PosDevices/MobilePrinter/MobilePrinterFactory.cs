/*
 * Picks the mobile printer class for the given printing module, and throws for any module it does
 * not handle.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.Entities.DeviceAuth;

namespace RalnoRa.PosDevices.MobilePrinter
{
    public class MobilePrinterFactory
    {
        public static OSPrinterMobile Create(RalnoRa.Entities.DeviceAuth.MobilePrintingModule mobilePrintingModule, 
                                            PrinterOrderBE printerOrder,
                                            string printerPortName)
        {
            // Formatted printing uses the base mobile printer, and unformatted printing uses its
            // subclass. Both get the same order and port name.
            switch (mobilePrintingModule)
            {
                case MobilePrintingModule.Formatted:
                    return new OSPrinterMobile(printerOrder, printerPortName); 

                case MobilePrintingModule.UnformattedPrinting:
                    return new UnformattedOSPrinterMobile(printerOrder, printerPortName);

            }
            // Reached for any module value other than the two above.
            throw new NotImplementedException();

        }
        
    }
}

/*
 * Converts between the combined XDProducts value and an (XDProg, XDProgLine) pair in both
 * directions, and turns a product into a display name for a language code. All three methods are
 * static and share no state, so they can be called in any order. The forward ProductConverter
 * reads a product and returns a pair; the reverse overload reads a pair and returns a product. A
 * round trip through both gives the same product back for every product the forward switch lists
 * except XDDelivery, which comes back as XDRest. ProductToName works only from the product and
 * never calls the converters.
 */
using System.Collections.Generic;

namespace RalnoRa.License
{
    /// <summary>
    /// Stateless helpers; nothing is cached, so each call works only from its arguments.
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// Converts from a XDProducts to a KeyValuePair Program - Program Line
        /// </summary>
        /// <param name="product">XDProducts to convert</param>
        /// <returns>KeyValuePair Representing the Program and its Program Line</returns>
        public static KeyValuePair<XDProg, XDProgLine> ProductConverter(XDProducts product)
        {
            // The KeyValuePair carries the XDProg as Key and the XDProgLine as Value. The mapping
            // is many-to-one in places: the Easy, Professional, Premium and Startup lines are
            // reused under several programs, so the Key is what tells, for example, XDPosPremium
            // (XDPos, Premium) apart from XDSpaPremium (XDSpa, Premium).
            switch (product)
            {
                // Gives the same pair as the default branch; it is listed separately, so NoneValid
                // does not depend on the fallback.
                case XDProducts.NoneValid:
                    return new KeyValuePair<XDProg, XDProgLine>(XDProg.NoneValid, XDProgLine.NoneValid);

                // XDCashRegister is the Easy line of XDPos. The reverse overload maps XDPos with
                // Easy back to XDCashRegister, so this product survives a round trip.
                case XDProducts.XDCashRegister:
                    return new KeyValuePair<XDProg, XDProgLine>(XDProg.XDPos, XDProgLine.Easy);

                // XDPos uses Professional. The reverse overload also accepts Medium for XDPos, but
                // this direction never produces it.
                case XDProducts.XDPos:
                    return new KeyValuePair<XDProg, XDProgLine>(XDProg.XDPos, XDProgLine.Professional);

                // XDCoffee sits under XDRest, not under a program of its own. The reverse overload
                // turns XDRest with Easy back into XDCoffee.
                case XDProducts.XDCoffee:
                    return new KeyValuePair<XDProg, XDProgLine>(XDProg.XDRest, XDProgLine.Easy);

                // XDDelivery falls through to share XDRest's pair. The reverse overload returns
                // XDRest for (XDRest, Professional), so XDDelivery becomes XDRest after a round
                // trip; code that must keep the two apart cannot rely on the pair alone.
                case XDProducts.XDRest:
                case XDProducts.XDDelivery:
                    return new KeyValuePair<XDProg, XDProgLine>(XDProg.XDRest, XDProgLine.Professional);

                // XDBar is the Easy line of XDDisco, in the same way that XDCashRegister and
                // XDCoffee are the Easy lines of their programs.
                case XDProducts.XDBar:
                    return new KeyValuePair<XDProg, XDProgLine>(XDProg.XDDisco, XDProgLine.Easy);

                case XDProducts.XDDisco:
                    return new KeyValuePair<XDProg, XDProgLine>(XDProg.XDDisco, XDProgLine.Professional);

                // The plain XDStartUp product belongs to XDGC. The Pos, Rest and Spa start-up
                // products further down reuse the same Startup line under their own programs.
                case XDProducts.XDStartUp:
                    return new KeyValuePair<XDProg, XDProgLine>(XDProg.XDGC, XDProgLine.Startup);

                // UnlimitedServicesPlus is only one of the four XDGC lines that the reverse
                // overload groups into XDUnlimitedServices (with EasyInvoice,
                // UnlimitedServicesPremium and UnlimitedServices). This direction always picks
                // UnlimitedServicesPlus.
                case XDProducts.XDUnlimitedServices:
                    return new KeyValuePair<XDProg, XDProgLine>(XDProg.XDGC, XDProgLine.UnlimitedServicesPlus);

                // Likewise, UnlimitedProfessional is one of five XDGC lines that map back to
                // XDUnlimitedProfessional; the SpecialVersion and UnlimitedProfessionalPOS lines
                // are never produced here.
                case XDProducts.XDUnlimitedProfessional:
                    return new KeyValuePair<XDProg, XDProgLine>(XDProg.XDGC, XDProgLine.UnlimitedProfessional);

                // The Auto products keep dedicated lines (AutoEasy, AutoProfessional and, further
                // down, AutoPremium) instead of the shared Easy, Professional and Premium lines.
                case XDProducts.XDAutoServices:
                    return new KeyValuePair<XDProg, XDProgLine>(XDProg.XDGC, XDProgLine.AutoEasy);

                case XDProducts.XDAutoProfessional:
                    return new KeyValuePair<XDProg, XDProgLine>(XDProg.XDGC, XDProgLine.AutoProfessional);

                // SAT has its own line under XDGC; the reverse overload accepts it only under
                // XDGC.
                case XDProducts.XDSAT:
                    return new KeyValuePair<XDProg, XDProgLine>(XDProg.XDGC, XDProgLine.SAT);

                // XDHairdresser is the Easy line of XDSpa, and the reverse overload maps XDSpa
                // with Easy back to it.
                case XDProducts.XDHairdresser:
                    return new KeyValuePair<XDProg, XDProgLine>(XDProg.XDSpa, XDProgLine.Easy);

                case XDProducts.XDSpa:
                    return new KeyValuePair<XDProg, XDProgLine>(XDProg.XDSpa, XDProgLine.Professional);

                // InvoicePlusStock is another line that only XDGC uses.
                case XDProducts.XDInvoicePlusStock:
                    return new KeyValuePair<XDProg, XDProgLine>(XDProg.XDGC, XDProgLine.InvoicePlusStock);

                // The unlimited professional premium product takes the shared Premium line under
                // XDGC. Under XDGC, Premium maps back to XDUnlimitedProfessionalPremium, whereas
                // AutoPremium has its own line.
                case XDProducts.XDUnlimitedProfessionalPremium:
                    return new KeyValuePair<XDProg, XDProgLine>(XDProg.XDGC, XDProgLine.Premium);

                case XDProducts.XDAutoPremium:
                    return new KeyValuePair<XDProg, XDProgLine>(XDProg.XDGC, XDProgLine.AutoPremium);

                // XDPos, XDRest and XDSpa each pair with Premium here; the reverse overload has a
                // matching Premium branch for each of these programs. The XDDisco branch has none.
                case XDProducts.XDPosPremium:
                    return new KeyValuePair<XDProg, XDProgLine>(XDProg.XDPos, XDProgLine.Premium);

                case XDProducts.XDRestPremium:
                    return new KeyValuePair<XDProg, XDProgLine>(XDProg.XDRest, XDProgLine.Premium);

                case XDProducts.XDSpaPremium:
                    return new KeyValuePair<XDProg, XDProgLine>(XDProg.XDSpa, XDProgLine.Premium);

                // The start-up variants reuse the Startup line, and the program decides which one
                // is meant. For example, (XDRest, Startup) maps back to XDRestStartUp and (XDGC,
                // Startup) maps back to XDStartUp.
                case XDProducts.XDRestStartUp:
                    return new KeyValuePair<XDProg, XDProgLine>(XDProg.XDRest, XDProgLine.Startup);

                case XDProducts.XDPosStartUp:
                    return new KeyValuePair<XDProg, XDProgLine>(XDProg.XDPos, XDProgLine.Startup);

                case XDProducts.XDSpaStartUp:
                    return new KeyValuePair<XDProg, XDProgLine>(XDProg.XDSpa, XDProgLine.Startup);

                // Any product without a case falls back to the NoneValid pair. XDRetailUnlimited,
                // which the reverse overload returns for XDRetail, is one of these, so it does not
                // convert to XDRetail here.
                default:
                    return new KeyValuePair<XDProg, XDProgLine>(XDProg.NoneValid, XDProgLine.NoneValid);
            }
        }

        /// <summary>
        /// Converts a Program and Program Line to an XDProduct
        /// </summary>
        /// <param name="program">XD Program</param>
        /// <param name="programLine">XD Program Line</param>
        /// <returns>XDProducts Representing the Program and its Program Line</returns>
        public static XDProducts ProductConverter(XDProg program, XDProgLine programLine)
        {
            // Starts as NoneValid. This value is returned when the program matches no branch
            // below, for example XDProg.NoneValid.
            XDProducts returnValue = XDProducts.NoneValid;

            // The outer chain selects on the program and the inner chain on the line. Each inner
            // chain ends in an explicit NoneValid, so a line that is unknown for that program
            // never reaches a neighbouring program's branch.
            if (program == XDProg.XDPos)
            {
                // Easy gives XDCashRegister, the reverse of the forward switch's XDCashRegister
                // case.
                if (programLine == XDProgLine.Easy)
                {
                    returnValue = XDProducts.XDCashRegister;
                }
                else if (programLine == XDProgLine.Medium || programLine == XDProgLine.Professional)
                {
                    // Medium and Professional both give XDPos. Since the forward switch returns
                    // Professional, (XDPos, Medium) becomes (XDPos, Professional) after converting
                    // back and forth.
                    returnValue = XDProducts.XDPos;
                }
                else if (programLine == XDProgLine.Premium)
                {
                    returnValue = XDProducts.XDPosPremium;
                }
                else if (programLine == XDProgLine.Startup)
                {
                    // Startup under XDPos gives XDPosStartUp, not the XDGC-based XDStartUp.
                    returnValue = XDProducts.XDPosStartUp;
                }
                else
                {
                    returnValue = XDProducts.NoneValid;
                }
            }
            else if (program == XDProg.XDRest)
            {
                // The XDRest branch mirrors XDPos: Easy gives XDCoffee, Medium or Professional
                // gives XDRest, and it has its own Premium and Startup products.
                if (programLine == XDProgLine.Easy)
                {
                    returnValue = XDProducts.XDCoffee;
                }
                else if (programLine == XDProgLine.Medium || programLine == XDProgLine.Professional)
                {
                    returnValue = XDProducts.XDRest;
                }
                else if (programLine == XDProgLine.Premium)
                {
                    returnValue = XDProducts.XDRestPremium;
                }
                else if (programLine == XDProgLine.Startup)
                {
                    returnValue = XDProducts.XDRestStartUp;
                }
                else
                {
                    // XDDelivery is never returned by this overload. Every line that XDRest
                    // accepts is listed in the branches above, so the pair cannot distinguish it
                    // from XDRest.
                    returnValue = XDProducts.NoneValid;
                }
            }
            else if (program == XDProg.XDDisco)
            {
                // XDDisco accepts fewer lines than the other programs: there is no Premium,
                // Startup or Medium branch, so those lines give NoneValid.
                if (programLine == XDProgLine.Easy)
                {
                    returnValue = XDProducts.XDBar;
                }
                else if (programLine == XDProgLine.Professional || programLine == default(XDProgLine))
                {
                    returnValue = XDProducts.XDDisco;
                }
                else
                {
                    returnValue = XDProducts.NoneValid;
                }
            }
            else if (program == XDProg.XDSpa)
            {
                if (programLine == XDProgLine.Easy)
                {
                    returnValue = XDProducts.XDHairdresser;
                }
                else if (programLine == XDProgLine.Medium || programLine == XDProgLine.Professional || programLine == default(XDProgLine))
                {
                    returnValue = XDProducts.XDSpa;
                }
                else if (programLine == XDProgLine.Premium)
                {
                    returnValue = XDProducts.XDSpaPremium;
                }
                else if (programLine == XDProgLine.Startup)
                {
                    returnValue = XDProducts.XDSpaStartUp;
                }
                else
                {
                    returnValue = XDProducts.NoneValid;
                }
            }
            else if (program == XDProg.XDGC)
            {
                // Four XDGC lines collapse into XDUnlimitedServices. For example, (XDGC,
                // EasyInvoice) yields XDUnlimitedServices, which the forward switch turns into
                // (XDGC, UnlimitedServicesPlus), so the original line is not kept.
                if (programLine == XDProgLine.EasyInvoice || programLine == XDProgLine.UnlimitedServicesPremium || programLine == XDProgLine.UnlimitedServicesPlus || programLine == XDProgLine.UnlimitedServices)
                {
                    returnValue = XDProducts.XDUnlimitedServices;
                }
                else if (programLine == XDProgLine.UnlimitedProfessional || programLine == XDProgLine.UnlimitedProfessionalPOS || programLine == XDProgLine.SpecialVersionActive || programLine == XDProgLine.SpecialVersionNotActive || programLine == XDProgLine.SpecialVersionNonProfitOrg)
                {
                    // The two SpecialVersion lines, the non-profit line and
                    // UnlimitedProfessionalPOS all give XDUnlimitedProfessional; forward
                    // conversion then restores only UnlimitedProfessional.
                    returnValue = XDProducts.XDUnlimitedProfessional;
                }
                else if (programLine == XDProgLine.AutoEasy)
                {
                    returnValue = XDProducts.XDAutoServices;
                }
                else if (programLine == XDProgLine.AutoProfessional)
                {
                    returnValue = XDProducts.XDAutoProfessional;
                }
                else if (programLine == XDProgLine.SAT)
                {
                    returnValue = XDProducts.XDSAT;
                }
                else if (programLine == XDProgLine.Startup)
                {
                    // Startup under XDGC gives XDStartUp, whose forward case returns XDGC again.
                    returnValue = XDProducts.XDStartUp;
                }
                else if (programLine == XDProgLine.InvoicePlusStock)
                {
                    returnValue = XDProducts.XDInvoicePlusStock;
                }
                else if (programLine == XDProgLine.Premium)
                {
                    // The shared Premium line under XDGC gives the unlimited professional premium
                    // product, not an Auto product, which needs AutoPremium.
                    returnValue = XDProducts.XDUnlimitedProfessionalPremium;
                }
                else if (programLine == XDProgLine.AutoPremium)
                {
                    returnValue = XDProducts.XDAutoPremium;
                }
                else
                {
                    // Under XDGC the generic Easy, Medium and Professional lines all end here as
                    // NoneValid, because XDGC products use their own named lines.
                    returnValue = XDProducts.NoneValid;
                }
            }
            else if (program == XDProg.XDRetail)
            {
                // XDRetail ignores the line entirely: any value, even XDProgLine.NoneValid, gives
                // XDRetailUnlimited.
                returnValue = XDProducts.XDRetailUnlimited;
            }

            // Single exit. Every path above sets returnValue or keeps the NoneValid start value.
            return returnValue;
        }

        /// <summary>
        /// Converts a XD Product (Program and Program Line) to its name in a specific language with the option of using a shortname for some of the products
        /// </summary>
        /// <param name="product">Product to return as name</param>
        /// <param name="language">Language to return the name</param>
        /// <param name="useShortName">Boolean to show the name in short version</param>
        /// <returns>Name of the product in the given language</returns>
        public static string ProductToName(XDProducts product, string language, bool useShortName = false)
        {
            // Every switch branch below overwrites this value, so it is returned only where a
            // branch assigns it again (NoneValid with "EN" or "RU").
            string returnValue = "None Valid";
            // Language codes are compared with ==, which is ordinal and case-sensitive. Only the
            // exact upper-case codes listed match, so "pt" or a null code is treated as unknown.
            // Products with a per-language chain then return the enum member name.
            switch (product)
            {
                case XDProducts.NoneValid:
                    // PT, AO and MZ share the Portuguese text. BR is tested separately even though
                    // it returns the same text here.
                    if (language == "PT" || language == "AO" || language == "MZ")
                    {
                        returnValue = "Não Valido";
                    }
                    else if (language == "ES")
                    {
                        returnValue = "No Valido";
                    }
                    else if (language == "EN")
                    {
                        returnValue = "None Valid";
                    }
                    else if (language == "BR")
                    {
                        returnValue = "Não Valido";
                    }
                    else if (language == "FR")
                    {
                        returnValue = "Aucun Valid";
                    }
                    else if (language == "IT")
                    {
                        returnValue = "Nessuno valido";
                    }
                    else if (language == "RU")
                    {
                        returnValue = "None Valid";
                    }
                    else
                    {
                        // An unrecognised code gives the enum member name, here "NoneValid", not a
                        // translated text.
                        returnValue = product.ToString();
                    }
                    break;

                case XDProducts.XDCashRegister:
                    // XDCashRegister ignores the language; only useShortName changes the result.
                    // For example, ("FR", true) gives "CashReg" and ("DE", false) gives "Cash
                    // Register".
                    if (useShortName == false)
                    {
                        returnValue = "Cash Register";
                    }
                    else
                    {
                        returnValue = "CashReg";
                    }
                    break;

                case XDProducts.XDPos:
                    // This name does not depend on the language, so even an unknown code gets
                    // "POS". By contrast, an unknown code with XDBar returns "XDBar" from its else
                    // branch.
                    returnValue = "POS";
                    break;

                case XDProducts.XDCoffee:
                    // Returned for every language code and every short-name setting.
                    returnValue = "Caffee";
                    break;

                case XDProducts.XDRest:
                case XDProducts.XDDelivery:
                    // Every listed code gives "Rest"; only an unknown code reaches
                    // product.ToString(). Because XDDelivery shares this case, an unknown code
                    // gives "XDDelivery" for it but "Rest" for any known code.
                    if (language == "PT" || language == "AO" || language == "MZ")
                    {
                        returnValue = "Rest";
                    }
                    else if (language == "ES")
                    {
                        returnValue = "Rest";
                    }
                    else if (language == "EN")
                    {
                        returnValue = "Rest";
                    }
                    else if (language == "BR")
                    {
                        returnValue = "Rest";
                    }
                    else if (language == "FR")
                    {
                        returnValue = "Rest";
                    }
                    else if (language == "IT")
                    {
                        returnValue = "Rest";
                    }
                    else if (language == "RU")
                    {
                        returnValue = "Rest";
                    }
                    else
                    {
                        returnValue = product.ToString();
                    }
                    break;

                case XDProducts.XDBar:
                    if (language == "PT" || language == "AO" || language == "MZ")
                    {
                        returnValue = "Bar";
                    }
                    else if (language == "ES")
                    {
                        returnValue = "Bar";
                    }
                    else if (language == "EN")
                    {
                        returnValue = "Bar";
                    }
                    else if (language == "BR")
                    {
                        returnValue = "Bar";
                    }
                    else if (language == "FR")
                    {
                        returnValue = "Bar";
                    }
                    else if (language == "IT")
                    {
                        returnValue = "Bar";
                    }
                    else if (language == "RU")
                    {
                        // RU is the only language here with its own spelling, written in Cyrillic;
                        // the others all return "Bar".
                        returnValue = "Бар";
                    }
                    else
                    {
                        returnValue = product.ToString();
                    }
                    break;

                case XDProducts.XDDisco:
                    if (language == "PT" || language == "AO" || language == "MZ")
                    {
                        returnValue = "Disco";
                    }
                    else if (language == "ES")
                    {
                        returnValue = "Disco";
                    }
                    else if (language == "EN")
                    {
                        returnValue = "Disco";
                    }
                    else if (language == "BR")
                    {
                        returnValue = "Disco";
                    }
                    else if (language == "FR")
                    {
                        returnValue = "Disco";
                    }
                    else if (language == "IT")
                    {
                        returnValue = "Disco";
                    }
                    else if (language == "RU")
                    {
                        returnValue = "Disco";
                    }
                    else
                    {
                        returnValue = product.ToString();
                    }
                    break;

                case XDProducts.XDStartUp:
                    // XDStartUp is the only product where both the language and useShortName
                    // matter. PT and MZ are grouped without AO, because AO has its own product
                    // name. FR, IT and RU ignore useShortName. For example, ("AO", true) gives
                    // "Palanca GC" and ("EN", false) gives "StartUp - Free Version".
                    if (language == "PT" || language == "MZ")
                    {
                        returnValue = useShortName ? "StartUp" : "StartUp - Versão Gratuita";
                    }
                    else if (language == "AO")
                    {
                        returnValue = useShortName ? "Palanca GC" : "Palanca Gestão Comercial - Versão Gratuita";
                    }
                    else if (language == "ES")
                    {
                        returnValue = useShortName ? "StartUp" : "StartUp - Versión Gratis";
                    }
                    else if (language == "EN")
                    {
                        returnValue = useShortName ? "StartUp" : "StartUp - Free Version";
                    }
                    else if (language == "BR")
                    {
                        returnValue = useShortName ? "StartUp" : "StartUp - Versão Gratuita";
                    }
                    else if (language == "FR")
                    {
                        returnValue = "StartUp";
                    }
                    else if (language == "IT")
                    {
                        returnValue = "StartUp";
                    }
                    else if (language == "RU")
                    {
                        returnValue = "StartUp";
                    }
                    else
                    {
                        returnValue = product.ToString();
                    }
                    break;

                case XDProducts.XDUnlimitedServices:
                    // The Portuguese-speaking codes (PT, AO, MZ, BR) get "Serviços"; ES, EN, FR,
                    // IT and RU all get the English text.
                    if (language == "PT" || language == "AO" || language == "MZ")
                    {
                        returnValue = "Unlimited Serviços";
                    }
                    else if (language == "ES")
                    {
                        returnValue = "Unlimited Services";
                    }
                    else if (language == "EN")
                    {
                        returnValue = "Unlimited Services";
                    }
                    else if (language == "BR")
                    {
                        returnValue = "Unlimited Serviços";
                    }
                    else if (language == "FR")
                    {
                        returnValue = "Unlimited Services";
                    }
                    else if (language == "IT")
                    {
                        returnValue = "Unlimited Services";
                    }
                    else if (language == "RU")
                    {
                        returnValue = "Unlimited Services";
                    }
                    else
                    {
                        returnValue = product.ToString();
                    }
                    break;

                case XDProducts.XDUnlimitedProfessional:
                    if (language == "PT" || language == "AO" || language == "MZ")
                    {
                        returnValue = "Unlimited Professional";
                    }
                    else if (language == "ES")
                    {
                        returnValue = "Unlimited Professional";
                    }
                    else if (language == "EN")
                    {
                        returnValue = "Unlimited Professional";
                    }
                    else if (language == "BR")
                    {
                        returnValue = "Unlimited Professional";
                    }
                    else if (language == "FR")
                    {
                        returnValue = "Unlimited Professional";
                    }
                    else if (language == "IT")
                    {
                        returnValue = "Unlimited Professional";
                    }
                    else if (language == "RU")
                    {
                        returnValue = "Unlimited Professional";
                    }
                    else
                    {
                        returnValue = product.ToString();
                    }
                    break;

                case XDProducts.XDAutoServices:
                    // The same split as the unlimited services case: Portuguese-speaking codes get
                    // "Auto Serviços" and the others "Auto Services".
                    if (language == "PT" || language == "AO" || language == "MZ")
                    {
                        returnValue = "Auto Serviços";
                    }
                    else if (language == "ES")
                    {
                        returnValue = "Auto Services";
                    }
                    else if (language == "EN")
                    {
                        returnValue = "Auto Services";
                    }
                    else if (language == "BR")
                    {
                        returnValue = "Auto Serviços";
                    }
                    else if (language == "FR")
                    {
                        returnValue = "Auto Services";
                    }
                    else if (language == "IT")
                    {
                        returnValue = "Auto Services";
                    }
                    else if (language == "RU")
                    {
                        returnValue = "Auto Services";
                    }
                    else
                    {
                        returnValue = product.ToString();
                    }
                    break;

                case XDProducts.XDAutoProfessional:
                    if (language == "PT" || language == "AO" || language == "MZ")
                    {
                        returnValue = "Auto Professional";
                    }
                    else if (language == "ES")
                    {
                        returnValue = "Auto Professional";
                    }
                    else if (language == "EN")
                    {
                        returnValue = "Auto Professional";
                    }
                    else if (language == "BR")
                    {
                        returnValue = "Auto Professional";
                    }
                    else if (language == "FR")
                    {
                        returnValue = "Auto Professional";
                    }
                    else if (language == "IT")
                    {
                        returnValue = "Auto Professional";
                    }
                    else if (language == "RU")
                    {
                        returnValue = "Auto Professional";
                    }
                    else
                    {
                        returnValue = product.ToString();
                    }
                    break;

                case XDProducts.XDAutoPremium:
                    if (language == "PT" || language == "AO" || language == "MZ")
                    {
                        // The display name of XDAutoPremium includes "Professional" for every
                        // listed language, although the product's name does not.
                        returnValue = "Auto Professional Premium";
                    }
                    else if (language == "ES")
                    {
                        returnValue = "Auto Professional Premium";
                    }
                    else if (language == "EN")
                    {
                        returnValue = "Auto Professional Premium";
                    }
                    else if (language == "BR")
                    {
                        returnValue = "Auto Professional Premium";
                    }
                    else if (language == "FR")
                    {
                        returnValue = "Auto Professional Premium";
                    }
                    else if (language == "IT")
                    {
                        returnValue = "Auto Professional Premium";
                    }
                    else if (language == "RU")
                    {
                        returnValue = "Auto Professional Premium";
                    }
                    else
                    {
                        returnValue = product.ToString();
                    }
                    break;

                case XDProducts.XDSpaPremium:
                    if (language == "PT" || language == "AO" || language == "MZ")
                    {
                        returnValue = "Spa Premium";
                    }
                    else if (language == "ES")
                    {
                        returnValue = "Spa Premium";
                    }
                    else if (language == "EN")
                    {
                        returnValue = "Spa Premium";
                    }
                    else if (language == "BR")
                    {
                        returnValue = "Spa Premium";
                    }
                    else if (language == "FR")
                    {
                        returnValue = "Spa Premium";
                    }
                    else if (language == "IT")
                    {
                        returnValue = "Spa Premium";
                    }
                    else if (language == "RU")
                    {
                        returnValue = "Spa Premium";
                    }
                    else
                    {
                        returnValue = product.ToString();
                    }
                    break;

                case XDProducts.XDSAT:
                    if (language == "PT" || language == "AO" || language == "MZ")
                    {
                        returnValue = "SAT";
                    }
                    else if (language == "ES")
                    {
                        returnValue = "SAT";
                    }
                    else if (language == "EN")
                    {
                        returnValue = "SAT";
                    }
                    else if (language == "BR")
                    {
                        returnValue = "SAT";
                    }
                    else if (language == "FR")
                    {
                        returnValue = "SAT";
                    }
                    else if (language == "IT")
                    {
                        returnValue = "SAT";
                    }
                    else if (language == "RU")
                    {
                        returnValue = "SAT";
                    }
                    else
                    {
                        returnValue = product.ToString();
                    }
                    break;

                case XDProducts.XDHairdresser:
                    // XDHairdresser shows as "Beauty" for every language, including unknown codes.
                    returnValue = "Beauty";
                    break;

                case XDProducts.XDSpa:
                    if (language == "PT" || language == "AO" || language == "MZ")
                    {
                        returnValue = "Spa";
                    }
                    else if (language == "ES")
                    {
                        returnValue = "Spa";
                    }
                    else if (language == "EN")
                    {
                        returnValue = "Spa";
                    }
                    else if (language == "BR")
                    {
                        returnValue = "Spa";
                    }
                    else if (language == "FR")
                    {
                        returnValue = "Spa";
                    }
                    else if (language == "IT")
                    {
                        returnValue = "Spa";
                    }
                    else if (language == "RU")
                    {
                        returnValue = "Spa";
                    }
                    else
                    {
                        returnValue = product.ToString();
                    }
                    break;

                case XDProducts.XDInvoicePlusStock:
                    // This case has the most language-specific texts. BR differs from PT
                    // ("Estoque", "Facturação"), while IT and RU use the English text.
                    if (language == "PT" || language == "AO" || language == "MZ")
                    {
                        returnValue = "Faturação + Stock";
                    }
                    else if (language == "ES")
                    {
                        returnValue = "Facturación + Stock";
                    }
                    else if (language == "EN")
                    {
                        returnValue = "Invoicing + Stock";
                    }
                    else if (language == "BR")
                    {
                        returnValue = "Facturação + Estoque";
                    }
                    else if (language == "FR")
                    {
                        returnValue = "Facturation + Stock";
                    }
                    else if (language == "IT")
                    {
                        returnValue = "Invoicing + Stock";
                    }
                    else if (language == "RU")
                    {
                        returnValue = "Invoicing + Stock";
                    }
                    else
                    {
                        returnValue = product.ToString();
                    }
                    break;

                case XDProducts.XDUnlimitedProfessionalPremium:
                    if (language == "PT" || language == "AO" || language == "MZ")
                    {
                        returnValue = "Unlimited Professional Premium";
                    }
                    else if (language == "ES")
                    {
                        returnValue = "Unlimited Professional Premium";
                    }
                    else if (language == "EN")
                    {
                        returnValue = "Unlimited Professional Premium";
                    }
                    else if (language == "BR")
                    {
                        returnValue = "Unlimited Professional Premium";
                    }
                    else if (language == "FR")
                    {
                        returnValue = "Unlimited Professional Premium";
                    }
                    else if (language == "IT")
                    {
                        returnValue = "Unlimited Professional Premium";
                    }
                    else if (language == "RU")
                    {
                        returnValue = "Unlimited Professional Premium";
                    }
                    else
                    {
                        returnValue = product.ToString();
                    }
                    break;

                case XDProducts.XDPosPremium:
                    // Like POS, this name does not depend on the language.
                    returnValue = "POS Premium";
                    break;

                case XDProducts.XDRestPremium:
                    if (language == "PT" || language == "AO" || language == "MZ")
                    {
                        returnValue = "Rest Premium";
                    }
                    else if (language == "ES")
                    {
                        returnValue = "Rest Premium";
                    }
                    else if (language == "EN")
                    {
                        returnValue = "Rest Premium";
                    }
                    else if (language == "BR")
                    {
                        returnValue = "Rest Premium";
                    }
                    else if (language == "FR")
                    {
                        returnValue = "Rest Premium";
                    }
                    else if (language == "IT")
                    {
                        returnValue = "Rest Premium";
                    }
                    else if (language == "RU")
                    {
                        returnValue = "Rest Premium";
                    }
                    else
                    {
                        returnValue = product.ToString();
                    }
                    break;

                case XDProducts.XDRestStartUp:
                    // The three start-up variants check only for AO. Every other value, including
                    // unknown or null codes, gets the "... Startup" text. Note the lower-case "u",
                    // unlike "StartUp" in the XDStartUp case.
                    returnValue = language == "AO" ? "Palanca Rest" : "Rest Startup";
                    break;

                case XDProducts.XDPosStartUp:
                    returnValue = language == "AO" ? "Palanca POS" : "POS Startup";
                    break;

                case XDProducts.XDSpaStartUp:
                    returnValue = language == "AO" ? "Palanca Spa" : "Spa Startup";
                    break;

                default:
                    // Products with no case, such as XDRetailUnlimited, return their enum member
                    // name for every language.
                    returnValue = product.ToString();
                    break;
            }
            // Never null, since every branch assigns a literal or the result of ToString().
            return returnValue;
        }
    }
}

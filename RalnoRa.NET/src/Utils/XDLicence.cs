using System;
using System.IO;
using RalnoRa.License;

namespace RalnoRa.Utils
{
    /// <summary>
    /// The licence this installation runs under, read once from the licence file named in Constant.
    /// Identity fields (number, client, partner) are passed on as the file holds them. What the
    /// licence grants (program, edition, business model, limits, dates and modules) is read only from
    /// a licence whose signature verified; otherwise it reads as nothing granted: no program, no
    /// module, no terminal or table, active protection expired, no work date.
    /// </summary>
    public static class XDLicence
    {
        private static LicenceData _licence;

        /// <summary>
        /// Reads the licence file (Constant.PathLicense and Constant.LicFile) and makes it the current
        /// licence. Returns it, or null when the file is missing or cannot be read.
        /// </summary>
        public static LicenceData Load()
        {
            _licence = new LicenceProvider().Get(Path.Combine(Constant.PathLicense, Constant.LicFile));
            return _licence;
        }

        /// <summary>
        /// Reads a licence file without making it the current licence.
        /// </summary>
        public static LicenceData LoadToPreview(string path)
        {
            return new LicenceProvider().Get(path);
        }

        /// <summary>
        /// The current licence, for layouts that read its properties by name; null when none is loaded.
        /// </summary>
        public static LicenceData GetObject()
        {
            return _licence;
        }

        public static bool ValidLicense => _licence != null && _licence.ValidLicense;

        public static string Number => _licence?.Number ?? "";
        public static DateTime CreationDate => _licence?.CreationDate ?? DateTime.MinValue;
        public static string ModulesString => ValidLicense ? _licence.ModulesString : "";

        public static string ClientComercialName => _licence?.ComercialName ?? "";
        public static string ClientFiscalName => _licence?.FiscalName ?? "";
        public static string ClientAddress => _licence?.Address ?? "";
        public static string ClientPostalCode => _licence?.PostalCode ?? "";
        public static string ClientCity => _licence?.City ?? "";
        public static string ClientVat => _licence?.Vat ?? "";
        public static int ClientCountryCode => _licence?.CountryCode ?? 0;

        public static string PartnerKeyId => _licence?.PartnerKeyId ?? "";
        public static string PartnerName => _licence?.PartnerName ?? "";
        public static string SubPartnerKeyId => _licence?.SubPartnerKeyId ?? "";
        public static string SubPartnerName => _licence?.SubPartnerName ?? "";

        public static XDProg XDProgram => ValidLicense ? _licence.Program : XDProg.NoneValid;

        /// <summary>
        /// The program this installation runs as. No setting chooses another one, so it is the
        /// licence's program.
        /// </summary>
        public static XDProg DefaultXDProg => XDProgram;

        public static XDProgLine XDProgramLine => ValidLicense ? _licence.ProgramLine : XDProgLine.NoneValid;

        public static bool IsGC => XDProgram == XDProg.XDGC;

        public static XDBusinessModels BusinessModel => ValidLicense ? (XDBusinessModels)_licence.BusinessModel : XDBusinessModels.Tradicional;

        public static int MaxTerminalNumber => ValidLicense ? _licence.MaxTerminalNumber : 0;

        public static int MaxTableNumber => ValidLicense ? _licence.MaxTableNumber : 0;

        /// <summary>
        /// The last date the licence was confirmed online. DateTime.MinValue without a valid licence.
        /// </summary>
        public static DateTime DateWork => ValidLicense ? _licence.DateWork : DateTime.MinValue;

        public static DateTime XDActiveProtectionDate => ValidLicense ? _licence.ActiveProtectionDate : DateTime.MinValue;

        /// <summary>
        /// True once the active protection date is before today, and always without a valid licence.
        /// </summary>
        public static bool IsActiveProtectionExpired => XDActiveProtectionDate.Date < DateTime.Today;

        public static bool IsModuleActive(LicenseModules module)
        {
            if (!ValidLicense || _licence.Modules == null)
            {
                return false;
            }

            return _licence.Modules.Exists(x => x.Active && int.TryParse(x.KeyId, out int keyId) && keyId == (int)module);
        }

        /// <summary>
        /// Fills the licence placeholders of a print script with the client's data.
        /// </summary>
        public static string ReplaceLicenseInfo(string script)
        {
            if (string.IsNullOrEmpty(script))
            {
                return script;
            }

            return script.Replace("[$LIC_COMPANYNAME]", ClientComercialName)
                         .Replace("[$LIC_FISCALNAME]", ClientFiscalName)
                         .Replace("[$LIC_ADDRESS]", ClientAddress)
                         .Replace("[$LIC_POSTALCODE]", ClientPostalCode)
                         .Replace("[$LIC_CITY]", ClientCity)
                         .Replace("[$LIC_VAT]", ClientVat);
        }

        public static string GetDataWorkErrorMessage()
        {
            return string.Format("A licença {0} não é validada online há mais de 20 dias. Ligue o programa à Internet para validar a licença.", Number);
        }

        public static string GetDataWorkWarningMessage(DateTime networkDate, DateTime licenseDateWork)
        {
            int daysLeft = (int)(licenseDateWork.Date.AddDays(20) - networkDate.Date).TotalDays;
            return string.Format("A licença {0} não é validada online desde {1:dd-MM-yyyy}. Faltam {2} dias para o programa deixar de funcionar; ligue-o à Internet para validar a licença.", Number, licenseDateWork, daysLeft);
        }

        public static string GetLicPartnerBlockErrorMessage(DateTime blockDate)
        {
            return string.Format("A licença {0} está bloqueada pelo parceiro desde {1:dd-MM-yyyy}. Contacte o seu parceiro.", Number, blockDate);
        }

        public static string GetLicPartnerBlockWarningMessage(DateTime blockDate)
        {
            return string.Format("A licença {0} será bloqueada pelo parceiro em {1:dd-MM-yyyy}. Contacte o seu parceiro.", Number, blockDate);
        }
    }
}

using System;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using RalnoRa.Enumerations;
using RalnoRa.License;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Small helpers the business classes share: attributes of a property, whether a file is
    /// free, whether documents must carry the ATCUD.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// The attribute TAttribute on the property the expression names (t => t.Name), or null.
        /// </summary>
        public static TAttribute GetPropertyAttribute<TClass, TAttribute>(Expression<Func<TClass, object>> property) where TAttribute : Attribute
        {
            Expression body = property.Body;
            if (body is UnaryExpression)
            {
                // A value-type property is boxed to object: t => (object)t.Id.
                body = ((UnaryExpression)body).Operand;
            }

            var member = body as MemberExpression;
            if (member == null)
            {
                return null;
            }
            return member.Member.GetCustomAttribute<TAttribute>(true);
        }

        /// <summary>
        /// True when the file exists and no one else holds it open (a dump still being written is
        /// not ready).
        /// </summary>
        public static bool IsFileReady(string path)
        {
            try
            {
                using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    return true;
                }
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Documents of a Portuguese licence carry the ATCUD code, except under the 2018
        /// software-house model with active protection ending before Constant.ATCUD_AP_DATE (the
        /// rule ReceiptHeaderBE.ATCUD applies).
        /// </summary>
        public static bool NeedATCUDValidation()
        {
            if (XDLicence.ClientCountryCode != (int)XDGlobalCode.Portugal)
            {
                return false;
            }
            return !(XDLicence.BusinessModel == XDBusinessModels.SoftwareHouse2018 && XDLicence.XDActiveProtectionDate < Constant.ATCUD_AP_DATE);
        }
    }
}

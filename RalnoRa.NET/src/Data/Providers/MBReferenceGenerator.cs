using System;
using RalnoRa.Entities;

namespace RalnoRa.Data.Providers
{
    /// <summary>
    /// Makes the Multibanco references this program generates itself (when the reference service
    /// does not): 9 digits, the sub-entity (3), a counter (4) and two check digits, which the
    /// payment network computes over entity, reference and amount (weighted digit sum, mod 97).
    /// The counter follows the last reference of the entity with the same sub-entity; after 9999
    /// a new series starts again at 1. A reference whose documents and amount (HashCode) were
    /// already given one is not made twice.
    /// </summary>
    public static class MBReferenceGenerator
    {
        private static readonly int[] CheckWeights = { 51, 73, 17, 89, 38, 62, 45, 53, 15, 50, 5, 49, 34, 81, 76, 27, 90, 9, 30, 3 };

        /// <summary>
        /// True when a reference with the same documents and amount is stored; the stored one then
        /// replaces the given one.
        /// </summary>
        public static bool Exists(ref MBReference reference)
        {
            reference.GenerateHashCode();
            MBReference stored = new MBReferenceProvider().Find(reference.HashCode);
            if (stored == null)
                return false;
            reference = stored;
            return true;
        }

        /// <summary>
        /// Gives the reference its number and series. With checkExisting a reference already
        /// stored for the same documents and amount is returned instead (exists true).
        /// </summary>
        public static void FillGeneratedReference(ref MBReference reference, string subEntity, bool checkExisting, out bool exists)
        {
            exists = false;
            if (checkExisting && Exists(ref reference))
            {
                exists = true;
                return;
            }
            reference.GenerateHashCode();

            if (!int.TryParse(subEntity, out int sub) || sub < 0 || sub > 999)
                sub = 0;
            string prefix = sub.ToString("000");

            MBReference last = new MBReferenceProvider().GetLastEntry(reference.Entity, prefix);
            int serie = last?.Serie ?? 1;
            int counter = last == null ? 1 : (last.Reference / 100) % 10000 + 1;
            if (counter > 9999)
            {
                counter = 1;
                serie++;
            }

            string number = prefix + counter.ToString("0000");
            reference.Serie = serie;
            reference.Reference = int.Parse(number + CheckDigits(reference.Entity, number, reference.Amount));
        }

        /// <summary>The two check digits of entity (5 digits), reference (7) and amount (8, in cents).</summary>
        private static string CheckDigits(int entity, string number, decimal amount)
        {
            string control = entity.ToString("00000") + number + ((long)Math.Round(amount * 100, MidpointRounding.AwayFromZero)).ToString("00000000");
            int sum = 0;
            for (int i = 0; i < control.Length && i < CheckWeights.Length; i++)
                sum += (control[i] - '0') * CheckWeights[i];
            return (98 - sum % 97).ToString("00");
        }
    }
}

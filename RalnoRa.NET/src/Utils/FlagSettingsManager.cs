using System;
using System.Collections.Generic;
using System.Globalization;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    /// <summary>
    /// On/off options kept as one 64-bit mask per flags enum (AdvancedFlags...), stored in the
    /// Config table (Id "FlagSettings", SecondaryId the enum's name). The masks are read once and
    /// kept; Reload reads them again.
    /// </summary>
    public static class FlagSettingsManager
    {
        private const string ConfigId = "FlagSettings";
        private static readonly object _lock = new object();
        private static readonly Dictionary<Type, long> _masks = new Dictionary<Type, long>();

        private class FlagSettings : IConfig
        {
            public FlagSettings(Type enumType)
            {
                SecondaryId = enumType.Name;
            }

            public long Mask { get; set; }

            public string Id
            {
                get { return ConfigId; }
            }

            public string SecondaryId { get; private set; }

            public string Serialize()
            {
                return Mask.ToString(CultureInfo.InvariantCulture);
            }

            public bool Deserialize(string objectString)
            {
                long mask;
                if (!long.TryParse(objectString, NumberStyles.Integer, CultureInfo.InvariantCulture, out mask))
                {
                    return false;
                }
                Mask = mask;
                return true;
            }
        }

        public static bool HasFlag(AdvancedFlags flag)
        {
            return HasFlag<AdvancedFlags>(flag);
        }

        /// <summary>
        /// True when every bit of the flag is on. Without a database (or a stored mask) every
        /// flag is off.
        /// </summary>
        public static bool HasFlag<T>(T flag) where T : struct, IConvertible
        {
            long bits = Convert.ToInt64(flag, CultureInfo.InvariantCulture);
            if (bits == 0)
            {
                return false;
            }
            return (GetMask(typeof(T)) & bits) == bits;
        }

        /// <summary>
        /// Turns the flag's bits on or off and stores the mask.
        /// </summary>
        public static bool SetFlag<T>(T flag, bool value) where T : struct, IConvertible
        {
            long bits = Convert.ToInt64(flag, CultureInfo.InvariantCulture);
            long mask = GetMask(typeof(T));
            mask = value ? mask | bits : mask & ~bits;

            var settings = new FlagSettings(typeof(T)) { Mask = mask };
            bool saved = new ConfigProvider().Save(settings);
            if (saved)
            {
                lock (_lock)
                {
                    _masks[typeof(T)] = mask;
                }
            }
            return saved;
        }

        /// <summary>
        /// Forgets the masks read, so the next question reads them from the database again.
        /// </summary>
        public static void Reload()
        {
            lock (_lock)
            {
                _masks.Clear();
            }
        }

        private static long GetMask(Type enumType)
        {
            lock (_lock)
            {
                long mask;
                if (_masks.TryGetValue(enumType, out mask))
                {
                    return mask;
                }
            }

            long loaded = 0;
            if (Db.CurrentDatabase != null)
            {
                try
                {
                    var settings = new FlagSettings(enumType);
                    if (new ConfigProvider().Get(settings))
                    {
                        loaded = settings.Mask;
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    return 0;
                }
            }

            lock (_lock)
            {
                _masks[enumType] = loaded;
            }
            return loaded;
        }
    }
}

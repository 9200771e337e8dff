using System;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// The program's database: Configure builds CurrentDatabase from the settings (IniFile), Connect
    /// opens it. The data layer reports start-up progress through the splash events.
    /// </summary>
    public static partial class Db
    {
        /// <summary>The handle nearly every provider uses; null until Configure.</summary>
        public static DbUniversal CurrentDatabase { get; set; }

        /// <summary>Raised for each step of the database check at start-up.</summary>
        public static event EventHandler<IncrementSplashArgs> IncrementedSplash;
        /// <summary>Raised when the number of steps to come is known.</summary>
        public static event EventHandler<SetSplashCounterArgs> ResetSplashCounter;

        public static void OnIncrementedSplash(object sender, IncrementSplashArgs args)
        {
            IncrementedSplash?.Invoke(sender, args);
        }

        public static void OnResetSplashCounter(object sender, SetSplashCounterArgs args)
        {
            ResetSplashCounter?.Invoke(sender, args);
        }

        /// <summary>
        /// Builds CurrentDatabase from the settings read by IniFile.Load, without opening it.
        /// </summary>
        public static void Configure()
        {
            CurrentDatabase = new DbUniversal(IniFile.DbType, IniFile.DbUser, IniFile.DbPassword, IniFile.DbName,
                IniFile.DbServer, IniFile.DbPort, IniFile.DbExtraOptions, IniFile.DbPool);
        }

        /// <summary>Opens CurrentDatabase, configuring it first when Configure has not run.</summary>
        public static void Connect()
        {
            if (CurrentDatabase == null)
                Configure();
            CurrentDatabase.Open();
        }
    }
}

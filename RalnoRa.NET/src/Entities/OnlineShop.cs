/*
 * Runs a periodic background sync of online shop orders, driven by OnlineShopIntegrationSettings
 * passed to ConfigProvider.Get. StartSync creates a System.Timers.Timer only when AutoSyncOrders
 * is on, the interval is at least five minutes and SyncTerminal equals IniFile.Terminal. Each tick
 * reloads the settings and calls OnlineShopViewModel.StartAutoSync. StopSync drops both the
 * settings and the timer. The static fields are shared by every caller and by the timer callbacks,
 * which run on thread-pool threads.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using RalnoRa.Data;
using RalnoRa.Framework;
using RalnoRa.Plugins;
using RalnoRa.Utils;
using RalnoRa.ViewModel;

namespace RalnoRa.Entities
{
    public static class OnlineShop
    {
        private static OnlineShopIntegrationSettings _settings = new OnlineShopIntegrationSettings();
        public static IOnlineShopClient Current { get; set; }
        
        /// <summary>
        /// lista de plugins para sinccronizar items
        /// </summary>
        public static List<Lazy<IOnlineShopClient>> AllShops { get; set; }
        
        private static Timer _syncTimer;
        private static bool _isSyncingOrders = false;

        public static void StartSync()
        {
            if (_settings == null)
            {
                _settings = new OnlineShopIntegrationSettings();
            }
            ConfigProvider provider = new ConfigProvider(); 
            provider.Get(_settings);
            // StartSync toggles: when a timer already exists it closes that timer rather than
            // restarting it, so a second call stops syncing.
            if (_syncTimer == null)
            {
                if (_settings.AutoSyncOrders && _settings.SyncMinutesInterval >= 5)
                {
                    if (_settings.SyncTerminal == IniFile.Terminal)
                    {
                        _syncTimer = new Timer
                        {
                            AutoReset = true,
                            Interval = _settings.SyncMinutesInterval * 60 * 1000,
                        };
                        _syncTimer.Elapsed += SyncTimerOnElapsed;
                        _syncTimer.Start();
                    }
                }
            }
            else
            {
                _syncTimer.Close();
                _syncTimer = null;
            }
        }

        private static void SyncTimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            ConfigProvider provider = new ConfigProvider(); 
            provider.Get(_settings);
            if (_settings.AutoSyncOrders)
            {
                // Skips this tick while an earlier sync is still running, because Elapsed can fire
                // again before StartAutoSync returns.
                if (_isSyncingOrders)
                {
                    return;
                }

                try
                {
                    var shop = new OnlineShopViewModel();
                    _isSyncingOrders = true;
                    shop.StartAutoSync();
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
                finally
                {
                    _isSyncingOrders = false;
                }
            }
            else
            {
                // Turning AutoSyncOrders off in the stored config halts ticks at the next Elapsed.
                // The timer stays assigned, so the next StartSync takes the close branch.
                _syncTimer.Stop();
            }
        }

        public static void StopSync()
        {
            // Nulled so the next StartSync builds a fresh settings object with constructor
            // defaults before loading.
            _settings = null;
            _syncTimer?.Stop();
            _syncTimer = null;
        }
    }
}

/*
 * EventArgs subclass carrying a single settable integer count.
 */
using System;

namespace RalnoRa.Data
{
    public class SetSplashCounterArgs : EventArgs
    {
        public int Count { get; set; }
    }
}

/*
 * EventArgs subclass carrying a single settable message string.
 */
using System;

namespace RalnoRa.Data
{
    public class IncrementSplashArgs : EventArgs
    {
        public string Message { get; set; }
    }
}

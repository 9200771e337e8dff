namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Connection to the cash machine and where its second screen is shown.
    /// </summary>
    public class CashlogyConfig
    {
        public string IP { get; set; }
        public int Port { get; set; }
        public string ConnectorPath { get; set; }
        public bool ShowSecondScreen { get; set; }
        public int SecondScreenStartX { get; set; }
        public int SecondScreenStartY { get; set; }
        public int SecondScreenWidth { get; set; }
        public int SecondScreenHeight { get; set; }
    }
}

namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The loyalty point rules and the discounts points buy. Replacing the rule list tells the
    /// listeners, so that they rebuild what they derived from it.
    /// </summary>
    public class PointSystemSettings
    {
        private List<PointsConfig> _configList = new List<PointsConfig>();

        public event EventHandler ConfigListChanged;

        public List<PointsConfig> ConfigList
        {
            get { return _configList; }
            set
            {
                _configList = value ?? new List<PointsConfig>();
                ConfigListChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public List<PointsConfigDiscount> ConfigDiscountList { get; set; } = new List<PointsConfigDiscount>();
    }
}

/*
 * Abstract base for dashboard widgets. Subclasses supply content, configuration and the Refresh
 * event, while identity, capability flags, type ids and the factory key are plain settable
 * properties. Content is excluded from JSON serialization.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.Framework;
using Newtonsoft.Json;

namespace RalnoRa.GC.Widgets
{
    public abstract class Widget : IWidget
    {
        #region IWidget Members

        [JsonIgnore]
        public abstract object Content { get; set; }
        public abstract IConfigExtended Configuration { get; set; }
        public abstract event EventHandler<EventArgs> Refresh;
        public Guid Id { get; set; }
        public bool SupportsConfig { get; set; }
        public bool SupportsRefresh { get; set; }
        public WidgetID Type { get; set; }
        public WidgetTypeId WidgetType { get; set; }
        #endregion

        public virtual object Thumbnail { get; set; }

        public string WidgetFactoryKey { get; set; }

        protected Widget()
        {
        }

        /// <summary>
        /// Nested type, so outside code refers to it as Widget.WidgetException.
        /// </summary>
        public class WidgetException : Exception
        {
            public WidgetException(string message) : base(message) { }
        }
    }
}

/*
 * Records which email configuration, layout and recipient list one entity uses for one mailing
 * function, and can copy itself.
 */
using System.Collections.Generic;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class EmailConfigurationUsage
    {
        public EmailEntityType EntityType { get; set; }
        public string EntityId { get; set; }
        public FunctionsMailling Function { get; set; }
        public System.Guid EmailConfigurationId { get; set; }
        public EngineLayout Layout { get; set; }

        public List<string> Recipients { get; set; }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the clone shares the same Recipients list, and
        /// adding to either list changes both.
        /// </summary>
        public EmailConfigurationUsage Clone()
        {
            return (EmailConfigurationUsage)this.MemberwiseClone();
        }
    }
}

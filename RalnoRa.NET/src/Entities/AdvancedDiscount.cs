/*
 * Defines a discount rule: its start and end dates and weekdays, the terminals it includes, its
 * order, whether it is cumulative, and what it applies to.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class AdvancedDiscount
    {
        public bool Active { get; set; }
        public AppliesTo AppliedTo { get; set; }
        /// <summary>
        /// Document is 0, so a new discount applies to the document unless AppliedTo is set to
        /// Item.
        /// </summary>
        public enum AppliesTo
        {
            Document = 0,
            Item = 1
        }
        public bool Cumulative { get; set; }
        public string Description { get; set; }
        public DateTime EndDate { get; set; }
        public bool HasPreCompiledObject { get; set; }
        public Guid Id { get; set; }
        /// <summary>
        /// Null until assigned, like the other reference-typed fields here.
        /// </summary>
        public int[] IncludedTerminals { get; set; }
        public object Object { get; set; }
        public int Order { get; set; }
        public string PreCompiledObjectType { get; set; }
        public DateTime StartDate { get; set; }
        public string Target { get; set; }
        public object TargetObject { get; set; }
        public WeekDay WeekDaysAvailability { get; set; }
    }
}

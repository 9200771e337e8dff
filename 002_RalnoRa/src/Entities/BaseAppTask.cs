namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class BaseAppTask
    {
        public string Description { get; set; }
        public DateTime ExecutionDate { get; set; }
        public bool IsExecuting { get; set; }
        public bool IsNotify { get; set; }
        public bool IsNotifying { get; set; }
        public bool IsPersistent { get; set; }
        public AppTaskStatus Status { get; set; }
        public string TaskData { get; set; }
        public Guid TaskGuid { get; set; }
        public Type TaskType { get { return this.GetType(); } }
    }
}

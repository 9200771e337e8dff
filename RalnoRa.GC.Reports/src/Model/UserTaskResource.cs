namespace RalnoRa.Entities
{
    /// <summary>
    /// A row of UserTaskResources: a department (no parent, ParentId 0) or a project under one.
    /// </summary>
    public class UserTaskResource
    {
        public int Id { get; set; }

        public int ParentId { get; set; }

        public string Description { get; set; }

        public int DaysPlanned { get; set; }

        public bool IsDepartment
        {
            get { return ParentId == 0; }
        }
    }
}

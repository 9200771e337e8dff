using System;
using System.Collections.Generic;

namespace RalnoRa.Framework.Search
{
    /// <summary>
    /// One named value of an indexed entity.
    /// </summary>
    public class IndexField
    {
        public IndexField(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }

    /// <summary>
    /// What the search index keeps of one entity: its id and the fields searched.
    /// </summary>
    public class EntityIndexData
    {
        private readonly List<IndexField> _fields = new List<IndexField>();

        public EntityIndexData(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }

        public List<IndexField> Fields
        {
            get { return _fields; }
        }
    }

    /// <summary>
    /// One hit of a search: the entity type and id found, its text and the score (higher is
    /// better).
    /// </summary>
    public class SearchResult
    {
        public Type ObjectType { get; set; }

        public string Id { get; set; }

        public string Description { get; set; }

        public float Score { get; set; }

        public object Entity { get; set; }
    }
}

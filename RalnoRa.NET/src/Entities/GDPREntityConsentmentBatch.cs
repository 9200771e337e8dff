/*
 * Plain data record for a consent batch: its identifier, description, creation date and the
 * question texts keyed by integer; it has no logic and does not create the dictionary, so
 * Questions starts as null.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Entities
{
    public class GDPREntityConsentmentBatch
    {
        string _batchId;
        string _description;
        DateTime _creationDate;
        Dictionary<int, string> _questions;

        public string BatchId { get => _batchId; set => _batchId = value; }
        public string Description { get => _description; set => _description = value; }
        public DateTime CreationDate { get => _creationDate; set => _creationDate = value; }
        public Dictionary<int, string> Questions { get => _questions; set => _questions = value; }
    }
}

/*
 * Groups a personal-data holder, its GDPR settings and a list of questions as (integer, text,
 * flag) tuples.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    [ClassTranslation(40877)]
    public class ConsentmentFormData
    {
		public IPersonalDataHolder Entity { get; set; }
        public GDPRSettings GDPRSettings { get; set; }
        public List<Tuple<int, string, bool>> Questions { get; set; }
    }
}

using System.Collections;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.DataSync.Syncers
{
    /// <summary>
    /// Keeps the consent questions in memory (GlobalVars.EntityConsentmentQuestions, one config
    /// object) in step with changes made on other terminals.
    /// </summary>
    public class EntityConsentmentQuestionSynchronizer : InMemoryOperationProvider
    {
        public IEnumerable GetList()
        {
            return new[] { GlobalVars.EntityConsentmentQuestions };
        }

        void InMemoryOperationProvider.Save(object entity)
        {
            GlobalVars.EntityConsentmentQuestions = (EntityConsentmentQuestion)entity;
        }

        void InMemoryOperationProvider.Update(object entity)
        {
            GlobalVars.EntityConsentmentQuestions = (EntityConsentmentQuestion)entity;
        }

        /// <summary>
        /// The questions are gone: an empty set takes their place.
        /// </summary>
        void InMemoryOperationProvider.Delete(object entity)
        {
            GlobalVars.EntityConsentmentQuestions = new EntityConsentmentQuestion();
        }

        /// <summary>
        /// Reads the questions again from the config store; when none are stored the set is empty.
        /// </summary>
        public void ReloadList()
        {
            var questions = new EntityConsentmentQuestion();
            new ConfigProvider().Get(questions);
            GlobalVars.EntityConsentmentQuestions = questions;
        }
    }
}

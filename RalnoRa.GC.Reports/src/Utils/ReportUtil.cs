using System;
using System.Collections.Generic;

using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Utils
{
    public class SearchEventArgs<T>
    {
        public string SearchString;
        public T Columns;
    }

    public delegate T SearchEventHandler<T>(object sender, SearchEventArgs<T> ev);
    
    /// <summary>
    /// Lets a UI look an entity up by free text and get back both its key and its display
    /// description.
    /// </summary>
    public interface IEntityLookup<T, K>
    {
        /// <summary>
        /// The key is passed by ref so that an implementation can correct or normalise it while it
        /// resolves the entity.
        /// </summary>
        string GetDescription(ref K EntityKeyId, out T Entity);
        
        T Find(string searchString, out K EntityKeyId, out string description);
        
        T Find(object parent, string searchString, out K EntityKeyId, out string description);
        
        /// <summary>
        /// This overload searches the list it is given instead of running its own query.
        /// </summary>
        T Find(object parent, List<T> list, string searchString, out K EntityKeyId, out string description);
        
        void GetKeyAndDescription(T value, out K keyId, out string Description);
    }

    /// <summary>
    /// This delegate and the two below let report code ask the host to open, remove, or fetch the
    /// view model for a report identified by its guid.
    /// </summary>
    public delegate void CreateReportViewDelegate(ReportGeneratorArguments args);

    public delegate void RemoveReportDelegate(string guid, RalnoRa.Utils.GCReportType reportType);

    public delegate RalnoRa.Framework.ViewModelBase GetViewModelFromReport(Type reportType, string reportGuid); 

}

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Searech Method Definition
    /// </summary> 
    public delegate E FindEntityDelegate<E, T>(string searchString, out T EntityKeyId, out string description);

    /// <summary>
    /// Same contract as IEntityLookup.GetDescription, for callers that pass a delegate instead of a
    /// lookup object.
    /// </summary>
    public delegate string GetEntityDescriptionDelegate<E, T>(ref T EntityKeyId, out E Entity);

    public delegate void GetKeyAndDescription<E, T>(E entity, out T EntityKeyId, out string Description);

    /// <summary>
    /// Callbacks raised across one mailing run; processId links the started and finish calls for
    /// the same run.
    /// </summary>
    public interface IMailingNotification
    {
        void OnMailingStarted(MailingType mailingType, Guid processId);

        void OnMessageSend(object entity, EngineLayout layout, string[] recipients);

        void OnMailingFinish(MailingType mailingType, Guid processId);
    }

    /// <summary>
    /// This flag indicates which type of values has the parameter
    /// </summary>
    public enum ParamAvailableValue
    {
        /// <summary>
        /// Doesn't has any fixed values
        /// </summary>
        None,

        /// <summary>
        /// Has a list of values that user can select
        /// </summary>
        ValuesList,

        /// <summary>
        /// Has a Query Clause that user can select
        /// </summary>
        QueryResult
    }

    /// <summary>
    /// Default Value Type for parameter
    /// </summary>
    public enum ParamDefaultValue
    {
        /// <summary>
        /// No default value
        /// </summary>
        None,

        /// <summary>
        /// User can select a specif value for this parameter
        /// </summary>
        SpecifyValue, 

        /// <summary>
        /// User can select a function to be applied: ex TODAY, DATEADD, FISCALYEAR, FISCALMONTH
        /// </summary>
        DateTimeFunction 
    }

    /// <summary>
    /// The state of a series after it tries to sync its data.
    /// </summary>
    public enum SerieCommunicationState
    {
        Sucess,

        NeedUpdate,

        NotUpdatable
    }
}

using RalnoRa.Entities;

namespace RalnoRa.Framework
{
    public interface ICRMView
    {
        /// <summary>
        /// The entity the view is showing or editing.
        /// </summary>
        Entity CurrentEntity { get; set; }
        bool CreateReportsMenu { get; }
        bool IsDefaultView { get; }
        /// <summary>
        /// Sets if the form must be shown or not. I.E.: in the history we don't want to show a form.
        /// </summary>
        bool Hide { get; }
    }
}

/*
 * Contract for view layout and settings: the view, its layout objects and default settings, a
 * settings id, and saving and loading settings.
 */
using System;
using RalnoRa.Entities;

namespace RalnoRa.Framework
{
    public interface IViewConfig
    {
        IView Iview { get; }
        object RootGroup { get; }
        EntityModelSettings DefaultSettings { get; }
        object ExtraFieldsPanel { get; }
        Boolean AllowIncludeReports { get; }
        Object DockLayoutManager { get; }
        ViewModelBase ViewModelBase { get; }
        Boolean UseViewId { get; }
        string GetSettingsId();
        void SaveSettings();
        /// <summary>
        /// loadMode defaults to LoadSettingsMode.All when it is omitted.
        /// </summary>
        void LoadSettings(LoadSettingsMode loadMode = LoadSettingsMode.All);
    }
}

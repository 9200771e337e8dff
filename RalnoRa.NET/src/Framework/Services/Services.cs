using System;
using System.Collections.Generic;
using RalnoRa.GC.Widgets;

namespace RalnoRa.Framework.Services
{
    /// <summary>
    /// A registry of named services: registering a key again replaces the service, and an
    /// unknown key gives null. Safe to use from several threads.
    /// </summary>
    public class ServiceRegistry<TKey, TService> where TService : class
    {
        private readonly Dictionary<TKey, TService> _services = new Dictionary<TKey, TService>();
        private readonly object _lock = new object();

        public void Register(TKey key, TService service)
        {
            lock (_lock)
            {
                _services[key] = service;
            }
        }

        public bool Unregister(TKey key)
        {
            lock (_lock)
            {
                return _services.Remove(key);
            }
        }

        public TService GetService(TKey key)
        {
            if (key == null)
            {
                return null;
            }
            lock (_lock)
            {
                TService service;
                return _services.TryGetValue(key, out service) ? service : null;
            }
        }

        public List<KeyValuePair<TKey, TService>> GetAll()
        {
            lock (_lock)
            {
                return new List<KeyValuePair<TKey, TService>>(_services);
            }
        }
    }

    /// <summary>
    /// Factories of the dashboard widgets, by the key a saved widget layout names (its ReportId).
    /// </summary>
    public static class WidgetService
    {
        private static readonly ServiceRegistry<string, IWidgetFactory> _registry = new ServiceRegistry<string, IWidgetFactory>();

        public static void Register(string key, IWidgetFactory factory)
        {
            _registry.Register(key, factory);
        }

        public static IWidgetFactory GetService(string key)
        {
            return _registry.GetService(key);
        }

        public static List<KeyValuePair<string, IWidgetFactory>> GetAll()
        {
            return _registry.GetAll();
        }
    }

    /// <summary>
    /// Factories of the widgets served to the cloud dashboard, by widget type name (the name of
    /// the widget class, as a DashboardWidget's WidgetTypeName holds it).
    /// </summary>
    public static class CloudWidgetService
    {
        private static readonly ServiceRegistry<string, ICloudWidgetFactory> _registry = new ServiceRegistry<string, ICloudWidgetFactory>();

        public static void Register<T>(ICloudWidgetFactory factory) where T : ICloudWidget
        {
            _registry.Register(typeof(T).Name, factory);
        }

        public static void Register(string widgetTypeName, ICloudWidgetFactory factory)
        {
            _registry.Register(widgetTypeName, factory);
        }

        public static ICloudWidgetFactory GetService(string widgetTypeName)
        {
            return _registry.GetService(widgetTypeName);
        }

        public static List<KeyValuePair<string, ICloudWidgetFactory>> GetAll()
        {
            return _registry.GetAll();
        }
    }

    /// <summary>
    /// The cloud dashboard service the start registers (key "ICloudDashboardService"); the cloud
    /// connection asks it for dashboards and widget values.
    /// </summary>
    public static class CloudDashboardService
    {
        private static readonly ServiceRegistry<string, ICloudDashboardService> _registry = new ServiceRegistry<string, ICloudDashboardService>();

        public static void Register(string key, ICloudDashboardService service)
        {
            _registry.Register(key, service);
        }

        public static ICloudDashboardService GetService(string key)
        {
            return _registry.GetService(key);
        }
    }

    /// <summary>
    /// Entity search providers (an IEntityLookup&lt;E,T&gt; presenter) by entity type.
    /// </summary>
    public static class EntityLookupService
    {
        private static readonly ServiceRegistry<Type, object> _registry = new ServiceRegistry<Type, object>();

        public static void Register(Type entityType, object lookup)
        {
            _registry.Register(entityType, lookup);
        }

        public static object GetService(Type entityType)
        {
            return _registry.GetService(entityType);
        }
    }

    /// <summary>
    /// View factories by the entity type they show; registered with the view model type used to
    /// open that entity.
    /// </summary>
    public static class ViewFactoryService
    {
        private static readonly ServiceRegistry<Type, Tuple<ViewFactory, Type>> _registry = new ServiceRegistry<Type, Tuple<ViewFactory, Type>>();

        public static void Register(Type entityType, ViewFactory factory, Type viewModelType)
        {
            _registry.Register(entityType, Tuple.Create(factory, viewModelType));
        }

        /// <summary>
        /// The factory for the entity type, and in viewModelType the view model to create; null
        /// (and a null type) when none is registered.
        /// </summary>
        public static ViewFactory GetServiceFromEntity(Type entityType, out Type viewModelType)
        {
            var entry = _registry.GetService(entityType);
            viewModelType = entry == null ? null : entry.Item2;
            return entry == null ? null : entry.Item1;
        }
    }

    /// <summary>
    /// Wizards by name.
    /// </summary>
    public static class WizardFactoryService
    {
        private static readonly ServiceRegistry<string, WizardFactory> _registry = new ServiceRegistry<string, WizardFactory>();

        public static void Register(string key, WizardFactory factory)
        {
            _registry.Register(key, factory);
        }

        public static WizardFactory GetService(string key)
        {
            return _registry.GetService(key);
        }
    }
}

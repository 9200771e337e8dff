/*
 * Collects every registered entity plugin whose value implements IEntityExtensions<T>, then
 * forwards each view-model or entity lifecycle event to those plugins in the order they were
 * collected. The list is fixed once the constructor finishes, so plugins registered later are not
 * seen by an existing manager. The plugins share no state through it.
 */
using System.Collections.Generic;
using RalnoRa.Entities;
using RalnoRa.Framework;

namespace RalnoRa.Plugins.Manager
{
    public class EntityExtensionManager<T>
    {
        private readonly List<IEntityExtensions<T>> _entityPlugins = new List<IEntityExtensions<T>>();

        public EntityExtensionManager()
        {
            // With no registry the manager stays empty, so every hook does nothing and validation
            // returns only its initial success response.
            if (DocumentExtensionManager.EntityPlugins == null)
            {
                return;
            }
            foreach (var plugin in DocumentExtensionManager.EntityPlugins)
            {
                var value = plugin.Value;
                // Plugins of other entity types sit in the same registry and are filtered out
                // here.
                if (value is IEntityExtensions<T>)
                {
                    _entityPlugins.Add(value as IEntityExtensions<T>);
                }
            }
        }

        public void OnInitialize(ViewModelBase<T> viewModel)
        {
            foreach (var plugin in _entityPlugins)
            {
                plugin.Initialize(viewModel);
            }
        }

        public void OnCreate(T entity)
        {
            foreach (var plugin in _entityPlugins)
            {
                plugin.OnCreate(entity);
            }
        }

        public void OnDelete(T entity)
        {
            foreach (var plugin in _entityPlugins)
            {
                plugin.OnDelete(entity);
            }
        }

        public void OnSaved(T entity, bool isNew)
        {
            foreach (var plugin in _entityPlugins)
            {
                plugin.OnSaved(entity, isNew);
            }
        }

        public FunctionResponse OnValidating(T entity, bool forDelete)
        {
            // Starting from a success response means validation passes when no plugin is present.
            // Each plugin's result is then folded in through Merge in list order.
            var response =  new FunctionResponse(true);
            foreach (var plugin in _entityPlugins)
            {
                response.Merge(plugin.OnValidating(entity, forDelete));
            }
            return response;
        }

        public void Finalize(ViewModelBase<T> viewModel)
        {
            foreach (var plugin in _entityPlugins)
            {
                plugin.Finalize(viewModel);
            }
        }
    }
}

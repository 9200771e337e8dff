/*
 * Typed lifecycle hooks for entities: OnSaved tells whether the entity was new, and OnValidating
 * returns a FunctionResponse, with forDelete marking validation before a delete.
 */
using System.ComponentModel.Composition;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.Plugins
{
    public interface IEntityExtensions<T> : IEntityExtensions
    {
        void Initialize(ViewModelBase<T> viewModel);

        void OnCreate(T entity);

        void OnDelete(T entity);

        void OnSaved(T entity, bool isNew);

        FunctionResponse OnValidating(T entity, bool forDelete);

        void Finalize(ViewModelBase<T> viewModel);
    }
}

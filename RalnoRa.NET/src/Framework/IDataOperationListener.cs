/*
 * Disposable listener that is called on create, read, update, delete and edit checks, and that
 * names the Types it wants to hear about.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Entities;

namespace RalnoRa.Framework
{
    public interface IDataOperationListener : IDisposable
    {
        void OnCreate(Object entity);
        void OnRead(Object entity);
        void OnUpdate(Object entity);
        void OnDelete(Object entity);
        void OnCheckEdition(EntityCheckMessage message);
        List<Type> GetTypesToListen();
    }
}

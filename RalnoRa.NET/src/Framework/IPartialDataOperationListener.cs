/*
 * Disposable listener that receives partial updates for type T as name-value pairs.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Framework
{
    public interface IPartialDataOperationListener : IDisposable
    {
        void OnPartialUpdate<T>(IEnumerable<KeyValuePair<string, object>> values);
    }
}

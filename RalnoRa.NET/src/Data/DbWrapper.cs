/*
 * Runs a caller's delegate in one of two ways. The first way pools a cloned connection of the
 * current database in DbContexts, under a key naming the calling method, and releases it
 * afterwards. The second way commits the current transaction first, then starts a new one once the
 * delegate returns. Each way has a value-returning overload and a void overload.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace RalnoRa.Data
{
    public static class DbWrapper
    {
        public static T WrapWithContext<T>(Func<T> contextCall)
        {
            var thr = new StackTrace(false);
            MethodBase callingMethod = thr.GetFrame(1).GetMethod();
            // Frame 1 is the method that called this wrapper. A call from Bar() in class Repo
            // gives the key "Repo.Void Bar()". "Base" is used when the method has no declaring
            // type.
            string key = $"{callingMethod.DeclaringType?.Name ?? "Base"}.{callingMethod.ToString()}";

            DbContexts.AddToPoolWithHint(key, Db.CurrentDatabase.Clone().GetUnderlyingConnection());

            // If the call throws, DisposeWithHint still runs and the pooled connection is
            // released under this key.
            T result;
            try
            {
                result = contextCall.Invoke();
            }
            finally
            {
                DbContexts.DisposeWithHint(key);
            }
            
            return result;
        }

        public static void WrapWithContext(Action contextCall)
        {
            var thr = new StackTrace(false);
            MethodBase callingMethod = thr.GetFrame(1).GetMethod();
            string key = $"{callingMethod.DeclaringType?.Name ?? "Base"}.{callingMethod.ToString()}";

            DbContexts.AddToPoolWithHint(key, Db.CurrentDatabase.Clone().GetUnderlyingConnection());
            try
            {
                contextCall.Invoke();
            }
            finally
            {
                DbContexts.DisposeWithHint(key);
            }
        }
        
        public static T CommitBeforeExecute<T>(Func<T> contextCall)
        {
            Db.CurrentDatabase.CommitTransaction();
            // The delegate runs outside any transaction. If it throws, StartTransaction is not
            // reached.
            T result = contextCall.Invoke();
            Db.CurrentDatabase.StartTransaction();
            return result;
        }
        
        public static void CommitBeforeExecute(Action contextCall)
        {
            Db.CurrentDatabase.CommitTransaction();
            contextCall.Invoke();
            Db.CurrentDatabase.StartTransaction();
        }
    }
}

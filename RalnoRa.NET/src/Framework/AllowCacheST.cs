/*
 * A static hook, null at first, that decides for each view model whether caching is allowed.
 */
namespace RalnoRa.Framework {
    public delegate bool AllowCacheDelegate(ViewModelBase viewModelBase);

    public static class AllowCacheST {
        public static AllowCacheDelegate AllowCacheDelegate = null;
    }
}

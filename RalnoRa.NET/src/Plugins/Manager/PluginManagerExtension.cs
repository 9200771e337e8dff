/*
 * Static managers hold plugin sets in public static fields and forward host events to each plugin
 * in the order its collection enumerates. Each call re-checks the field for null, walks the
 * collection, and reads Lazy.Value, which creates a plugin instance on first use and reuses it
 * afterwards. Error handling differs by method: some hooks swallow exceptions, some let them reach
 * the caller, and the two conversion checks fold failures into a FunctionResponse. The view
 * manager reaches generic plugin hooks through reflection, keyed by the view model's runtime type.
 * No order between hooks is enforced here, since each method only forwards its arguments.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using RalnoRa.Business;
using RalnoRa.Entities;
using RalnoRa.Framework;

namespace RalnoRa.Plugins.Manager
{
    /// <summary>
    /// Fans document events out to every loaded plugin. Each collection stays null until it is
    /// assigned, and a null collection means the event is skipped.
    /// </summary>
    public static class DocumentExtensionManager
    {
        /// <summary>
        /// Reassigning this field takes effect on the next call. A foreach already running keeps
        /// the sequence it started with, because the field is read once per loop.
        /// </summary>
        public static IEnumerable<Lazy<IDocumentExtensions>> DocumentPlugins;
        /// <summary>
        /// These plugins get the SalesDocumentManager as well, unlike the two-argument detail hook
        /// on DocumentPlugins.
        /// </summary>
        public static IEnumerable<Lazy<IDetailValueChange>> DetailPlugins;
        public static IEnumerable<Lazy<IEntityExtensions>> EntityPlugins;
        /// <summary>
        /// One list serves conversion start, ConvertDocument, Validate, save start and
        /// DocumentSaved.
        /// </summary>
        public static IEnumerable<Lazy<IDocumentConverterExtensions>> DocumentConversionPlugins;
        public static IEnumerable<Lazy<RalnoRa.Business.Document.IDocumentImporter>> DocumentImporters;

        public static void EntityChange(ViewModelBase viewModel, Entity newEntity)
        {
            // Exceptions are swallowed here. A failing plugin stops the remaining plugins from
            // being notified, but the caller is never interrupted.
            try
            {
                if (DocumentPlugins == null)
                {
                    return;
                }
                foreach (var plugin in DocumentPlugins)
                {
                    // Reading Value may construct the plugin, so the same empty handler catches a
                    // failure in the constructor and a failure in the hook.
                    plugin.Value.OnCustomerChanged(viewModel, newEntity);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// These covenant hooks have no try/catch, so a plugin exception propagates to the caller.
        /// </summary>
        public static void VerifiedCovenantAgreements(ViewModelBase covenantAgreementsViewModel)
        {
            if (DocumentPlugins == null)
            {
                return;
            }
            foreach (var plugin in DocumentPlugins)
            {
                // A throw from one plugin leaves the method mid-loop, and later plugins are not
                // notified of the verification.
                plugin.Value.OnCovenantAgreementVerified(covenantAgreementsViewModel);
            }
        }

        public static void CovenantAgreementProcess(DocumentGenerationSettings settings)
        {
            if (DocumentPlugins == null)
            {
                return;
            }
            foreach (var plugin in DocumentPlugins)
            {
                plugin.Value.OnCovenantAgreementProcess(settings);
            }
        }

        /// <summary>
        /// This uses a positive null test instead of an early return, but it behaves like the other
        /// covenant hooks here.
        /// </summary>
        public static void CovenantAgreementSave(CovenantsAgreement agreement)
        {
            if (DocumentPlugins != null)
            {
                foreach (var plugin in DocumentPlugins)
                {
                    plugin.Value.OnCovenantAgreementSave(agreement);
                }
            }
        }

        /// <summary>
        /// The detail is passed through as given, including null, because nothing here checks it.
        /// </summary>
        public static void SelectedDetailChanged(SalesDocumentDetail detail)
        {
            try
            {
                if (DocumentPlugins != null)
                {
                    foreach (var plugin in DocumentPlugins)
                    {
                        plugin.Value.OnSelectedDetailChanged(detail);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only DetailPlugins get the manager. DocumentPlugins get just the detail and the property
        /// name.
        /// </summary>
        public static void DetailValueChanged(SalesDocumentManager manager, SalesDocumentDetail detail, string propertyName)
        {
            try
            {
                // Both plugin kinds receive the event. A throw from a document plugin also skips
                // every detail plugin.
                if (DocumentPlugins != null)
                {
                    foreach (var plugin in DocumentPlugins)
                    {
                        plugin.Value.OnDetailValueChanged(detail, propertyName);
                    }
                }
                // This runs even when DocumentPlugins is null, because the two null checks are
                // independent.
                if (DetailPlugins != null)
                {
                    foreach (var plugin in DetailPlugins)
                    {
                        plugin.Value.OnDetailValueChanged(manager, detail, propertyName);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Failures are swallowed, so no conversion plugin can stop a conversion run from here.
        /// </summary>
        public static void ConversionProcessStarted()
        {
            try
            {
                if (DocumentConversionPlugins != null)
                {
                    foreach (var plugin in DocumentConversionPlugins)
                    {
                        plugin.Value.ConversionProcessStarted();
                    }
                }
            }
            catch
            {
            }
        }

        public static FunctionResponse ConvertDocument(ItemTransactionDocument document)
        {
            // Starts as success and merges each plugin's response. If a plugin throws, the
            // responses merged so far are returned and the response is marked as failed.
            var response = new FunctionResponse() { Success = true };
            try
            {
                if (DocumentConversionPlugins != null)
                {
                    foreach (var plugin in DocumentConversionPlugins)
                    {
                        // Responses merge in enumeration order. With plugins A, B and C, where B
                        // throws, only A's response has been merged and C is never called.
                        response.Merge(plugin.Value.ConvertDocument(document));
                    }
                }
            }
            catch
            {
                // Only the Success flag records the failure. The exception is discarded and adds
                // nothing else to the response.
                response.Success = false;
            }
            // With a null plugin list, the untouched response goes back, so the caller sees
            // success.
            return response;
        }

        /// <summary>
        /// This follows the same merge-and-catch pattern as ConvertDocument, calling each plugin's
        /// Validate instead.
        /// </summary>
        public static FunctionResponse Validate(ItemTransactionDocument document)
        {
            var response = new FunctionResponse() { Success = true };
            try
            {
                if (DocumentConversionPlugins != null)
                {
                    foreach (var plugin in DocumentConversionPlugins)
                    {
                        response.Merge(plugin.Value.Validate(document));
                    }
                }
            }
            catch
            {
                // After a throw, Success is false whatever the responses merged before it held.
                response.Success = false;
            }
            return response;
        }

        /// <summary>
        /// Like ConversionProcessStarted, it takes no arguments and swallows every plugin failure.
        /// </summary>
        public static void SaveProcessStarted()
        {
            try
            {
                if (DocumentConversionPlugins != null)
                {
                    foreach (var plugin in DocumentConversionPlugins)
                    {
                        plugin.Value.SaveProcessStarted();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Plugins after a failing one are not told the document was saved, and the caller is not
        /// told of the failure either.
        /// </summary>
        public static void DocumentSaved(ItemTransactionDocument document)
        {
            try
            {
                if (DocumentConversionPlugins != null)
                {
                    foreach (var plugin in DocumentConversionPlugins)
                    {
                        plugin.Value.DocumentSaved(document);
                    }
                }
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// View plugins are generic over the concrete view model type. The matching generic method is
    /// built by reflection once per runtime type and then cached.
    /// </summary>
    public static class SimpleViewExtensionManager
    {
        /// <summary>
        /// Only plugins that also implement ISimpleViewExtensions&lt;T&gt; for a concrete view
        /// model type are ever called. The base interface alone does nothing here.
        /// </summary>
        public static IEnumerable<Lazy<ISimpleViewExtensions>> PluginList;

        /// <summary>
        /// Maps a runtime view model type to Bind closed over that type. Entries are never removed,
        /// so the cache grows by one entry per distinct type.
        /// </summary>
        private static readonly Dictionary<Type, MethodInfo> BindMethodCache = new Dictionary<Type, MethodInfo>();

        public static void BindView(ViewModelBase viewModel)
        {
            // The runtime type, not the static ViewModelBase, selects the generic argument. A null
            // viewModel throws here before any plugin runs.
            var type = viewModel.GetType();
            if (!BindMethodCache.ContainsKey(type))
            {
                // The lookup must find the private static Bind by name, so renaming it breaks
                // this. The caches are not synchronized.
                var method = typeof(SimpleViewExtensionManager).GetMethod("Bind", BindingFlags.Static | BindingFlags.NonPublic)?.MakeGenericMethod(type);
                BindMethodCache.Add(type, method);
            }
            // Exceptions raised by plugins arrive wrapped in TargetInvocationException.
            BindMethodCache[type].Invoke(null, new object[] { viewModel });
        }

        /// <summary>
        /// For example, a view model of runtime type V makes BindView call Bind&lt;V&gt;, which
        /// reaches only plugins implementing ISimpleViewExtensions&lt;V&gt;.
        /// </summary>
        private static void Bind<T>(T viewModel) where T : ViewModelBase
        {
            if (PluginList == null)
            {
                return;
            }
            foreach (var pDefine in PluginList)
            {
                // Plugins that do not implement the interface for exactly this type are skipped.
                var plugin = pDefine.Value as ISimpleViewExtensions<T>;
                // Every matching plugin is called in list order. A throw ends the loop and reaches
                // BindView's caller wrapped by Invoke.
                plugin?.Bind(viewModel);
            }
        }

        /// <summary>
        /// Each operation has its own cache, so the first Show of a type builds a new entry even if
        /// that type was already bound.
        /// </summary>
        private static readonly Dictionary<Type, MethodInfo> ShowMethodCache = new Dictionary<Type, MethodInfo>();

        public static void ShowView(ViewModelBase viewModel)
        {
            var type = viewModel.GetType();
            if (!ShowMethodCache.ContainsKey(type))
            {
                // This is the same lookup as in BindView and depends in the same way on the
                // private method's name.
                var method = typeof(SimpleViewExtensionManager).GetMethod("Show", BindingFlags.Static | BindingFlags.NonPublic)?.MakeGenericMethod(type);
                ShowMethodCache.Add(type, method);
            }
            ShowMethodCache[type].Invoke(null, new object[] { viewModel });
        }

        private static void Show<T>(T viewModel) where T : ViewModelBase
        {
            if (PluginList == null)
            {
                return;
            }
            foreach (var pDefine in PluginList)
            {
                var plugin = pDefine.Value as ISimpleViewExtensions<T>;
                plugin?.Show(viewModel);
            }
        }

        private static readonly Dictionary<Type, MethodInfo> HideMethodCache = new Dictionary<Type, MethodInfo>();

        public static void HideView(ViewModelBase viewModel)
        {
            var type = viewModel.GetType();
            if (!HideMethodCache.ContainsKey(type))
            {
                var method = typeof(SimpleViewExtensionManager).GetMethod("Hide", BindingFlags.Static | BindingFlags.NonPublic)?.MakeGenericMethod(type);
                HideMethodCache.Add(type, method);
            }
            HideMethodCache[type].Invoke(null, new object[] { viewModel });
        }

        private static void Hide<T>(T viewModel) where T : ViewModelBase
        {
            if (PluginList == null)
            {
                return;
            }
            foreach (var pDefine in PluginList)
            {
                var plugin = pDefine.Value as ISimpleViewExtensions<T>;
                plugin?.Hide(viewModel);
            }
        }

        private static readonly Dictionary<Type, MethodInfo> CloseMethodCache = new Dictionary<Type, MethodInfo>();

        /// <summary>
        /// Returns whether closing may go ahead. It is true unless a matching plugin answers false.
        /// </summary>
        public static bool CloseView(ViewModelBase viewModel)
        {
            var type = viewModel.GetType();
            if (!CloseMethodCache.ContainsKey(type))
            {
                var method = typeof(SimpleViewExtensionManager).GetMethod("Close", BindingFlags.Static | BindingFlags.NonPublic)?.MakeGenericMethod(type);
                CloseMethodCache.Add(type, method);
            }
            // Invoke returns Close's bool boxed as object, and the cast unboxes it.
            return (bool) CloseMethodCache[type].Invoke(null, new object[] { viewModel });
        }

        /// <summary>
        /// Any one plugin can veto closing. The loop stops at the first false result, and later
        /// plugins are not asked.
        /// </summary>
        private static bool Close<T>(T viewModel) where T : ViewModelBase
        {
            if (PluginList == null)
            {
                // With no plugin list, closing is allowed.
                return true;
            }
            // Starting at true means a list with no matching plugin also allows closing.
            var result = true;
            foreach (var pDefine in PluginList)
            {
                var plugin = pDefine.Value as ISimpleViewExtensions<T>;
                if (plugin != null)
                {
                    // A plugin that does not match the type leaves the previous result unchanged.
                    result = plugin.Close(viewModel);
                }
                // For example: A returns true, B does not match, C returns false and D matches.
                // The result is true, stays true, turns false, and the loop breaks, so D never
                // runs and false is returned.
                if (!result)
                {
                    break;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Answers whether any plugin supplies a panel for a given view type.
    /// </summary>
    public static class PainelViewExtensionManager
    {
        public static IEnumerable<Lazy<IPainelViewExtension>> PainelView;

        /// <summary>
        /// Returns a non-null marker only when some plugin targets exactly this view type, and null
        /// otherwise. Callers can only test it for null.
        /// </summary>
        public static object GetPainel(Type viewType)
        {
            if (PainelView == null)
            {
                return null;
            }
            foreach (var pDefine in PainelView)
            {
                // Type equality is exact, so a plugin targeting a base class does not match a
                // derived view type. Plugins after the first match are never created, because
                // their Value is not read.
                if (pDefine.Value.ViewType == viewType)
                {
                    // The text carries no meaning beyond being non-null.
                    return "I Found One";
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Forwards covenant agreement stages to plugins. Nothing is caught, so one plugin's exception
    /// aborts the whole stage.
    /// </summary>
    public static class CovenantAgreementExtensionsManager
    {
        /// <summary>
        /// These plugins get whole lists in the start and finish calls, as well as single items in
        /// Process and Save.
        /// </summary>
        public static IEnumerable<Lazy<ICovenantAgreementExtensions>> PluginList;

        public static void Verified(ViewModelBase covenantAgreementsViewModel)
        {
            if (PluginList == null)
            {
                return;
            }
            foreach (var pDefine in PluginList)
            {
                pDefine.Value.Verified(covenantAgreementsViewModel);
            }
        }

        /// <summary>
        /// The whole settings list is passed at once, while Process receives a single settings
        /// object.
        /// </summary>
        public static void ProcessStart(List<DocumentGenerationSettings> documentGenerationSettingList)
        {
            if (PluginList == null)
            {
                return;
            }
            foreach (var pDefine in PluginList)
            {
                pDefine.Value.ProcessStart(documentGenerationSettingList);
            }
        }

        public static void Process(DocumentGenerationSettings settings)
        {
            if (PluginList == null)
            {
                return;
            }
            foreach (var pDefine in PluginList)
            {
                pDefine.Value.Process(settings);
            }
        }

        /// <summary>
        /// haveErrors is forwarded unchanged. This class never computes it.
        /// </summary>
        public static void ProcessFinish(bool haveErrors, List<CovenantsAgreement> covenantsAgreementList)
        {
            if (PluginList == null)
            {
                return;
            }
            foreach (var pDefine in PluginList)
            {
                pDefine.Value.ProcessFinish(haveErrors, covenantsAgreementList);
            }
        }

        public static void SaveStart(List<CovenantsAgreement> covenantsAgreementList)
        {
            if (PluginList == null)
            {
                return;
            }
            foreach (var pDefine in PluginList)
            {
                pDefine.Value.SaveStart(covenantsAgreementList);
            }
        }

        public static void Save(CovenantsAgreement agreement)
        {
            if (PluginList == null)
            {
                return;
            }
            foreach (var pDefine in PluginList)
            {
                pDefine.Value.Save(agreement);
            }
        }

        /// <summary>
        /// Mirrors ProcessFinish for the save stage and passes the same flag and list shape.
        /// </summary>
        public static void SaveFinish(bool haveErrors, List<CovenantsAgreement> covenantsAgreementList)
        {
            if (PluginList == null)
            {
                return;
            }
            foreach (var pDefine in PluginList)
            {
                pDefine.Value.SaveFinish(haveErrors, covenantsAgreementList);
            }
        }
    }
}

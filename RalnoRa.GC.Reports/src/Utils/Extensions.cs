/*
 * Extension helpers for report code that count parameters across parameter groups and add menu
 * buttons whose commands are registered with the command broker for a view. They also find which
 * properties of a report's values type carry an EntityType attribute for a given entity type. The
 * shorter menu button overload forwards to the full one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Utils
{
    public static class Extensions
    {

        /// <summary>
        /// Groups whose Parameters is null count as zero.
        /// </summary>
        public static int GetParametersCount(this List<ReportParameterGroup> paramGroups)
        {
            return paramGroups.Sum(p => p.Parameters == null ? 0 : p.Parameters.Count());
        }

        /// <summary>
        /// Counts only parameters that are visible, enabled and not dynamic. For example, a group
        /// holding one hidden, one dynamic and one plain parameter adds 1.
        /// </summary>
        public static int GetVisibleParametersCount(this List<ReportParameterGroup> paramGroups)
        {
            return paramGroups.Sum(p => p.Parameters == null ? 0 : p.Parameters.Count(x => x.IsVisible && !x.Dynamic && x.IsEnabled));
        }

        internal static MenuButton AppendMenuButton(this MenuGroup group, 
                                           string viewId,
                                           String key, 
                                           String caption,
                                           CommandParameter commandParameter,
                                           String smallIcon,
                                           String icon,
                                           Action<CommandParameter> command,
                                           String hint = null, 
                                           Func<CommandParameter, bool> canExecute = null)
        {

            //Create new Command on a command Broker for takes care of it
            DelegateCommand<CommandParameter> dele = new DelegateCommand<CommandParameter>(key, command, canExecute);
            // The passed command parameter is changed in place so its CommandId matches the key
            // the command is registered under.
            commandParameter.CommandId = key;
            CommandBroker.RegisterViewCommand(viewId, dele);
            // Both icons are looked up by name through the resource manager.
            MenuButton result = new MenuButton(key, caption, key, commandParameter) { SmallIcon = Resources.ResourceManager.GetImage(smallIcon), Icon = Resources.ResourceManager.GetImage(icon), Hint = hint };
            group.Items.Add(result);

            return result;

        }

        /// <summary>
        /// The same button, with the argument names some reports use. The style context is a
        /// screen style and is not used here.
        /// </summary>
        internal static MenuButton AppendMenuButton(this MenuGroup group,
                                           string viewId,
                                           string name,
                                           string caption,
                                           CommandParameter parameter,
                                           string imagePath16,
                                           string imagePath32,
                                           Action<CommandParameter> execute,
                                           object buttonStyleContext,
                                           Func<CommandParameter, bool> canExecute = null)
        {
            // Forwards with a null hint, so buttons made this way carry no hint text.
            return group.AppendMenuButton(viewId, name, caption, parameter, imagePath16, imagePath32, execute, null, canExecute);
        }

        /// <summary>
        /// Returns the matching EntityType attributes themselves, one per matching attribute, with
        /// inherited attributes included. A property tagged twice for the same type yields two
        /// results.
        /// </summary>
        public static IEnumerable<EntityType> GetColumnsForEntity(this ReportBase report, Type t)
        {          
            return report.ValuesType.GetProperties().SelectMany(p => p.GetCustomAttributes(typeof(EntityType), true).Cast<EntityType>(), (p, x) => new { p = p, x = x })
                                                    .Where(a => (a.x.Type.Equals(t)))
                                                    .Select(a => a.x);
        }

        /// <summary>
        /// Returns the properties instead, each at most once even when several of its attributes
        /// match.
        /// </summary>
        public static List<PropertyInfo> GetPropertiesForEntity(this ReportBase report, Type t)
        {
            return (report.ValuesType.GetProperties()).Where(p => p.GetCustomAttributes(typeof(EntityType), true).Where(ca => (((EntityType)ca).Type.Equals(t))).Any()).ToList();
        }


    }

}

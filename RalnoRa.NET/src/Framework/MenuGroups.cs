/*
 * Top-level menu container: a list of MenuGroup objects, each holding items and possibly one more
 * level of groups. FindGroup looks at top-level groups and their direct child groups, FindButton
 * matches by CommandID, and FindButtonByKey matches by Key, handing nested groups and split
 * buttons to two private overloads. Each finder returns the first match in list order, or null.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Framework
{
    public class MenuGroups : MenuItem
    {
        private string _caption;
        /// <summary>
        /// Created with the object, so the finders can loop without a null check; any group added
        /// must have a non-null Items list, since every finder reads it.
        /// </summary>
        private List<MenuGroup> _items = new List<MenuGroup>();

        public MenuGroups() : base()
        {
        }

        public List<MenuGroup> Items { get => _items; set => _items = value; }
        public string Caption { get => _caption; set => _caption = value; }
        public BindingOperation CaptionBinding { get; set; }

        /// <summary>
        /// Поиск в группе подгруппы
        /// </summary>
        /// <param name="groupId">Идентификатор группы для поиска</param>
        /// <returns>Найденная группа меню или null</returns>
        public MenuGroup FindGroup(string groupId)
        {
            // Each top-level group is compared before its children, so it wins over a child group
            // with the same key. Example: with groups A (holding B) and C, FindGroup("B") checks
            // A, then B, and returns B without reaching C.
            for (int i = 0; i < _items.Count; i++)
            {
                MenuGroup gr = _items[i];
                if (gr != null && gr.Key != null && gr.Key.Equals(groupId))
                    return gr;

                for (int j = 0; j < _items[i].Items.Count; j++)
                {
                    // The as cast gives null for buttons and other non-group items, which the null
                    // check then passes over.
                    gr = _items[i].Items[j] as MenuGroup;
                    if (gr != null && gr.Key != null && gr.Key.Equals(groupId))
                        return gr;
                }
            }
            return null;
        }

        /// <summary>
        /// Поиск кнопки
        /// </summary>
        /// <param name="commandId">Идентификатор команды для поиска</param>
        /// <returns>Найденная кнопка или null</returns>
        public MenuButton FindButton(string commandId)
        {
            // Finds buttons placed directly in a top-level group and those in a group nested one
            // level inside it; an item placed directly in the group is searched as a list of its own.
            for (int i = 0; i < _items.Count; i++)
            {
                for (int j = 0; j < _items[i].Items.Count; j++)
                {
                    List<MenuItem> items = _items[i].Items[j] is MenuGroup ? ((MenuGroup)_items[i].Items[j]).Items : new List<MenuItem> { _items[i].Items[j] };
                    // Groups two levels down are not entered: a MenuGroup met here is neither a
                    // split button nor a button, so it is skipped.
                    for (int l = 0; l < items.Count; l++)
                    {
                        if (items[l] is SplitMenuButton)
                        {
                            SplitMenuButton sb = (SplitMenuButton)items[l];

                            // A split button's own CommandID counts only when HaveMainButton is
                            // set. Its direct children, including nested split buttons, are
                            // compared regardless of that flag, but their own children are not
                            // searched.
                            if (sb.HaveMainButton && sb.CommandID == commandId)
                                return sb;
                            for (int k = 0; k < sb.Items.Count; k++)
                            {
                                if (sb.Items[k] is MenuButton)
                                {
                                    MenuButton b = (MenuButton)sb.Items[k];
                                    // Compared with ==, so a null commandId matches a button whose
                                    // CommandID is null.
                                    if (b.CommandID == commandId)
                                        return b;
                                }
                            }
                        }
                        else if (items[l] is MenuButton)
                        {
                            MenuButton b = (MenuButton)items[l];
                            if (b.CommandID == commandId)
                                return b;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Поиск кнопки по ключу
        /// </summary>
        /// <param name="key">Ключ кнопки для поиска</param>
        /// <returns>Найденная кнопка или null</returns>
        public MenuButton FindButtonByKey(string key)
        {
            // Like FindButton, this also checks buttons placed directly in a top-level group.
            for (int i = 0; i < _items.Count; i++)
            {
                // Unlike FindButton, this searches split buttons to any depth through the
                // recursive overload, but a group nested inside a child group is still not
                // entered.
                for (int j = 0; j < _items[i].Items.Count; j++)
                {
                    // Branch order matters: SplitMenuButton and SearchMenuButton are both
                    // MenuButton, so they are tested before the plain MenuButton branch.
                    if (_items[i].Items[j] is MenuGroup)
                    {
                        MenuGroup group = (MenuGroup)_items[i].Items[j];
                        // Overload resolution picks the private MenuGroup overload because group
                        // is typed as MenuGroup.
                        MenuButton b = FindButtonByKey(group, key);
                        if (b != null)
                            return b;
                    }
                    else if (_items[i].Items[j] is SplitMenuButton)
                    {
                        SplitMenuButton sb = (SplitMenuButton)_items[i].Items[j];
                        // The split button's own Key is checked before its children, so a parent
                        // sharing a key with a child is returned first.
                        if (sb.Key == key)
                            return sb;

                        MenuButton b = FindButtonByKey(sb, key);
                        if (b != null)
                            return b;
                    }
                    else if (_items[i].Items[j] is SearchMenuButton)
                    {
                        SearchMenuButton b = (SearchMenuButton)_items[i].Items[j];
                        if (b.Key == key)
                            return b;
                    }
                    else if (_items[i].Items[j] is MenuButton)
                    {
                        MenuButton b = (MenuButton)_items[i].Items[j];
                        if (b.Key == key)
                            return b;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Searches one group's items, split buttons recursively and other buttons by Key; groups
        /// inside this group are not entered.
        /// </summary>
        private MenuButton FindButtonByKey(MenuGroup group, string key)
        {
            for (int i = 0; i < group.Items.Count; i++)
            {
                if (group.Items[i] is SplitMenuButton)
                {
                    SplitMenuButton sb = (SplitMenuButton)group.Items[i];
                    if (sb.Key == key)
                        return sb;

                    MenuButton b = FindButtonByKey(sb, key);
                    if (b != null)
                        return b;
                }
                else if (group.Items[i] is SearchMenuButton)
                {
                    SearchMenuButton b = (SearchMenuButton)group.Items[i];
                    if (b.Key == key)
                        return b;
                }
                else if (group.Items[i] is MenuButton)
                {
                    MenuButton b = (MenuButton)group.Items[i];
                    if (b.Key == key)
                        return b;
                }
            }
            return null;
        }
        /// <summary>
        /// Depth-first walk: each nested split button is compared by Key and then searched itself
        /// before the next sibling. Example: for split S holding split T (which holds button X) and
        /// then button Y, a search for Y's key visits T, X and finally Y.
        /// </summary>
        private MenuButton FindButtonByKey(SplitMenuButton splitMenu, string key)
        {
            for (int i = 0; i < splitMenu.Items.Count; i++)
            {
                if (splitMenu.Items[i] is SplitMenuButton)
                {
                    SplitMenuButton sb = (SplitMenuButton)splitMenu.Items[i];
                    if (sb.Key == key)
                        return sb;

                    MenuButton b = FindButtonByKey(sb, key);
                    if (b != null)
                        return b;
                }
                else if (splitMenu.Items[i] is MenuButton)
                {
                    MenuButton b = (MenuButton)splitMenu.Items[i];
                    // As in the other finders, == lets a null key match a button with a null Key.
                    if (b.Key == key)
                        return b;
                }
            }
            return null;
        }
    }
}

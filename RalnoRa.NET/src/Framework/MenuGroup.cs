/*
 * Named container of menu items with lookups over its children. FindGroup checks only direct child
 * groups, and FindButtonByKey checks direct buttons plus the children of direct split buttons;
 * neither goes deeper, and both return the first match in list order or null.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Framework
{
    public class MenuGroup : MenuItem
    {
        private string _key;
        private string _caption;
        private List<MenuItem> _items;
        private MenuItem _lastItem;
        private BindingOperation _visibleBinding;
        private bool _visible = true;

        public MenuGroup() : base()
        {
            _items = new List<MenuItem>();
        }

        public MenuGroup(string id, string name) : base()
        {
            _items = new List<MenuItem>();
            _key = id;
            _caption = name;
        }

        public string Key { get => _key; set => _key = value; }
        public string Caption { get => _caption; set => _caption = value; }
        public int InsertOrder { get; set; }
        public List<MenuItem> Items { get => _items; set => _items = value; }
        public MenuItem LastItem { get => _lastItem; set => _lastItem = value; }
        public bool Visible { get => _visible; set => _visible = value; }
        public BindingOperation CaptionBinding { get; set; }
        public BindingOperation VisibleBinding { get => _visibleBinding; set => _visibleBinding = value; }

        /// <summary>
        /// Поиск в группе подгруппы
        /// </summary>
        /// <param name="groupId">Идентификатор группы для поиска</param>
        /// <returns>Найденная группа меню или null</returns>
        public MenuGroup FindGroup(string groupId)
        {
            // Only direct children are compared, so a group inside a child group is not found.
            // Equals makes the match case-sensitive, and a null groupId never matches.
            for (int i = 0; i < _items.Count; i++)
            {
                if (_items[i] is MenuGroup)
                {
                    MenuGroup gr = (MenuGroup)_items[i];
                    if (gr != null && gr.Key != null && gr.Key.Equals(groupId))
                        return gr;
                }
            }
            return null;
        }

        /// <summary>
        /// Search button by key
        /// </summary>
        public MenuButton FindButtonByKey(string key)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                // SplitMenuButton is tested before MenuButton because it is also a MenuButton; in
                // the other order its children would never be searched.
                if (_items[i] is SplitMenuButton)
                {
                    SplitMenuButton sb = (SplitMenuButton)_items[i];
                    // Compared with ==, so a null key matches a button whose Key is null.
                    if (sb.Key == key)
                        return sb;
                    // Only one level of children is searched; a split button nested here is
                    // compared by its own Key, but its children are not.
                    for (int j = 0; j < sb.Items.Count; j++)
                    {
                        if (sb.Items[j] is MenuButton)
                        {
                            MenuButton b1 = (MenuButton)sb.Items[j];
                            if (b1.Key == key)
                                return b1;
                        }
                    }
                }
                else if (_items[i] is MenuButton)
                {
                    MenuButton b = (MenuButton)_items[i];
                    if (b.Key == key)
                        return b;
                }
            }
            return null;
        }
    }
}

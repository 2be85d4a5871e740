/*
 * Builds the main window's menus from server data and keeps a static registry of the items it
 * creates. LoadMenuStrip must run first: it clears the registry, fills _items by Guid and collects
 * the toolbar items. AttachEvent then records click handlers in _handlers, and LoadToolBar copies
 * them onto the buttons, so handlers must be attached before the toolbar is loaded. The class,
 * course and assist-resource loaders add items under the fixed MENU_CLASS, MENU_COURSE and
 * MENU_ASSIST items. RemoveMenuAfterSeparator clears a submenu from its first separator onward.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;

namespace LearningCenter
{
    /// <summary>
    /// 说明：主菜单、工具栏、班级、课程和助学资源菜单。菜单项按 Guid 识别，
    /// 有地址的菜单项以地址为 Tag
    /// </summary>
    class MenuHelper
    {
        /// <summary>
        /// These are fixed ids that the server's menu table must use for these items. GetMenuItem
        /// returns null for any of them that the table lacks, and the loaders below then throw.
        /// </summary>
        public static readonly Guid MENU_CLASS = new Guid("{33333333-0000-0000-0000-000000000001}");
        public static readonly Guid MENU_COURSE = new Guid("{33333333-0000-0000-0000-000000000002}");
        public static readonly Guid MENU_ASSIST = new Guid("{33333333-0000-0000-0000-000000000003}");
        public static readonly Guid MENU_PREV = new Guid("{33333333-0000-0000-0000-000000000004}");
        public static readonly Guid MENU_NEXT = new Guid("{33333333-0000-0000-0000-000000000005}");
        public static readonly Guid MENU_REFRESH = new Guid("{33333333-0000-0000-0000-000000000006}");
        public static readonly Guid MENU_EXIT = new Guid("{33333333-0000-0000-0000-000000000007}");
        public static readonly Guid MENU_ABOUT = new Guid("{33333333-0000-0000-0000-000000000008}");

        /// <summary>
        /// _items maps each non-separator item of the last LoadMenuStrip to its Guid. _handlers
        /// maps an item to the handler last attached to it. _toolItems keeps the toolbar-flagged
        /// items in menu-table order.
        /// </summary>
        private static Hashtable _items = new Hashtable();
        private static Hashtable _handlers = new Hashtable();
        private static ArrayList _toolItems = new ArrayList();

        // 根据服务器的菜单表建立菜单树，menu.Tag 是根节点的 Guid
        public static void LoadMenuStrip(MenuStrip menu)
        {
            _items.Clear();
            _handlers.Clear();
            _toolItems.Clear();
            string xml;
            using (CommonSvr.CommonService service = new CommonSvr.CommonService())
            {
                xml = service.GetMenuTable(WinContext.CurrentUser.SessionToken);
            }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            // menu.Tag must hold a Guid string, or the Guid constructor throws.
            Guid root = new Guid(menu.Tag.ToString());
            foreach (XmlElement xe in doc.SelectNodes("//menu"))
            {
                Guid parent = new Guid(xe.GetAttribute("parent"));
                // Parents are looked up among items already added, so the table must list each
                // parent before its children. Otherwise GetMenuItem returns null and DropDownItems
                // throws NullReferenceException.
                ToolStripItemCollection items = parent == root ? menu.Items : GetMenuItem(parent).DropDownItems;
                string text = xe.GetAttribute("text");
                // A row whose text is "-" becomes a separator; its id, url and toolbar flag are
                // ignored, so it can never be a parent.
                if (text == "-")
                {
                    items.Add(new ToolStripSeparator());
                    continue;
                }
                ToolStripMenuItem mi = new ToolStripMenuItem(text);
                mi.Name = xe.GetAttribute("id");
                string url = xe.GetAttribute("url");
                // GetAttribute gives an empty string for a missing url, so only items with a real
                // url get a string Tag, which AttachEvent(Guid.Empty, ...) matches on.
                if (url != string.Empty) mi.Tag = url;
                items.Add(mi);
                // The id must parse as a Guid. A repeated id replaces the earlier registry entry,
                // though both items stay in the menu.
                _items[new Guid(mi.Name)] = mi;
                if (xe.GetAttribute("toolbar") == "true") _toolItems.Add(mi);
            }
        }

        public static ToolStripMenuItem GetMenuItem(Guid id)
        {
            return _items[id] as ToolStripMenuItem;
        }

        // Guid.Empty 表示所有带地址的菜单项
        public static void AttachEvent(Guid id, EventHandler handler)
        {
            foreach (DictionaryEntry entry in _items)
            {
                ToolStripMenuItem mi = (ToolStripMenuItem)entry.Value;
                // Attaching twice subscribes twice, so one click then runs the handler twice,
                // while _handlers keeps only the last handler per item.
                if (id == Guid.Empty ? mi.Tag is string : id.Equals(entry.Key))
                {
                    mi.Click += handler;
                    _handlers[mi] = handler;
                }
            }
        }

        // 工具栏按钮以菜单项为 Tag，执行菜单项的事件；没有地址的菜单项以按钮为 Tag
        public static void LoadToolBar(ToolStrip tools, MenuStrip menu)
        {
            foreach (ToolStripMenuItem mi in _toolItems)
            {
                ToolStripButton btn = new ToolStripButton(mi.Text);
                btn.Tag = mi;
                // The button takes the handler recorded for its item at this moment. An item with
                // none gives null, and adding null leaves the button with no click handler.
                btn.Click += _handlers[mi] as EventHandler;
                if (mi.Tag == null) mi.Tag = btn;
                tools.Items.Add(btn);
            }
        }

        // 当前学生的每个班级一项，菜单项名为班号
        public static void LoadSwitchMenu(EventHandler handler)
        {
            ToolStripMenuItem parent = GetMenuItem(MENU_CLASS);
            CommonSvr.Class[] classes;
            using (CommonSvr.CommonService service = new CommonSvr.CommonService())
            {
                classes = service.GetStudentClasses(WinContext.CurrentUser.SessionToken);
            }
            foreach (CommonSvr.Class c in classes)
            {
                // The item's Name holds ClassNo, so sender.Name identifies the class; only the
                // current class is checked.
                ToolStripMenuItem mi = new ToolStripMenuItem(c.GradeName + " " + c.ClassName, null, handler, c.ClassNo);
                mi.Checked = WinContext.CurrentClass != null && c.ClassNo == WinContext.CurrentClass.ClassNo;
                parent.DropDownItems.Add(mi);
            }
        }

        // 当前班级的每本教材一个子菜单，每个单元一项，Tag 是单元设置
        public static void LoadCourseMenu(EventHandler handler)
        {
            // With no current class nothing is added.
            if (WinContext.CurrentClass == null) return;
            ToolStripMenuItem parent = GetMenuItem(MENU_COURSE);
            ToolStripMenuItem material = null;
            foreach (UnitSetup setup in UnitSetup.GetUnitSetups(WinContext.CurrentClass.ClassNo))
            {
                // A new submenu starts whenever CourseName differs from the previous unit's, so
                // units must arrive grouped by material. Example: materials A, A, B, A give three
                // submenus, and the last A is separate from the first.
                if (material == null || material.Text != setup.CourseName)
                {
                    material = new ToolStripMenuItem(setup.CourseName);
                    parent.DropDownItems.Add(material);
                }
                // The Name is "material/unit", and the Tag carries the UnitSetup object itself.
                ToolStripMenuItem mi = new ToolStripMenuItem(setup.Name, null, handler, setup.CourseName + "/" + setup.Name);
                mi.Tag = setup;
                material.DropDownItems.Add(mi);
            }
        }

        // 助学资源放在分隔线之后，Tag 是 { 教材, 动画 }
        public static void LoadAssistResourceMenu(EventHandler handler)
        {
            if (WinContext.CurrentClass == null) return;
            ToolStripMenuItem parent = GetMenuItem(MENU_ASSIST);
            string xml;
            using (CommonSvr.CommonService service = new CommonSvr.CommonService())
            {
                xml = service.GetAssistResources(WinContext.CurrentUser.SessionToken, WinContext.CurrentClass.ClassNo);
            }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            // Everything added here follows this separator, so
            // RemoveMenuAfterSeparator(MENU_ASSIST) removes it, provided the submenu has no
            // earlier separator.
            parent.DropDownItems.Add(new ToolStripSeparator());
            foreach (XmlElement xe in doc.SelectNodes("//resource"))
            {
                string material = xe.GetAttribute("material");
                string animation = xe.GetAttribute("animation");
                // Missing attributes read as empty strings, which gives a text of one space and a
                // Name of "/".
                ToolStripMenuItem mi = new ToolStripMenuItem(material + " " + animation, null, handler, material + "/" + animation);
                mi.Tag = new string[] { material, animation };
                parent.DropDownItems.Add(mi);
            }
        }

        public static void RemoveMenuAfterSeparator(Guid id)
        {
            ToolStripItemCollection items = GetMenuItem(id).DropDownItems;
            // Removes everything from the first separator to the end, the separator included.
            // Example: [X, Y, -, R1, R2] leaves [X, Y]; with no separator nothing changes.
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] is ToolStripSeparator)
                {
                    while (items.Count > i) items.RemoveAt(i);
                    break;
                }
            }
        }
    }
}

/*
 * Chooses and shows a right-click menu for the drawing. ContextMenuData holds a menu's items plus
 * a match rule. When nothing is picked, its Id of MODEL or PAPER is tested against the current
 * space; when an object is picked, its group-code filters are tested against that object's data.
 * ContextMenuEx walks the group's ContextMenuData list in order and shows the first entry whose
 * Match succeeds at the given screen point, building WinForms items recursively from the data
 * items. Only one strip is kept at a time, since each new showing disposes the previous one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.EditorInput;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace ScreenMenuNet
{
    /// <summary>
    /// 
    /// </summary>
    [Serializable]
    public class ContextMenuData
    {
        /// <summary>
        /// 
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public List<KeyValuePair<int, string>> Filers { get; set; }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sFilers"></param>
        public void SetFilers(string[] sFilers)
        {
            // Reads the array as alternating group code and pattern pairs; for example {"0",
            // "LINE", "8", "WALL"} gives (0, LINE) and (8, WALL). Each call replaces any earlier
            // filters.
            Filers = new List<KeyValuePair<int, string>>();
            // A key below zero means a code is expected next.
            int key = -1;
            foreach (string s in sFilers)
            {
                if (key < 0)
                {
                    // A string that does not parse as an int is skipped, and the next string is
                    // tried as the code. A parsed negative number also leaves key below zero, so
                    // it is not paired either. A trailing code with no pattern is dropped.
                    try
                    {
                        key = int.Parse(s);
                    }
                    catch (Exception)
                    {
                    }
                    continue;
                }
                Filers.Add(new KeyValuePair<int, string>(key, s));
                key = -1;
            }
        }
        #region Children IMenuDataItem

        /// <summary>
        /// 
        /// </summary>
        public bool IsModel => Id.Equals("MODEL", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// 
        /// </summary>
        public bool IsPaper => Id.Equals("PAPER", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// 是否满足条件
        /// </summary>
        /// <param name="objId"></param>
        /// <returns></returns>
        public bool Match(ObjectId objId)
        {
            // Any exception, such as one from a null Id, null Filers or no active document, ends
            // in false from the outer catch.
            try
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                // With no picked object only the space rule applies: a MODEL entry matches when
                // the current space block name starts with *MODEL_SPACE, and a PAPER entry when it
                // starts with *PAPER_SPACE. Filters are ignored here, and any other Id yields
                // false.
                if (objId.IsNull)
                {
                    Database db = doc.Database;
                    if (null == db)
                    {
                        return false;
                    }
                    using (Transaction trans = doc.TransactionManager.StartTransaction())
                    {
                        BlockTableRecord btr = trans.GetObject(db.CurrentSpaceId, OpenMode.ForRead) as BlockTableRecord;
                        if (null == btr)
                        {
                            return false;
                        }
                        if (IsModel && btr.Name.StartsWith("*MODEL_SPACE", StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                        if (IsPaper && btr.Name.StartsWith("*PAPER_SPACE", StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }

                        return false;
                    }
                }

                // Filters are combined with AND, so every pair must pass; an empty Filers list
                // matches any object for which a result buffer is returned.
                bool match = true;
                ResultBuffer resultBuf = ACDB_GLOBAL.EntGet(objId);
                if (null == resultBuf)
                {
                    return false;
                }
                TypedValue[] values = resultBuf.AsArray();

                foreach (var pair in Filers)
                {
                    // First throws when the buffer holds no value with this group code, and the
                    // outer handler catches it, so an object lacking a filtered code never
                    // matches.
                    var v = values.First(x => x.TypeCode == pair.Key);
                    try
                    {
                        string sValue = v.Value.ToString();
                        // The pattern is split on commas, and each trimmed part is an unanchored
                        // regular expression, so one hit is enough. For example, pattern "WALL,
                        // DOOR" against value "WALL-2" passes through its first part. An invalid
                        // expression throws and makes the whole match false.
                        var match_str = pair.Value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();
                        bool b = match_str.Any(m =>
                       {
                           var reg = new Regex(m);
                           return reg.IsMatch(sValue);
                       });

                        if (!b)
                        {
                            match = false;
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }


                return match;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        /// <summary>
        /// 
        /// </summary>
        public IList<IMenuDataItem> Items { get; } = new List<IMenuDataItem>();

    }
    /// <summary>
    /// 
    /// </summary>
    public class ContextMenuEx
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="menuGroup"></param>
        public ContextMenuEx(MenuGroup menuGroup)
        {
            MenuGroup = menuGroup;
        }

        /// <summary>
        /// 
        /// </summary>
        public MenuGroup MenuGroup { get; }

        /// <summary>
        /// The strip last shown; it is disposed when the next one is made.
        /// </summary>
        private ContextMenuStrip m_menuStrip;

        /// <summary>
        /// 
        /// </summary>
        public MenuGroupData MenuGroupData => MenuGroup.MenuGroupData;

        /// <summary>
        /// 
        /// </summary>
        public List<ContextMenuData> ContextMenuDatas => MenuGroupData.ContextMenu;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="objId"></param>
        public bool OnContextMenu(System.Drawing.Point pt, ObjectId objId)
        {
            // List order decides precedence: the first matching entry wins and later ones are not
            // tested. The method returns false when none matches, otherwise the result of showing
            // the menu.
            foreach (var cmenuData in ContextMenuDatas)
            {
                if (cmenuData.Match(objId))
                {
                    return ShowContextMenu(pt, cmenuData);
                }
            }

            return false;
        }

        /// <summary>
        /// 
        /// </summary>
        private bool ShowContextMenu(System.Drawing.Point pickPoint, ContextMenuData data)
        {
            try
            {
                // The old strip is disposed before the replacement is stored, so only the latest
                // shown strip stays alive.
                m_menuStrip?.Dispose();
                ContextMenuStrip menuStrip = m_menuStrip = new ContextMenuStrip();
                menuStrip.Items.AddRange(CreateMenuItems(data.Items).ToArray());
                menuStrip.Show(pickPoint);

                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="dataItems"></param>
        /// <returns></returns>
        private IEnumerable<ToolStripItem> CreateMenuItems(IEnumerable<IMenuDataItem> dataItems)
        {
            List<ToolStripItem> menuitems = new List<ToolStripItem>();
            // Recurses for MenuDataItemEx, which becomes a submenu holding its Childs and gets no
            // click handler. Splitters become separators, and any other item becomes a leaf wired
            // to its OnClick.
            foreach (var dataItem in dataItems)
            {
                if (dataItem is MenuDataItemEx)
                {
                    var item = new ToolStripMenuItem(dataItem.Name, dataItem.Bitmap);
                    item.ToolTipText = dataItem.ToolTip;
                    #region Children
                    item.DropDownItems.AddRange(CreateMenuItems((dataItem as MenuDataItemEx).Childs).ToArray());
                    #endregion
                    menuitems.Add(item);
                    continue;
                }
                else if (dataItem is MenuDataItemSplitter)
                {
                    menuitems.Add(new ToolStripSeparator());
                    continue;

                }
                var itemp = new ToolStripMenuItem(dataItem.Name, dataItem.Bitmap, dataItem.OnClick);
                itemp.ToolTipText = dataItem.ToolTip;
                menuitems.Add(itemp);
            }
            return menuitems;
        }
    }
}

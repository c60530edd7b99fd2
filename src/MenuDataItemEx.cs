/*
 * Defines a menu item that holds a nested list of child items instead of a command. MenuGroupData
 * fills Childs when it folds the flat parsed items into a tree. IsExpanded picks which of the
 * group's two slider images is shown as the icon. The item has no bitmap, ignores clicks, and
 * takes its tooltip from the resource matching its id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Drawing;

namespace ScreenMenuNet
{
    /// <summary>
    /// 具有下一级菜单项的菜单项
    /// </summary>
    [Serializable]
    public class MenuDataItemEx : IMenuDataItem
    {
        public string Command { get; set; } = string.Empty;
        public IList<IMenuDataItem> Childs { get; } = new List<IMenuDataItem>();

        public MenuDataItemEx(string sId, string sName, MenuGroupData menuGroup)
        {
            Id = sId;
            Name = sName;
            MainMenuGroupData = menuGroup;
        }
        public string Id { get; set; }
        public string Name { get; set; }

        public MenuGroupData MainMenuGroupData { get; set; }
        public bool IsExpanded { get; set; }

        public Bitmap Bitmap { get { return null; } }
        public ImageSource Icon
        {
            get
            {
                try
                {
                    // GetExtendedImage gives the up slider image when expanded and the down one
                    // when collapsed.
                    return MainMenuGroupData.GetExtendedImage(IsExpanded);
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }
        public string ToolTip
        {
            get
            {
                try
                {
                    return this.MainMenuGroupData.GetResource(this.Id).Desc;
                }
                catch (Exception e)
                {
                    return string.Empty;
                }
            }
        }
        public void OnClick(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Direct children are checked first. With bRecursive, the search descends only through
        /// children that are themselves MenuDataItemEx, so an item two levels down is found only
        /// when recursion is asked for.
        /// </summary>
        public bool ContainsItem(IMenuDataItem menuItem, bool bRecursive = false)
        {
            if (Childs.Contains(menuItem))
                return true;
            if (bRecursive)
            {
                foreach (var item in Childs)
                {
                    var ex = item as MenuDataItemEx;
                    if (ex != null && ex.ContainsItem(menuItem, bRecursive))
                        return true;
                }
            }
            return false;
        }
    }
}

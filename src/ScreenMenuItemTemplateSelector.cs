/*
 * Picks the WPF data template for a menu item by its exact runtime type, returning one of the four
 * template properties set by the caller.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ScreenMenuNet
{
    /// <summary>
    /// 
    /// </summary>
    public class ScreenMenuItemTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="item"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item == null)
            {
                return null;
            }
            Type type = item.GetType();
            // Types are compared for equality, so a subclass of these item classes gets no
            // template. Null items and any other type also return null.
            if (typeof(MenuDataItemEx) == type)
            {
                return ItemExStyle;
            }
            else if (typeof(MenuDataItemCmd) == type)
            {
                return ItemCmdStyle;
            }
            else if (typeof(MenuDataItemSplitter) == type)
            {
                return ItemSplitterStyle;
            }
            else if (typeof(MenuDataItemSwitch) == type)
            {
                return ItemSwitchStyle;
            }


            return null;
        }

        /// <summary>
        /// 
        /// </summary>
        public HierarchicalDataTemplate ItemExStyle { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public HierarchicalDataTemplate ItemCmdStyle { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public HierarchicalDataTemplate ItemSplitterStyle { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public HierarchicalDataTemplate ItemSwitchStyle { get; set; }
    }

}

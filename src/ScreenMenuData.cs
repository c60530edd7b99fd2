/*
 * Holds one screen menu started by a "**" entry: its id, its TITLE name, and items that become a
 * tree after loading.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ScreenMenuNet
{
    [Serializable]
    public class ScreenMenuData
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public IList<IMenuDataItem> Items { get; } = new List<IMenuDataItem>();
    }
}

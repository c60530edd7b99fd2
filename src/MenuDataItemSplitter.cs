/*
 * Defines the separator item created for a "--" label. It has empty id, name and command, no
 * images or tooltip, and ignores clicks, so only its type marks it as a separator.
 */
using System;
using System.Windows.Media;
using System.Drawing;

namespace ScreenMenuNet
{
    [Serializable]
    class MenuDataItemSplitter : IMenuDataItem
    {
        public Bitmap Bitmap { get { return null; } }

        public string Id { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        public string Command { get; set; } = string.Empty;
        public MenuGroupData MainMenuGroupData { get; set; }
        public string ToolTip { get { return string.Empty; } }
        public void OnClick(object sender, EventArgs e)
        {
            
        }
        public ImageSource Icon { get { return null; } }
    }
}

using System;
using System.Windows.Media;
using System.Drawing;

namespace ScreenMenuNet
{
    /// <summary>
    /// 菜单项
    /// </summary>
    public interface IMenuDataItem
    {
        string Id { get; set; }
        string Name { get; set; }
        string Command { get; set; }
        MenuGroupData MainMenuGroupData { get; set; }
        string ToolTip { get; }
        void OnClick(object sender, EventArgs e);
        Bitmap Bitmap { get; }
        ImageSource Icon { get; }
    }
}

/*
 * Defines a menu item that runs an editor command. It keeps its id, label and command text, along
 * with the MenuGroupData it came from, and asks that group for its tooltip, bitmap and WPF icon
 * using the resource whose id matches the item's id. Clicking posts the command. If a lookup
 * throws, for instance because GetResource found no match and returned null, the result is an
 * empty tooltip or a null image.
 */
using System;
using System.Windows.Media;
using System.Drawing;
using ZwSoft.ZwCAD.DatabaseServices;

namespace ScreenMenuNet
{
    /// <summary>
    /// 执行命令的菜单项
    /// </summary>
    [Serializable]
    public class MenuDataItemCmd : IMenuDataItem
    {
        public MenuDataItemCmd(string sId, string sName, string sCmd, MenuGroupData menuGroup)
        {
            Id = sId;
            Name = sName;
            Command = sCmd;
            MainMenuGroupData = menuGroup;
        }
        public string Id { get; set; }
        public string Name { get; set; }

        public string Command { get; set; }
        public MenuGroupData MainMenuGroupData { get; set; }

        public string ToolTip
        {
            get
            {
                try
                {
                    return this.MainMenuGroupData.GetResource(Id).Desc;
                }
                catch (Exception e)
                {
                    return string.Empty;
                }
            }
        }

        public void OnClick(object sender, EventArgs e)
        {
            PostCommand();
        }

        public Bitmap Bitmap
        {
            get
            {
                try
                {
                    var rd = this.MainMenuGroupData.GetResource(this.Id);
                    // The resource's Bmp value names the bitmap that GetBmp loads from the group's
                    // resource DLL and caches under that name.
                    return this.MainMenuGroupData.GetBmp(rd.Bmp);
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }
        public ImageSource Icon
        {
            get
            {
                try
                {
                    var rd = this.MainMenuGroupData.GetResource(this.Id);
                    return this.MainMenuGroupData.GetImage(rd.Bmp);
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }
        public void PostCommand()
        {
            try
            {
                string sCmd = Command;
                // Macro markers are rewritten before posting: ^C becomes the escape character and
                // ^P a newline. For example, "^C^CLINE" turns into two escapes and LINE, and then
                // gets a closing newline because it does not end with one.
                sCmd = sCmd.Replace("^C", '\u001B'.ToString());
                sCmd = sCmd.Replace("^P", "\n");
                // The newline is added only when missing, so a command ending in ^P is not ended
                // twice.
                if (!sCmd.EndsWith("\n"))
                    sCmd += "\n";
                CWrapper.PostCommand(sCmd);
            }
            catch(Exception e)
            {

            }
        }
    }
}

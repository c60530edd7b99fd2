/*
 * Defines a menu item that shows and cycles the state of a switch. Its id names a SwitchData in
 * the owning MenuGroupData. Label, bitmap, icon and tooltip are all read afresh from that switch's
 * current status on every access. The status Desc is the label, and the status Id keys the
 * resource that supplies the image and tooltip. Any failing lookup, such as an unknown switch id,
 * gives an empty string or a null image.
 */
using System;
using System.Windows.Media;
using System.Drawing;

namespace ScreenMenuNet
{
    /// <summary>
    /// 切换状态的菜单项
    /// </summary>
    [Serializable]
    public class MenuDataItemSwitch : IMenuDataItem
    {
        public string Command { get; set; } = string.Empty;
        public MenuDataItemSwitch(string sId, MenuGroupData menuGroup)
        {
            this.Id = sId;
            MainMenuGroupData = menuGroup;
        }

        public string Id { get; set; }
        public MenuGroupData MainMenuGroupData { get; set; }
        public string Name
        {
            get
            {
                try
                {
                    var ss = this.MainMenuGroupData.GetSwitch(Id);
                    var status = ss.CurrentStatus;
                    return status.Desc;
                }
                catch (Exception e)
                {
                    return "";
                }
            }
            // The label is always derived from the switch's current status, so any assigned name
            // is discarded.
            set
            {

            }
        }
        public Bitmap Bitmap
        {
            get
            {
                try
                {
                    var ss = this.MainMenuGroupData.GetSwitch(Id);
                    var status = ss.CurrentStatus;
                    var rd = this.MainMenuGroupData.GetResource(status.Id);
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
                    var ss = this.MainMenuGroupData.GetSwitch(Id);
                    var status = ss.CurrentStatus;
                    var rd = this.MainMenuGroupData.GetResource(status.Id);
                    return this.MainMenuGroupData.GetImage(rd.Bmp);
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
                    return this.MainMenuGroupData.GetResource(this.SwitchData.CurrentStatus.Id).Desc;
                }
                catch (Exception e)
                {
                    return string.Empty;
                }
            }
        }
        public void OnClick(object sender, EventArgs e)
        {
            // Clicking only raises CurrentStatusIndex by one. The next read of Name, Bitmap, Icon
            // or ToolTip then shows whatever status that index now selects.
            this.SwitchData.CurrentStatusIndex += 1;
        }
        /// <summary>
        /// The switch is looked up by id on every access rather than stored, so it follows the
        /// group's current switch list. It is null when no switch id matches.
        /// </summary>
        public SwitchData SwitchData
        {
            get
            {
                return this.MainMenuGroupData.GetSwitch(this.Id);
            }
        }
    }
}

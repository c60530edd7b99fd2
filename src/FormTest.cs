using System.Windows.Forms;

namespace ScreenMenuNet
{
    /// <summary>
    /// 位图测试：显示子菜单项的两个箭头位图
    /// </summary>
    public class FormTest : Form
    {
        public FormTest()
        {
            Text = "TestBmp";
            var panel = new FlowLayoutPanel() { Dock = DockStyle.Fill };
            panel.Controls.Add(new PictureBox() { Image = Res.SLIDERDOWN, SizeMode = PictureBoxSizeMode.AutoSize, BorderStyle = BorderStyle.FixedSingle });
            panel.Controls.Add(new PictureBox() { Image = Res.SLIDERUP, SizeMode = PictureBoxSizeMode.AutoSize, BorderStyle = BorderStyle.FixedSingle });
            Controls.Add(panel);
        }
    }
}

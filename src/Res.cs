using System.Drawing;

namespace ScreenMenuNet
{
    /// <summary>
    /// 嵌入程序集的位图：子菜单项的箭头
    /// </summary>
    internal static class Res
    {
        internal static Bitmap SLIDERDOWN { get { return Load("SLIDERDOWN"); } }
        internal static Bitmap SLIDERUP { get { return Load("SLIDERUP"); } }

        private static Bitmap Load(string sName)
        {
            return new Bitmap(typeof(Res).Assembly.GetManifestResourceStream("ScreenMenuNet.Resources." + sName + ".bmp"));
        }
    }
}

/*
 * Holds three WPF colors: background, foreground and panel background.
 */
using System.Windows.Media;

namespace ScreenMenuNet
{
    public class ZwScheme
    {
        public Color BackgroundColor { get; set; }
        public Color ForegroundColor { get; set; }
        public Color PanelBackgroundColor { get; set; }
    }
}

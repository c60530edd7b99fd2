using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ScreenMenuNet
{
    /// <summary>
    /// 屏幕菜单页上一个菜单项的按钮
    /// </summary>
    public class MenuItemBtn : Button
    {
        private bool m_bExpanded;

        public MenuItemBtn(IMenuDataItem item)
        {
            MenuItem = item;
            ZwScheme scheme = ZwSchemes.Instance.CurrentScheme;
            Background = new SolidColorBrush(scheme.BackgroundColor);
            Foreground = new SolidColorBrush(scheme.ForegroundColor);
            HorizontalContentAlignment = HorizontalAlignment.Left;
            UpdateContent();
        }

        public IMenuDataItem MenuItem { get; }

        public UIElement ChildPanel { get; set; }

        /// <summary>
        /// Shows or collapses the child panel; the item's arrow follows.
        /// </summary>
        public bool Expanded
        {
            get { return m_bExpanded; }
            set
            {
                m_bExpanded = value;
                if (ChildPanel != null)
                    ChildPanel.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                if (MenuItem is MenuDataItemEx ex)
                    ex.IsExpanded = value;
                UpdateContent();
            }
        }

        protected override void OnClick()
        {
            if (MenuItem is MenuDataItemEx)
                Expanded = !Expanded;
            else
            {
                MenuItem.OnClick(this, EventArgs.Empty);
                // A switch changes its name and icon.
                UpdateContent();
            }
            base.OnClick();
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            MenuItem.MainMenuGroupData.ShowTooltip(true, MenuItem.ToolTip);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            MenuItem.MainMenuGroupData.ShowTooltip(false);
        }

        private void UpdateContent()
        {
            var sp = new StackPanel() { Orientation = Orientation.Horizontal };
            sp.Children.Add(new Image() { Source = MenuItem.Icon, Width = 16, Height = 16, Margin = new Thickness(0, 0, 3, 0) });
            sp.Children.Add(new TextBlock() { Text = MenuItem.Name });
            Content = sp;
            ToolTip = MenuItem.ToolTip;
        }
    }
}

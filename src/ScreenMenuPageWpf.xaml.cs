/*
 * Builds one palette page as nested vertical panels of buttons from a screen menu's items. Each
 * MenuDataItemEx button is followed by a collapsed panel of its children, which is recorded in
 * SubPanels and on the button's ChildPanel. Clicking such a button sets Expanded false on every
 * other group button, except those whose ContainsItem check passes for the clicked item.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using File = System.IO.File;
namespace ScreenMenuNet
{
	/// <summary>
	/// ScreenMenuPageWpf.xaml 的交互逻辑
	/// </summary>
	public partial class ScreenMenuPageWpf : UserControl
	{
		/// <summary>
		/// 
		/// </summary>
		public Dictionary<MenuItemBtn, UIElement> SubPanels { get; } = new Dictionary<MenuItemBtn, UIElement>();
		/// <summary>
		/// 
		/// </summary>
		/// <param name="data"></param>
		public ScreenMenuPageWpf(ScreenMenuData data)
		{
			ScreenMenuData = data;
			InitializeComponent();

			Grid.Children.Add(CreateStackPanel(data.Items));
			Grid.UpdateLayout();
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="items"></param>
		/// <returns></returns>
		private StackPanel CreateStackPanel(IList<IMenuDataItem> items)
		{
			var sp = new StackPanel()
			{
				Margin = new Thickness(3, 1, 0, 1),
				Orientation = Orientation.Vertical
			};
			foreach (var item in items)
				AddButton(sp, item);
			sp.UpdateLayout();
			return sp;
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="sp"></param>
		/// <param name="item"></param>
		private void AddButton(StackPanel sp, IMenuDataItem item)
		{
			try
			{
				var button = CreateButton(item);
				sp.Children.Add(button);
				#region child
				var mdi = item as MenuDataItemEx;
				if (mdi != null)
				{
					var childPanel = CreateStackPanel(mdi.Childs);
					if (childPanel != null)
					{
						childPanel.Visibility = Visibility.Collapsed;
						// The cast holds because CreateButton returns a MenuItemBtn for every type
						// except the splitter, including MenuDataItemEx.
						SubPanels[(MenuItemBtn)button] = childPanel;
						((MenuItemBtn)button).ChildPanel = childPanel;
						sp.Children.Add(childPanel);
					}
				}
				#endregion
			}
			catch (Exception)
			{
				throw;
			}
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		private UIElement CreateButton(IMenuDataItem item)
		{
			var type = item.GetType();
			// A splitter becomes a half-unit gray line rather than a button, so it is never a
			// SubPanels key.
			if (type == typeof(MenuDataItemSplitter))
			{
				return new System.Windows.Shapes.Rectangle()
				{
					VerticalAlignment = VerticalAlignment.Top,
					Height = 0.5,
					Fill = Brushes.Gray,
				};
			}
			var btn = new MenuItemBtn(item)
			{
			};
			if (type == typeof(MenuDataItemEx))
			{
				// Only group buttons get this click handler; other item types get no handler from
				// this page.
				btn.Click += OnExClick;
			}
			return btn;
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnExClick(object sender, RoutedEventArgs e)
		{
			MenuItemBtn button = sender as MenuItemBtn;
			if (null == button)
			{
				return;
			}
			foreach (var kv in SubPanels)
			{
				MenuDataItemEx mdi = kv.Key.MenuItem as MenuDataItemEx;
				// Skips the clicked group itself and any group for which
				// ContainsItem(button.MenuItem, true) holds, so those keep their current state.
				if (null != mdi && mdi != button.MenuItem && !mdi.ContainsItem(button.MenuItem, true))
				{
					kv.Key.Expanded = false;
				}
			}
		}



		/// <summary>
		/// 
		/// </summary>
		public ScreenMenuData ScreenMenuData { get; }

	}

}

// Stand-in for the CAD host: its palette windows and its status bar. Nothing is drawn; they keep
// what the plug-in sets and hands them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ZwSoft.ZwCAD.Windows
{
    [Flags]
    public enum DockSides
    {
        None = 0,
        Left = 1,
        Right = 2,
        Top = 4,
        Bottom = 8
    }

    [Flags]
    public enum PaletteSetStyles
    {
        ShowCloseButton = 1,
        Snappable = 2
    }

    public class Window
    {
        private bool m_bVisible;
        private Size m_size;

        public bool Visible
        {
            get { return m_bVisible; }
            set
            {
                m_bVisible = value;
                OnStateChanged();
            }
        }

        public Size Size
        {
            get { return m_size; }
            set
            {
                m_size = value;
                OnSizeChanged();
            }
        }

        public Point Location { get; set; }

        public void Close()
        {
            Visible = false;
        }

        protected virtual void OnStateChanged()
        {
        }

        protected virtual void OnSizeChanged()
        {
        }
    }

    public class PaletteSetSizeEventArgs : EventArgs
    {
    }

    public class PaletteSetStateEventArgs : EventArgs
    {
    }

    /// <summary>
    /// A docking window of the host that holds the plug-in's pages, one tab a page.
    /// </summary>
    public class PaletteSet : Window
    {
        private readonly List<KeyValuePair<string, Control>> m_palettes = new List<KeyValuePair<string, Control>>();

        public PaletteSet(string name)
        {
            Name = name;
        }

        public PaletteSet(string name, Guid toolId) : this(name)
        {
        }

        public PaletteSet(string name, string cmd, Guid toolId) : this(name)
        {
        }

        public string Name { get; }

        public PaletteSetStyles Style { get; set; }

        public Size MinimumSize { get; set; }

        public DockSides DockEnabled { get; set; }

        public DockSides Dock { get; set; }

        public event EventHandler<PaletteSetSizeEventArgs> SizeChanged;
        public event EventHandler<PaletteSetStateEventArgs> StateChanged;

        public void Add(string name, Control control)
        {
            m_palettes.Add(new KeyValuePair<string, Control>(name, control));
        }

        protected override void OnStateChanged()
        {
            StateChanged?.Invoke(this, new PaletteSetStateEventArgs());
        }

        protected override void OnSizeChanged()
        {
            SizeChanged?.Invoke(this, new PaletteSetSizeEventArgs());
        }
    }

    public class StatusBarItem
    {
        public bool Visible { get; set; }
    }

    /// <summary>
    /// A pane of the status bar that shows a text.
    /// </summary>
    public class Pane : StatusBarItem
    {
        public string Text { get; set; }
    }

    public class StatusBar
    {
        public IList<Pane> Panes { get; } = new List<Pane>();
    }
}

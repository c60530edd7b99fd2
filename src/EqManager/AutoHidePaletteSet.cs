/*
 * Wraps a palette set so that it hides when no drawing is active, returns when one is, and keeps
 * its dock side, size and location in a per-user registry key. Each constructor stores its
 * arguments and then calls Initialize. Initialize subscribes to document, quit, size and state
 * events, then loads the saved geometry and writes it straight back. The wasVisible flag is shared
 * by the handlers: it holds the user's visibility choice, so hiding the palette when the last
 * drawing closes doesn't overwrite that choice. Every handler except the one for document creation
 * ends with _Save, so the registry follows each change.
 */
using System;
using Microsoft.Win32;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Windows;

using Size = System.Drawing.Size;
using Point = System.Drawing.Point;


namespace EqManager
{
    public class AutoHidePaletteSet : PaletteSet
    {
        /// <summary>
        /// Raised only when a document activation leaves the palette visible, passing the document
        /// manager's sender and arguments through unchanged.
        /// </summary>
        public event DocumentCollectionEventHandler PalettesetShow;

        // Fields
        private string _name;
        private string _cmd;
        private Guid _toolId;

        /// <summary>
        /// Starts true, so constructors without a visible argument end up with a shown palette
        /// after Initialize restores this value.
        /// </summary>
        private bool wasVisible = true;

        // Constructors
        public AutoHidePaletteSet(string name, DockSides dockEnabled, DockSides dock, Size size, bool visible, string cmd, Guid toolID) : base(name, cmd, toolID)
        {

            _name = name;
            _cmd = cmd;
            _toolId = toolID;
            DockEnabled = dockEnabled;
            Dock = dock;
            Size = size;
            // Both are set before Initialize, because Initialize shows the palette for loading and
            // then restores Visible from wasVisible.
            Visible = wasVisible = visible;

            Initialize();
        }

        public AutoHidePaletteSet(string name, DockSides dockEnabled, Point location, Size size, bool visible, string cmd, Guid toolID) : base(name, cmd, toolID)
        {
            _name = name;
            _cmd = cmd;
            _toolId = toolID;
            DockEnabled = dockEnabled;
            Dock = DockSides.None; // Only floating users specific location.
            Location = location;
            Size = size;
            Visible = wasVisible = visible;

            Initialize();
        }

        public AutoHidePaletteSet(string name, Guid toolID) : base(name, toolID)
        {
            _name = name;
            _toolId = toolID;

            Initialize();
        }

        public AutoHidePaletteSet(string name) : base(name)
        {
            _name = name;

            Initialize();

        }

        // Update
        private void Initialize()
        {
            var docs = Application.DocumentManager;
            // An activation event without a document hides the palette; otherwise the remembered
            // choice is reapplied.
            docs.DocumentActivated += delegate (object s, ZwSoft.ZwCAD.ApplicationServices.DocumentCollectionEventArgs e) {
                Visible = e.Document != null && wasVisible;
                if (Visible)
                {
                    PalettesetShow?.Invoke(s, e);
                }
                _Save();
            };

            docs.DocumentCreated += delegate (object s, ZwSoft.ZwCAD.ApplicationServices.DocumentCollectionEventArgs e) {
                Visible = wasVisible;
            };

            // Records the visibility before closing. When Count is 1, the closing document is the
            // last one, so the palette is hidden. Any exception here is discarded instead of
            // propagated.
            docs.DocumentToBeDestroyed += delegate (object s, ZwSoft.ZwCAD.ApplicationServices.DocumentCollectionEventArgs e) {
                try
                {
                    wasVisible = Visible;
                    if (docs.Count == 1)
                        Visible = false;
                    _Save();
                }
                catch (Exception)
                {
                }
            };

            // Re-shows a palette that the user left visible but that was hidden by closing the
            // last drawing, then saves the geometry.
            Application.QuitWillStart += delegate (object s, EventArgs e) {
                if (!Visible && wasVisible)
                    Visible = true;
                _Save();
            };

            // Shown before loading so the saved dock and size apply to a visible palette, then
            // written straight back so the key always exists, and set back to the caller's choice.
            Visible = true;
            _Load();
            _Save();
            Visible = wasVisible;
            SizeChanged += delegate (object sender, PaletteSetSizeEventArgs args) {
                _Save();
            };

            StateChanged += delegate (object sender, PaletteSetStateEventArgs args) {
                _Save();
            };
        }

        /// <summary>
        /// Reload the last saved location.
        /// </summary>
        private void _Load()
        {
            try
            {
                // Opened read-only, and a missing key keeps the current values. Each missing value
                // also falls back to its current property: a key holding only Width 300 keeps the
                // present height and location.
                using (var regKey = Registry.CurrentUser.OpenSubKey(RegistryPath, false))
                {
                    if (regKey is null) // 首次创建
                        return;

                    Dock = (DockSides)regKey.GetValue("Dock", (int)Dock);

                    int realHeight = (int)regKey.GetValue("Height", Size.Height);
                    int realWidth = (int)regKey.GetValue("Width", Size.Width);
                    Size = new Size(realWidth, realHeight);

                    int x = (int)regKey.GetValue("x", Location.X);
                    int y = (int)regKey.GetValue("y", Location.Y);
                    Location = new Point(x, y);
                }
            }
            catch (Exception exp)
            {
                // Logged and rethrown, so a failure during Initialize's load escapes the
                // constructor.
                Console.WriteLine(exp);
                throw;
            }
        }

        /// <summary>
        /// Save the current location to the registry.
        /// </summary>
        private void _Save()
        {
            try
            {
                // CreateSubKey opens or creates a writable key. Values are written as integers,
                // which are what the casts in _Load expect.
                using (var regKey = Registry.CurrentUser.CreateSubKey(RegistryPath))
                {
                    if (regKey is null)
                        return;

                    regKey.SetValue("Dock", (int)Dock);
                    regKey.SetValue("Height", Size.Height);
                    regKey.SetValue("Width", Size.Width);
                    regKey.SetValue("x", Location.X);
                    regKey.SetValue("y", Location.Y);
                }
            }
            catch (Exception exp)
            {
                Console.WriteLine(exp);
                throw;
            }
        }

        /// <summary>
        /// Builds one key per tool id from _toolId, so palette sets built with the same id read and
        /// write the same saved geometry.
        /// </summary>
        protected string RegistryPath
        {
            get
            {
                var path = string.Format(@"Software\ZWSoft\AutoHidePaletteset\{0}", _toolId);
                return path;
            }
        }
    }
}

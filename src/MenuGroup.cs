/*
 * Owns one loaded screen menu: its data, the docked palette showing it, a hidden status-bar pane
 * for tooltips and the right-click context menu. LoadMenu must run before the palette or switch
 * members are used. It chooses between the text menu file and a binary copy beside it, then builds
 * one palette page per screen menu. A DwgViewReactor created with the object feeds right-button
 * presses to OnRButton, which finds the object under the cursor and hands it to the context menu.
 * Dispose unhooks that reactor and removes the pane.
 */
using System;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Windows;
using System.Drawing;
using ZwSoft.ZwCAD.ApplicationServices;
using System.IO;
using System.Windows.Controls;

//alias
using System.Windows.Forms;
using WinFormApp = System.Windows.Forms.Application;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using File = System.IO.File;

namespace ScreenMenuNet
{
    /// <summary>
    /// 
    /// </summary>
    public class MenuGroup : IDisposable
    {

        /// <summary>
        /// 
        /// </summary>
        public PaletteSet PaletteSet { get; private set; } = null;

        /// <summary>
        /// 
        /// </summary>
        public ContextMenuEx ContextMenu { get; }

        /// <summary>
        /// 
        /// </summary>
        public MenuGroupData MenuGroupData { get; private set; } = null;

        /// <summary>
        /// Created with the instance, so registration with the view happens as soon as a MenuGroup
        /// exists; Dispose releases it.
        /// </summary>
        private DwgViewReactor m_reactor = new DwgViewReactor();
        /// <summary>
        /// 
        /// </summary>
        public MenuGroup()
        {
            MenuGroupData = null;

            ContextMenu = new ContextMenuEx(this);
            // The pane starts hidden and is shown only through ShowTooltip.
            StatusPane = new ZwSoft.ZwCAD.Windows.Pane();
            ((StatusBarItem)StatusPane).Visible = false;
            Application.StatusBar.Panes.Add(StatusPane);
            m_reactor.RButtonDown += OnRButton;
        }

        /// <summary>
        /// 
        /// </summary>
        public void Dispose()
        {
            // Clear swallows its own exceptions, so the reactor and pane are still released if
            // closing the palette fails.
            Clear();
            if (m_reactor != null)
            {
                m_reactor.RButtonDown -= OnRButton;
                m_reactor.Dispose();
                m_reactor = null;
            }
            Application.StatusBar.Panes.Remove(StatusPane);

        }
        /// <summary>
        /// 
        /// </summary>
        public void Clear()
        {
            // Leaves PaletteSet and MenuGroupData null; a later LoadMenu rebuilds both.
            try
            {
                if (null != PaletteSet)
                {
                    ((Window)PaletteSet).Close();
                    PaletteSet = null;
                }

                MenuGroupData = null;
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="bVisible"></param>
        public void ShowScreenMenu(bool bVisible = true)
        {
            // When no palette exists the failed access is swallowed and nothing changes.
            try
            {
                ((Window)PaletteSet).Visible = bVisible;
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sFile"></param>
        /// <returns></returns>
        public bool LoadMenu(string sFile)
        {
            Clear();


            // Companion files share the menu's folder and base name: for menus\tools.mnu, the
            // binary file is menus\tools.ccc and the DLL path is menus\tools.dll.
            string sFileName = Path.GetFileNameWithoutExtension(sFile);
            string sPath = Path.GetDirectoryName(sFile);
            string binFile = Path.Combine(sPath, sFileName + ".ccc");
            string dllFile = Path.Combine(sPath, sFileName + ".dll");


            MenuGroupData binData = MenuGroupData.LoadFromBinary(binFile);

            MenuGroupData ctlData = new MenuGroupData(this);
            ctlData.DllFile = dllFile;
            // The text file is always parsed, even when a binary copy exists, because its
            // MenuVersion is needed for the comparison. If parsing fails, false is returned and
            // MenuGroupData stays null from Clear.
            if (!ctlData.LoadFromTextFile(sFile))
            {
                return false;
            }

            // A binary copy with an equal or newer version is used and relinked to this group and
            // DLL path; otherwise the text data is used and rewrites the binary file.
            if (binData != null && binData.MenuVersion >= ctlData.MenuVersion)
            {
                MenuGroupData = binData;
                MenuGroupData.MenuGroup = this;
                MenuGroupData.DllFile = dllFile;
            }
            else
            {
                MenuGroupData = ctlData;
                MenuGroupData.SaveToBinary(binFile);
            }

            return CreatePaletteSet();
        }

        private bool CreatePaletteSet()
        {
            try
            {
                // Any exception while building the palette makes LoadMenu return false even though
                // MenuGroupData is already set.
                PaletteSet = new PaletteSet(MenuGroupData.MenuTitle);
                PaletteSet.Style = (PaletteSetStyles.ShowCloseButton | PaletteSetStyles.Snappable);
                PaletteSet.MinimumSize = new Size(50, 500);
                PaletteSet.DockEnabled = DockSides.Left | DockSides.Right;
                PaletteSet.Dock = DockSides.Right;
                ((Window)PaletteSet).Size = new Size(100, 500);
                ((Window)PaletteSet).Visible = MenuGroupData.Visible;
                foreach (ScreenMenuData screenMenu in MenuGroupData.ScreenMenu)
                {
                    PaletteSet.Add(screenMenu.Name, new System.Windows.Forms.Integration.ElementHost() { Child = new ScreenMenuPageWpf(screenMenu) });
                }

                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sId"></param>
        /// <returns></returns>
        public bool ChangeSwitch(string sId)
        {
            try
            {
                // Advances the switch's status index by one; any exception, such as no loaded
                // data, ends in false through the catch.
                MenuGroupData.GetSwitch(sId).CurrentStatusIndex += 1;
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="bVisible"></param>
        /// <param name="sTooltip"></param>
        public void ShowTooltip(bool bVisible, string sTooltip = null)
        {
            // The pane shows only when requested and the text is not blank, so ShowTooltip(true, "
            // ") keeps it hidden.
            StatusPane.Text = sTooltip;
            ((StatusBarItem)StatusPane).Visible = (bVisible && !string.IsNullOrWhiteSpace(sTooltip));
        }

        /// <summary>
        /// 
        /// </summary>
        public ZwSoft.ZwCAD.Windows.Pane StatusPane { get; }

        private bool OnRButton(System.Drawing.Point pt)
        {
            try
            {
                Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
                if (null == ed)
                {
                    return false;
                }

                // The screen point is converted to world coordinates and passed to AcEd.SSGet as a
                // pick point. The first selected object goes to the context menu, or ObjectId.Null
                // when nothing is selected.
                Point3d wpt = ed.PointToWorld(pt);
                SelectionSet ss = null;
                PromptStatus ret = AcEd.SSGet(null, wpt, null, ref ss);

                ZwSoft.ZwCAD.DatabaseServices.ObjectId objId = ZwSoft.ZwCAD.DatabaseServices.ObjectId.Null;
                if (ss != null && ret == PromptStatus.OK && ss.Count > 0)
                {
                    objId = ss.GetObjectIds().First();
                }

                ContextMenu.OnContextMenu(pt, objId);
            }
            catch (System.Exception)
            {

            }
            // Every path returns false, so the press is never reported as handled, even when a
            // menu was shown.
            return false;
        }
    }
}

/*
 * Supplies one lazily created palette set for the menu tabs, built by passing the base class a
 * fixed title, command name, GUID, dock sides and a 100 by 500 size.
 */
using System;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
namespace ScreenMenuNet
{
    class MainPaletteSet:EqManager.AutoHidePaletteSet
    {
        static readonly Guid _psGuid = new Guid("{3964E6A9-7B18-4222-B1C2-F2ED3A11EDF9}");
        static readonly string _psCmd = "JgMenu";
        static readonly string _psTitle = "中望结构";
        public MainPaletteSet() : base(_psTitle,
            ZwSoft.ZwCAD.Windows.DockSides.Top | ZwSoft.ZwCAD.Windows.DockSides.Right,
            ZwSoft.ZwCAD.Windows.DockSides.Right,
            new System.Drawing.Size(100, 500), true, _psCmd, _psGuid)
        {

        }
        static MainPaletteSet _ps = null;
        public static ZwSoft.ZwCAD.Windows.PaletteSet PaletteSet
        {
            get 
            {
                // Created on first access and reused afterwards, so every menu file adds its tabs
                // to the same palette set.
                if (null == _ps)
                {
                    _ps = new MainPaletteSet();
                }
                return _ps;
            }
        }
    }
}

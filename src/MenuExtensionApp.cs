/*
 * Registers the editor commands that load and show screen menus. Every loaded MenuGroup is kept in
 * a static dictionary keyed by the menu file's name without extension. ZrxLoadMenuEx must run
 * before ZrxShowMenuEx can find a group, because showing looks up the typed name in that same
 * dictionary. Terminate disposes every group and empties the dictionary.
 */
using System;
using System.Collections.Generic;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using System.IO;

namespace ScreenMenuNet
{

    public class MenuExtensionApp : IExtensionApplication
    {
        private static Dictionary<string, MenuGroup> m_menuGroups = new Dictionary<string, MenuGroup>();
        [CommandMethod("ZrxLoadMenuEx")]
        public static void ZrxLoadMenuEx()
        {
            string sMenuFile = null;
            ZwSoft.ZwCAD.EditorInput.Editor ed = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            if (ed != null)
            {
                ZwSoft.ZwCAD.EditorInput.PromptResult pr = ed.GetString("请输入要加载的菜单文件");
                if(pr.Status != ZwSoft.ZwCAD.EditorInput.PromptStatus.OK)
                    return;
                sMenuFile = pr.StringResult;
                // The .sss extension is added when missing, so typing "tools" looks for
                // "tools.sss". The check is case-sensitive, so "tools.SSS" becomes
                // "tools.SSS.sss".
                if (!sMenuFile.EndsWith(".sss"))
                    sMenuFile += ".sss";
                // A path that does not exist as typed is searched for through AcEd.FindFile, and
                // the full path it returns replaces the typed one.
                if (!File.Exists(sMenuFile))
                {
                    string sWholeFile = "";
                    if (!AcEd.FindFile(sMenuFile, ref sWholeFile))
                    {
                        ed.WriteMessage("\n无法找到屏幕菜单文件，文件加载失败!");
                        return;
                    }
                    else
                        sMenuFile = sWholeFile;
                }

                sMenuFile = System.IO.Path.GetFullPath(sMenuFile);
                // The key is only the bare file name. Loading the same file again, or a same-named
                // file from another folder, reuses one MenuGroup and loads into it.
                string sMenuGroup = Path.GetFileNameWithoutExtension(sMenuFile);
                if (!m_menuGroups.ContainsKey(sMenuGroup))
                    m_menuGroups[sMenuGroup] = new MenuGroup();
                // A failed load still leaves the group in the dictionary under that name.
                if (!m_menuGroups[sMenuGroup].LoadMenu(sMenuFile))
                    ed.WriteMessage("\n屏幕菜单文件加载失败，无效的屏幕菜单文件!");
            }
        }

        [CommandMethod("ZrxShowMenuEx")]
        public static void ZrxShowMenuEx()
        {
            ZwSoft.ZwCAD.EditorInput.Editor ed = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            if (ed != null)
            {
                ZwSoft.ZwCAD.EditorInput.PromptResult pr = ed.GetString("输入要显示的屏幕菜单");
                if (pr.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK)
                {
                    if (m_menuGroups.ContainsKey(pr.StringResult))
                        m_menuGroups[pr.StringResult].ShowScreenMenu(true);
                    else
                        ed.WriteMessage("\n无效的屏幕菜单！");
                }
            }
        }


        [CommandMethod("TestBmp")]
        public void TestBmp()
        {
            using (FormTest frm = new FormTest())
                frm.ShowDialog();
        }

        public void Initialize()
        {
        }

        public void Terminate()
        {
            foreach (var item in m_menuGroups)
                item.Value.Dispose();
            m_menuGroups.Clear();
        }
    }
}

/*
 * Holds the parsed contents of one screen-menu file and serves it to the menu items: screen menus,
 * context menus, switches and resources, plus a title and version. LoadFromTextFile reads the text
 * format line by line and routes each line by the section set by the last "***" header. OnEndLoad
 * then folds each menu's flat item list into a tree of submenus. The object can also be written to
 * and read back from a binary cache. The MenuGroup link, DLL handle and WPF images are left out of
 * that cache and rebuilt lazily. Bitmaps come from a resource DLL loaded on first use and are
 * cached by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.IO;
using System.Drawing;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Media.Imaging;

namespace ScreenMenuNet
{
    [Serializable]
    public class MenuGroupData
    {
        /// <summary>
        /// This field is not serialized, so an object read by LoadFromBinary has no MenuGroup until
        /// one is assigned. Visible then skips the redraw, while ShowTooltip needs the group to be
        /// set.
        /// </summary>
        [NonSerialized]
        private MenuGroup _mMenuGroup;
        public MenuGroup MenuGroup
        {
            get
            {
                return _mMenuGroup;
            }
            set
            {
                _mMenuGroup = value;
            }
        }
        public MenuGroupData(MenuGroup mg)
        {
            MenuGroup = mg;
            Init();
        }
        public MenuGroupData()
        {
            MenuGroup = null;
            Init();
        }
        private List<ScreenMenuData> m_screenMenu = new List<ScreenMenuData>();
        private List<ContextMenuData> m_contextMenu = new List<ContextMenuData>();
        private List<SwitchData> m_switches = new List<SwitchData>();
        private List<ResourceData> m_resources = new List<ResourceData>();
        private int m_nMenuVersion;
        private string m_menuTitle;
        private string m_menuFile;
        /// <summary>
        /// Starts true from Init. The field is serialized, so a binary cache keeps the last
        /// visibility.
        /// </summary>
        private bool m_bVisible;
        /// <summary>
        /// Resets the fields that serialization skips. BinaryFormatter does not run constructors,
        /// so after LoadFromBinary those fields simply hold their defaults, which are the same
        /// nulls and zero handle.
        /// </summary>
        private void Init()
        {
            m_hDllInstance = IntPtr.Zero;
            m_wpfBmps = null;
            _sliderDownImage = null;
            _sliderUpImage = null;
            m_nMenuVersion = 0;
            m_bVisible = true;
        }
        /// <summary>
        /// Releases the resource DLL handle opened by LoadResourceDll, if one was opened.
        /// </summary>
        ~MenuGroupData()
        {
            if (IntPtr.Zero != m_hDllInstance)
            {
                Win32.FreeLibrary(m_hDllInstance);
                m_hDllInstance = IntPtr.Zero;
            }
        }

        [NonSerialized]
        private ImageSource _sliderDownImage;
        [NonSerialized]
        private ImageSource _sliderUpImage;
        [NonSerialized]
        private IntPtr m_hDllInstance;
        [NonSerialized]
        private Dictionary<string, ImageSource> m_wpfBmps;
        /// <summary>
        /// Unlike the WPF image cache, the GDI bitmap cache is serialized. Cached bitmaps therefore
        /// travel in the binary file, and Bitmap is among the types MenuCacheBinder lets back in.
        /// </summary>
        private Dictionary<string, Bitmap> m_bmps;

        public List<ScreenMenuData> ScreenMenu { get { return m_screenMenu; } }
        public List<ContextMenuData> ContextMenu { get { return m_contextMenu; } }
        public List<SwitchData> Switches { get { return m_switches; } }
        public List<ResourceData> Resources { get { return m_resources; } }
        public int MenuVersion { get { return m_nMenuVersion; } }
        public string MenuTitle
        {
            get { return m_menuTitle; }
            private set { m_menuTitle = value; }
        }
        public string MenuFile
        {
            get { return m_menuFile; }
            set { m_menuFile = value; }
        }
        public bool Visible
        {
            get
            {
                return m_bVisible;
            }
            set
            {
                // Only a real change is forwarded to MenuGroup.ShowScreenMenu, and the call is
                // skipped when no MenuGroup is attached.
                if (m_bVisible != value)
                {
                    m_bVisible = value;
                    MenuGroup?.ShowScreenMenu(m_bVisible);
                }
            }
        }

        public string DllFile { get; set; }
        public bool SaveToBinary(string sFile)
        {
            try
            {
                // Writes the whole object graph, including items, switches, resources and cached
                // bitmaps, into a new or truncated file. Any failure returns false.
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                using (Stream s = new FileStream(sFile, FileMode.Create, FileAccess.Write))
                {
                    formatter.Serialize(s, this);
                }
                return true;
            }
            catch(Exception e)
            {
                return false;
            }
        }
        public static MenuGroupData LoadFromBinary(string sFile)
        {
            try
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // The binder limits which types the stream may create. A rejected type throws,
                // which the catch turns into a null result. A file holding something other than
                // MenuGroupData also gives null.
                formatter.Binder = new MenuCacheBinder();
                using (Stream s = new FileStream(sFile, FileMode.Open, FileAccess.Read))
                {
                    return formatter.Deserialize(s) as MenuGroupData;
                }
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Returns false only when the file is missing or reading throws, and MenuFile is set even
        /// when the load fails. Parsed data is appended to the existing lists, not put in their
        /// place. The unquoted '=' test runs first, so even a header containing '=' is handled as
        /// an assignment. After that, "***NAME" starts a section, "**NAME" starts an entry, and any
        /// other line is an item.
        /// </summary>
        public bool LoadFromTextFile(string sFile)
        {
            MenuFile = sFile;
            if (!File.Exists(MenuFile))
                return false;
            try
            {
                using (StreamReader sr = new StreamReader(new FileStream(MenuFile, FileMode.Open, FileAccess.Read), System.Text.Encoding.Default))
                {
                    // nType is the current section: 0 before any header or after an unknown one,
                    // otherwise 1 SCREEN, 2 POPUP, 3 SWITCH or 4 RESOURCE, as given by
                    // GetSectionType.
                    int nType = 0;
                    string sLine;
                    while ((sLine = sr.ReadLine()) != null)
                    {
                        // ParseLine removes a // comment outside quotes, so a comment-only line
                        // becomes empty and is skipped.
                        sLine = ParseLine(sLine);
                        if (string.IsNullOrWhiteSpace(sLine))
                            continue;
                        int nIndexEqual = IndexOfSkipQuto(sLine, '=');
                        if (nIndexEqual >= 0)
                            AppendEqual(nType, sLine.Substring(0, nIndexEqual), sLine.Substring(nIndexEqual + 1));
                        else if (sLine.StartsWith("***"))
                            nType = GetSectionType(TrimQuot(sLine.Substring(3)));
                        else if (sLine.StartsWith("**"))
                            AppendEntry(nType, TrimQuot(sLine.Substring(2)));
                        else
                            Append(nType, sLine);
                            
                    }
                }
                // Nesting is resolved only after the whole file is read, because submenu items are
                // listed flat in the file.
                OnEndLoad();
                return true;
            }
            catch (Exception e)
            {
                ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n读取文件失败!");
                return false;
            }
        }

        /// <summary>
        /// Each screen and context menu is folded in place. If one throws, the menus after it stay
        /// flat.
        /// </summary>
        private void OnEndLoad()
        {
            try
            {
                foreach (ScreenMenuData smd in ScreenMenu)
                    SortMenuItems(smd.Items);
                foreach (ContextMenuData cmd in ContextMenu)
                    SortMenuItems(cmd.Items);
            }
            catch (Exception e)
            {

            }
        }
        
        /// <summary>
        /// Turns a flat list into a tree in place. Once a MenuDataItemEx is seen, every following
        /// item moves into the Childs of the innermost open one, and an item that is itself a
        /// MenuDataItemEx opens a new level. Each leading "&lt;-" on a name closes one level after
        /// the item is placed. Example: A, -&gt;B, C, &lt;-D, E gives a top level of A, B and E,
        /// with B holding C and D.
        /// </summary>
        private void SortMenuItems(IList<IMenuDataItem> items)
        {
            Stack<MenuDataItemEx> stackMenuDataItemEx = new Stack<MenuDataItemEx>();
            for (int i = 0; i < items.Count; i++)
            {
                IMenuDataItem mdi = items[i];
                if (stackMenuDataItemEx.Any())
                {
                    stackMenuDataItemEx.Peek().Childs.Add(mdi);
                    items.RemoveAt(i);
                    // Stepping back is needed because the removal shifts the next item into slot
                    // i.
                    i--;
                }
                if (mdi.GetType() == typeof(MenuDataItemEx))
                    stackMenuDataItemEx.Push(mdi as MenuDataItemEx);
                // A name like "<-<-X" closes two levels and becomes "X". Closings with no open
                // level are only stripped from the name.
                while(mdi.Name.StartsWith("<-"))
                {
                    mdi.Name = mdi.Name.Substring(2);
                    if (stackMenuDataItemEx.Any())
                        stackMenuDataItemEx.Pop();
                }

            }
        }
        /// <summary>
        /// Parses an item line of the form PRE[Label]Command, where brackets inside quotes do not
        /// count. For example, ID_LINE[Line]^C^CLINE gives id ID_LINE, label Line and command
        /// ^C^CLINE. A line without both brackets, or outside SCREEN and POPUP, adds nothing. An
        /// item that comes before any "**" entry makes Last() throw, and the catch discards that
        /// line.
        /// </summary>
        private void Append(int nType, string sLine)//[Label]BMP[Command]
        {
            try
            {
                int nIndexOfLeft = IndexOfSkipQuto(sLine, '[');
                if (nIndexOfLeft < 0)
                    return;
                // The ']' search starts at the '[' itself. That character cannot match, so the
                // first unquoted ']' after it is found.
                int nIndexOfRight = IndexOfSkipQuto(sLine, ']', nIndexOfLeft);
                if (nIndexOfRight < 0)
                    return;
                string sPreStr = TrimQuot(sLine.Substring(0, nIndexOfLeft));
                string sName = TrimQuot(sLine.Substring(nIndexOfLeft + 1, nIndexOfRight - nIndexOfLeft - 1));
                string sCommand = TrimQuot(sLine.Substring(nIndexOfRight + 1));
                IMenuDataItem mdi = CreateMenuItem(sPreStr, sName, sCommand);
                if (mdi == null)
                    return;
                switch (nType)
                {
                    case 1: ScreenMenu.Last().Items.Add(mdi); break;
                    case 2: ContextMenu.Last().Items.Add(mdi); break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// The label picks the item kind, checked in this order: exactly "--" gives a splitter,
        /// "*SWITCH*" in any case gives a switch keyed by the prefix id, a leading "-&gt;" gives a
        /// submenu with the marker removed, and anything else gives a command item. Only command
        /// items keep the command text.
        /// </summary>
        private IMenuDataItem CreateMenuItem(string sId, string sName, string sCommand)
        {
            try
            {
                if (sName.Equals("--"))
                    return new MenuDataItemSplitter();
                if (sName.Equals("*SWITCH*", StringComparison.OrdinalIgnoreCase))
                    return new MenuDataItemSwitch(sId, this);
                if (sName.StartsWith("->"))
                    return new MenuDataItemEx(sId, sName.Substring(2), this);
                return new MenuDataItemCmd(sId, sName, sCommand, this);
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Only sections 1 to 3 have entries, so "**" lines under RESOURCE or an unknown header are
        /// ignored.
        /// </summary>
        private void AppendEntry(int nType, string sName)//**nSubMenu
        {
            try
            {
                switch (nType)
                {
                    case 1:
                        ScreenMenu.Add(new ScreenMenuData());
                        ScreenMenu.Last().Id = sName;
                        break;
                    case 2:
                        ContextMenu.Add(new ContextMenuData());
                        ContextMenu.Last().Id = sName;
                        break;
                    case 3:
                        Switches.Add(new SwitchData());
                        Switches.Last().Id = sName;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// Header names match case-sensitively, so "***screen" gives 0. Items and entries after it
        /// are ignored until the next recognized header.
        /// </summary>
        private int GetSectionType(string sName)//***nType
        {
            switch (sName)
            {
                case "SCREEN": return 1;
                case "POPUP": return 2;
                case "SWITCH": return 3;
                case "RESOURCE": return 4;
                default: return 0;
            }
        }
        /// <summary>
        /// Applies NAME=VALUE according to the section. Before any header, MENU_TITLE sets the
        /// title and VERSION sets the version, with non-numeric text giving 0. In SCREEN, TITLE
        /// names the last screen menu. In POPUP, any assignment names the last context menu and
        /// sets its comma-separated filters. In SWITCH, GET and SET store commands, and a numeric
        /// key adds a status from "id,desc". In RESOURCE, each line adds a resource from
        /// "bmp,desc". An exception here ends the whole load.
        /// </summary>
        private void AppendEqual(int nType, string sVar, string sValue)
        {
            try
            {
                sVar = TrimQuot(sVar);
                sValue = TrimQuot(sValue);
                switch (nType)
                {
                    case 0:
                        if (sVar.Equals("MENU_TITLE", StringComparison.OrdinalIgnoreCase))
                            MenuTitle = sValue;
                        else if (sVar.Equals("VERSION", StringComparison.OrdinalIgnoreCase))
                            int.TryParse(sValue, out m_nMenuVersion);
                        break;
                    case 1:
                        if (sVar.Equals("TITLE", StringComparison.OrdinalIgnoreCase) && ScreenMenu.Any())
                            ScreenMenu.Last().Name = sValue;
                        break;
                    case 2:
                        if (ContextMenu.Any())
                        {
                            ContextMenu.Last().Name = sVar;
                            ContextMenu.Last().SetFilers(SplitSkipQuot(sValue, new char[] { ',' }));
                        }
                        break;
                    case 3:
                        if (Switches.Any())
                        {
                            if (sVar.Equals("GET", StringComparison.OrdinalIgnoreCase))
                                Switches.Last().CmdGet = sValue;
                            else if (sVar.Equals("SET", StringComparison.OrdinalIgnoreCase))
                                Switches.Last().CmdSet = sValue;
                            else
                            {
                                try
                                {
                                    // A key that is not an integer, such as "FOO", throws here,
                                    // and that line alone is skipped.
                                    int nIndex = int.Parse(sVar);
                                    string[] items = SplitSkipQuot(sValue, new char[] { ',' });
                                    // Values with fewer than two non-empty parts are dropped, so
                                    // "1=ON" adds no status.
                                    if (items != null && items.Length > 1)
                                        Switches.Last().Add(nIndex, items[0], items[1]);
                                }
                                catch { }
                            }
                        }
                        break;
                    case 4:
                        {
                            ResourceData res = new ResourceData();
                            res.Id = sVar;
                            string[] items = SplitSkipQuot(sValue, new char[] { ',' });
                            // A line like "ICON1=line.bmp", with no description, adds no resource.
                            if (items != null && items.Length > 1)
                            {
                                res.Bmp = items[0];
                                res.Desc = items[1];
                                Resources.Add(res);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Splits on any splitter outside quotes, trims enclosing quotes from each piece, and drops
        /// empty pieces. For example, a,,"b,c" gives two pieces, a and b,c. A failure gives an
        /// empty array.
        /// </summary>
        private string[] SplitSkipQuot(string str, char[] splitters)
        {
            try
            {
                List<string> items = new List<string>();
                int nIndex0 = 0;
                int nIndex1 = 0;
                while ((nIndex1 = IndexOfAnySkipQuot(str, splitters, nIndex0)) >= 0)
                {
                    string sSub = TrimQuot(str.Substring(nIndex0, nIndex1 - nIndex0));
                    nIndex0 = nIndex1 + 1;
                    if (string.IsNullOrEmpty(sSub))
                        continue;
                    items.Add(sSub);
                }
                string s = TrimQuot(str.Substring(nIndex0));
                if (!string.IsNullOrEmpty(s))
                    items.Add(s);
                return items.ToArray();
            }
            catch(Exception e)
            {
                return new string[] { };
            }
        }
        /// <summary>
        /// Quote state is counted from nStartIndex, which SplitSkipQuot always places just after a
        /// splitter found outside quotes. Inside quotes, a doubled quote is skipped as an escape
        /// and does not close them.
        /// </summary>
        private int IndexOfAnySkipQuot(string str, char[] anyOf, int nStartIndex)
        {
            bool bIsOpenQuot = false;
            for(var nIndex = nStartIndex; nIndex < str.Length; ++nIndex)
            {
                if (str[nIndex] == '\"')
                {
                    if (bIsOpenQuot && nIndex + 1 < str.Length && str[nIndex + 1] == '\"')
                        ++nIndex;
                    else
                        bIsOpenQuot = !bIsOpenQuot;
                }
                else if(!bIsOpenQuot && anyOf.Contains(str[nIndex]))
                    return nIndex;
                
            }
            return -1;
        }
        /// <summary>
        /// Trims whitespace, then keeps removing one pair of enclosing quotes while the inside has
        /// no lone quote once doubled quotes are ignored. For example, "a""b" becomes a""b with the
        /// doubled quotes kept. "x" "y" stays whole because its inside has lone quotes. A lone
        /// quote character makes Substring throw and gives an empty string.
        /// </summary>
        private string TrimQuot(string str)
        {
            try
            {
                str = str.Trim();
                while (str.StartsWith('"'.ToString()) && str.EndsWith('"'.ToString()))
                {
                    string s = str.Substring(1, str.Length - 2).Replace("\"\"", "");
                    if (s.Contains('"'))//不平衡的字符串
                        break;
                    str = str.Substring(1, str.Length - 2).Trim();
                }
                return str;
            }
            catch(Exception e)
            {
                return "";
            }
        }
        /// <summary>
        /// Finds ch outside quotes, counting quote state from nStart. Inside quotes, a doubled
        /// quote is skipped as an escape. For example, in "a=b"=c the '=' at index 5 is found, not
        /// the quoted one at 2.
        /// </summary>
        private int IndexOfSkipQuto(string s, char ch, int nStart = 0)
        {
            try
            {
                bool isQuto = false;
                int nIndex = -1;
                while ((nIndex = s.IndexOfAny(new char[] { ch, '"' }, nStart)) >= 0)
                {
                    if (s[nIndex] == ch && !isQuto)
                        return nIndex;
                    else if (s[nIndex] == '"')
                    {
                        if (isQuto)
                        {
                            if (nIndex < s.Length - 1 && s[nIndex + 1] == '"')
                                ++nIndex;
                            else
                                isQuto = !isQuto;
                        }
                        else
                            isQuto = !isQuto;
                    }
                    nStart = nIndex + 1;
                }
                return -1;
            }
            catch(Exception e)
            {
                return -1;
            }
        }
        /// <summary>
        /// Cuts the line at the first // outside quotes, keeping any single '/'. It then trims
        /// whitespace and enclosing quotes, so ID[x]  // note becomes ID[x].
        /// </summary>
        private string ParseLine(string s)
        {
            try
            {
                int nIsQutoOpen = 0;
                int nStart = 0;
                int nIndex = -1;
                while ((nIndex = s.IndexOfAny(new char[] { '"', '/' }, nStart)) >= 0)
                {
                    if (s[nIndex] == '"')
                    {
                        if (nIsQutoOpen % 2 == 1)
                        {
                            if (nIndex < s.Length - 1 && s[nIndex + 1] == '"')
                                ++nIndex;
                            else
                                nIsQutoOpen++;
                        }
                        else
                            nIsQutoOpen++;
                    }
                    else if (nIsQutoOpen % 2 == 0)
                    {
                        if (nIndex < s.Length - 1 && s[nIndex + 1] == '/')
                            break;
                    }
                    nStart = nIndex + 1;
                }
                // nIndex is -1 here unless the loop stopped at a comment.
                if (nIndex >= 0)
                    s = s.Substring(0, nIndex);
                return TrimQuot(s);
            }
            catch (Exception e)
            {
                return "";
            }
        }

        /// <summary>
        /// Ids match case-insensitively and the first of any duplicates wins. A blank or unknown id
        /// gives null, which the item properties turn into empty tooltips or null images.
        /// </summary>
        public ResourceData GetResource(string sId)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(sId))
                    return null;
                var items = Resources.Where(d => d.Id.Equals(sId, StringComparison.OrdinalIgnoreCase));
                return items.Any() ? items.First() : null;
            }
            catch(Exception e)
            {
                return null;
            }
        }

        public ImageSource GetExtendedImage(bool bIsExpandes)
        {
            return bIsExpandes ? SliderUpImage : SliderDownImage;
        }

        /// <summary>
        /// Built once from the SLIDERDOWN bitmap and then kept. The GDI handle from GetHbitmap is
        /// deleted in finally whether or not the conversion works. A failed conversion leaves the
        /// field null, so the next access tries again.
        /// </summary>
        public ImageSource SliderDownImage
        {
            get
            {
                if (null == _sliderDownImage)
                {
                    IntPtr bmp = Res.SLIDERDOWN.GetHbitmap();
                    try
                    {
                        _sliderDownImage = Imaging.CreateBitmapSourceFromHBitmap(bmp, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                    }
                    catch (Exception e) { }
                    finally
                    {
                        Win32.DeleteObject(bmp);
                    }
                }
                return _sliderDownImage;
            }
        }
        public ImageSource SliderUpImage
        {
            get
            {
                if (_sliderUpImage == null)
                {
                    IntPtr bmp = Res.SLIDERUP.GetHbitmap();
                    try
                    {
                        _sliderUpImage = Imaging.CreateBitmapSourceFromHBitmap(bmp, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                    }
                    catch (Exception e)
                    {

                    }
                    finally
                    {
                        Win32.DeleteObject(bmp);
                    }
                }
                return _sliderUpImage;
            }
        }

        /// <summary>
        /// Loads the resource DLL on the first call, then returns the cached Bitmap for this name
        /// or loads it with LoadImage by resource name. The native handle is deleted once
        /// Image.FromHbitmap has copied it. Without a DLL, or when the name is not found, it
        /// returns null. Misses are not cached, so later calls try again.
        /// </summary>
        public Bitmap GetBmp(string sBmp)
        {
            try
            {
                LoadResourceDll();
                if (IntPtr.Zero == m_hDllInstance)
                    return null;
                // Every caller receives the same cached Bitmap instance.
                if (Bmps.ContainsKey(sBmp))
                    return Bmps[sBmp];

                IntPtr b = Win32.LoadImage(m_hDllInstance, sBmp, Win32.ImageType.Bitmap, 0, 0, Win32.LoadImageFlags.LoadTransparent);
                if (IntPtr.Zero != b)
                {
                    System.Drawing.Bitmap bmp = Image.FromHbitmap(b);
                    Win32.DeleteObject(b);
                    Bmps[sBmp] = bmp;
                    return bmp;
                }
                return null;
            }
            catch(Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// The cached Bitmap is converted through a fresh GDI handle into a WPF BitmapSource, which
        /// is cached by name. The temporary handle is deleted in finally. Returns null when GetBmp
        /// has nothing or the conversion fails.
        /// </summary>
        public ImageSource GetImage(string sBmp)
        {
            if (WpfBmps.ContainsKey(sBmp))
                return WpfBmps[sBmp];
            Bitmap bitmap = GetBmp(sBmp);
            if (null == bitmap)
                return null;
            IntPtr bmp = bitmap.GetHbitmap();
            try
            {
                ImageSource source = Imaging.CreateBitmapSourceFromHBitmap(bmp, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                WpfBmps[sBmp] = source;
                return source;
            }
            catch (Exception e)
            {

            }
            finally
            {
                Win32.DeleteObject(bmp);
            }
            return null;
        }

        private void LoadResourceDll()
        {
            // The DLL is mapped as a data file and image resource, so its code is not run. Loading
            // is tried only while no handle exists and the file exists; until then every image
            // lookup returns null and checks again.
            if (IntPtr.Zero == m_hDllInstance && File.Exists(DllFile))
                m_hDllInstance = Win32.LoadLibraryEx(DllFile, IntPtr.Zero, (uint)Win32.LoadLibraryExFlags.LOAD_LIBRARY_AS_DATAFILE | (uint)Win32.LoadLibraryExFlags.LOAD_LIBRARY_AS_IMAGE_RESOURCE);
        }
        /// <summary>
        /// Created on first access, which also covers objects read from the binary cache, where
        /// this field is not stored and starts null.
        /// </summary>
        public Dictionary<string, ImageSource> WpfBmps { get { return m_wpfBmps ?? (m_wpfBmps = new Dictionary<string, ImageSource>()); } }
        public Dictionary<string, Bitmap> Bmps { get { return m_bmps ?? (m_bmps = new Dictionary<string, Bitmap>()); } }

        /// <summary>
        /// Works like GetResource: case-insensitive, first match wins, and a blank or unknown id
        /// gives null.
        /// </summary>
        public SwitchData GetSwitch(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
                return null;
            var items = Switches.Where(d => d.Id.Equals(id, StringComparison.OrdinalIgnoreCase));
            if (items.Any())
                return items.First();
            return null;
        }
        
        /// <summary>
        /// Needs an attached MenuGroup, so a group read from the binary cache must have MenuGroup
        /// set before this is used.
        /// </summary>
        public void ShowTooltip(bool bVisible, string toolTip = null)
        {
            this.MenuGroup.ShowTooltip(bVisible, toolTip);
        }
    }

    /// <summary>
    /// Lets the cache bring back only what MenuGroupData holds: this assembly's classes, the lists,
    /// pairs and dictionaries they sit in, and bitmaps; any other type fails the load.
    /// </summary>
    internal sealed class MenuCacheBinder : System.Runtime.Serialization.SerializationBinder
    {
        /// <summary>
        /// Open generic definitions whose closed forms may appear in the stream, as long as every
        /// type argument also passes IsCacheType.
        /// </summary>
        private static readonly Type[] m_generics = { typeof(List<>), typeof(Dictionary<,>), typeof(KeyValuePair<,>) };

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Resolving with throwOnError set to true makes an unknown type name fail the load at
            // once.
            Type type = Type.GetType(typeName + ", " + assemblyName, true);
            if (!IsCacheType(type))
                throw new System.Runtime.Serialization.SerializationException(type.FullName);
            return type;
        }

        private static bool IsCacheType(Type type)
        {
            if (type.IsArray)
                return IsCacheType(type.GetElementType());
            // A Dictionary keyed by string stores its comparer, so the default string comparer's
            // concrete type must be accepted.
            if (type == EqualityComparer<string>.Default.GetType())
                return true;
            if (type.IsGenericType)
                return m_generics.Contains(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(IsCacheType);
            // For example, List<ResourceData> passes because List<> is listed and ResourceData is
            // in this assembly. List<object> fails because object is not primitive, not string,
            // not Bitmap and not from this assembly.
            return type.Assembly == typeof(MenuCacheBinder).Assembly || type.IsPrimitive || type == typeof(string) || type == typeof(Bitmap);
        }
    }
}

/*
 * Reads a line-based menu text file into a MenuFile and turns it into palette tabs and context
 * menus in the host CAD application. Menus.AddMenu clears earlier files, points the MenuFile at a
 * same-named .dll beside the text file, parses the text, and then calls MenuFile.Load. Parsing
 * runs line by line with a current section number that ParseLine, the quote-aware search helpers
 * and the Append methods share, and OnEndLoad then nests the flat item lists. Bitmaps are read
 * lazily from the resource DLL and cached per name, and a MenuFile can round-trip through binary
 * serialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using System.IO;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;

namespace ScreenMenuNet
{
    /// <summary>
    /// Owns the loaded menu files; because AddMenu clears the list first, it holds at most one
    /// MenuFile after AddMenu returns.
    /// </summary>
    public class Menus : IDisposable
    {
        public List<MenuFile> MenuFiles { get; private set; } = new List<MenuFile>();

        public Menus()
        {
        }
        public void Dispose()
        {
            Clear();
        }

        /// <summary>
        /// Exceptions from clearing are swallowed, so Dispose does not throw from here.
        /// </summary>
        public void Clear()
        {
            try
            {
                MenuFiles.Clear();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Example: for menus\main.txt the resource path becomes menus\main.dll. Returns false when
        /// the text file is missing or unreadable, or when Load throws; in both cases the list
        /// stays empty because Clear ran first.
        /// </summary>
        public bool AddMenu(string sFile)
        {
            Clear();
            var sFileName = System.IO.Path.GetFileNameWithoutExtension(sFile);
            var sResourceFile = System.IO.Path.Combine(Path.GetDirectoryName(sFile), sFileName + ".dll");

            var m = new MenuFile(this);
            m.DllFile = sResourceFile;
            if (!m.LoadFromTextFile(sFile))
            {
                return false;
            }
            return Apply(m);
        }
        /// <summary>
        /// Load builds the UI before the file is recorded, so a file whose Load throws is not
        /// added, while tabs it added before the throw stay in the palette set.
        /// </summary>
        private bool Apply(MenuFile menuFile)
        {
            try
            {
                menuFile.Load();
                MenuFiles.Add(menuFile);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }



        /// <summary>
        /// string.Equals is ordinal and case-sensitive, so differently cased or relative forms of
        /// the same path do not match.
        /// </summary>
        public bool ContainsFile(string sFile)
        {
            return MenuFiles.Any(f => f.FilePath.Equals(sFile));
        }
    }
    /// <summary>
    /// Parsed content of one menu text file plus the lazily loaded resource DLL and image caches.
    /// Fields marked NonSerialized come back null or zero after LoadFromBinary, which is why the
    /// caches are reached through properties that recreate them.
    /// </summary>
    [Serializable]
    public class MenuFile
    {
        /// <summary>
        /// Back-reference to the owning Menus; null when built by the parameterless constructor or
        /// after deserialization.
        /// </summary>
        [NonSerialized]
        private Menus _mMenus;

        public Menus Menus
        {
            get { return _mMenus; }
            set { _mMenus = value; }
        }
        private List<ScreenMenuData> _mScreenMenus = new List<ScreenMenuData>();
        private List<ContextMenuData> _mContextMenus = new List<ContextMenuData>();
        private List<SwitchData> m_switches = new List<SwitchData>();
        private List<ResourceData> m_resources = new List<ResourceData>();

        /// <summary>
        /// Stays 0 when the header has no VERSION key or its value is not an integer.
        /// </summary>
        private int m_nMenuVersion = 0;
        public Dictionary<string, System.Drawing.Icon> Icons { get; } = new Dictionary<string, System.Drawing.Icon>();

        [NonSerialized]
        private ImageSource _sliderDownImage = null;
        [NonSerialized]
        private ImageSource _sliderUpImage = null;
        /// <summary>
        /// Module handle from LoadLibraryEx; zero until GetBmp first needs an image, and released
        /// only in the finalizer.
        /// </summary>
        [NonSerialized]
        private IntPtr m_hDllInstance = IntPtr.Zero;
        [NonSerialized]
        private Dictionary<string, ImageSource> m_wpfBmps = null;
        /// <summary>
        /// Unlike the WPF cache, this field has no NonSerialized mark, so cached bitmaps are
        /// written with the file.
        /// </summary>
        private Dictionary<string, System.Drawing.Bitmap> m_bmps = null;

        public MenuFile(Menus mg)
        {
            _mMenus = mg;
            Init();
        }
        public MenuFile()
        {
            _mMenus = null;
            Init();
        }
        private void Init()
        {
            m_hDllInstance = IntPtr.Zero;
            m_wpfBmps = null;
            _sliderDownImage = null;
            _sliderUpImage = null;
            m_nMenuVersion = 0;
        }
        /// <summary>
        /// Releases the resource DLL handle when the object is collected.
        /// </summary>
        ~MenuFile()
        {
            if (IntPtr.Zero != m_hDllInstance)
            {
                Win32.FreeLibrary(m_hDllInstance);
                m_hDllInstance = IntPtr.Zero;
            }
        }
        public List<ScreenMenuData> ScreenMenus
        {
            get { return _mScreenMenus; }
        }

        public List<ContextMenuData> ContextMenus
        {
            get { return _mContextMenus; }
        }
        public List<SwitchData> Switches
        {
            get { return m_switches; }
        }
        public List<ResourceData> Resources
        {
            get { return m_resources; }
        }

        public int MenuVersion
        {
            get { return m_nMenuVersion; }
        }
        public string MenuTitle { get; private set; }
        public string FilePath { get; set; }
        public string DllFile { get; set; }

        /// <summary>
        /// Writes the whole object graph, including parsed menus, switches, resources and the
        /// bitmap cache, but not NonSerialized fields; any failure returns false.
        /// </summary>
        public bool SaveToBinary(string sFile)
        {
            try
            {
                var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                using (FileStream fs = new FileStream(sFile, FileMode.Create, FileAccess.Write))
                {
                    bf.Serialize(fs, this);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Returns null for any failure or when the stream holds another type; the result has no
        /// Menus owner and no DLL handle, so images load afresh on demand.
        /// </summary>
        public static MenuFile LoadFromBinary(string sFile)
        {
            try
            {
                var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                using (FileStream fs = new FileStream(sFile, FileMode.Open, FileAccess.Read))
                {
                    return bf.Deserialize(fs) as MenuFile;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Each cleaned line is classified in this order: a '=' outside quotes makes a key/value
        /// pair for the current section, '***Name' switches section, '**Name' starts a new menu or
        /// switch in that section, and anything else is an item line. The '***' test must come
        /// before '**' because a section header matches both prefixes. Example: ***SCREEN sets t to
        /// 1, **Main adds a screen menu with Id Main, TITLE=Draw names it, and following item lines
        /// go into it.
        /// </summary>
        public bool LoadFromTextFile(string sFile)
        {
            FilePath = sFile;
            if (!File.Exists(FilePath))
            {
                return false;
            }
            try
            {
                // Encoding.Default reads the file in the system ANSI code page on .NET Framework.
                using (StreamReader sr = new StreamReader(new FileStream(FilePath, FileMode.Open, FileAccess.Read), Encoding.Default))
                {
                    // 0 is the header before any section; unknown section names also reset it to
                    // 0, so their key lines fall into the header's MENU_TITLE and VERSION
                    // handling.
                    int t = 0;// 标志要添加到哪个集合
                    string s;
                    while ((s = sr.ReadLine()) != null)
                    {
                        s = ParseLine(s);
                        if (string.IsNullOrWhiteSpace(s))
                        {
                            continue;
                        }
                        var i = IndexOfSkipQuto(s, '=');
                        if (i >= 0)
                        {
                            AppendEqual(t, s.Substring(0, i), s.Substring(i + 1));
                        }
                        else if (s.StartsWith("***"))
                        {
                            t = GetSectionType(TrimQuot(s.Substring(3)));
                        }
                        else if (s.StartsWith("**"))
                        {
                            AppendEntry(t, TrimQuot(s.Substring(2)));
                        }
                        else
                        {
                            Append(t, s);
                        }
                    }
                }
                OnEndLoad();
                return true;
            }
            catch (Exception)
            {
                // Any exception aborts the whole load, including one re-thrown by AppendEqual;
                // items parsed so far stay in the lists but OnEndLoad is not run.
                ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n读取文件失败!");
                return false;
            }
        }

        /// <summary>
        /// Runs after all lines are read so nesting markers are resolved over complete item lists;
        /// an error leaves the remaining lists unnested.
        /// </summary>
        private void OnEndLoad()
        {
            try
            {
                foreach (var sc in ScreenMenus)
                {
                    SortMenuItems(sc.Items);
                }
                foreach (var cm in ContextMenus)
                {
                    SortMenuItems(cm.Items);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Turns a flat list into a tree in place: every item that follows an open submenu item is
        /// moved into the submenu on top of the stack, and each leading '&lt;-' on an item's Name,
        /// checked after the item is placed, is stripped and closes one level. Example: [A, submenu
        /// S, B, C named &lt;-C, D] gives A, S{B, C}, D: B and C move under S, C's marker pops S,
        /// and D stays at top level. A nested submenu item is moved first and then pushed, so later
        /// items go under it.
        /// </summary>
        private void SortMenuItems(IList<IMenuDataItem> items)
        {
            var clStack = new Stack<MenuDataItemEx>();
            for (int i = 0; i < items.Count; i++)
            {
                IMenuDataItem item = items[i];
                if (clStack.Any())
                {
                    clStack.Peek().Childs.Add(item);
                    // After RemoveAt shifts the list left, i-- keeps the loop on the element that
                    // moved into this slot.
                    items.RemoveAt(i);
                    i--;
                }
                // An exact type match, so only MenuDataItemEx itself opens a level, not a subclass
                // of it.
                if ((item.GetType() == typeof(MenuDataItemEx)))
                {
                    clStack.Push(item as MenuDataItemEx);
                }
                // A loop, so '<-<-' closes two levels; surplus markers with an empty stack are
                // just stripped.
                while (item.Name.StartsWith("<-"))
                {
                    item.Name = item.Name.Substring(2);
                    if (clStack.Any())
                    {
                        clStack.Pop();
                    }
                }
            }
        }
        /// <summary>
        /// Splits an item line at the first '[' and the following ']' outside quotes; lines lacking
        /// either bracket are dropped. Example: Line[LINE]^C^C_line passes Line as the id, LINE as
        /// the name and ^C^C_line as the command. Items go to the last screen menu in section 1 or
        /// the last popup in section 2; other sections ignore item lines, and an item before any
        /// '**' entry throws on Last() and is silently dropped.
        /// </summary>
        private void Append(int nType, string sLine)
        {
            try
            {
                int nLeftBracket = IndexOfSkipQuto(sLine, '[');
                if (nLeftBracket < 0)
                {
                    return;
                }
                int nRightBracket = IndexOfSkipQuto(sLine, ']', nLeftBracket);
                if (nRightBracket < 0)
                {
                    return;
                }
                var sName = TrimQuot(sLine.Substring(0, nLeftBracket));
                var sCmdName = TrimQuot(sLine.Substring(nLeftBracket + 1, nRightBracket - nLeftBracket - 1));
                var sCommand = TrimQuot(sLine.Substring(nRightBracket + 1));
                var item = CreateMenuItem(sName, sCmdName, sCommand);
                if (item == null)
                {
                    return;
                }
                switch (nType)
                {
                    case 1:
                        ScreenMenus.Last().Items.Add(item);
                        break;
                    case 2:
                        ContextMenus.Last().Items.Add(item);
                        break;
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// The bracket text picks the item kind: '--' a splitter, *SWITCH* in any case a switch
        /// item keyed by the id, a '-&gt;' prefix a submenu that SortMenuItems later fills, and
        /// anything else a command item.
        /// </summary>
        private IMenuDataItem CreateMenuItem(string sId, string sName, string sCommand)
        {
            try
            {
                if (sName.Equals("--"))
                {
                    return new MenuDataItemSplitter();
                }
                if (sName.Equals("*SWITCH*", StringComparison.OrdinalIgnoreCase))
                {
                    return new MenuDataItemSwitch(sId, this);
                }
                if (sName.StartsWith("->"))
                {
                    return new MenuDataItemEx(sId, sName.Substring(2), this);
                }
                return new MenuDataItemCmd(sId, sName, sCommand, this);
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Sections 1 to 3 each start a new container that later lines of that section fill through
        /// Last(); in section 0 or 4 a '**' line does nothing.
        /// </summary>
        private void AppendEntry(int nType, string sName)
        {
            try
            {
                switch (nType)
                {
                    case 1:
                        ScreenMenus.Add(new ScreenMenuData());
                        ScreenMenus.Last().Id = sName;
                        break;
                    case 2:
                        ContextMenus.Add(new ContextMenuData());
                        ContextMenus.Last().Id = sName;
                        break;
                    case 3:
                        Switches.Add(new SwitchData());
                        Switches.Last().Id = sName;
                        break;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Names match exactly and case-sensitively, so 'screen' yields 0.
        /// </summary>
        private int GetSectionType(string sName)
        {
            switch (sName)
            {
                case "SCREEN":
                    return 1;
                case "POPUP":
                    return 2;
                case "SWITCH":
                    return 3;
                case "RESOURCE":
                    return 4;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Pairs are read per section: header keys MENU_TITLE and VERSION, TITLE for the current
        /// screen menu, and for popups the key becomes the menu's Name while the comma-split value
        /// goes to SetFilers, so a later pair in the same popup overwrites both. Exceptions are
        /// re-thrown and abort the whole file in LoadFromTextFile.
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
                        {
                            MenuTitle = sValue;
                        }
                        else if (sVar.Equals("VERSION", StringComparison.OrdinalIgnoreCase))
                        {
                            // TryParse writes 0 into the field when the value is not an integer.
                            int.TryParse(sValue, out m_nMenuVersion);
                        }
                        break;
                    case 1:
                        if (sVar.Equals("TITLE", StringComparison.OrdinalIgnoreCase) && (ScreenMenus.Any()))
                        {
                            ScreenMenus.Last().Name = sValue;
                        }
                        break;
                    case 2:
                        if (ContextMenus.Any())
                        {
                            ContextMenus.Last().Name = sVar;
                            ContextMenus.Last().SetFilers(SplitSkipQuot(sValue, ','));
                        }
                        break;
                    case 3:
                        if (Switches.Any())
                        {
                            if (sVar.Equals("GET", StringComparison.OrdinalIgnoreCase))
                            {
                                Switches.Last().CmdGet = sValue;
                            }
                            else if (sVar.Equals("SET", StringComparison.OrdinalIgnoreCase))
                            {
                                Switches.Last().CmdSet = sValue;
                            }
                            else
                            {
                                // Any other switch key must be an integer state with at least two
                                // non-empty comma values, e.g. 1="On",ON adds state 1 with On and
                                // ON; a non-numeric key is skipped on its own without aborting the
                                // load.
                                try
                                {
                                    var k = int.Parse(sVar);
                                    var ss = SplitSkipQuot(sValue, ',');
                                    if (ss != null && ss.Length > 1)
                                    {
                                        Switches.Last().Add(k, ss[0], ss[1]);
                                    }
                                }
                                catch
                                { }
                            }
                        }
                        break;
                    // Each resource line id=bmp,desc becomes one ResourceData, dropped when it has
                    // fewer than two non-empty values. Duplicate ids are all kept, but GetResource
                    // returns the first.
                    case 4:
                        var d = new ResourceData();
                        d.Id = sVar;
                        var strs = SplitSkipQuot(sValue, ',');
                        if (strs != null && strs.Length > 1)
                        {
                            d.Bmp = strs[0];
                            d.Desc = strs[1];
                            Resources.Add(d);
                        }
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Splits on separators outside quotes and trims quotes from each piece. Example:
        /// "a,b",c,,d yields a,b then c then d; empty pieces are dropped, so later values move up a
        /// position.
        /// </summary>
        private string[] SplitSkipQuot(string str, params char[] splitters)
        {
            try
            {
                List<string> ss = new List<string>();
                int p = 0;
                int i = 0;
                while ((i = IndexOfAnySkipQuot(str, splitters, p)) >= 0)
                {
                    var sSub = TrimQuot(str.Substring(p, i - p));
                    if (!string.IsNullOrEmpty(sSub))
                    {
                        ss.Add(sSub);
                    }
                    p = i + 1;
                }
                var sLast = TrimQuot(str.Substring(p));
                if (!string.IsNullOrEmpty(sLast))
                {
                    ss.Add(sLast);
                }
                return ss.ToArray();
            }
            catch (Exception)
            {
                return new string[] { };
            }
        }
        /// <summary>
        /// A doubled quote inside a quoted run is an escaped quote and does not end the run.
        /// </summary>
        private int IndexOfAnySkipQuot(string str, char[] anyOf, int nStartIndex)
        {
            bool bInQuto = false;
            for (var i = nStartIndex; i < str.Length; i++)
            {
                if (str[i] == '"')
                {
                    if (bInQuto && (i + 1 < str.Length && str[i + 1] == '"'))
                    {
                        i++;
                        continue;
                    }
                    bInQuto = !bInQuto;
                }
                else if (!bInQuto && anyOf.Contains(str[i]))
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Strips whitespace and matching outer quotes repeatedly, but stops when the inner text,
        /// with doubled quotes removed, still holds a lone quote, so "a" "b" keeps its quotes.
        /// Doubled quotes inside are left doubled. A string that is a single quote character makes
        /// Substring throw and comes back empty.
        /// </summary>
        private string TrimQuot(string str)
        {
            try
            {
                str = str.Trim();
                while (str.StartsWith('"'.ToString()) && str.EndsWith('"'.ToString()))
                {
                    if (str.Substring(1, str.Length - 2).Replace("\"\"", "").Contains('"'))
                    {
                        break;
                    }
                    str = str.Substring(1, str.Length - 2).Trim();
                }
                return str;
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Same quote rule as IndexOfAnySkipQuot for one character, but it jumps between candidates
        /// with IndexOfAny; nStart lets Append look for ']' only after '['. Returns -1 on any
        /// error.
        /// </summary>
        private int IndexOfSkipQuto(string s, char ch, int nStart = 0)
        {
            try
            {
                bool bInQuto = false;
                int p = -1;
                while ((p = s.IndexOfAny(new[] { ch, '"' }, nStart)) >= 0)
                {
                    if (s[p] == ch && !bInQuto)
                    {
                        return p;
                    }
                    if (s[p] == '"')
                    {
                        if (bInQuto && p < s.Length - 1 && s[p + 1] == '"')
                        {
                            //里面两个相同
                            p++;
                        }
                        else
                        {
                            bInQuto = !bInQuto;
                        }
                    }
                    nStart = p + 1;
                }
                return -1;
            }
            catch (Exception)
            {
                return -1;
            }
        }
        /// <summary>
        /// Cuts a '//' comment that starts outside quotes, then trims quotes from what is left.
        /// Example: Line[LINE]_line // draw is cut at the first slash, while the '//' in "a//b" is
        /// kept because it sits inside quotes. A lone '/' is passed over.
        /// </summary>
        private string ParseLine(string s)
        {
            try
            {
                int nQutationCount = 0;//引号个数
                int nIndex = 0;
                while ((nIndex = s.IndexOfAny(new[] { '"', '/' }, nIndex)) >= 0)
                {
                    if (s[nIndex] == '"')
                    {
                        if (nQutationCount % 2 == 1 && nIndex < s.Length - 1 && s[nIndex + 1] == '"')
                        {
                            //里面两个相同
                            nIndex++;
                        }
                        else
                        {
                            nQutationCount++;
                        }
                    }
                    else if (nQutationCount % 2 == 0 && nIndex < s.Length - 1 && s[nIndex + 1] == '/')
                    {
                        break;
                    }
                    nIndex++;
                }
                // nIndex is -1 only when the search ran out of matches, so the line is cut only
                // after a break.
                if (nIndex >= 0)
                {
                    s = s.Substring(0, nIndex);
                }
                return TrimQuot(s);
            }
            catch (Exception)
            {
                return "";
            }
        }


        /// <summary>
        /// Case-insensitive lookup by id; returns the first match, or null for a blank id, no
        /// match, or an error.
        /// </summary>
        public ResourceData GetResource(string sId)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(sId))
                {
                    return null;
                }
                var rets = from d in Resources
                           where d.Id.Equals(sId, StringComparison.OrdinalIgnoreCase)
                           select d;
                if (rets.Any())
                {
                    return rets.First();
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// false picks the down slider image and true the up one.
        /// </summary>
        public ImageSource GetExtendedImage(bool bIsExpandes)
        {
            if (!bIsExpandes)
            {
                return SliderDownImage;
            }
            return SliderUpImage;
        }

        /// <summary>
        /// Built once from the embedded bitmap; GetHbitmap creates a GDI handle that must be freed,
        /// hence DeleteObject in finally. If conversion fails the field stays null and the next
        /// read tries again.
        /// </summary>
        public ImageSource SliderDownImage
        {
            get
            {
                if (_sliderDownImage == null)
                {
                    var hBitmap = Res.SLIDERDOWN.GetHbitmap();
                    try
                    {
                        _sliderDownImage = Imaging.CreateBitmapSourceFromHBitmap(
                            hBitmap, IntPtr.Zero, Int32Rect.Empty,
                            BitmapSizeOptions.FromEmptyOptions());
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        Win32.DeleteObject(hBitmap);
                    }
                }
                return _sliderDownImage;
            }
        }

        /// <summary>
        /// Same lazy build as SliderDownImage, from the up bitmap.
        /// </summary>
        public ImageSource SliderUpImage
        {
            get
            {
                if (_sliderUpImage == null)
                {
                    var hBitmap = Res.SLIDERUP.GetHbitmap();
                    try
                    {
                        _sliderUpImage = Imaging.CreateBitmapSourceFromHBitmap(
                            hBitmap, IntPtr.Zero, Int32Rect.Empty,
                            BitmapSizeOptions.FromEmptyOptions());
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        Win32.DeleteObject(hBitmap);
                    }
                }
                return _sliderUpImage;
            }
        }
        /// <summary>
        /// Loads the resource DLL on first use and reads the named bitmap resource from it, caching
        /// the managed copy by name. FromHbitmap copies the pixels, so the GDI handle is freed at
        /// once. A missing DLL or resource gives null and is not cached, so later calls retry.
        /// </summary>
        public System.Drawing.Bitmap GetBmp(string sBmp)
        {
            try
            {
                LoadResourceDll();
                if (IntPtr.Zero == m_hDllInstance)
                {
                    return null;
                }
                if (Bmps.ContainsKey(sBmp))
                {
                    return Bmps[sBmp];
                }
                var hBitmap = Win32.LoadImage(m_hDllInstance, sBmp, Win32.ImageType.Bitmap, 0, 0, Win32.LoadImageFlags.LoadTransparent);
                if (IntPtr.Zero != hBitmap)
                {
                    var bmp = System.Drawing.Image.FromHbitmap(hBitmap);
                    Win32.DeleteObject(hBitmap);
                    Bmps[sBmp] = bmp;
                    return bmp;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// A second cache layered on GetBmp and keyed by the same name; sBmp must not be null,
        /// since the dictionary lookup comes before any check.
        /// </summary>
        public ImageSource GetImage(string sBmp)
        {
            if (WpfBmps.ContainsKey(sBmp))
            {
                return WpfBmps[sBmp];
            }
            var bmp = GetBmp(sBmp);
            if (bmp == null)
            {
                return null;
            }
            var hBitmap = bmp.GetHbitmap();
            try
            {
                var image = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                WpfBmps[sBmp] = image;
                return image;
            }
            catch (Exception)
            {
            }
            finally
            {
                Win32.DeleteObject(hBitmap);
            }
            return null;
        }
        /// <summary>
        /// Like GetImage but yields a System.Drawing.Icon built from the cached bitmap; blank names
        /// give null and each created icon is kept in Icons.
        /// </summary>
        public System.Drawing.Icon GetIcon(string sBmp)
        {
            if (string.IsNullOrWhiteSpace(sBmp))
            {
                return null;
            }
            if (Icons.ContainsKey(sBmp))
            {
                return Icons[sBmp];
            }
            var bmp = GetBmp(sBmp);
            if (bmp == null)
            {
                return null;
            }
            var hBitmap = bmp.GetHicon();
            try
            {
                var ico = System.Drawing.Icon.FromHandle(hBitmap);
                return Icons[sBmp] = ico;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                Win32.DeleteObject(hBitmap);
            }
        }
        /// <summary>
        /// Loads the DLL only as a data file and image resource, so LoadImage can read its bitmaps
        /// without running its code. It is tried only while no handle is held; a missing file
        /// leaves the handle zero.
        /// </summary>
        private void LoadResourceDll()
        {
            if ((IntPtr.Zero == m_hDllInstance) && File.Exists(DllFile))
            {
                m_hDllInstance = Win32.LoadLibraryEx(DllFile, IntPtr.Zero, (uint)Win32.LoadLibraryExFlags.LOAD_LIBRARY_AS_DATAFILE | (uint)Win32.LoadLibraryExFlags.LOAD_LIBRARY_AS_IMAGE_RESOURCE);
            }
        }

        /// <summary>
        /// Created on demand because NonSerialized fields are null after deserialization and Init
        /// does not create them.
        /// </summary>
        public Dictionary<string, ImageSource> WpfBmps { get { return m_wpfBmps ?? (m_wpfBmps = new Dictionary<string, ImageSource>()); } }
        public Dictionary<string, System.Drawing.Bitmap> Bmps { get { return m_bmps ?? (m_bmps = new Dictionary<string, System.Drawing.Bitmap>()); } }
        /// <summary>
        /// Case-insensitive lookup like GetResource, returning the first switch with that id or
        /// null.
        /// </summary>
        public SwitchData GetSwitch(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                return null;
            }
            var rets = from d in Switches
                       where d.Id.Equals(id, StringComparison.OrdinalIgnoreCase)
                       select d;
            if (!rets.Any())
            {
                return null;
            }
            return rets.First();


        }
        /// <summary>
        /// Adds one palette tab per screen menu, named by its TITLE, hosting a WPF page through an
        /// ElementHost in the shared MainPaletteSet. A popup with Id DEFAULT extends the default
        /// context menu; any other Id is resolved as a .NET type name to its runtime class, and if
        /// that throws the popup is skipped.
        /// </summary>
        public void Load()
        {
            foreach (var screenMenu in ScreenMenus)
            {
                var sm = new ScreenMenuPageWpf(screenMenu);
                var ss = new System.Windows.Forms.Integration.ElementHost();
                ss.Child = sm;
                MainPaletteSet.PaletteSet.Add(screenMenu.Name, ss);
            }
            foreach (var cm in ContextMenus)
            {
                var c = CreateContextMenu(cm);
                if (cm.Id.Equals("DEFAULT", StringComparison.OrdinalIgnoreCase))
                {
                    ZwSoft.ZwCAD.ApplicationServices.Application.AddDefaultContextMenuExtension(c);
                }
                else
                {
                    try
                    {
                        ZwSoft.ZwCAD.ApplicationServices.Application.AddObjectContextMenuExtension(ZwSoft.ZwCAD.Runtime.RXObject.GetClass(Type.GetType(cm.Id)), c);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

        }

        private ZwSoft.ZwCAD.Windows.ContextMenuExtension CreateContextMenu(ContextMenuData contextMenu)
        {
            return contextMenu.CreteContextMenuExtension();
        }
    }
}

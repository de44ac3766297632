/*
 * Translates the visible text of WPF windows from line-based dictionary files. A first pass in
 * lmInit mode walks a window's visual tree and stores each element's original text on the element
 * itself; later passes read those originals and either restore them (lmDefault) or replace them
 * with dictionary values (lmTranslate), so every switch starts from the original text.
 * Dictionaries are found beside the executable, parsed into a string map, and each instance holds
 * the active map, where null means the built-in language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.IO;

namespace LangUtil
{
    /* LANGUAGE DICTIONARY
     * Наборы строк с переводом на другие языки хранятся в текстовом файле со словарем.
     * Данные в файле располагаются построчно в кодировке UTF-8.
     * Пример:
     * "key_1"="translation"
     * "key_2"="translation"
     * Специальные ключи имен языковых словарей пишутся в том же формате.
     * Пример для русского языка:
     * "!langName"="Русский"
     * "!langImage"="iVBORw0K ..."
     */
    public class LangDic
    {
        private enum LangMode
        {
            lmInit, lmTranslate, lmDefault
        };
        /// <summary>
        /// Listed elements are skipped by the tree walk along with everything beneath them; the
        /// list is static, so it holds for every window and instance.
        /// </summary>
        public static List<object> excludeObjs = new List<object>();
        // "Key"="Translation"
        private Dictionary<string, string> mainDic;
        /// <summary>
        /// Fixed at construction and passed to LoadStrDic, where true selects an ordinal
        /// case-insensitive key comparer; a map already loaded is not affected.
        /// </summary>
        public bool IgnoreCase { get; private set; }
        /// <summary>
        /// Static and shared by all instances; reset at the start of InitializeWnd and LocalizeWnd
        /// and raised only in lmInit, once per text stored.
        /// </summary>
        private static int langLines = 0;   // количество ключей, дошедших до локализации
        private const string wndUid = "LangWnd";

        public LangDic(bool ignoreCase)
        {
            this.IgnoreCase = ignoreCase;
        }

        public bool IsDefault()
        {
            return (this.mainDic == null);
        }

        public void DefaultDic()
        {
            this.mainDic = null;
        }

        public bool LoadDic(LangData data)
        {
            // False for null data or a file that fails to load, and then the current map stays; a
            // default LangData clears the map instead.
            bool success = false;
            if (data != null)
            {
                if (data.IsDefault()) { DefaultDic(); success = true; }
                else
                {
                    Dictionary<string, string> localDic = LoadStrDic(data.Path, this.IgnoreCase);
                    if (localDic != null)
                    {
                        this.mainDic = localDic;
                        success = true;
                    };
                }
            }
            return success;
        }

        public string LocalizeStr(string str)
        {
            // A null map, null string, missing key or empty translation all return str unchanged,
            // so unknown text passes through.
            if (mainDic != null && str != null)
            {
                string rStr = str;
                if (LocalizeRef(mainDic, ref rStr))
                {
                    return rStr;
                };
            }
            return str;
        }

        public bool ContainsStr(string str)
        {
            // True when str is a key or a translation, so already translated text is recognised
            // too; the value search scans the whole map.
            return ((this.mainDic != null) && (str != null) && (this.mainDic.ContainsKey(str) || this.mainDic.ContainsValue(str)));
        }

        public string LocalizeDefStr(Visual obj)
        {
            string defStr = ObjDefStr(obj);
            string locStr = LocalizeStr(defStr);
            return locStr;
        }

        public void LocalizeBtn(Button btn, string defStr)
        {
            btn.Content = LocalizeStr(defStr);
        }

        public static void InitializeWnd(Window wnd)
        {
            try
            {
                // LocalizeWnd changes only elements whose text was stored by this pass or by
                // SetDefText; exceptions here are swallowed.
                LangDic.langLines = 0;
                LangDic.LocalizeVisual(wnd, LangMode.lmInit, null);
                wnd.Uid = LangDic.wndUid;
            }
            catch (Exception) { /* ignore */ };
        }

        public bool LocalizeWnd(Window wnd)
        {
            bool res = false;
            try
            {
                LangDic.langLines = 0;
                // A null map restores the stored originals, otherwise they are translated; an
                // exception stops the pass part way and shows only as false.
                if (IsDefault())
                {
                    LocalizeVisual(wnd, LangMode.lmDefault, null);
                }
                else
                {
                    LocalizeVisual(wnd, LangMode.lmTranslate, this.mainDic);
                };
                res = true;
            }
            catch (Exception) { res = false; };
            return res;
        }

        static bool LocalizeRef(Dictionary<string, string> localDic, ref string str)
        {
            if (localDic != null && !String.IsNullOrEmpty(str))
            {
                string tmp = null;
                // An empty translation counts as missing, so str is kept and the result is false.
                if (localDic.TryGetValue(str, out tmp)
                    && !String.IsNullOrEmpty(tmp))
                {
                    str = tmp;
                    return true;
                }
            }
            return false;
        }

        static string ObjDefStr(Object obj, string setStr = null)
        {
            // With setStr, a copy is stored through WpfUtil.ObjTag and setStr is returned; without
            // it, the stored value is returned if it is a string, else null.
            Object tag = WpfUtil.ObjTag(obj, false);
            if (setStr != null)
            {
                WpfUtil.ObjTag(obj, true, String.Copy(setStr));
                return setStr;
            }
            if (tag != null && tag is string)
            {
                return tag as string;
            }
            return null;
        }

        public static void SetDefText(Object obj, string text)
        {
            // Null or empty text is ignored, so a stored original can be replaced but not cleared
            // this way.
            if (!String.IsNullOrEmpty(text)) { ObjDefStr(obj, text); };
        }

        public static string GetDefText(Object obj)
        {
            string defStr = ObjDefStr(obj);
            return defStr;
        }

        static bool LocalizeProp(object obj, object textProp, LangMode mode, Dictionary<string, string> localDic, out string res)
        {
            // Only string values take part; any other content returns false with an empty res.
            if (textProp != null && textProp is string)
            {
                string tmp = textProp as string;
                // Init stores the current text as the original and returns false, so nothing on
                // the element changes in this pass.
                if (mode == LangMode.lmInit)
                {
                    if (!String.IsNullOrEmpty(tmp))
                    {
                        string defStr = ObjDefStr(obj, tmp);
                        if (defStr != null)
                        {
                            LangDic.langLines += 1;
                        };
                        res = String.Empty;
                        return false;
                    };
                }
                else
                {
                    string defStr = ObjDefStr(obj);
                    // Outside init the current value is only checked for being a string; the text
                    // used is the stored original. Example: a button initialised with "Open" and a
                    // map {Open: Открыть} shows "Открыть" in lmTranslate and "Open" again in
                    // lmDefault.
                    if (!String.IsNullOrEmpty(defStr))
                    {
                        if (mode == LangMode.lmDefault)
                        {
                            res = defStr;
                            return true;
                        }
                        else if (mode == LangMode.lmTranslate)
                        {
                            string rStr = defStr;
                            // With no entry for the original, the element keeps its current text,
                            // which may be an earlier language's translation.
                            if (LocalizeRef(localDic, ref rStr))
                            {
                                res = rStr;
                                return true;
                            };
                        }
                    }
                };
            }
            res = String.Empty;
            return false;
        }

        static void LocalizeInlines(InlineCollection all, LangMode mode, Dictionary<string, string> localDic)
        {
            if (all == null) { return; };
            try
            {
                foreach (Inline item in all.ToList())   // выбор создает временный список
                {
                    string val = String.Empty;
                    if (item != null)
                    {
                        // A hyperlink's target URI and its own inlines are both handled, each with
                        // its own stored original.
                        if (item is Hyperlink)
                        {
                            Hyperlink hpLink = item as Hyperlink;
                            string uriStr = (hpLink.NavigateUri != null) ? hpLink.NavigateUri.OriginalString : null;
                            if (LocalizeProp(hpLink, uriStr, mode, localDic, out val))
                            {
                                // The target may be absolute or relative, as at init.
                                hpLink.NavigateUri = new Uri(val, UriKind.RelativeOrAbsolute);
                            };
                            if (hpLink.Inlines != null)
                            {
                                LocalizeInlines(hpLink.Inlines, mode, localDic);
                            };
                        }
                        else if (item is Run)
                        {
                            Run iRun = item as Run;
                            if (LocalizeProp(iRun, iRun.Text, mode, localDic, out val))
                            {
                                iRun.Text = val;
                            };
                        }
                        else if (item is InlineUIContainer)
                        {
                        }
                        else if (item is Span)
                        {
                            Span iSpan = item as Span;
                            // Spans such as Bold or Italic only hold other inlines; their runs are
                            // reached by recursion.
                            if (iSpan.Inlines != null)
                            {
                                LocalizeInlines(iSpan.Inlines, mode, localDic);
                            };
                        }
                    };
                }
            }
            catch (Exception) { throw; }
        }

        static void LocalizeVisual(Visual visualObj, LangMode mode, Dictionary<string, string> localDic=null)
        {
            if (visualObj == null) { return; };
            string tmpStr= String.Empty;
            if (LangDic.excludeObjs.Contains(visualObj)) { return; };
            if (visualObj is FrameworkElement)
            {
                FrameworkElement fe = visualObj as FrameworkElement;
                // A text tooltip is kept in a ToolTip of its own, whose tag holds its text, so it
                // does not share the element's tag with the label or title.
                if (fe.ToolTip is string) { fe.ToolTip = new ToolTip { Content = fe.ToolTip }; };
                ToolTip tip = fe.ToolTip as ToolTip;
                if (tip != null && LocalizeProp(tip, tip.Content, mode, localDic, out tmpStr))
                {
                    tip.Content = tmpStr;
                }
            };
            // TextBox - особый случай
            if (visualObj is TextBox)
            {
                // Text boxes are neither changed nor descended into, so their editable text is
                // never replaced.
                return;
            }
            else if (visualObj is Window)
            {
                Window wnd = visualObj as Window;
                if (LocalizeProp(wnd, wnd.Title, mode, localDic, out tmpStr))
                {
                    wnd.Title = tmpStr;
                }
            }
            else if (visualObj is Button)
            {
                Button btn = visualObj as Button;
                if (LocalizeProp(btn, btn.Content, mode, localDic, out tmpStr))
                {
                    btn.Content = tmpStr;
                };
                // Button content is handled only when it is a string, and the walk stops here, so
                // elements nested in a button are not visited.
                return;
            }
            else if (visualObj is TextBlock)
            {
                TextBlock tb = visualObj as TextBlock;
                if (tb.Inlines != null)
                {
                    LocalizeInlines(tb.Inlines, mode, localDic);
                };
                // TextBlock text goes through its inlines, not its Text property, so each run,
                // span and hyperlink keeps its own original.
                return;
            };
            // Any other element is treated as a container and all its visual children are walked
            // in order; only elements already in the visual tree are reached.
            int chCount = VisualTreeHelper.GetChildrenCount(visualObj);
            for (int idx = 0; idx < chCount; idx++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(visualObj, idx);
                if (child is Visual)
                {
                    Visual vis = child as Visual;
                    LocalizeVisual(vis, mode, localDic);
                };
            };
        }

        /// <summary>
        /// Lines split on the three characters "=" between quoted key and value; nothing is
        /// escaped, so a second "=" in a line makes it invalid.
        /// </summary>
        static readonly string[] dicSeparator = { "\"=\"" };
        static readonly StringSplitOptions dicSplit = StringSplitOptions.None;

        static bool IsValidDicLine(string line)
        {
            // Empty lines and lines starting with # are skipped by returning false; any other line
            // must pass every check or the method throws, and LoadStrDic then rejects the whole
            // file.
            if (String.IsNullOrEmpty(line)
                || line.StartsWith("#")) { return false; };
            // Seven characters is the shortest valid line, "a"="b"; the next checks reject an
            // empty key or value, and a line of only spaces fails here.
            bool res = (line.Length >= 7);
            if (res)
            {
                res = (line.StartsWith("\"") && line.EndsWith("\""));
            };
            if (res)
            {
                res = (!line.StartsWith("\"\"=") && !line.EndsWith("=\"\""));
            };
            if (res)
            {
                res = (line.Split(dicSeparator, dicSplit).Count() == 2);
            };
            if (!res) { throw new ArgumentException("Плохая строка словаря", line); };
            return res;
        }

        private static Dictionary<string, string> LoadStrDic(string dicPath, bool ignoreCase)
        {
            try
            {
                // A line "key"="value" splits into "key and value" with one outer quote each,
                // which the selectors trim. Any exception, whether reading the file, a bad line or
                // a duplicate key under the chosen comparer, gives null; a file with no valid
                // lines gives an empty map.
                Dictionary<string, string> strDic = File.ReadLines(dicPath)
                    .Where(line => IsValidDicLine(line))
                    .Select(line => line.Split(dicSeparator, dicSplit))
                    .ToDictionary
                    (
                        line => line[0].Remove(0, 1),           // обрезать левую кавычку
                        line => line[1].Remove(line[1].Length-1, 1),   // обрезать правую кавычку
                        ignoreCase ? StringComparer.OrdinalIgnoreCase : null
                    );
                if (strDic.Count > 0)
                {
                    strDic.Add(" ", " ");
                };
                return strDic;
            }
            catch (Exception) { return null; }
        }

        public static string GetLangIsoCode(string dicPath)
        {
            try
            {
                FileInfo dicInfo = new FileInfo(dicPath);
                // The code is the last two characters of the name without extension, accepted when
                // the name is just two characters or they follow a dot or hyphen: App.ru.dic and
                // App-de.dic give ru and de, ru.dic gives ru, Appru.dic gives null. Case is kept
                // as written.
                string name = Path.GetFileNameWithoutExtension(dicInfo.Name);
                if (!String.IsNullOrEmpty(name))
                {
                    int tLen = name.Length;
                    if (tLen >= 2)
                    {
                        string isoCode = name.Substring(tLen - 2);
                        if ((tLen == 2) || (name[tLen - 3] == '.') || (name[tLen - 3] == '-'))
                        {
                            return isoCode;
                        }
                    };
                };
            }
            catch (Exception) { /* ignore */ };
            return null;
        }
        /* Список языков, имена берутся из файлов словарей.
         */
        public static List<LangData> FindAppDics(bool ignoreCase)
        {
            List<LangData> langLst = new List<LangData>();
            try
            {
                string path, name;
                FileUtil.GetExeFilename(out name, out path);
                // Only the executable's own directory is searched, for names starting with its
                // base name, so App.exe finds App.ru.dic but not Other.ru.dic.
                string[] dicArr = Directory.GetFiles(path, name + "*.dic", SearchOption.TopDirectoryOnly);
                foreach (string dicPath in dicArr)
                {
                    // Files without a code or that fail to load are skipped; an error while
                    // searching ends it and returns the languages found so far.
                    string isoCode = GetLangIsoCode(dicPath);
                    if (isoCode != null)
                    {
                        Dictionary<string, string> localDic = LoadStrDic(dicPath, ignoreCase);
                        if (localDic != null)
                        {
                            // The special keys are read from the same map; a missing name falls
                            // back to the code, a missing image to an empty string handed to
                            // LangData.
                            string langName = "!langName";
                            if (!LocalizeRef(localDic, ref langName))
                            {
                                langName = isoCode;
                            };
                            string langImage = "!langImage";
                            if (!LocalizeRef(localDic, ref langImage))
                            {
                                langImage = String.Empty;
                            };
                            langLst.Add(new LangData(langName, isoCode, langImage, dicPath));
                        }
                    }
                }
            }
            catch (Exception) { /* ignore */}
            return langLst;
        }

        public static string SysLangCode()
        {
            // Lowercase, so it can be matched against LangData.Code through
            // LangData.LangCodeIndex.
            string cultName = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
            if (String.IsNullOrEmpty(cultName))
            {
                cultName = String.Empty;
            }
            return cultName;
        }
    }
}

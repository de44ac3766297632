/*
 * Describes one selectable interface language: display name, lowercase code, flag image and
 * dictionary path, where a null path stands for the built-in language that LangDic.LoadDic treats
 * as a reset.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.IO;

namespace LangUtil
{
    /* Каждый язык имеет свое графическое обозначение.
     * Имя графического объекта записывается в словаре языка.
     */
    public class LangData
    {
        public string Name { get; private set; }
        public BitmapImage Image { get; private set; }
        public string Path { get; private set; }
        public string Code { get; private set; }

        public string Tips { get { return null; } }

        public LangData(string name, string code, string img64, string path)
        {
            Name = name;
            // Codes are kept lowercase so LangCodeIndex, which lowercases its argument too,
            // matches "RU" and "ru" alike; a null code throws here.
            Code = code.ToLower();
            Path = path;
            try
            {
                // Any failure to decode or load the image is swallowed and leaves Image null, so a
                // bad image entry never stops the language from being built.
                byte[] imgData = System.Convert.FromBase64String(img64);
                var bmpImage = new BitmapImage();
                bmpImage.BeginInit();
                bmpImage.StreamSource = new MemoryStream(imgData);
                bmpImage.EndInit();
                this.Image = bmpImage;
            }
            catch (Exception)
            {
                this.Image = null;
            };
        }

        public LangData(string name, string code, BitmapImage img)
        {
            Name = name;
            Code = code.ToLower();
            Image = img;
            Path = null;
        }

        public bool IsDefault() { return (Path == null); }

        public static int LangCodeIndex(List<LangData> langLst, string langCode)
        {
            // -1 for a null or empty list, an empty code or no match; otherwise the position of
            // the first item with that code.
            int index = -1;
            if (langLst != null && langLst.Count > 0 && !String.IsNullOrEmpty(langCode))
            {
                langCode = langCode.ToLower();
                foreach (LangData langItm in langLst)
                {
                    if (langItm.Code.Equals(langCode))
                    {
                        index = langLst.IndexOf(langItm);
                        break;
                    };
                };
            };
            return index;
        }
    }
}

/*
 * Small path helpers on System.IO: a filename check, the running executable's directory and bare
 * name, the temp folder, and building or de-duplicating file paths, with MakeFilename as the one
 * place where name and extension are joined.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Security;

public static class FileUtil
{

    public static bool IsValidFilename(string testName)
    {
        // All invalid characters go into one regex character class, escaped so none acts as a
        // metacharacter; one match anywhere makes the name invalid, and a null name throws.
        string invalidRgx = new string(System.IO.Path.GetInvalidFileNameChars());
        string pattern = "[" + Regex.Escape(invalidRgx) + "]";
        Regex containsABadCharacter = new Regex(pattern);
        if (containsABadCharacter.IsMatch(testName)) { return false; };
        return true;
    }

    public static void GetExeFilename(out string onlyName, out string onlyDir)
    {
        string exeName = Process.GetCurrentProcess().MainModule.FileName;
        System.IO.FileInfo exeInfo = new System.IO.FileInfo(exeName);
        onlyDir = exeInfo.DirectoryName;
        // Both suffixes are stripped, so "App.vshost.exe" and "App.exe" both give "App", which log
        // and dictionary names are built from.
        onlyName = exeInfo.Name
            .Replace(".exe", String.Empty)
            .Replace(".vshost", String.Empty)
            ;
    }

    public static string GetTempPath()
    {
        string tempPath = Path.GetTempPath();
        return tempPath;
    }

    public static string MakeFilename(string path, string name, string ext)
    {
        string fullName = Path.Combine(path, name);
        if (!String.IsNullOrWhiteSpace(ext))
        {
            fullName = fullName + "." + ext;
        };
        return fullName;
    }

    /* Генерация уникального имени файла. Если завершающего индекса недостаточно,
     * то он автоинкрементируется на число.
     * Будьте осторожны в Debug-режиме бесконечным циклом!
     */
    public static string IncFilename(string path, string name, string ext)
    {
        string fullName = MakeFilename(path, name, ext);
        if (File.Exists(fullName))
        {
            for (uint idx = 2; idx <= uint.MaxValue; idx += 1)
            {
                string idxFix = $" ({idx})";
                // With report.txt taken, the loop tries "report (2).txt", then "report (3).txt",
                // returning the first path not on disk.
                fullName = MakeFilename(path, name + idxFix, ext);
                if (!File.Exists(fullName)) { break; }
            };
        };
        return fullName;
    }
}

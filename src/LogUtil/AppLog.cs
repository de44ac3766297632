/*
 * Sends trace and debug output to a log file with a timestamp at the start of each line. AppLog
 * owns one static listener: AttachToTrace creates it with a path from ExeLogPath and registers it
 * with Trace and Debug; WriteLine, Flush and the tracing helpers write to it only while it exists;
 * DetachAndFree flushes, unregisters and disposes it so a later attach starts afresh.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace LogUtil
{
    /* Вывод форматированной строки в лог-файл (в каталоге временных файлов, опционально - задается в параметре outPath):
     * ###
     * Trace.WriteLine("Log message: " + value);
     * ###
     * имя лог-файла - имя exe-файла с расширением ".log".
     * Среда Debug/Release безразлична.
     * 
     * Подключить модуль в главном окне:
     * ### AppLog.AttachToTrace();
     * Отключить модуль в главном окне:
     * ### AppLog.DetachAndFree();
     */

    /// <summary>
    /// Добавляет дату и время в начало строк,
    /// записываемых в файл через Trace.
    /// </summary>
    public class DateTimeTraceListener : System.Diagnostics.TextWriterTraceListener
    {
        /// <summary>
        /// Tracks whether the last output ended a line, so only its first piece gets the timestamp:
        /// Write("a"), Write("b"), WriteLine("c") give one line of the time, a space and "abc".
        /// </summary>
        private Boolean newLine = true;
        private String timeFormat = "";

        public DateTimeTraceListener
            (String fileName, String timeFormat)
            : base(fileName)
        {
            this.timeFormat = timeFormat;
        }

        public override void Write(String message)
        {
            base.Write(PrepareLine(message));
            newLine = false;
        }

        public override void WriteLine(String message)
        {
            base.WriteLine(PrepareLine(message));
            newLine = true;
        }

        public String GetDateTime()
        {
            return DateTime.Now.ToString(timeFormat);
        }

        private String PrepareLine(String message)
        {
            if (newLine)
            {
                return GetDateTime() + " " + message;
            };
            return message;
        }

        public void Test()
        {
            WriteLine("*** Begin Test ***");
            bool addedToTrace = false;
            // The listener joins Trace and Debug only if not already there, and afterwards removes
            // only the registrations it added, so one attached by AppLog stays attached.
            if (!Trace.Listeners.Contains(this))
            {
                Trace.Listeners.Add(this);
                addedToTrace = true;
            };
            bool addedToDebug = false;
            if (!Debug.Listeners.Contains(this))
            {
                Debug.Listeners.Add(this);
                addedToDebug = true;
            };
            // One call of each kind shows in the file how each trace method is written; the begin
            // and end markers go straight to this listener.
            Trace.WriteLine("---TraceWriteLine---");
            Trace.Assert(false, "---TraceAssert---", "===detailMessage===");
            Trace.Fail("---TraceFail---");
            Trace.TraceInformation("---TraceInformation---");
            Trace.TraceError("---TraceError---");
            Trace.TraceWarning("---TraceWarning---");
            Trace.Flush();  // обязательно
            if (addedToTrace)
            {
                Trace.Listeners.Remove(this);
            };
            if (addedToDebug)
            {
                Debug.Listeners.Remove(this);
            };
            WriteLine("*** End Test ***");
            Flush();
        }
    }

    public class AppLog
    {
        /// <summary>
        /// Set by AttachToTrace to the file it opened; DetachAndFree leaves it as it was.
        /// </summary>
        public static string logPath = null;

        public static readonly string timeFormat = "yyyy-MM-dd HH:mm:ss";
        public static string ExeLogPath(string outPath = null)
        {
            string lPath = null;
            // A given directory must exist or DirectoryNotFoundException is thrown; a null or
            // blank outPath falls back to the temp folder. The name is the executable's base name
            // plus .log, as App.log for App.exe.
            if (!String.IsNullOrWhiteSpace(outPath))
            {
                if (!Directory.Exists(outPath))
                {
                    throw new DirectoryNotFoundException(outPath);
                };
                lPath = outPath;
            }
            else
            {
                lPath = FileUtil.GetTempPath();
            };
            string path, name;
            FileUtil.GetExeFilename(out name, out path);
            return FileUtil.MakeFilename(lPath, name, "log");
        }

        private static TraceListener traceListener = null;

        public static void AttachToTrace(string outPath=null)
        {
            // A second attach while a listener exists does nothing, even with another outPath,
            // until DetachAndFree resets the field.
            if (traceListener == null)
            {
                logPath = ExeLogPath(outPath);
                traceListener = new DateTimeTraceListener(logPath, timeFormat);
                // The Contains checks keep the listener from being registered twice in a
                // collection, which would write each line twice.
                if (!Trace.Listeners.Contains(traceListener))
                {
                    Trace.Listeners.Add(traceListener);
                };
                if (!Debug.Listeners.Contains(traceListener))
                {
                    Debug.Listeners.Add(traceListener);
                };
            }
        }

        public static void DetachAndFree()
        {
            if (traceListener != null)
            {
                // Pending output is flushed before removal and disposal, and the field is cleared
                // so AttachToTrace can open a listener again.
                Trace.Flush();
                Trace.Listeners.Remove(traceListener);
                Debug.Listeners.Remove(traceListener);
                traceListener.Flush();
                traceListener.Dispose();
                traceListener = null;
            }
        }

        public static void Flush()
        {
            if (traceListener != null)
            {
                traceListener.Flush();
            };
        }

        public static void WriteLine(string message)
        {
            // Writes only to this listener, not through Trace, and does nothing when not attached.
            if (traceListener != null)
            {
                traceListener.WriteLine(message);
            };
        }

        public static void TraceAppInfo()
        {
            // The timestamp adds the UTC offset; the main module's file version and name follow,
            // then everything is flushed.
            string dtValue = "Timestamp: " + DateTime.Now.ToString(AppLog.timeFormat + " zzz");
            AppLog.WriteLine(dtValue);
            System.Diagnostics.ProcessModule pMdl = Process.GetCurrentProcess().MainModule;
            System.Diagnostics.FileVersionInfo fvInfo = pMdl.FileVersionInfo;
            dtValue = String.Format("Version: {0} ({1})", fvInfo.FileVersion.ToString(), pMdl.ModuleName);
            AppLog.WriteLine(dtValue);
            AppLog.Flush();
        }

        public static void TraceException(Exception ex)
        {
            string exName = WpfUtil.GetExceptionNameOrAlias(ex);
            string exMsg = WpfUtil.GetExceptionText(ex, true);
            string logMsg;
            // A blank message leaves just the exception name, so the line never ends in a bare
            // colon.
            if (!String.IsNullOrWhiteSpace(exMsg))
            {
                logMsg = String.Format("{0}: {1}", exName, exMsg);
            }
            else
            {
                logMsg = exName;
            };
            WriteLine(logMsg);
            Flush();
        }
    }
}

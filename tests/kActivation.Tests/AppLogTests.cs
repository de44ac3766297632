/*
 * Attaches the log to a fresh temp folder, writes a trace line and an EMSException, and detaches.
 * It then checks that the log lies in that folder and that each entry follows a date and time,
 * with the exception as its type, its message and its code in brackets.
 */
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using LogUtil;
using Xunit;

public class AppLogTests
{
    [Fact]
    public void TraceLinesAndExceptionsGoToTheLogWithTimeAndCode()
    {
        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(dir);

        AppLog.AttachToTrace(dir);
        Trace.WriteLine("log test line");
        AppLog.TraceException(new EMSException("Bad product key", 4321));
        AppLog.DetachAndFree();

        string log = File.ReadAllText(AppLog.logPath);
        Assert.StartsWith(dir, AppLog.logPath);
        Assert.Matches(new Regex(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d log test line\r?$", RegexOptions.Multiline), log);
        Assert.Matches(new Regex(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d EMSException: Bad product key \(4321\)\r?$", RegexOptions.Multiline), log);
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;

/// <summary>
/// Trace output and reading of HTTP requests and replies, shared by HTTPSession and EMSException.
/// </summary>
public static class WebUtil
{
    public static void TraceWebRequest(WebRequest webRequest)
    {
        Trace.WriteLine(String.Format("Request: {0} {1}", webRequest.Method, webRequest.RequestUri));
    }

    public static void TraceWebResponse(HttpWebResponse webResponse)
    {
        Trace.WriteLine(String.Format("Response: {0} {1}", (int)webResponse.StatusCode, webResponse.StatusDescription));
    }

    /// <summary>
    /// Accepts null, since EMSException calls it before its own null check.
    /// </summary>
    public static void TraceWebException(WebException webEx)
    {
        if (webEx != null)
        {
            Trace.WriteLine(String.Format("WebException: {0} {1}", webEx.Status, webEx.Message));
        }
    }

    public static string ReadResponseToEnd(WebResponse webResponse)
    {
        using (StreamReader streamReader = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8))
        {
            return streamReader.ReadToEnd();
        }
    }
}

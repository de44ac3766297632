using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using System.Net.Security;
using System.Configuration;
using System.Xml.Serialization;

/// <summary>
/// This class creates a session object with all the methods needed for making HTTP GET,POST,PUT and DELETE requests to
/// EMS Services.  It takes care of the HTTP/HTTPS requests, the session created and the cookies that are
/// returned from EMS. 
/// </summary>
public class HTTPSession
{
    private const string str_DefaultHttp = "http://activate.example/ems";
    private bool useSSL = false;
    
    private string httpMethod;                //This variable is used to process the type of HTTP request that has to be made
    private string httpPath = String.Empty;   // This variable has the host and path information for the server call made
    private string baseUri = String.Empty;    // This variable has the the complete URI to make the service call
    private string emsPath;                   // Path on the server for this service call
    public string sOutput;

    private CookieContainer cookieContainer = new CookieContainer(); // Cookie container to store cookies from EMS.
    
    // This dictionary holds all the information to be sent to the server as key-value pairs. This is used 
    // for all GET, POST, PUT and DELETE calls. Strings are used as keys for the 
    // dictionary since they are easy to pass and retrieve.
    private Dictionary<string, string> requestParameters;
    /// <summary>
    /// Shared by all HTTPSession instances.
    /// </summary>
    public static XmlDocument xmlResponse;
    private EMSToken token;

    public EMSToken GetToken()
    {
        return this.token;
    }

    /// <summary>
    /// Here is the constructor that is called to initialize the session object.  A new session is created
    /// for every EMS Service call.
    /// </summary>
    public HTTPSession(string requestPath, Dictionary<string, string> requestParams, EMSToken sessionToken, string httpMethod, bool dummy)
    {

        // We only support HTTP GET, POST, PUT & DELETE calls
        if (!httpMethod.Equals("GET") && !httpMethod.Equals("POST") && !httpMethod.Equals("PUT") && !httpMethod.Equals("DELETE"))
        {
            // The comparison is case-sensitive, so "get" is rejected even though processRequest
            // uppercases the method.
            throw new Exception("Invalid HTTP method");
        }
        //First we fill up the class variables here
        this.httpMethod = httpMethod;
        this.emsPath = requestPath;
        this.token = sessionToken;
        // GET, PUT and POST call ContainsKey on this dictionary, so those calls need it non-null.
        // Only buildQueryParameters and DELETE accept null.
        this.requestParameters = requestParams;
        // This must run before GetCompleteUri, since it sets httpPath, which the URI is built
        // from.
        InitConfigParams();
        baseUri = GetCompleteUri();
        TraceCurrentParams();
    }

    /// <summary>
    /// Returns an XmlDocument on 200, the Location value as an int on a PUT that got 201, and true
    /// on a DELETE that got 204 or any 204 when allow204 is set. Every other status returns null.
    /// Error statuses do not come back here: GetResponse raises WebException, which each call wraps
    /// in EMSException.
    /// </summary>
    public object processRequest(bool allow204 = false)
    {
        string sEmsAction = null;
        int locId = 0;
        string sEmsActionResult = "";
        HttpStatusCode emsStatus = HttpStatusCode.NoContent;

        /* Make a HTTP call based on the HTTP method */
        if (this.httpMethod.ToUpper().Equals("GET") == true)
        {
            sEmsAction = this.httpGet(out emsStatus);
        }
        else if (this.httpMethod.ToUpper().Equals("PUT") == true)
        {
            sEmsAction = this.httpPut(out emsStatus, out locId);
        }
        else if (this.httpMethod.ToUpper().Equals("DELETE") == true)
        {
            sEmsAction = this.httpDelete(out emsStatus);
            // DELETE with 204 returns true whether or not allow204 is set.
            if (emsStatus == HttpStatusCode.NoContent)
            {
                sEmsActionResult = "Deleted";
            }
        }
        else // POST method
        {
            sEmsAction = this.httpPost(out emsStatus);
        }

        XmlDocument doc = null;
        if (emsStatus == HttpStatusCode.OK)
        {
            doc = new XmlDocument();
            // A 200 with an empty or non-XML body throws XmlException here.
            doc.LoadXml(sEmsAction);
            // This field is static, so it holds the last 200 reply from any session and is
            // overwritten by each one.
            xmlResponse = doc;
            return doc;
        }

        // Only PUT sets locId, and only on 201. A Location header that is missing gives 0 and
        // falls through.
        if (locId > 0)
        {
            return locId;
        }
        if (sEmsActionResult == "Deleted")
        {
            return true;
        }
        if (emsStatus == HttpStatusCode.NoContent)
        {
            if (allow204)
                return true; // no content was OK
        }
        return null;
    }

    /// <summary>
    /// This method builds the query parameter and builds up the content on the body of HTTP.
    /// Special cases are XML files which are handled by this method.
    /// </summary>
    private StringBuilder buildQueryParameters()
    {
        // Append the parameters onto the URI, and then append cookies
        StringBuilder sb = new StringBuilder();

        // read in the name-value pairs from the dictionary

        // there is special handling for non name-value data. Data of this format can only pass in one
        // length of data and is subject to the size limitation of the web service.
        if (requestParameters != null)
        {

            // Keys and values are URL encoded, in dictionary enumeration order. For example,
            // {a:1, b:"x&y"} gives "a=1&b=x%26y". The "XML" key adds its raw value without the key,
            // so {XML:"<x/>"} gives "<x/>". Any other keys are joined to it with "&".
            foreach (var row in this.requestParameters)
            {
                if (sb.Length > 0)
                    sb.Append("&");

                if (row.Key == "XML")
                {
                    sb = sb.Append(row.Value);
                }
                else
                {
                    sb = sb.AppendFormat("{0}={1}", WebUtility.UrlEncode(row.Key), WebUtility.UrlEncode(row.Value));
                }
            }

        }
        return sb;
    }

    private void InitConfigParams()
    {
        useSSL = false;
        httpPath = String.Empty;
        // Any settings error is swallowed here; the default address below covers it.
        try
        {
            // check acceptable setting first
            string sValue = ConfigurationManager.AppSettings["useSSL"];
            if (String.IsNullOrWhiteSpace(sValue))
            {
                Trace.WriteLine("useSSL: key not found in config");
            }
            else
            {
                // Only "true" in any letter case turns SSL on. "1" or "yes" leave it off.
                useSSL = sValue.ToUpper().Equals("TRUE");
            }

            // Both keys are always read so each missing one is traced. Only the key matching
            // useSSL sets httpPath: httpPath without SSL, httpsPath with it.
            sValue = ConfigurationManager.AppSettings["httpPath"];
            if (String.IsNullOrWhiteSpace(sValue))
            {
                Trace.WriteLine("httpPath: not defined in config");
            }
            else if (!useSSL)
            {
                httpPath = sValue;
            }

            sValue = ConfigurationManager.AppSettings["httpsPath"];
            if (String.IsNullOrWhiteSpace(sValue))
            {
                Trace.WriteLine("httpsPath: not defined in config");
            }
            else if (useSSL)
            {
                httpPath = sValue;
            }

        }
        catch (Exception)
        {
        }
        
        // Also reached when the key for the chosen mode is blank or reading settings threw. For
        // example, useSSL=true with no httpsPath falls back to the default http address. useSSL is
        // forced off so the trace matches the address actually used.
        if (String.IsNullOrWhiteSpace(httpPath))
        {
            httpPath = str_DefaultHttp;
            useSSL = false;
        }
    }

    public void TraceCurrentParams()
    {
        string trstr = String.Format("Connection: Server={0}, UseSSL={1}", httpPath, useSSL.ToString());
        Trace.WriteLine(trstr);
        Trace.Flush();
    }

    private static string EmsServiceName(string emsPath)
    {
        string emsService = null;
        if (emsPath != null)
        {
            int i = StrUtil.IndexAfter(emsPath.ToLower(), "/ws/");
            if (i >= 0)
            {
                // remove tail parameters
                emsService = emsPath.Substring(i);
                // The name ends at the first '.' or '/' after position i. An empty or missing
                // result becomes "unknown".
                i = emsService.IndexOfAny(new char[] {'.','/'});
                if (i >= 0)
                    emsService = emsService.Remove(i);
            }
        }
        if (String.IsNullOrWhiteSpace(emsService))
            emsService = "unknown";
        return emsService;
    }

    private string GetCompleteUri()
    {
        return StrUtil.UriCombine(this.httpPath, this.emsPath);
    }

    /* Here is the HTTP GET call for the retrieve and list EMS service calls */

    public string httpGet(out HttpStatusCode emsStatus)
    {
        StringBuilder sb = this.buildQueryParameters();

        // The "?" is always added, so no parameters gives "base?".
        String uri = String.Format("{0}?{1}", baseUri, sb);

        HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(uri);
        proxySettings.InitWebProxy(webRequest, baseUri);

        // Standard header and content information added
        webRequest.Method = "GET";
        webRequest.Accept = "application/vnd.ems.v12";

        // Here we add the cookie information 
        // Note: cookies we receive from server are not added into cookie container
        if (token != null && token.SessionId != null)
        {
            webRequest.Headers.Add("Cookie", String.Format("JSESSIONID={0}", token.SessionId));
            webRequest.CookieContainer = token.cookieContainer;
        }

        if (this.requestParameters.ContainsKey("XML"))
        {
            webRequest.ContentType = "text/xml";
        }
        else
        {
            webRequest.ContentType = "application/x-www-form-urlencoded";
        }

        // Declaration of the response and stream instances so that they can be closed in the finally block
        HttpWebResponse httpWebResponse = null;
        StreamReader streamReader = null;

        string result = string.Empty;

        try
        {
            WebUtil.TraceWebRequest(webRequest);
            httpWebResponse = (HttpWebResponse)webRequest.GetResponse();
            WebUtil.TraceWebResponse(httpWebResponse);

            emsStatus = httpWebResponse.StatusCode;
            // Replies are always read as UTF-8, whatever charset the server declares.
            Encoding httpResEncode = Encoding.UTF8;
            streamReader = new StreamReader(httpWebResponse.GetResponseStream(), httpResEncode);
            result = streamReader.ReadToEnd();
        }
        catch (WebException webEx)
        {
            throw new EMSException(webEx);
        }
        finally
        {
            // The resources must always be closed to be sure that there is no memory leak.
            if (httpWebResponse != null)
            {
                httpWebResponse.Close();
            }
            if (streamReader != null)
            {
                streamReader.Close();
            }
        }

        return result;
    }
    /* Here is the HTTP DELETE call for the delete EMS service call */
    private string httpDelete(out HttpStatusCode emsStatus)
    {
        StringBuilder sb = this.buildQueryParameters();

        String uri = String.Format("{0}?{1}", baseUri, sb);

        HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(uri);
        proxySettings.InitWebProxy(webRequest, baseUri);

        // Standard header and content information added
        webRequest.Method = "DELETE";
        webRequest.Accept = "application/vnd.ems.v12";
        webRequest.ContentType = "application/x-www-form-urlencoded";

        // Here we add the cookie information 
        // Note: cookies we receive from server are not added into cookie container
        if (token != null && token.SessionId != null)
        {
            webRequest.Headers.Add("Cookie", String.Format("JSESSIONID={0}", token.SessionId));
            webRequest.CookieContainer = token.cookieContainer;
        }

        // Declaration of the response and stream instances so that they can be closed in the finally block
        HttpWebResponse httpWebResponse = null;
        StreamReader streamReader = null;
        string result = string.Empty;

        try
        {
            WebUtil.TraceWebRequest(webRequest);
            httpWebResponse = (HttpWebResponse)webRequest.GetResponse();
            WebUtil.TraceWebResponse(httpWebResponse);

            emsStatus = httpWebResponse.StatusCode;
            Encoding httpResEncode = Encoding.UTF8;
            streamReader = new StreamReader(httpWebResponse.GetResponseStream(), httpResEncode);
            result = streamReader.ReadToEnd();
        }
        catch (WebException webEx)
        {
            throw new EMSException(webEx);
        }
        finally
        {
            // The resources must always be closed to be sure that there is no memory leak.
            if (httpWebResponse != null)
            {
                httpWebResponse.Close();
            }
            if (streamReader != null)
            {
                streamReader.Close();
            }
        }
        return result;
    }


    /* Here is the HTTP PUT call for the ems services create and update calls */

    private string httpPut(out HttpStatusCode emsStatus, out int locId)
    {
        // Add query parameters to the body
        StringBuilder sb = this.buildQueryParameters();

        HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(baseUri);
        proxySettings.InitWebProxy(webRequest, baseUri);

        webRequest.Method = "PUT";
        webRequest.Accept = "application/vnd.ems.v12";

        // Here we add the cookie information 
        // Note: cookies we receive from server are not added into cookie container
        if (token != null && token.SessionId != null)
        {
            webRequest.Headers.Add("Cookie", String.Format("JSESSIONID={0}", token.SessionId));
            webRequest.CookieContainer = token.cookieContainer;
        }

        if (this.requestParameters.ContainsKey("XML"))
        {
            webRequest.ContentType = "text/xml";
        }
        else
        {
            webRequest.ContentType = "application/x-www-form-urlencoded";
        }

        // Convert parameters to a byte array
        UTF8Encoding encoding = new UTF8Encoding(false);
        byte[] buffer = encoding.GetBytes(sb.ToString());
        webRequest.ContentLength = buffer.Length;

        // Write the stream to the web server. Then get the response

        Stream requestStream = null;

        try
        {
            WebUtil.TraceWebRequest(webRequest);
            requestStream = webRequest.GetRequestStream();
            requestStream.Write(buffer, 0, buffer.Length);

        }
        catch (WebException webEx)
        {
            throw new EMSException(webEx);
        }
        finally
        {
            // The resources must always be closed to be sure that there is no memory leak.
            if (requestStream != null)
            {
                requestStream.Close();
            }

        }

        HttpWebResponse httpWebResponse = null;
        StreamReader streamReader = null;

        string result = string.Empty;

        // Parse the response for error codes.
        try
        {
            httpWebResponse = (HttpWebResponse)webRequest.GetResponse();

            WebUtil.TraceWebResponse(httpWebResponse);

            emsStatus = httpWebResponse.StatusCode;

            if (emsStatus == HttpStatusCode.Created)
            {
                // The id is the last segment of the Location, a plain number or a URI. A missing
                // Location header converts to 0. A non-numeric id throws FormatException, which is
                // not a WebException, so it passes the catch below unwrapped.
                string location = httpWebResponse.Headers["Location"];
                locId = Convert.ToInt32(location?.Substring(location.LastIndexOf('/') + 1));
            }
            else
            {
                locId = 0;
            }
            Encoding httpResEncode = Encoding.UTF8;
            streamReader = new StreamReader(httpWebResponse.GetResponseStream(), httpResEncode);
            result = streamReader.ReadToEnd();

        }
        catch (WebException webEx)
        {
            throw new EMSException(webEx);
        }
        finally
        {
            // The resources must always be closed to be sure that there is no memory leak.
            if (httpWebResponse != null)
            {
                httpWebResponse.Close();
            }
            if (streamReader != null)
            {
                streamReader.Close();
            }
        }

        return result;
    }

    /* Here is the HTTP POST call for the ems services create and update calls */

    public static ProxySettings proxySettings = new ProxySettings();

    /// <summary>
    /// Routine to interface with the EMS Server
    /// </summary>
    private string httpPost(out HttpStatusCode emsStatus)
    {
        HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(baseUri);
        proxySettings.InitWebProxy(webRequest, baseUri);


        // Standard header and content information added
        webRequest.Method = "POST";
        webRequest.Accept = "application/vnd.ems.v12";
        // A CookieContainer must be set for HttpWebResponse.Cookies to be filled. On a first POST
        // with no token, the JSESSIONID the server returns lands in this session's own container.
        webRequest.CookieContainer = cookieContainer;


        // get parameter string
        StringBuilder sb = this.buildQueryParameters();

        // Here we add the cookie information 
        // Note: cookies we receive from server are not added into cookie container
        if (this.token != null && token.SessionId != null)
        {
            webRequest.Headers.Add("Cookie", String.Format("JSESSIONID={0}", this.token.SessionId));
            // With a session, the token's container replaces the one set above, so cookies come
            // from the token.
            webRequest.CookieContainer = this.token.cookieContainer;
        }
        else
        {
            // register certificate validation when no session created
            ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(ValidateRemoteCertificate);
        }

        if (this.requestParameters.ContainsKey("XML"))
        {
            webRequest.ContentType = "text/xml";
        }
        else
        {
            webRequest.ContentType = "application/x-www-form-urlencoded";
        }

        // Convert parameters to a byte array
        UTF8Encoding encoding = new UTF8Encoding(false);
        // No byte-order mark, so the body starts with the data itself. ContentLength counts bytes,
        // not characters: "é" is one character but two bytes.
        byte[] buffer = encoding.GetBytes(sb.ToString());
        // ContentLength has to be set before GetRequestStream is called.
        webRequest.ContentLength = buffer.Length;


        // Write the stream to the web server. Then get the response
        Stream requestStream = null;

        try
        {
            WebUtil.TraceWebRequest(webRequest);
            // The body is written and the stream closed before GetResponse, which sends the
            // request.
            requestStream = webRequest.GetRequestStream();
            requestStream.Write(buffer, 0, buffer.Length);

        }
        catch (WebException webEx)
        {
            throw new EMSException(webEx);
        }
        finally
        {
            // The resources must always be closed to be sure that there is no memory leak.
            if (requestStream != null)
            {
                requestStream.Close();
            }
        }


        HttpWebResponse httpWebResponse = null;
        StreamReader streamReader = null;
        string result = string.Empty;

        try
        {
            httpWebResponse = (HttpWebResponse)webRequest.GetResponse();
            WebUtil.TraceWebResponse(httpWebResponse);

            emsStatus = httpWebResponse.StatusCode;
            // The token changes only when the reply carries a JSESSIONID cookie. Otherwise any
            // token passed to the constructor stays in place, and GetToken returns it.
            if (httpWebResponse.Cookies.Count > 0)
            {
                Cookie sessionCookie = httpWebResponse.Cookies["JSESSIONID"];
                String sessionId = sessionCookie != null ? sessionCookie.Value : null;
                if (sessionId != null)
                {
                    this.token = new EMSToken(sessionId);
                    // The new token takes over this session's container, so later sessions built
                    // with the token reuse the cookies received here.
                    this.token.cookieContainer = this.cookieContainer;
                }
            }
            Encoding httpResEncode = Encoding.UTF8;
            streamReader = new StreamReader(httpWebResponse.GetResponseStream(), httpResEncode);
            result = streamReader.ReadToEnd();
        }
        catch (WebException webEx)
        {
            throw new EMSException(webEx);
        }
        finally
        {
            // The resources must always be closed to be sure that there is no memory leak.
            if (httpWebResponse != null)
            {
                httpWebResponse.Close();
            }
            if (streamReader != null)
            {
                streamReader.Close();
            }
        }

        return result;
    }


    private static Boolean ValidateRemoteCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors policyErrors)
    {
        // A certificate passes only when there are no SSL policy errors at all.
        return policyErrors == SslPolicyErrors.None;
    }
}

/// <summary>
/// Stores the authentication token generated
/// </summary>
public class EMSToken
{

    /// <summary>
    /// Set only by the constructors. A token built without an id sends no session cookie.
    /// </summary>
    public string SessionId { get; private set; }

    public CookieContainer cookieContainer { get; set; }

    public EMSToken()
    {
        this.SessionId = null;
    }

    public EMSToken(string sessionId)
    {
        this.SessionId = sessionId;
    }

}

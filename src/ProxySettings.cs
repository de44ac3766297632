using System;
using System.Diagnostics;
using System.Net;

/// <summary>
/// Класс хранит в себе настройки подключения, а также позволяет их проверить.
/// Настройки включают в себя параметры доступа к HTTP-Proxy и серверу активации.
/// </summary>
public class ProxySettings
{
    public const int PORT_MAX = 65535; /* ushort max value */
    public const int PORT_MIN = 0;  /* ushort min value */
    public const int PORT_DEF = 80; /* Default HTTP port */
    public const int PORT_NIL = -1;

    private const string _testUrl = "http://activation.example/ems";

    private ProxyMode modeValue;
    private string hostScheme;
    private string hostValue;
    private int hostPort = PORT_NIL;
    private string usernameValue;
    private string passwordValue;

    public string sysUsername;
    public string sysPassword;

    public enum ProxyMode
    {
        /// <summary>
        /// Прокси-сервер не задействован
        /// </summary>
        None = 0,

        /// <summary>
        /// Используются системные настройки прокси-сервера.
        /// </summary>
        System = 1,

        /// <summary>
        /// Прокси-сервер настроен вручную.
        /// </summary>
        Manual = 2,

        /// <summary>
        /// Не определено. Им будет представлено значение по умолчанию,
        /// если это значение не попадает в ограничения.
        /// </summary>
        Unknown = -1,

        MODE_MIN = None,
        MODE_MAX = Manual
    }

    public ProxyMode Mode
    {
        get { return modeValue; }
    }

    /// <summary>
    /// Адрес или имя прокси-сервера для доступа к серверу активации.
    /// </summary>
    public string Host
    {
        get { return hostValue; }
    }

    /// <summary>
    /// Порт прокси-сервера. Значение PORT_NIL означает, что порт не задан.
    /// </summary>
    public int Port
    {
        get { return hostPort; }
    }

    /// <summary>
    /// Имя пользователя для доступа к прокси-серверу. Если имя не нужно,
    /// значением может быть null или пустая строка.
    /// </summary>
    public string Username
    {
        get { return usernameValue; }
    }

    /// <summary>
    /// Пароль на доступ к прокси-серверу. Если пароль не нужен,
    /// может быть null или пустая строка. Применяется только в сочетании
    /// с именем пользователя.
    /// </summary>
    public string Password
    {
        get { return passwordValue; }
    }

    public ProxySettings()
    {
        SetDefaults();
    }

    /// <summary>
    /// Устанавливает значения по умолчанию для всех настроек.
    /// Это эквивалентно null в целях сравнения настроек на равенство.
    /// </summary>
    public void SetDefaults()
    {
        modeValue = ProxyMode.None;
        hostValue = hostScheme = null;
        hostPort = PORT_NIL;
        usernameValue = passwordValue = null;
    }

    /// <summary>
    /// Starts from defaults, so every field the arguments do not supply ends up as after
    /// SetDefaults. Explicit port, username and password win over values embedded in uriStr.
    /// </summary>
    public void InitSmart(ProxyMode mode, string uriStr, string portStr, string username, string password)
    {
        SetDefaults();
        modeValue = mode;

        Uri hostUri;
        string user, pass;
        int urlPort;

        if(TryParseUri(uriStr, out hostUri))
        {
            hostScheme = hostUri.Scheme;
            hostValue = hostUri.Host;
            if(!hostUri.IsDefaultPort || IsUriHasPort(uriStr))
                hostPort = hostUri.Port;

            if(TryParseUser(hostUri.UserInfo, out user, out pass))
            {
                usernameValue = user;
                passwordValue = pass;
            }
        }
        else // not a valid URI
        {
            // Text that Uri cannot parse is kept verbatim as the host, with the HTTP scheme
            // assumed.
            hostScheme = System.Uri.UriSchemeHttp;
            hostValue = uriStr;

            /* Try extract embedded port number */
            if(TryExtractPort(uriStr, out urlPort))
                hostPort = urlPort;
        }

        /* Second, try assign the explicit port number */
        int portNum;
        // TryParsePort accepts any non-negative int, so this can exceed 65535; the clamp below
        // maps it into range, e.g. "70000" becomes 65535.
        if(!string.IsNullOrEmpty(portStr) && TryParsePort(portStr, out portNum))
        {
            hostPort = portNum;
        }

        /* Adjust user port setting */
        if(hostPort != PORT_NIL)
        {
            // PORT_NIL is skipped so "no port given" stays distinguishable from port 0.
            hostPort = ClampPortNum(hostPort);
        }

        /* Optionally set the username and password, overriding embedded ones */
        if(!string.IsNullOrEmpty(username))
            usernameValue = username;
        if(!string.IsNullOrEmpty(password))
            passwordValue = password;

        /* Check adjust mode */
        if(modeValue == ProxyMode.Unknown)
        {            
            // Unknown is resolved only here, never left in modeValue after InitSmart: any
            // non-blank host means Manual, otherwise None.
            if(!string.IsNullOrWhiteSpace(hostValue))
                modeValue = ProxyMode.Manual; /* if there is any host value - probably manual */
            else
                modeValue = ProxyMode.None; /* just nothing */
        }
    }

    public static ProxyMode ParseMode(int rawMode)
    {
        if(rawMode < (int)ProxyMode.MODE_MIN || rawMode > (int)ProxyMode.MODE_MAX)
            return ProxyMode.Unknown;
        else
            return (ProxyMode) rawMode;
    }

    public static bool TryParseUri(string uriStr, out Uri resUri)
    {
        try
        {
            if(!string.IsNullOrWhiteSpace(uriStr))
            {
                uriStr = uriStr.TrimEnd();
                if(!string.IsNullOrEmpty(uriStr))
                {
                    // UriBuilder needs a scheme to read host and port correctly, so bare
                    // "host:8080" is given the http scheme first.
                    if(!uriStr.Contains(Uri.SchemeDelimiter))
                    {
                        uriStr = Uri.UriSchemeHttp + Uri.SchemeDelimiter + uriStr;
                    }

                    UriBuilder uriBuilder = new UriBuilder(uriStr);
                    resUri = uriBuilder.Uri;
                    return true;
                }
            }
        }
        catch(Exception)
        {
        }
        
        resUri = null;
        return false;
    }

    /// <summary>
    /// Извлекает явное указание порта из Uri-адреса прокси. Функция проверяет
    /// наличие различных числовых последовательностей, отделённых двоеточиями,
    /// и пытается распознать первый попавшийся порт. Если в строке явного порта
    /// нет, возвращает false и присваивает portNum значение PORT_NIL.
    /// </summary>
    public static bool TryExtractPort(string uriStr, out int portNum)
    {
        try
        {
            if(!string.IsNullOrWhiteSpace(uriStr))
            {
                int start;
                int id;

                /* Try capture scheme suffix index, if present */
                id = uriStr.IndexOf(Uri.SchemeDelimiter, 0);
                // Start just past the scheme delimiter's first character, so the colon of "://" is
                // not taken as a port separator.
                start = (id != -1) ? id + 1 : 0;

                /* Try capture auth suffix index, if present */
                id = uriStr.IndexOf('@', start);
                // Start at the '@' so a colon in "user:pass@" is not mistaken for the port
                // separator.
                start = (id != -1) ? id : start;

                id = uriStr.IndexOf(':', start);
                // With no colon found id is -1 and the whole string is tried as a port, so a bare
                // "8080" also counts as an embedded port.
                if((id + 1) < uriStr.Length)
                {
                    string portStr = uriStr.Substring(id + 1);
                    id = portStr.IndexOf('/');
                    /* Cutoff path suffix, if any */
                    if(id != -1)
                        portStr = portStr.Remove(id); 

                    if(TryParsePort(portStr, out portNum))
                    {
                        return true;
                    }
                }
            }
        }
        catch(Exception)
        {
        }

        portNum = PORT_NIL;
        return false;
    }

    public static bool IsUriHasPort(string uriStr)
    {
        int port;
        return TryExtractPort(uriStr, out port);
    }

    /// <summary>
    /// Без исключений пытается получить корректное значение для порта из строки.
    /// </summary>
    /// <param name="portStr">Строковое представление порта</param>
    /// <returns> True, если число распознано и не отрицательно; false, если
    /// порт не удалось получить или значение отрицательно. </returns>
    public static bool TryParsePort(string portStr, out int portNum)
    {
        bool valid = false;

        // Leading colon and spaces are removed so the slice after the separator, e.g. ":8080",
        // parses directly.
        portStr = portStr.TrimStart(':', ' '); /* clean it early */
        if(Int32.TryParse(portStr, out portNum))
        {
            // Negative values are rejected but large ones pass unchanged; range clamping is left
            // to the caller.
            valid = (portNum >= PORT_MIN); /* don't clamp arbitrary values here for good */
        }

        return valid;
    }

    public static int ClampPortNum(int portNum)
    {
        if(portNum < PORT_MIN)
            return PORT_MIN;
        else if(portNum > PORT_MAX)
            return PORT_MAX;

        return portNum;
    }

    private static int NormalizePort(int portNum)
    {
        /* If the port value is nil -1, return default HTTP port */
        if(portNum == PORT_NIL)
            return PORT_DEF;

        /* Otherwise validate the port value range as for TCP/UDP.  */
        return ClampPortNum(portNum);            
    }

    public string GetPortStr()
    {
        // An unset port yields an empty string rather than the default 80, so a UI field stays
        // blank.
        if(hostPort == PORT_NIL || hostPort < 0)
            return string.Empty;

        return NormalizePort(hostPort).ToString();
    }

    /// <summary>
    /// Парсит вход вида username:password. В случае неверного формата,
    /// username и password равны null, функция возвращает false.
    /// </summary>
    public static bool TryParseUser(string userInfo, out string username, out string password)
    {   
        if(userInfo != null && !string.IsNullOrWhiteSpace(userInfo))
        {
            // Only the first two parts are used; in "a:b:c" the password is "b". A string without
            // a colon gives a null password.
            string[] userNpass = userInfo.Split(':');
            if(userNpass.Length > 0)
            {
                username = userNpass[0];
                password = (userNpass.Length > 1 ? userNpass[1]: null);
                return true;
            }
        }

        username = password = null;
        return false;
    }

    private static bool IsProxiedUrl(string testUrl)
    {
        Uri testUri = new Uri(testUrl);
        Uri proxiedUri = WebRequest.DefaultWebProxy.GetProxy(testUri);

        return (testUri != proxiedUri);
    }

    private static bool IsAuthRequired(string testUrl, IWebProxy proxy = null)
    {
        // Any failure other than an HTTP 407 reply, including timeouts and DNS errors, counts as
        // "no auth required".
        using(WebClient wc = new WebClient())
        try
        {
            if(proxy != null)
                wc.Proxy = proxy;

            wc.OpenRead(testUrl).Close();
        }
        catch(Exception exc)
        {
            WebException webExc = exc as WebException;
            if(webExc != null)
            {
                using(HttpWebResponse httpRes = webExc.Response as HttpWebResponse)
                if(httpRes != null)
                {
                    if(httpRes.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                        return ( true );
                }
            }
        }
        
        return ( false );
    }

    /// <summary>
    /// True means the test request did not get 407 from the proxy; it does not prove the server was
    /// reached.
    /// </summary>
    public bool IsAuthValid()
    {
        /* Convert settings to IWebProxy object */
        IWebProxy wp;
        AssignTo(out wp);

        /* Test request access */
        bool isValid = !IsAuthRequired(_testUrl, wp);
        return (isValid);
    }

    private static IWebProxy GetSysProxy()
    {
        IWebProxy proxy = WebRequest.GetSystemWebProxy();
        return (proxy);
    }

    /// <summary>
    /// Return system proxy address string, if any.
    /// </summary>
    public static string SysProxyAddress()
    {
        IWebProxy proxy = GetSysProxy();
        if(proxy != null)
        {
            // A WebProxy exposes its address directly; other proxies are asked which address they
            // would use for the test URL, and give the URL itself back when they would not use one.
            Uri testUri = new Uri(_testUrl);
            Uri address = (proxy is WebProxy) ? (proxy as WebProxy).Address : proxy.GetProxy(testUri);
            if(address != null && address != testUri)
            {
                return address.Host;
            }
        }

        return ( null );
    }

    public void InitWebProxy(HttpWebRequest httpRequest, string baseUri)
    {
        IWebProxy proxy;
        AssignTo(out proxy);

        httpRequest.Proxy = proxy;
    }

    /// <summary>
    /// Извлекает действующие настройки в класс WebProxy. Учитывает
    /// режим, адрес и реквизиты доступа. Если класс настроен на
    /// использование системных параметров proxy, возвращает
    /// соответствующий объект. Если прокси-сервер не используется, объект
    /// останется пустым. Никогда не выдает исключения, в случае неуспеха опять-таки
    /// остаётся пустой.
    /// </summary>
    public void AssignTo(out IWebProxy toProxy)
    {
        /* Create empty proxy */
        toProxy = new WebProxy();

        /* Try initialize proxy, leave it empty on errors */
        try 
        {
            if(modeValue == ProxyMode.Manual)
            {
                WebProxy manProxy = new WebProxy();
                // An unset port is turned into 80 here, since UriBuilder needs a concrete port.
                UriBuilder uriBuilder = new UriBuilder(hostScheme, hostValue, NormalizePort(hostPort));
                manProxy.Address = uriBuilder.Uri;
                manProxy.Credentials = new NetworkCredential(usernameValue, passwordValue);

                /* Use manual proxy config */
                toProxy = manProxy;
            }
            else if(modeValue == ProxyMode.System)
            {
                /* Try assign system proxy */
                toProxy = GetSysProxy();
                // Explicit system credentials take priority, then the default credentials, then
                // the default network credentials as a last resort when both earlier steps leave
                // null.
                if(toProxy != null)
                {
                    /* Assign custom credentials if given */
                    if(!string.IsNullOrEmpty(sysUsername))
                        toProxy.Credentials = new NetworkCredential(sysUsername, sysPassword);

                    /* Initialize credentials - as users can't set them in the GUI, our app must try guess them.  */
                    if(toProxy.Credentials == null)
                        toProxy.Credentials = CredentialCache.DefaultCredentials;

                    /* Да, бывает и такое, заметил уже на реальной машине разработчку. */
                    if(toProxy.Credentials == null)
                        toProxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
            }
            else if(modeValue == ProxyMode.None)
            {
                /* Just a Normal mode proxy, do nothing */
                toProxy = new WebProxy();
            }
            else
            {
                /* Okay, an exceptional behaviour */
                toProxy = new WebProxy();
            }
        }
        catch (Exception)
        {
            /* Just leave it empty and don't raise exceptions */
            toProxy = new WebProxy();
        }
    }

    public void TraceSettings()
    {
        /* Prepare string settings table */
        string settingsStr;
        if(modeValue == ProxyMode.Manual)
        {
            string smartPortStr;
            int smartPort = NormalizePort(hostPort);
            // Shows both values when normalization changed the port, e.g. "80 (-1)" for an unset
            // port.
            if(hostPort != smartPort)
                smartPortStr = string.Format("{0} ({1})", smartPort, hostPort);
            else
                smartPortStr = smartPort.ToString();

            settingsStr = string.Format("Server={0}, Port={1}, User={2}, Password={3}",
                hostValue, smartPortStr,
                usernameValue, (string.IsNullOrEmpty(passwordValue) ? "No" : "Yes"));
        }
        else if(modeValue == ProxyMode.System)
        {
            settingsStr = "System";
        }
        else if(modeValue == ProxyMode.None)
        {
            settingsStr = "Disabled";
        }
        else
        {
            settingsStr = "Unknown";
        }
        
        Trace.WriteLine("UseProxy: " + settingsStr);
        Trace.Flush();
    }
} /* class ProxySettings */

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Xunit;

/// <summary>
/// HTTPSession and EMSException against a listener of the test, at the httpPath of the test project's App.config.
/// </summary>
public class HTTPSessionTests
{
    static readonly HttpListener listener = StartListener();
    static Action<HttpListenerContext> answer;
    static string lastCookie;
    static string lastBody;

    static HttpListener StartListener()
    {
        HttpListener l = new HttpListener();
        l.Prefixes.Add("http://127.0.0.1:18091/ems/");
        l.Start();
        // Each callback asks for the next request before handling its own, so the listener keeps
        // accepting after every reply.
        l.BeginGetContext(OnRequest, l);
        return l;
    }

    static void OnRequest(IAsyncResult ar)
    {
        HttpListener l = (HttpListener)ar.AsyncState;
        HttpListenerContext ctx = l.EndGetContext(ar);
        l.BeginGetContext(OnRequest, l);
        // Stored before answer runs, so they hold the latest request a test made.
        lastBody = new StreamReader(ctx.Request.InputStream).ReadToEnd();
        lastCookie = ctx.Request.Headers["Cookie"];
        answer(ctx);
        ctx.Response.Close();
    }

    static void Reply(HttpListenerContext ctx, int status, string body)
    {
        byte[] data = Encoding.UTF8.GetBytes(body);
        ctx.Response.StatusCode = status;
        ctx.Response.ContentLength64 = data.Length;
        ctx.Response.OutputStream.Write(data, 0, data.Length);
    }

    static object Call(string method, Dictionary<string, string> parameters, EMSToken token = null)
    {
        return new HTTPSession("ws/test.ws", parameters, token, method, false).processRequest();
    }

    [Fact]
    public void LoginTokenIsSentWithTheNextRequest()
    {
        answer = ctx =>
        {
            if (ctx.Request.HttpMethod == "POST")
                ctx.Response.SetCookie(new Cookie("JSESSIONID", "S42", "/"));
            Reply(ctx, 200, "<?xml version=\"1.0\"?><EMSResponse><stat>ok</stat></EMSResponse>");
        };
        // The product key holds +, a space, & and =, which survive as one form pair only if
        // HTTPSession escapes them.
        HTTPSession login = new HTTPSession("ws/loginByProductKey.ws", new Dictionary<string, string> { { "productKey", "K1+K2 &x=y" } }, null, "POST", false);
        Assert.IsType<XmlDocument>(login.processRequest());
        Assert.Equal("S42", login.GetToken().SessionId);
        // Single fails if an unescaped & has split the body into two pairs.
        Assert.Equal("K1+K2 &x=y", WebUtility.UrlDecode(Assert.Single(lastBody.Split('&')).Substring("productKey=".Length)));

        XmlDocument doc = (XmlDocument)Call("GET", new Dictionary<string, string>(), login.GetToken());

        Assert.Equal("ok", doc.SelectSingleNode("EMSResponse/stat").InnerText);
        // The token taken from the login reply's cookie comes back as a Cookie header.
        Assert.Contains("JSESSIONID=S42", lastCookie);
    }

    [Fact]
    public void PutGivesTheCreatedIdAndDeleteGivesTrue()
    {
        // The created id is read from the Location header, either bare (40000) or as the last
        // segment of a URL (40001).
        answer = ctx => { ctx.Response.AddHeader("Location", "40000"); Reply(ctx, 201, ""); };
        Assert.Equal(40000, Call("PUT", new Dictionary<string, string> { { "XML", "<x/>" } }));
        answer = ctx => { ctx.Response.AddHeader("Location", "http://127.0.0.1:18091/ems/ws/entitlement/40001"); Reply(ctx, 201, ""); };
        Assert.Equal(40001, Call("PUT", new Dictionary<string, string> { { "XML", "<x/>" } }));

        // DELETE goes the way the proxy settings say (none here), not through the machine's default proxy.
        answer = ctx => ctx.Response.StatusCode = 204;
        // DefaultWebProxy is process-wide, so the machine's proxy is put back in finally even when
        // the assert fails.
        IWebProxy machineProxy = WebRequest.DefaultWebProxy;
        WebRequest.DefaultWebProxy = new ClosedProxy();
        try
        {
            Assert.Equal(true, Call("DELETE", null));
        }
        finally
        {
            WebRequest.DefaultWebProxy = machineProxy;
        }
    }

    /// <summary>
    /// Points every host, loopback included, at port 1 of this machine, so a request that used the
    /// default proxy would fail to connect.
    /// </summary>
    class ClosedProxy : IWebProxy
    {
        public ICredentials Credentials { get; set; }
        public Uri GetProxy(Uri destination) { return new Uri("http://127.0.0.1:1/"); }
        public bool IsBypassed(Uri host) { return false; }
    }

    /// <summary>
    /// An EMSResponse body gives its code and desc; a plain body gives the HTTP status and the body
    /// text; an EMS_APPLICATION_ERROR header gives the code, here 777 with desc Locked; a 407 gives
    /// the fixed proxy error text whatever the body says.
    /// </summary>
    [Theory]
    [InlineData(400, null, "<?xml version=\"1.0\"?><EMSResponse><code>1234</code><desc>Bad key</desc></EMSResponse>", 1234, "Bad key")]
    [InlineData(500, null, "Service is down", 500, "Service is down")]
    [InlineData(500, "777", "<?xml version=\"1.0\"?><EMSResponse><desc>Locked</desc></EMSResponse>", 777, "Locked")]
    [InlineData(407, null, "Proxy says no", 407, EMSException.str_ProxyError)]
    public void ErrorRepliesBecomeEMSException(int status, string appError, string body, int code, string message)
    {
        answer = ctx =>
        {
            if (appError != null)
                ctx.Response.AddHeader("EMS_APPLICATION_ERROR", appError);
            Reply(ctx, status, body);
        };

        EMSException ex = Assert.Throws<EMSException>(() => Call("GET", new Dictionary<string, string>()));

        Assert.Equal(code, ex.ErrorCode);
        Assert.Equal(message, ex.Message);
    }

    [Theory]
    [InlineData("200 OK", true)]
    [InlineData("407 Proxy Authentication Required", false)]
    public void ProxyAuthCheckCanBeRepeatedOnAKeptAliveProxy(string status, bool valid)
    {
        // Port 0 lets the system pick a free port, read back from LocalEndpoint below.
        TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
        proxy.Start();
        Task.Run(() =>
        {
            while (true)
            {
                TcpClient client = proxy.AcceptTcpClient();
                Task.Run(() =>
                {
                    NetworkStream stream = client.GetStream();
                    StreamReader reader = new StreamReader(stream);
                    // One connection can carry many requests: for each request line the headers
                    // are skipped up to the blank line and the same reply is written, leaving the
                    // connection open.
                    while (reader.ReadLine() != null)
                    {
                        while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                        // Content-Length 2 matches the body no, so the client can reuse the
                        // connection for the next check.
                        byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nProxy-Authenticate: Basic realm=\"test\"\r\nContent-Length: 2\r\n\r\nno");
                        stream.Write(reply, 0, reply.Length);
                    }
                });
            }
        });
        ProxySettings ps = new ProxySettings();
        ps.InitSmart(ProxySettings.ProxyMode.Manual, "127.0.0.1", ((IPEndPoint)proxy.LocalEndpoint).Port.ToString(), "user", "wrong");

        // Each check hands its connection back, so the third one is not held up by the connection limit.
        Task<bool[]> checks = Task.Run(() => new bool[] { ps.IsAuthValid(), ps.IsAuthValid(), ps.IsAuthValid() });

        // The time limit turns a hang on a held connection into a failure instead of a stuck test.
        Assert.True(checks.Wait(TimeSpan.FromSeconds(20)));
        // With 200 every check is valid; with 407 every check is invalid.
        Assert.Equal(new bool[] { valid, valid, valid }, checks.Result);
        proxy.Stop();
    }
}

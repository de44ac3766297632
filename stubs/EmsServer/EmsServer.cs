/*
 * Stand-in for the EMS licensing web service, so that kActivation can be run where no EMS server can be had.
 * It listens on 127.0.0.1 only, under /ems, the httpPath of kActivation's App.config:
 *   POST ws/loginByProductKey.ws   a plain sign-in: any product key gets a new JSESSIONID session;
 *   POST ws/productKey/{key}/activation.ws   always refused, since EMS is a licence server;
 *   anything else   404.
 * Start: mono EmsServer.exe [port]   (18080 by default, the port of App.config)
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

class EmsServer
{
    const int DEFAULT_PORT = 18080;
    const int ERR_NO_PRODUCT_KEY = 1001;
    const int ERR_ACTIVATION_REFUSED = 1002;
    const string xmlHeader = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";

    static void Main(string[] args)
    {
        int port = args.Length > 0 ? Int32.Parse(args[0]) : DEFAULT_PORT;
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(String.Format("http://127.0.0.1:{0}/ems/", port));
        listener.Start();
        Console.WriteLine("EMS stand-in listening on http://127.0.0.1:{0}/ems", port);
        while (true)
        {
            HttpListenerContext ctx = listener.GetContext();
            try
            {
                Answer(ctx);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
            }
            ctx.Response.Close();
        }
    }

    static void Answer(HttpListenerContext ctx)
    {
        HttpListenerRequest req = ctx.Request;
        string path = req.Url.AbsolutePath;
        string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
        Console.WriteLine("{0} {1}", req.HttpMethod, path);

        if (req.HttpMethod == "POST" && path.EndsWith("/ws/loginByProductKey.ws"))
        {
            string productKey = FormValue(body, "productKey");
            if (String.IsNullOrWhiteSpace(productKey))
            {
                Reply(ctx, HttpStatusCode.BadRequest, "text/xml", EmsError(ERR_NO_PRODUCT_KEY, "Specify a valid Product key."));
                return;
            }
            string sessionId = Guid.NewGuid().ToString("N").ToUpper();
            ctx.Response.SetCookie(new Cookie("JSESSIONID", sessionId, "/"));
            Reply(ctx, HttpStatusCode.OK, "text/xml", xmlHeader
                + "<EMSResponse><sessionId>" + sessionId + "</sessionId><stat>ok</stat></EMSResponse>");
        }
        else if (req.HttpMethod == "POST" && Regex.IsMatch(path, "/ws/productKey/[^/]+/activation\\.ws$"))
        {
            Reply(ctx, HttpStatusCode.Forbidden, "text/xml", EmsError(ERR_ACTIVATION_REFUSED,
                "Activation refused: this EMS stand-in grants no licences."));
        }
        else
        {
            Reply(ctx, HttpStatusCode.NotFound, "text/plain", "Not found: " + req.HttpMethod + " " + path);
        }
    }

    static string FormValue(string form, string name)
    {
        foreach (string pair in form.Split('&'))
        {
            int eq = pair.IndexOf('=');
            if (eq > 0 && pair.Substring(0, eq) == name)
            {
                return Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
        }
        return null;
    }

    static string EmsError(int code, string desc)
    {
        return xmlHeader + "<EMSResponse><code>" + code + "</code><desc>" + desc + "</desc></EMSResponse>";
    }

    static void Reply(HttpListenerContext ctx, HttpStatusCode status, string contentType, string text)
    {
        byte[] data = new UTF8Encoding(false).GetBytes(text);
        ctx.Response.StatusCode = (int)status;
        ctx.Response.ContentType = contentType + "; charset=utf-8";
        ctx.Response.ContentLength64 = data.Length;
        ctx.Response.OutputStream.Write(data, 0, data.Length);
    }
}

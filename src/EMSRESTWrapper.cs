using System;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;

internal class EMSURLConstants
{
    public const String VERIFY_LOGIN_URL = "verifyLogin.json";
    public const String CREATE_PRODUCT_URL = "createProduct.json";
    public const String SEARCH_PRODUCT_URL = "searchProducts.json";
    public const String CLOSESESSION_URL = "closeSession.json";
   
}

public class EMSException : System.Exception
{
    private const string str_ServerError = "Server error";
    private const string str_ConnectError = "Connection error";
    public  const string str_ProxyError = "Cannot proceed with current Internet proxy settings";
    
    private String m_errDesc;
    private int m_errCode;
    private int m_emsAppError;
    private int m_emsRespCode;
    private HttpStatusCode m_httpStatus;
    private WebExceptionStatus m_webStatus;
    private int m_socketError;

    public bool IsGenericDesc()
    {
        return ( m_errDesc == null ||
            m_errDesc == str_ServerError || 
            m_errDesc == str_ConnectError );
    }

    public int ErrorCode
    {
        get { return ( m_errCode ); }
    }

    public EMSException(string errDesc, int errCode) : base(str_ServerError)
    {
	    m_errDesc = errDesc;
	    m_errCode = errCode;
        
        TraceEmsError();
        NormalizeErr();
    }

    public EMSException(WebException innerException) : base(str_ServerError, innerException)
    {
        WebUtil.TraceWebException(innerException);

        if(innerException != null)
            InitByWebException(innerException);

        TraceEmsError();
        NormalizeErr();
    }

    private void InitByWebException(WebException webEx)
    {
        try
        {
            m_webStatus = webEx.Status;

            // Without a usable response, the WebExceptionStatus becomes the error code and the
            // socket error is kept for NormalizeErr.
            bool errValid = ( webEx.Response != null && InitByWebResponse(webEx.Response) );
            if(!errValid)
            {
                /* We don't recieved any valid response - it's disaster. */
                m_errCode = (int) m_webStatus;
                m_errDesc = str_ConnectError;

                TryInnerSocketException(webEx);
            }
        }
        catch(Exception)
        {
            /* The response could not be read: keep the connection status */
            m_errCode = (int) m_webStatus;
            m_errDesc = str_ConnectError;
        }
    }

    /// <returns> True, if Error Code or Error Description were parsed successfuly. False,
    /// in case of some invalid or unrecognized response. In the latter case,
    /// the EMS.Exception will use non-response informations, if any.
    /// </returns>
    private bool InitByWebResponse(WebResponse webRes)
    {
        HttpWebResponse httpRes = webRes as HttpWebResponse;

        /* Initialize response state */
        m_errDesc = null;
        m_errCode = 0;

        /* Prepare all codes from all possible sources, if any */
        m_emsAppError = (httpRes != null) ? GetEmsAppError(httpRes) : 0;
        m_emsRespCode = 0;

        m_httpStatus = (httpRes != null) ? httpRes.StatusCode : 0;

        /* Read text response */
        string textResp = WebUtil.ReadResponseToEnd(webRes);

        if(IsEmsResponse(textResp))
        {
            /* Parse EMS Application response codes*/
            m_emsRespCode = ParseErrCode(textResp);
            m_errDesc = ParseErrDesc(textResp);
            // A code from the response body wins over the EMS_APPLICATION_ERROR header; the header
            // is used only when the body code is 0.
            m_errCode = ( m_emsRespCode != 0 ) ? m_emsRespCode : m_emsAppError;
        }
        else if(IsPlainResponse(textResp)) 
        {
            m_errDesc = StrUtil.TruncateAtWord(textResp, 500);
            // Plain text bodies are cut to about 500 characters at a word boundary.
            m_errCode = ( m_emsAppError != 0 ) ? m_emsAppError : (int) m_httpStatus;
        }
        else
        {
            /* Okay, take error codes or status at liberty */
            if(m_emsAppError != 0)
            {
                m_errCode = m_emsAppError;
            }
            else if (m_httpStatus != 0)
            {
                m_errCode = (int) m_httpStatus;
            }
        }

        /* Warn user, if the response description is invalid as well as
           the error codes, if any. Use inner connectivity messages in this case. */
        return ( !string.IsNullOrWhiteSpace(m_errDesc) || m_errCode != 0 );
    }

    private void TryInnerSocketException(WebException webEx)
    {
        SocketException socketEx = webEx.InnerException as SocketException;
        if(socketEx != null)
        {
            m_socketError = socketEx.ErrorCode;
        }
    }

    /// <summary>
    /// Read application specific response code, assigned by EMS Webhost.
    /// <returns> Response code, or 0 if no valid code has been parsed. </returns>
    /// </summary>
    private static int GetEmsAppError(HttpWebResponse httpRes)
    {
        if(httpRes.Headers != null && httpRes.Headers.Count > 0)
        {
            string emsAppErrStr = httpRes.Headers["EMS_APPLICATION_ERROR"];
            if(emsAppErrStr != null)
            {
                int emsAppErr = 0;
                if(Int32.TryParse(emsAppErrStr, out emsAppErr))
                {
                    /* Done. */
                    return ( emsAppErr );
                }
            }
        }

        return 0;
    }

    private void TraceEmsError()
    {
        System.Diagnostics.Trace.WriteLine(String.Format("EMS error: {0} ({1})", m_errDesc, m_errCode));
    }

    private void NormalizeErr()
    {
        /* Normalize result message string */
        if(m_errDesc != null)
        {
            /* Substitute for connectivity troubles */
            if(StrUtil.ContainsWoCase(m_errDesc, "Version not supported"))
            {
                m_errDesc = str_ServerError;
            }

            /* Fix dot typo in new response */
            if(m_errDesc.Equals("Specify a  valid Product key."))
            {
                m_errDesc = "Specify a valid Product key.";
            }
        }

        // Proxy failures override any parsed description, so 407 and 502 always report the proxy
        // message.
        if(IsProxyError(m_httpStatus))
        {
            /* Failure on proxy operations */
            m_errCode = (int) m_httpStatus;
            m_errDesc = str_ProxyError;
        }

        // A refused connection is reported as a proxy problem with the socket error as its code.
        if(m_webStatus == WebExceptionStatus.ConnectFailure && m_socketError == (int) SocketError.ConnectionRefused)
        {
            /* Requested TCP-port is closed */
            m_errCode = m_socketError;
            m_errDesc = str_ProxyError;
        }
    }

    private static bool IsProxyError(HttpStatusCode httpStat)
    {
        return (httpStat == HttpStatusCode.ProxyAuthenticationRequired) ||
            (httpStat == HttpStatusCode.BadGateway);
    }
    
    // Overriding properties
    public override string Message 
    {
        get 
        {
            // Never returns an empty message: a blank description falls back to the generic server
            // error text.
            if(string.IsNullOrWhiteSpace(m_errDesc))
			    return str_ServerError;

            return m_errDesc;
        }
    }

    public override string ToString()
    {
        string text = base.ToString();
        if(string.IsNullOrWhiteSpace(text))
            text = str_ServerError;

        if(m_errCode != 0)
            text += string.Format(" ({0})", m_errCode);

        return (text);
    }

    public static bool IsEmsResponse(string xmlResp)
    {
	    /* Skip invalid responses */
	    if(!string.IsNullOrWhiteSpace(xmlResp))
	    {
		    // Perform case insensitive check for XML content
		    const StringComparison strComp = StringComparison.OrdinalIgnoreCase;

            /* Check for xml-declaration beginning. Also skip invalid responses. */
		    int xmlBegin = xmlResp.IndexOf("<?xml", strComp);
		    if(xmlBegin >= 0)
		    {
			    /* Presence of known tags inside XML indicates
				 native EMS Application reponse. Raw response skip
				 implicit tags. */
                return (xmlResp.IndexOf("<desc>", strComp) > xmlBegin ||
                        xmlResp.IndexOf("<code>", strComp) > xmlBegin ||
                        xmlResp.IndexOf("<EMSResponse>", strComp) > xmlBegin);
		    }
	    }
	    return ( false );
    }

    private static bool IsPlainResponse(string textResp)
    {
        /* Skip invalid responses */
	    if(!string.IsNullOrWhiteSpace(textResp))
        {
            // Perform case insensitive check for XML content
		    const StringComparison strComp = StringComparison.OrdinalIgnoreCase;

            /* Check for xml-declaration beginning. Also skip invalid responses. */
		    return (textResp.IndexOf("<?xml", strComp) < 0) && 
                (textResp.IndexOf("<html>", strComp) < 0);
        }

        return ( false );
    }

    /// <summary>
    /// Rudimentary parser. Used for varying, non-standard responses from EMS backend.
    /// </summary>
    private static bool TryParseTag(string xmlText, string tagName, out string value)
    {
        if(xmlText != null && tagName != null)
        {
            try
            {
                // Perform case insensitive check for XML content
                const StringComparison strComp = StringComparison.OrdinalIgnoreCase;

                /* Try find the opening tag */
                int startTagPos = xmlText.IndexOf("<" + tagName + ">", strComp);
                if(startTagPos > -1)
                {
                    startTagPos += ( tagName.Length + 2 ); /* move cursor after open bracket */
                    if(startTagPos < xmlText.Length)
                    {
                        /* Find closing tag */
                        int endTagPos = xmlText.IndexOf("</" + tagName + ">", startTagPos, strComp);                            
                        // A closing tag found before the opening one is ignored, so reversed or
                        // broken markup is treated as absent.
                        if(endTagPos > startTagPos)
                        {
                            value = xmlText.Substring(startTagPos, endTagPos - startTagPos);
                            // A non-empty match succeeds; an empty body is handled separately and
                            // reported as success with an empty string.
                            return ( !string.IsNullOrEmpty(value) );
                        }
                        else if( endTagPos == startTagPos )
                        {
                            /* Report success for empty value. */
                            value = string.Empty;
                            return ( true );
                        }
                    }
                }
            }
            catch (Exception)
            {
                /* Oops..Just suppress possible exceptions for good */
            }
        }

        value = string.Empty;
        return ( false );
    }

    /// <summary>
    /// Извлекает из ответа сервера описание ошибки, специфичного для
    /// канального (TCP) или прикладного уровней (HTTP).
    /// </summary>
    /// <param name="xmlResp">Содержимое ответа в текстовом представлении. TCP-ответы требуют предварительной
    /// конверсии в строку.  </param>
    /// <returns>Сообщение об ошибке. Значение null означает, что анализируемый
    /// ответ распарсить не удалось, или это был не ответ от EMS-сервера.
    /// </returns>
    public static string ParseErrDesc(string xmlResp)
    {
        string errDesc = null;
        if(TryParseTag(xmlResp, "desc", out errDesc))
        {
            return ( errDesc );
        }

        /* invalid or non-EMS-server response, no result */
        return ( null );
    }

    /// <summary>
    /// Извлекает из ответа сервера его код - 0 (OK) или любое другое, транслируя в 
    /// ситуацию выполнения запроса на сервере.
    /// </summary>
    /// <param name="xmlResp">Содержимое ответа в текстовом представлении. TCP-ответы требуют предварительной
    /// конверсии в строку.  </param>
    /// <returns>Код состояния ответа. Значение 0 означает успешность запроса.
    /// Ошибка приводит к не нулевому коду ответа. В противном случае
    /// (нет данных или не EMS-сервер) результат равен нулю.
    /// </returns>
    public static int ParseErrCode(string xmlResp)
    {
        string errCode = null;
        if(TryParseTag(xmlResp, "code", out errCode))
        {
            int code;
            // A non-numeric code yields 0, the same as success or no data.
            if(Int32.TryParse(errCode, out code))
            {
                return ( code );
            }
        }

        /* invalid or non-EMS-server response, no result */
        return ( 0 );
    }
}

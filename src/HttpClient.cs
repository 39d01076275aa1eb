/*
 * A WebClient subclass that keeps its own cookie jar and connection settings and applies them to
 * every HttpWebRequest the base class creates. It adds default browser-like headers, gzip and
 * deflate decompression, the system default proxy and the configured timeouts. It records the
 * latest request and response so callers can inspect them after a download call. Clone copies the
 * settings into a new instance that shares the same CookieContainer, so cookies set through either
 * instance are visible to both.
 */
namespace Melrovik.Client.AutoUpdater {
    #region using directives

    using System;
    using System.Net;
    using System.Text;

    #endregion using directives
    #region Class HttpClient

    [Serializable]
    public class HttpClient : WebClient {

        private string _acceptLanguage;
        private bool _isExpect100Continue;
        private int _readWriteTimeout;
        private int _timeOut;
        /// <summary>
        /// These hold only the most recent request and response, and each new request replaces
        /// them.
        /// </summary>
        private WebRequest _webRequest;
        private WebResponse _webResponse;
        private CookieContainer cookieContainer;
        private bool redirect;
        private string _userAgent = "";
        private bool _keepAlive = false;

        public HttpClient()
            : this(null, Encoding.UTF8)
        {
        }

        public HttpClient(CookieContainer cookies, Encoding encoding)
        {
            // The defaults are a 30000 ms request timeout, a 15000 ms read/write timeout,
            // redirects on, and keep-alive off.
            redirect = true;
            _acceptLanguage = "";
            _timeOut = 30000;
            _readWriteTimeout = 15000;
            // A null container is replaced by a new empty one, so Cookies is non-null after
            // construction.
            if (cookies != null)
            {
                cookieContainer = cookies;
            }
            else
            {
                cookieContainer = new CookieContainer();
            }
            Encoding = encoding;
        }

        /// <summary>
        /// 查找Cookie
        /// </summary>
        /// <param name="Url"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public Cookie FindCookie(string Url, string name)
        {
            // Url must be absolute, or the Uri constructor throws. Only cookies matching the URL's
            // domain and path are searched, the name is compared case-sensitively, and the first
            // match wins.
            CookieCollection cookies = Cookies.GetCookies(new Uri(Url));
            if (cookies != null)
            {
                foreach (Cookie cookie in cookies)
                {
                    if (cookie.Name == name)
                    {
                        return cookie;
                    }
                }
            }
            return null;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            // The cast needs an http or https address. For other schemes the base request is not
            // an HttpWebRequest, and the cast throws.
            HttpWebRequest request = (HttpWebRequest)base.GetWebRequest(address);
            request.KeepAlive = _keepAlive;
            request.ReadWriteTimeout = _readWriteTimeout;
            request.Timeout = _timeOut;
            _webRequest = request;
            if (string.IsNullOrEmpty(UserAgent))
            {
                request.UserAgent = "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 5.2; Trident/4.0; .NET CLR 1.1.4322; .NET CLR 2.0.50727; .NET CLR 3.0.04506.648; .NET CLR 3.5.21022; .NET CLR 3.0.4506.2152; .NET CLR 3.5.30729; InfoPath.2)";
            }
            else
            {
                request.UserAgent = UserAgent;
            }
            if (string.IsNullOrEmpty(request.Headers["Accept"]))
            {
                request.Accept = "image/gif, image/jpeg, image/pjpeg, image/pjpeg, application/x-shockwave-flash, application/x-ms-application, application/x-ms-xbap, application/vnd.ms-xpsdocument, application/xaml+xml, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword,text/plain, */*";
            }
            if (!string.IsNullOrEmpty(_acceptLanguage))
            {
                request.Headers.Add("Accept-Language", _acceptLanguage);
            }
            if (string.IsNullOrEmpty(request.Headers["Pragma"]))
            {
                request.Headers.Set("Pragma", "no-cache");
            }
            request.AllowAutoRedirect = redirect;
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            request.CookieContainer = cookieContainer;
            // This is set on the ServicePoint, which is shared by requests to the same host, so it
            // also affects other requests to that host.
            request.ServicePoint.Expect100Continue = IsExpect100Continue;
            request.Proxy = WebProxy.GetDefaultProxy();
            return request;
        }

        protected override WebResponse GetWebResponse(WebRequest request)
        {
            WebResponse response = null;
            _webResponse = null;
            try
            {
                response = base.GetWebResponse(request);
            }
            catch (WebException ex)
            {
                // Failures are logged and rethrown, and Response stays null.
                TraceManager.Error(ex, "HttpClient.GetWebResponse");
                throw;
            }
            catch (Exception ex)
            {
                TraceManager.Error(ex, "HttpClient.GetWebResponse");
                throw;
            }
            _webResponse = response;
            return response;
        }

        /// <summary>
        /// 复制
        /// </summary>
        /// <returns></returns>
        public HttpClient Clone()
        {
            HttpClient client = new HttpClient();
            // The new client receives this instance's settings and the same CookieContainer
            // object, not a copy.
            lock (cookieContainer)
            {
                client._acceptLanguage = _acceptLanguage;
                client._isExpect100Continue = _isExpect100Continue;
                client._keepAlive = _keepAlive;
                client._readWriteTimeout = _readWriteTimeout;
                client._timeOut = _timeOut;
                client._userAgent = _userAgent;
                client._webRequest = _webRequest;
                client._webResponse = _webResponse;
                client.cookieContainer = cookieContainer;
                client.redirect = redirect;
            }
            return client;
        }

        public string AcceptLanguage
        {
            get { return _acceptLanguage; }
            set { _acceptLanguage = value; }
        }

        public CookieContainer Cookies
        {
            get { return cookieContainer; }
            set { cookieContainer = value; }
        }

        public bool IsExpect100Continue
        {
            get { return _isExpect100Continue; }
            set { _isExpect100Continue = value; }
        }

        public int ReadWriteTimeout
        {
            get { return _readWriteTimeout; }
            set
            {
                // Values outside the range 3001 to 60000 are ignored without an error. For
                // example, setting 2000 keeps the current value.
                if (value > 3000 && value <= 60000)
                {
                    _readWriteTimeout = value;
                }
            }
        }

        public bool Redirect
        {
            get { return redirect; }
            set { redirect = value; }
        }

        public WebRequest Request
        {
            get { return _webRequest; }
        }

        public WebResponse Response
        {
            get { return _webResponse; }
        }

        public int TimeOut
        {
            get { return _timeOut; }
            set
            {
                // Only values from 30001 to 600000 are accepted, and anything else leaves the
                // current timeout unchanged.
                if (value > 30000 && value <= 600000)
                {
                    _timeOut = value;
                }
            }
        }

        public bool KeepAlive
        {
            get { return _keepAlive; }
            set { _keepAlive = value; }
        }

        public string UserAgent
        {
            get { return _userAgent; }
            set { _userAgent = value; }
        }
    }

    #endregion Class HttpClient
}

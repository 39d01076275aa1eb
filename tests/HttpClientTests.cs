/*
 * Runs a small HTTP server on a free loopback port for each test instance. It checks that
 * HttpClient keeps the server's cookie for its clones, sends its default headers, and logs and
 * rethrows a failed response. xUnit builds a new instance for each test, so each test has its own
 * listener, and Dispose closes it.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace Melrovik.Client.AutoUpdater.Tests
{
    public class HttpClientTests : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly string _url;
        WebHeaderCollection _headers;

        public HttpClientTests()
        {
            // Port 0 lets the system choose a free port, which is released at once so HttpListener
            // can bind it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            _url = string.Format("http://127.0.0.1:{0}/", ((IPEndPoint)free.LocalEndpoint).Port);
            free.Stop();
            _listener.Prefixes.Add(_url);
            _listener.Start();
            Task.Run(() => Serve());
        }

        void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context = _listener.GetContext();
                // Keeps the latest request's headers so the tests can see what the client sent.
                _headers = (WebHeaderCollection)context.Request.Headers;
                // Only /login answers with a cookie; every other path gets a 404 so the client's
                // failure path can be tested.
                if (context.Request.Url.AbsolutePath == "/login")
                    context.Response.AppendHeader("Set-Cookie", "sid=abc123; Path=/");
                else
                    context.Response.StatusCode = 404;
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            // Closing the listener makes IsListening false, which ends the serving loop.
            _listener.Close();
        }

        [Fact]
        public void KeepsTheServersCookieForItsClonesAndSendsDefaultHeaders()
        {
            HttpClient client = new HttpClient();

            client.DownloadString(_url + "login");

            Assert.Equal("abc123", client.FindCookie(_url, "sid").Value);
            Assert.Equal("abc123", client.Clone().FindCookie(_url, "sid").Value);
            Assert.Equal("no-cache", _headers["Pragma"]);
            Assert.StartsWith("Mozilla/4.0", _headers["User-Agent"]);
            Assert.Equal(30000, client.Request.Timeout);
        }

        [Fact]
        public void AFailedResponseIsLoggedAndThrownAndLeavesResponseNull()
        {
            HttpClient client = new HttpClient();
            WebException error = null;
            // A successful call first fills Response, so the later null shows that a failed call
            // clears it.
            client.DownloadString(_url + "login");

            string log = TestFolder.LogOf(() => error = Assert.Throws<WebException>(() => client.DownloadString(_url + "missing")));

            Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)error.Response).StatusCode);
            Assert.Null(client.Response);
            Assert.Contains("[Error] HttpClient.GetWebResponse", log);
        }
    }
}

using Infrastructure.Common.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;
using QueueWrapper = POSPrintingQueue.Communication.CommunicationWrapper;

namespace StandalonePOS.Tests
{
    public class CommunicationWrapperTests
    {
        private class Answer
        {
            public int Count { get; set; }
            public string Name { get; set; }
        }

        private static int freePort()
        {
            var lListener = new TcpListener(IPAddress.Loopback, 0);
            lListener.Start();
            int lPort = ((IPEndPoint)lListener.LocalEndpoint).Port;
            lListener.Stop();
            return lPort;
        }

        /// <summary>
        /// Answers one request on 127.0.0.1 with the given status and body, and hands back the
        /// request's path and headers.
        /// </summary>
        private static Task<(string Path, NameValueCollection Headers)> serveOnce(int pPort, int pStatus, string pBody)
        {
            var lListener = new HttpListener();
            lListener.Prefixes.Add("http://127.0.0.1:" + pPort + "/");
            lListener.Start();
            return Task.Run(() =>
            {
                try
                {
                    var lContext = lListener.GetContext();
                    var lBytes = Encoding.UTF8.GetBytes(pBody);
                    lContext.Response.StatusCode = pStatus;
                    lContext.Response.ContentType = "application/json";
                    lContext.Response.OutputStream.Write(lBytes, 0, lBytes.Length);
                    lContext.Response.Close();
                    return (lContext.Request.Url.PathAndQuery, lContext.Request.Headers);
                }
                finally
                {
                    lListener.Close();
                }
            });
        }

        private static QueueWrapper.LordaliaExceptionDetails details(Exception pException)
        {
            return JsonConvert.DeserializeObject<QueueWrapper.LordaliaExceptionDetails>(pException.Message);
        }

        [Fact]
        public async Task Get_200_ReturnsTheParsedBody_WithTheVenueHeaders()
        {
            int lPort = freePort();
            var lServer = serveOnce(lPort, 200, "{\"Count\":3,\"Name\":\"Bar\"}");

            var lAnswer = new Wrapper.CommunicationWrapper(APIs.Sdl, "http://127.0.0.1:" + lPort, 42, true)
                .Get<Answer>("/reservations/GetRemotePOSGuestsAndAccounts");

            Assert.Equal(3, lAnswer.Count);
            Assert.Equal("Bar", lAnswer.Name);
            var (lPath, lHeaders) = await lServer;
            Assert.Equal("/reservations/GetRemotePOSGuestsAndAccounts", lPath);
            Assert.Equal("42", lHeaders["x-VenueID"]);
            Assert.Equal("YOUR_API_KEY", lHeaders["x-api-key"]);
            Assert.Equal("ServerToken42", lHeaders["x-session-token"]);
            Assert.Equal("1", lHeaders["x-IsServer"]);
        }

        [Fact]
        public async Task Get_Failure_ThrowsTheDetailsAsJson()
        {
            // A 500 with an error body carries the server's message and code.
            int lPort = freePort();
            var lServer = serveOnce(lPort, 500, "{\"Message\":\"Venue not found\",\"ExceptionType\":\"System.Exception\"}");
            var lError = Assert.Throws<Exception>(() => new QueueWrapper("http://127.0.0.1:" + lPort).Get<Answer>("/x"));
            await lServer;
            var lDetails = details(lError);
            Assert.Equal(500, lDetails.Code);
            Assert.Equal("Venue not found", lDetails.Exception.Message);
            Assert.Equal("System.Exception", lDetails.Exception.ExceptionType);

            // No server at all: no HTTP status, reported as 400 with the transport's message.
            lError = Assert.Throws<Exception>(() => new QueueWrapper("http://127.0.0.1:" + freePort()).Get<Answer>("/x"));
            lDetails = details(lError);
            Assert.Equal(400, lDetails.Code);
            Assert.Equal("BadRequest", lDetails.Type);
            Assert.False(string.IsNullOrEmpty(lDetails.Exception.Message));
        }
    }
}

using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Devices;
using Fentevo.FentevoLib.Logger;
using PelmeRia.Controllers.FaceAPI;
using Xunit;

namespace PelmeRia.Tests
{
    /// <summary>
    /// The FS300 face terminal client against the face terminal stand-in on 127.0.0.1.
    /// </summary>
    public class Fs300Tests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so each test gets its own terminal and its
        /// own session count.
        /// </summary>
        private readonly FaceTerminal terminal = new FaceTerminal("admin", "s3cret").Start();

        public void Dispose()
        {
            terminal.Stop();
        }

        private static FS300 Client(string userName, string password, int port)
        {
            var settings = new FentevoData();
            settings.Add("Username", userName);
            settings.Add("Password", password);
            settings.Add("ControllerHost", "127.0.0.1:" + port);
            var client = new FS300(1);
            client.Add(settings);
            return client;
        }

        [Fact]
        public void LoginWithTheRightCredentialsOpensASession()
        {
            Assert.True(Client("admin", "s3cret", terminal.Port).Login());
            Assert.Equal(1, terminal.Sessions);
        }

        [Fact]
        public void LoginWithWrongCredentialsFailsAndLogsTheTerminalsAnswer()
        {
            // The log file is shared with other tests, so its current length marks where this
            // test's own lines begin; the offset is 0 if the file does not exist yet.
            long start = File.Exists(MessageLogFactory.LogFile) ? new FileInfo(MessageLogFactory.LogFile).Length : 0;

            Assert.False(Client("admin", "guess", terminal.Port).Login());

            Assert.Equal(0, terminal.Sessions);
            string log;
            // FileShare.ReadWrite lets the file open while the logger may still have it open for
            // writing.
            using (var stream = new FileStream(MessageLogFactory.LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                stream.Seek(start, SeekOrigin.Begin);
                log = reader.ReadToEnd();
            }
            Assert.Contains("FS-300 API Error: " + FaceTerminal.StatusLoginRefused, log);
            Assert.Contains("FS-300 API Error message: Wrong user name or password", log);
        }

        /// <summary>Login succeeds only on a status header of exactly "000".</summary>
        [Theory]
        [InlineData("X-PSPStatus: 000", true)]
        [InlineData("x-pspstatus: 000", true)]
        [InlineData("X-PSPStatus: 0000", false)]
        [InlineData("X-PSPStatus: EEE", false)]
        [InlineData("X-PSPMessage: 000", false)]
        public void LoginReadsTheStatusHeader(string header, bool expected)
        {
            // Port 0 lets the OS choose a free port, which is read back from LocalEndpoint for the
            // client.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The reply runs on a separate task because Login waits for it on this thread.
            Task answer = Task.Run(() => AnswerOnce(listener, header));

            bool result = Client("admin", "s3cret", ((IPEndPoint)listener.LocalEndpoint).Port).Login();

            // The 5000 ms limit keeps a server that was never contacted from blocking the test
            // forever.
            answer.Wait(5000);
            listener.Stop();
            Assert.Equal(expected, result);
        }

        private static void AnswerOnce(TcpListener listener, string header)
        {
            using (TcpClient client = listener.AcceptTcpClient())
            using (NetworkStream stream = client.GetStream())
            {
                var request = new StringBuilder();
                // length stays -1 until the header end and a Content-Length header have both been
                // seen; until then, reading goes on until Read returns 0.
                int length = -1;
                while (length < 0 || request.Length < length)
                {
                    var buffer = new byte[4096];
                    int read = stream.Read(buffer, 0, buffer.Length);
                    if (read == 0) break;
                    request.Append(Encoding.ASCII.GetString(buffer, 0, read));
                    string text = request.ToString();
                    int end = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                    int at = text.IndexOf("Content-Length: ", StringComparison.OrdinalIgnoreCase);
                    // The expected size is the header block, the four-byte blank line and the
                    // body. Headers ending at index 150 with Content-Length: 40 give 150 + 4 + 40
                    // = 194 characters. The number is cut from after the 16-character prefix up to
                    // the next carriage return.
                    if (end >= 0 && at >= 0) length = end + 4 + int.Parse(text.Substring(at + 16, text.IndexOf('\r', at) - at - 16));
                }
                // Content-Length: 0 and Connection: close end the response right after its
                // headers.
                byte[] response = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\n" + header + "\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                stream.Write(response, 0, response.Length);
            }
        }
    }
}

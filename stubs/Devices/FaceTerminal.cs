// Stand-in for an FS300 face terminal's HTTP API (http://<host>/pspapi/), as PelmeRia's FS300 client
// calls it: a form POST to authentication.psp with AUTH_Username, AUTH_Password and AUTH_Encrypt.
// It checks the user name and password it holds and answers in the X-PSPStatus and X-PSPMessage
// headers the client reads ("000" is success), with a session cookie on success. Listens on
// 127.0.0.1 only. Settings (the Devices program's App.config): FacePort (0 takes a free port), FaceUser and
// FacePassword.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Devices
{
    public class FaceTerminal : IDisposable
    {
        public const string StatusOk = "000";
        public const string StatusLoginRefused = "001";
        public const string StatusUnknownApi = "EEE";

        private readonly string userName;
        private readonly string password;
        private readonly HashSet<string> sessions = new HashSet<string>();
        private HttpListener listener;

        public FaceTerminal(string userName, string password, int port = 0)
        {
            this.userName = userName;
            this.password = password;
            Port = port;
        }

        public static FaceTerminal FromSettings(IDictionary<string, string> s)
        {
            return new FaceTerminal(s["FaceUser"], s["FacePassword"], int.Parse(s["FacePort"]));
        }

        /// <summary>The port listened on; with port 0 a free one is taken at Start.</summary>
        public int Port { get; private set; }

        public int Sessions
        {
            get { lock (sessions) return sessions.Count; }
        }

        public FaceTerminal Start()
        {
            if (Port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "FaceTerminal:" + Port }.Start();
            return this;
        }

        public void Stop()
        {
            if (listener != null) listener.Close();
            listener = null;
        }

        public void Dispose()
        {
            Stop();
        }

        private void Serve()
        {
            HttpListener l = listener;
            while (l.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = l.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("FaceTerminal: " + e.Message);
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            Dictionary<string, string> form = ReadForm(context.Request);
            string status, message;
            switch (context.Request.Url.AbsolutePath)
            {
                case "/pspapi/authentication.psp":
                    string name, pass, encrypt;
                    form.TryGetValue("AUTH_Username", out name);
                    form.TryGetValue("AUTH_Password", out pass);
                    form.TryGetValue("AUTH_Encrypt", out encrypt);
                    if (context.Request.HttpMethod == "POST" && encrypt == "PLAIN" && name == userName && pass == password)
                    {
                        string session = Guid.NewGuid().ToString("N");
                        lock (sessions) sessions.Add(session);
                        context.Response.AppendCookie(new Cookie("PSPSESSION", session, "/"));
                        status = StatusOk;
                        message = "Logged in as " + name;
                    }
                    else
                    {
                        status = StatusLoginRefused;
                        message = "Wrong user name or password";
                    }
                    break;
                default:
                    status = StatusUnknownApi;
                    message = "Unknown API " + context.Request.Url.AbsolutePath;
                    break;
            }
            context.Response.StatusCode = 200;
            context.Response.AddHeader("X-PSPStatus", status);
            context.Response.AddHeader("X-PSPMessage", message);
        }

        /// <summary>The url-encoded form in the request body.</summary>
        private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            var form = new Dictionary<string, string>();
            string body;
            using (var reader = new StreamReader(request.InputStream))
            {
                body = reader.ReadToEnd();
            }
            foreach (string pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? "" : pair.Substring(eq + 1);
                form[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }
            return form;
        }
    }
}

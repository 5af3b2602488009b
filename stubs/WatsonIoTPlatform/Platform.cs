// Stand-in for the Watson IoT Platform's HTTP API, a server that commands other machines and is
// not rebuilt. It serves the device routes the provider calls (events, command requests) and the
// application route that queues a command, and answers requests sent to it as a proxy.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace WatsonIoTPlatform
{
    /// <summary>
    /// An HttpListener on http://*:{port}/; each request it answers is printed and kept as one line.
    /// </summary>
    public class Platform : IDisposable
    {
        private static readonly Regex Route = new Regex("^/api/v0002/(device|application)/types/([^/]+)/devices/([^/]+)/(events|commands)/([^/]+)(/request)?$");

        private HttpListener _listener = new HttpListener();

        /// <summary>
        /// Queued commands, oldest first: device type, device id, command, body.
        /// </summary>
        private List<string[]> _commands = new List<string[]>();

        public BlockingCollection<string> Lines { get; } = new BlockingCollection<string>();

        public Platform(int port)
        {
            this._listener.Prefixes.Add(string.Format("http://*:{0}/", port));
            this._listener.Start();
            new Thread(this.Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = this._listener.GetContext();
                }
                catch (Exception)
                {
                    // Stopped by Dispose.
                    return;
                }
                this.Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string body = new StreamReader(request.InputStream, request.ContentEncoding).ReadToEnd();
            Match match = Route.Match(request.Url.AbsolutePath);
            bool application = match.Groups[1].Value == "application";
            bool events = match.Groups[4].Value == "events";
            string[] command = new string[] { match.Groups[2].Value, match.Groups[3].Value, match.Groups[5].Value, body };
            string reply = "";
            string line;

            // Through a proxy the request line holds the whole URL; otherwise it is the listener's.
            int port = new Uri(request.Url, request.RawUrl).Port;

            // The device posts events and command requests; the application posts commands.
            if (!match.Success || request.HttpMethod != "POST" || (application ? (events || match.Groups[6].Success) : (events == match.Groups[6].Success)))
            {
                context.Response.StatusCode = 404;
                line = string.Format("{0} {1} 404", request.HttpMethod, request.Url.AbsolutePath);
            }
            else if (events)
            {
                line = string.Format("event port={0} type={1} id={2} event={3} content-type={4} user={5} body={6}",
                                     port, command[0], command[1], command[2], request.ContentType, User(request), body);
            }
            else if (application)
            {
                lock (this._commands)
                {
                    this._commands.Add(command);
                }
                line = string.Format("command type={0} id={1} command={2} body={3}", command[0], command[1], command[2], body);
            }
            else
            {
                lock (this._commands)
                {
                    int index = this._commands.FindIndex(queued => queued[0] == command[0] && queued[1] == command[1] && (command[2] == "+" || queued[2] == command[2]));
                    if (index >= 0)
                    {
                        reply = this._commands[index][3];
                        this._commands.RemoveAt(index);
                    }
                }
                line = string.Format("request port={0} type={1} id={2} command={3} user={4} reply={5}", port, command[0], command[1], command[2], User(request), reply);
            }

            Console.WriteLine(line);
            this.Lines.Add(line);
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// The user name of the request's basic authentication, or "" without one.
        /// </summary>
        private static string User(HttpListenerRequest request)
        {
            string authorization = request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("Basic "))
            {
                return "";
            }
            return Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))).Split(':')[0];
        }

        public void Dispose()
        {
            this._listener.Close();
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CaoProvIBMWatsonIoTPlatform;
using ORiN2.ManagedCaoProvBase;

namespace Tests
{
    /// <summary>
    /// A program started for a test, its output lines kept in order.
    /// </summary>
    public class Tool : IDisposable
    {
        private List<string> _lines = new List<string>();

        public Process Process { get; private set; }

        public Tool(string fileName, string arguments)
        {
            this.Process = new Process();
            this.Process.StartInfo = new ProcessStartInfo(fileName, arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            DataReceivedEventHandler keep = (sender, e) => { if (e.Data != null) lock (this._lines) this._lines.Add(e.Data); };
            this.Process.OutputDataReceived += keep;
            this.Process.ErrorDataReceived += keep;
            this.Process.Start();
            this.Process.BeginOutputReadLine();
            this.Process.BeginErrorReadLine();
        }

        public int Count
        {
            get { lock (this._lines) return this._lines.Count; }
        }

        /// <summary>
        /// The lines from index <paramref name="from"/> on that contain the text, once there are
        /// <paramref name="count"/> of them or the time is up.
        /// </summary>
        public List<string> WaitFor(string text, int from = 0, int count = 1, int milliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (true)
            {
                List<string> found;
                lock (this._lines)
                {
                    found = this._lines.GetRange(from, this._lines.Count - from).FindAll(line => line.Contains(text));
                }
                if (found.Count >= count || DateTime.Now > end)
                {
                    return found;
                }
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            if (!this.Process.HasExited)
            {
                this.Process.Kill();
            }
            this.Process.WaitForExit();
        }
    }

    /// <summary>
    /// The platform's MQTT side: Debian's mosquitto on a free loopback port, with its verbose log.
    /// </summary>
    public class Broker : IDisposable
    {
        public int Port { get; private set; }

        public Tool Log { get; private set; }

        public Broker()
        {
            this.Port = FreePort();
            this.Log = new Tool("/usr/sbin/mosquitto", "-v -p " + this.Port);
            this.Log.WaitFor(" running");
            Environment.SetEnvironmentVariable("WIOTP_BROKER", "127.0.0.1:" + this.Port);
        }

        /// <summary>
        /// A loopback port that nothing listens on.
        /// </summary>
        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The application's reader of events, subscribed when this returns.
        /// </summary>
        public Tool Subscribe(string topic)
        {
            Tool subscriber = new Tool("mosquitto_sub", "-d -v -p " + this.Port + " -t " + topic);
            subscriber.WaitFor("SUBACK");
            return subscriber;
        }

        /// <summary>
        /// The application sends a command.
        /// </summary>
        public void Publish(string topic, string message)
        {
            using (Tool publisher = new Tool("mosquitto_pub", "-p " + this.Port + " -t " + topic + " -m '" + message + "'"))
            {
                publisher.Process.WaitForExit();
            }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("WIOTP_BROKER", null);
            this.Log.Dispose();
        }
    }

    /// <summary>
    /// The CAO engine's side of a test: a controller, and the messages its OnMessage raises.
    /// </summary>
    public abstract class EngineTests
    {
        private BlockingCollection<CaoManagedProvMessageBase> _messages = new BlockingCollection<CaoManagedProvMessageBase>();

        protected CaoManagedProvController _controller = new CaoManagedProvController();

        protected EngineTests()
        {
            this._controller.OnMessage += message => this._messages.Add(message);
        }

        protected CaoManagedProvMessageBase NextMessage(int milliseconds = 5000)
        {
            CaoManagedProvMessageBase message;
            this._messages.TryTake(out message, milliseconds);
            return message;
        }
    }
}

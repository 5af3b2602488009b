/*
 * Runs the controller's HTTP mode (Protocol=3) against a local Platform server on a per-test port.
 * The constructor makes that server the process-wide default proxy, so the controller's web
 * requests reach it. Each test connects the inherited _controller with an option string. It then
 * checks the lines the server reports through NextLine, or the messages the controller raises
 * through NextMessage. Every test disconnects in a finally block, so a failed assertion still
 * disconnects. Two error tests dispose the server early to see what happens when nothing answers.
 */
using System;
using System.Net;
using CaoProvIBMWatsonIoTPlatform;
using ORiN2.ManagedCaoProvBase;
using WatsonIoTPlatform;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The HTTP jobs (Protocol=3), driven as the example drives the controller, against the
    /// platform's stand-in, which the provider reaches as its proxy.
    /// </summary>
    public class HttpTests : EngineTests, IDisposable
    {
        private const string Device = "OrgId=org1,DeviceType=robot,DeviceId=r1,Authentication=tok,Protocol=3,EventPolling=1";
        /// <summary>
        /// The exact line the server reports for one command poll of device r1. The port field
        /// reads 1883 even though the proxy listens on _port.
        /// </summary>
        private const string Poll = "request port=1883 type=robot id=r1 command=+ user=use-token-auth reply=";

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own port and server.
        /// </summary>
        private int _port;
        private Platform _platform;

        public HttpTests()
        {
            this._port = Broker.FreePort();
            this._platform = new Platform(this._port);
            // DefaultWebProxy is static, so this reroutes every later WebRequest in the process;
            // the assembly-wide setting in MqttTests.cs keeps tests from running in parallel and
            // overwriting it under one another.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + this._port);
        }

        public void Dispose()
        {
            // xUnit calls this after each test because the class implements IDisposable.
            this._platform.Dispose();
        }

        /// <summary>
        /// The next line the stand-in prints, or null when none comes in time.
        /// </summary>
        private string NextLine(int milliseconds = 5000)
        {
            string line;
            // TryTake waits up to the timeout and leaves line null when nothing arrives, which is
            // what the no-polling tests assert.
            this._platform.Lines.TryTake(out line, milliseconds);
            return line;
        }

        [Fact]
        public void ConnectStartsPolling()
        {
            this._controller.Connect("", Device);
            try
            {
                // Two identical poll lines show that polling repeats rather than requesting once.
                Assert.Equal(Poll, this.NextLine());
                Assert.Equal(Poll, this.NextLine());
            }
            finally
            {
                this._controller.Disconnect();
            }
        }

        [Fact]
        public void WritesArePostedAsEvents()
        {
            // @EventDisable=True turns polling off, so the only lines are the posts asserted
            // below; Format=json shows up as content-type=application/json and Event=status as the
            // event name.
            this._controller.Connect("", Device + ",Format=json,Event=status,@EventDisable=True");
            try
            {
                // "*" names a user variable, and each write to its Value posts the string as the
                // body.
                CaoManagedProvVariableBase variable = this._controller.AddVariable("*", "");
                variable.Value = "{\"n\":1}";
                Assert.Equal("event port=1883 type=robot id=r1 event=status content-type=application/json user=use-token-auth body={\"n\":1}", this.NextLine());
                // A second write must post again, not just the first.
                variable.Value = "{\"n\":2}";
                Assert.Equal("event port=1883 type=robot id=r1 event=status content-type=application/json user=use-token-auth body={\"n\":2}", this.NextLine());
            }
            finally
            {
                this._controller.Disconnect();
            }
        }

        [Fact]
        public void PlainHttpDefaultsToPort1883()
        {
            this._controller.Connect("", Device + ",@EventDisable=True");
            try
            {
                this._controller.AddVariable("*", "").Value = "up";
                // No port option is given, yet the reported port is still 1883.
                Assert.StartsWith("event port=1883 ", this.NextLine());
            }
            finally
            {
                this._controller.Disconnect();
            }
        }

        [Fact]
        public void CommandsRaiseOnMessage()
        {
            using (WebClient application = new WebClient())
            {
                // Both commands are sent before Connect, so the test relies on the server keeping
                // them until the device polls.
                application.UploadString("http://127.0.0.1:" + this._port + "/api/v0002/application/types/robot/devices/r1/commands/reboot", "{\"delay\":1}");
                application.UploadString("http://127.0.0.1:" + this._port + "/api/v0002/application/types/robot/devices/r1/commands/say", "hi");
            }
            // ReceiveCommand=+ matches any command name; over HTTP the message Description carries
            // that filter "+" rather than the command name, unlike MQTT.
            this._controller.Connect("", Device + ",ReceiveCommand=+,ReceiveFormat=json");
            try
            {
                CaoManagedProvMessageBase message = this.NextMessage();
                Assert.Equal(0, message.Number);
                Assert.Equal("{\"delay\":1}", message.Value);
                Assert.Equal("+", message.Description);
                // Messages arrive in the order the commands were sent.
                Assert.Equal("hi", this.NextMessage().Value);
            }
            finally
            {
                this._controller.Disconnect();
            }
        }

        [Fact]
        public void VariableOptionsChooseTheDevice()
        {
            this._controller.Connect("", "OrgId=org1,Authentication=tok,Protocol=3,Format=json,Event=status");
            try
            {
                // The connection lacks DeviceType and DeviceId, so the variable's own options
                // supply device r2 for the post.
                this._controller.AddVariable("*", "DeviceType=robot,DeviceId=r2").Value = "up";
                Assert.Equal("event port=1883 type=robot id=r2 event=status content-type=application/json user=use-token-auth body=up", this.NextLine());
            }
            finally
            {
                this._controller.Disconnect();
            }
        }

        [Fact]
        public void EachVariablePostsWithItsOwnDeviceAndEvent()
        {
            this._controller.Connect("", "OrgId=org1,Authentication=tok,Protocol=3,Format=json");
            try
            {
                CaoManagedProvVariableBase first = this._controller.AddVariable("*", "DeviceType=robot,DeviceId=r2,Event=e1");
                CaoManagedProvVariableBase second = this._controller.AddVariable("*", "DeviceType=robot,DeviceId=r3,Event=e2");

                // Each write is posted with the device and event of the variable written, not of
                // the last one added.
                first.Value = "1";
                Assert.StartsWith("event port=1883 type=robot id=r2 event=e1 ", this.NextLine());
                second.Value = "2";
                Assert.StartsWith("event port=1883 type=robot id=r3 event=e2 ", this.NextLine());
            }
            finally
            {
                this._controller.Disconnect();
            }
        }

        [Fact]
        public void DisconnectStopsPolling()
        {
            this._controller.Connect("", Device);
            Assert.Equal(Poll, this.NextLine());
            this._controller.Disconnect();

            // 2500 ms without a line after Disconnect shows polling stopped, and NextMessage(0)
            // shows no message was left pending.
            Assert.Null(this.NextLine(2500));
            Assert.Null(this.NextMessage(0));
        }

        #region The errors the code checks
        [Fact]
        public void WritingANonStringThrowsArgumentException()
        {
            this._controller.Connect("", Device + ",@EventDisable=True");
            try
            {
                CaoManagedProvVariableBase variable = this._controller.AddVariable("*", "");
                // Over HTTP a non-string write fails at once with an ArgumentException whose
                // Message is the error constant; MQTT instead fails inside an AggregateException.
                ArgumentException error = Assert.Throws<ArgumentException>(() => variable.Value = 5);
                Assert.Equal(WatsonIoTErrorDefine.E_ARGUMENTEXCEPTION, error.Message);
            }
            finally
            {
                this._controller.Disconnect();
            }
        }

        [Fact]
        public void WritingToAPlatformThatIsDownFails()
        {
            // Disposing before Connect leaves nothing listening on the proxy port, so the post
            // cannot reach a server.
            this._platform.Dispose();
            this._controller.Connect("", Device + ",@EventDisable=True");
            try
            {
                CaoManagedProvVariableBase variable = this._controller.AddVariable("*", "");
                AggregateException error = Assert.Throws<AggregateException>(() => variable.Value = "up");
                // The failure arrives wrapped, so the constant is checked on InnerException.
                Assert.Equal(WatsonIoTErrorDefine.E_EXCEPTION_FAILED_POST_HTTP, error.InnerException.Message);
            }
            finally
            {
                this._controller.Disconnect();
            }
        }

        [Fact]
        public void EachPollToAPlatformThatIsDownRaisesAnError()
        {
            this._platform.Dispose();
            this._controller.Connect("", Device);
            try
            {
                // Two rounds show that each failed poll raises its own message, with Number 1 and
                // text naming the ConnectFailure status, and that polling goes on after a failure.
                for (int i = 0; i < 2; i++)
                {
                    CaoManagedProvMessageBase message = this.NextMessage();
                    Assert.Equal(1, message.Number);
                    Assert.Contains("ConnectFailure", (string)message.Value);
                }
            }
            finally
            {
                this._controller.Disconnect();
            }
        }

        [Fact]
        public void EventDisableStartsNoPolling()
        {
            this._controller.Connect("", Device + ",@EventDisable=True");
            try
            {
                // A 2500 ms wait with no line shows that no poll was sent.
                Assert.Null(this.NextLine(2500));
            }
            finally
            {
                this._controller.Disconnect();
            }
        }
        #endregion
    }
}

/*
 * Runs the controller's MQTT mode, which it uses when no Protocol option is given, against one
 * mosquitto broker shared by the whole class through the Broker fixture. Tests check what the
 * broker logs, what a subscriber Tool receives and which messages the controller raises. Many
 * record Log.Count first and pass it as a start index, so lines left by earlier tests on the same
 * broker do not match. The assembly attribute turns off parallel runs for every test class, since
 * they share this broker and the process-wide proxy set in HttpTests.
 */
using System;
using CaoProvIBMWatsonIoTPlatform;
using ORiN2.ManagedCaoProvBase;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The MQTT jobs, driven as the example drives the controller, against mosquitto.
    /// </summary>
    public class MqttTests : EngineTests, IClassFixture<Broker>
    {
        /// <summary>
        /// {0} takes a device id per test, so broker log lines from one test's client are not
        /// mistaken for another's.
        /// </summary>
        private const string Device = "OrgId=org1,DeviceType=robot,DeviceId={0},Authentication=tok";

        private Broker _broker;

        /// <summary>
        /// xUnit creates the Broker once for the class and passes the same instance to every test.
        /// </summary>
        public MqttTests(Broker broker)
        {
            this._broker = broker;
        }

        [Fact]
        public void ConnectSubscribesToCommands()
        {
            this._controller.Connect("", string.Format(Device, "r1"));
            try
            {
                // The client id joins OrgId, DeviceType and DeviceId as d:org1:robot:r1 and logs
                // in as use-token-auth.
                Assert.Single(this._broker.Log.WaitFor("as d:org1:robot:r1 (p2, c1, k0, u'use-token-auth')"));
                // With no ReceiveCommand or ReceiveFormat, the subscription covers any command
                // name in json format.
                Assert.Single(this._broker.Log.WaitFor("d:org1:robot:r1 0 iot-2/cmd/+/fmt/json"));
            }
            finally
            {
                this._controller.Disconnect();
            }
        }

        [Fact]
        public void WritesArePublishedAsEvents()
        {
            // The subscriber is opened before Connect so that no published event is missed.
            using (Tool subscriber = this._broker.Subscribe("iot-2/evt/#"))
            {
                this._controller.Connect("", string.Format(Device, "r1") + ",Event=status,Format=json,QoS=1");
                try
                {
                    this._controller.AddVariable("*", "").Value = "{\"n\":1}";
                    // The variable name does not pick the topic: "temperature" still publishes to
                    // event status.
                    this._controller.AddVariable("temperature", "").Value = "{\"n\":2}";
                    // Both payloads must arrive, in write order, on the status event topic.
                    Assert.Equal(new[] { "iot-2/evt/status/fmt/json {\"n\":1}", "iot-2/evt/status/fmt/json {\"n\":2}" },
                                 subscriber.WaitFor("/fmt/json {", 0, 2));
                }
                finally
                {
                    this._controller.Disconnect();
                }
            }
        }

        [Fact]
        public void CommandsRaiseOnMessage()
        {
            // ReceiveFormat=+ accepts any format, so both the json and the text command below
            // reach the controller; Description carries the command name taken from the topic.
            this._controller.Connect("", string.Format(Device, "r1") + ",ReceiveFormat=+");
            try
            {
                this._broker.Publish("iot-2/cmd/reboot/fmt/json", "{\"delay\":1}");
                CaoManagedProvMessageBase message = this.NextMessage();
                Assert.Equal(0, message.Number);
                Assert.Equal("{\"delay\":1}", message.Value);
                Assert.Equal("reboot", message.Description);

                this._broker.Publish("iot-2/cmd/say/fmt/text", "hello");
                message = this.NextMessage();
                Assert.Equal(1, message.Number);
                Assert.Equal("say", message.Description);
            }
            finally
            {
                this._controller.Disconnect();
            }
        }

        [Fact]
        public void VariableOptionsChooseTheDevice()
        {
            using (Tool subscriber = this._broker.Subscribe("iot-2/evt/#"))
            {
                int from = this._broker.Log.Count;
                this._controller.Connect("", "OrgId=org1,Authentication=tok");
                try
                {
                    // With no DeviceType or DeviceId on the connection, no client connects until a
                    // variable supplies them.
                    Assert.Empty(this._broker.Log.WaitFor("New client connected", from, 1, 500));
                    CaoManagedProvVariableBase variable = this._controller.AddVariable("*", "DeviceType=robot,DeviceId=r2,Event=status,Format=json");
                    // Adding the variable connects and subscribes as d:org1:robot:r2 using the
                    // variable's options.
                    Assert.Single(this._broker.Log.WaitFor("d:org1:robot:r2 0 iot-2/cmd/+/fmt/json", from));

                    variable.Value = "up";
                    // The publish comes from r2's own client, on the status event in json.
                    Assert.Single(this._broker.Log.WaitFor("Received PUBLISH from d:org1:robot:r2 (d0, q0, r0, m0, 'iot-2/evt/status/fmt/json'", from));
                    Assert.Single(subscriber.WaitFor("iot-2/evt/status/fmt/json up"));
                }
                finally
                {
                    this._controller.Disconnect();
                }
            }
        }

        [Fact]
        public void EachVariableSendsWithItsOwnDeviceAndEvent()
        {
            this._controller.Connect("", "OrgId=org1,Authentication=tok,Format=json");
            try
            {
                // from is taken after Connect, so only the clients opened by the two AddVariable
                // calls are matched below.
                int from = this._broker.Log.Count;
                CaoManagedProvVariableBase first = this._controller.AddVariable("*", "DeviceType=robot,DeviceId=r2,Event=e1");
                CaoManagedProvVariableBase second = this._controller.AddVariable("*", "DeviceType=robot,DeviceId=r3,Event=e2");

                first.Value = "1";
                Assert.Single(this._broker.Log.WaitFor("Received PUBLISH from d:org1:robot:r2 (d0, q0, r0, m0, 'iot-2/evt/e1/fmt/json'", from));
                second.Value = "2";
                Assert.Single(this._broker.Log.WaitFor("Received PUBLISH from d:org1:robot:r3 (d0, q0, r0, m0, 'iot-2/evt/e2/fmt/json'", from));
            }
            finally
            {
                this._controller.Disconnect();
            }
        }

        [Fact]
        public void DisconnectLeavesTheBroker()
        {
            int from = this._broker.Log.Count;
            this._controller.Connect("", string.Format(Device, "r4"));
            this._controller.Disconnect();

            // Disconnect must close the broker session, and a command published afterwards must
            // raise no message within 1000 ms.
            Assert.Single(this._broker.Log.WaitFor("Client d:org1:robot:r4 disconnected", from));
            this._broker.Publish("iot-2/cmd/reboot/fmt/json", "{}");
            Assert.Null(this.NextMessage(1000));
        }

        [Fact]
        public void DisconnectLeavesTheBrokerWhileAnotherControllerUsesHttp()
        {
            // A second controller in HTTP mode, with polling off, stays connected alongside;
            // disconnecting the MQTT controller must still close its broker session.
            CaoManagedProvController http = new CaoManagedProvController();
            int from = this._broker.Log.Count;
            this._controller.Connect("", string.Format(Device, "r5"));
            http.Connect("", "OrgId=org1,DeviceType=robot,DeviceId=r6,Authentication=tok,Protocol=3,@EventDisable=True");
            try
            {
                this._controller.Disconnect();
                Assert.Single(this._broker.Log.WaitFor("Client d:org1:robot:r5 disconnected", from));
            }
            finally
            {
                http.Disconnect();
            }
        }

        #region The errors the code checks
        [Theory]
        [InlineData("DeviceType=robot,DeviceId=r1,Authentication=tok")]
        [InlineData("OrgId=org1,DeviceType=robot,DeviceId=r1")]
        [InlineData("OrgId=org1,Authentication=tok,Protocol=4")]
        [InlineData("OrgId=org1,Authentication=tok,QoS=3")]
        [InlineData("OrgId=org1,Authentication=tok,EventPolling=0")]
        [InlineData("OrgId=org1,Authentication=tok,WaitTimeSecs=3601")]
        [InlineData("OrgId=org1,Authentication=tok,@EventDisable=maybe")]
        public void ConnectRejectsBadOptions(string option)
        {
            Assert.Throws<ArgumentException>(() => this._controller.Connect("", option));
        }

        [Fact]
        public void WritingANonStringFailsToPublish()
        {
            this._controller.Connect("", string.Format(Device, "r1"));
            try
            {
                CaoManagedProvVariableBase variable = this._controller.AddVariable("*", "");
                // Over MQTT a non-string write is not rejected up front but fails during
                // publishing, wrapped in an AggregateException.
                AggregateException error = Assert.Throws<AggregateException>(() => variable.Value = 5);
                Assert.Equal(WatsonIoTErrorDefine.E_EXCEPTION_FAILED_PUBLISH_MQTT, error.InnerException.Message);
            }
            finally
            {
                this._controller.Disconnect();
            }
        }

        [Fact]
        public void EventDisableSubscribesToNothing()
        {
            int from = this._broker.Log.Count;
            this._controller.Connect("", string.Format(Device, "r3") + ",@EventDisable=True");
            try
            {
                // @EventDisable=True still connects the client but subscribes to nothing: the
                // command is not delivered and no SUBSCRIBE is logged.
                Assert.Single(this._broker.Log.WaitFor("as d:org1:robot:r3", from));
                this._broker.Publish("iot-2/cmd/reboot/fmt/json", "{}");
                Assert.Null(this.NextMessage(1000));
                Assert.Empty(this._broker.Log.WaitFor("Received SUBSCRIBE from d:org1:robot:r3", from, 1, 0));
            }
            finally
            {
                this._controller.Disconnect();
            }
        }
        #endregion
    }
}

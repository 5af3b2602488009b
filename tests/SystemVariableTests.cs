/*
 * Checks the controller's one system variable, @SECURITY_PROTOCOLTYPE, which reads back
 * ServicePointManager.SecurityProtocol as text, and that other variable access throws
 * NotImplementedException.
 */
using System;
using System.Net;
using CaoProvIBMWatsonIoTPlatform;
using ORiN2.ManagedCaoProvBase;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The controller's system variable @SECURITY_PROTOCOLTYPE.
    /// </summary>
    public class SystemVariableTests
    {
        /// <summary>
        /// Never connected: the system variable works without Connect.
        /// </summary>
        private CaoManagedProvController _controller = new CaoManagedProvController();

        [Fact]
        public void SecurityProtocolTypeIsListedAndRead()
        {
            // Only the system variable is listed.
            Assert.Equal(new[] { "@SECURITY_PROTOCOLTYPE" }, (string[])this._controller.get_VariableNames(""));

            string expected = ServicePointManager.SecurityProtocol.ToString();
            Assert.Equal(expected, this._controller.AddVariable("@SECURITY_PROTOCOLTYPE", "").Value);
            // The name is matched without regard to case.
            Assert.Equal(expected, this._controller.AddVariable("@security_ProtocolType", "").Value);
        }

        [Fact]
        public void OtherVariableAccessIsNotImplemented()
        {
            // Unknown @ names fail at AddVariable, the system variable cannot be written, and a
            // user variable cannot be read, though writing it sends data once connected.
            Assert.Throws<NotImplementedException>(() => this._controller.AddVariable("@NOPE", ""));

            CaoManagedProvVariableBase system = this._controller.AddVariable("@SECURITY_PROTOCOLTYPE", "");
            Assert.Throws<NotImplementedException>(() => system.Value = "Tls12");

            CaoManagedProvVariableBase user = this._controller.AddVariable("*", "");
            Assert.Throws<NotImplementedException>(() => user.Value);
        }
    }
}

// Stand-in for the Watson IoT Platform device client library (IBMWIoTP), which no registry serves.
// A small MQTT 3.1.1 client over TcpClient with only the members that src/ calls. Its broker is
// {orgId}.messaging.internetofthings.ibmcloud.com:8883 over TLS, unless the setting WIOTP_BROKER
// ("host:port") in the environment points it at another broker, spoken to in plain TCP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace IBMWIoTP
{
    /// <summary>
    /// Handles one command received from the platform.
    /// </summary>
    public delegate void CommandHandler(string cmdName, string format, string data);

    /// <summary>
    /// A device's connection to the platform: it publishes events and receives commands.
    /// </summary>
    public class DeviceClient
    {
        private const int AckTimeoutMilliseconds = 10000;

        private string _orgId;
        private string _clientId;
        private string _authMethod;
        private string _authToken;
        private TcpClient _tcpClient;
        private Stream _stream;
        private bool _connected;
        private int _packetId;

        /// <summary>
        /// Acknowledgements received and not yet taken: packet type in the high word, packet id in the low.
        /// </summary>
        private HashSet<int> _acks = new HashSet<int>();

        /// <summary>
        /// Raised on the reader thread for each command that arrives.
        /// </summary>
        public event CommandHandler commandCallback;

        public DeviceClient(string orgId, string deviceType, string deviceId, string authMethod, string authToken)
        {
            this._orgId = orgId;
            this._clientId = "d:" + orgId + ":" + deviceType + ":" + deviceId;
            this._authMethod = authMethod;
            this._authToken = authToken;
        }

        /// <summary>
        /// Opens the connection: CONNECT with a clean session and no keep-alive, then CONNACK.
        /// </summary>
        public void connect()
        {
            string broker = Environment.GetEnvironmentVariable("WIOTP_BROKER");
            string host = this._orgId + ".messaging.internetofthings.ibmcloud.com";
            int port = 8883;
            if (!string.IsNullOrEmpty(broker))
            {
                int colon = broker.LastIndexOf(':');
                host = broker.Substring(0, colon);
                port = int.Parse(broker.Substring(colon + 1));
            }
            this._tcpClient = new TcpClient(host, port);
            this._stream = this._tcpClient.GetStream();
            if (string.IsNullOrEmpty(broker))
            {
                SslStream ssl = new SslStream(this._stream);
                ssl.AuthenticateAsClient(host);
                this._stream = ssl;
            }

            MemoryStream body = new MemoryStream();
            WriteString(body, "MQTT");
            // level 4 (3.1.1); flags: user name, password, clean session; keep-alive 0
            body.Write(new byte[] { 4, 0xC2, 0, 0 }, 0, 4);
            WriteString(body, this._clientId);
            WriteString(body, this._authMethod);
            WriteString(body, this._authToken);
            this.Send(0x10, body);

            int type;
            byte[] connack = this.ReadPacket(out type);
            if (type != 0x20 || connack[1] != 0)
            {
                this._tcpClient.Close();
                throw new IOException("The broker refused the connection: return code " + connack[1]);
            }
            this._connected = true;
            Thread reader = new Thread(this.ReadLoop);
            reader.IsBackground = true;
            reader.Start();
        }

        /// <summary>
        /// Publishes to iot-2/evt/{event}/fmt/{format}; false when the acknowledgement of QoS 1 or 2 does not come.
        /// </summary>
        public bool publishEvent(string evt, string format, string data, int qos)
        {
            MemoryStream body = new MemoryStream();
            WriteString(body, "iot-2/evt/" + evt + "/fmt/" + format);
            int id = 0;
            if (qos > 0)
            {
                id = this.NextPacketId();
                WriteUInt16(body, id);
            }
            byte[] payload = Encoding.UTF8.GetBytes(data);
            body.Write(payload, 0, payload.Length);
            this.Send(0x30 | (qos << 1), body);

            if (qos == 1)
            {
                return this.WaitAck(0x40, id);
            }
            if (qos == 2)
            {
                if (!this.WaitAck(0x50, id))
                {
                    return false;
                }
                this.SendAck(0x62, id);
                return this.WaitAck(0x70, id);
            }
            return true;
        }

        /// <summary>
        /// Subscribes to iot-2/cmd/{command}/fmt/{format}; either may be the wildcard "+".
        /// </summary>
        public void subscribeCommand(string command, string format, int qos)
        {
            MemoryStream body = new MemoryStream();
            int id = this.NextPacketId();
            WriteUInt16(body, id);
            WriteString(body, "iot-2/cmd/" + command + "/fmt/" + format);
            body.WriteByte((byte)qos);
            this.Send(0x82, body);
            if (!this.WaitAck(0x90, id))
            {
                throw new IOException("The broker did not acknowledge the subscription.");
            }
        }

        public void disconnect()
        {
            this.Send(0xE0, new MemoryStream());
            this._tcpClient.Close();
        }

        private void ReadLoop()
        {
            try
            {
                while (true)
                {
                    int type;
                    byte[] body = this.ReadPacket(out type);
                    int id = (body.Length >= 2) ? ReadUInt16(body, 0) : 0;
                    switch (type & 0xF0)
                    {
                        case 0x30:
                            this.ReceivePublish(type, body);
                            break;
                        case 0x60:
                            // PUBREL of a QoS 2 command: PUBCOMP ends it.
                            this.SendAck(0x70, id);
                            break;
                        default:
                            lock (this._acks)
                            {
                                this._acks.Add(((type & 0xF0) << 16) | id);
                                Monitor.PulseAll(this._acks);
                            }
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // the connection is closed
            }
            lock (this._acks)
            {
                this._connected = false;
                Monitor.PulseAll(this._acks);
            }
        }

        private void ReceivePublish(int type, byte[] body)
        {
            int qos = (type >> 1) & 3;
            int length = ReadUInt16(body, 0);
            string[] levels = Encoding.UTF8.GetString(body, 2, length).Split('/');
            int offset = 2 + length;
            if (qos > 0)
            {
                // PUBACK for QoS 1, PUBREC for QoS 2
                this.SendAck((qos == 1) ? 0x40 : 0x50, ReadUInt16(body, offset));
                offset += 2;
            }
            string data = Encoding.UTF8.GetString(body, offset, body.Length - offset);
            CommandHandler handler = this.commandCallback;
            if (handler != null && levels.Length == 5 && levels[0] == "iot-2" && levels[1] == "cmd" && levels[3] == "fmt")
            {
                handler(levels[2], levels[4], data);
            }
        }

        private bool WaitAck(int type, int id)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(AckTimeoutMilliseconds);
            lock (this._acks)
            {
                while (!this._acks.Remove((type << 16) | id))
                {
                    TimeSpan left = end - DateTime.UtcNow;
                    if (!this._connected || left <= TimeSpan.Zero)
                    {
                        return false;
                    }
                    Monitor.Wait(this._acks, left);
                }
            }
            return true;
        }

        private int NextPacketId()
        {
            return Interlocked.Increment(ref this._packetId) % 65535 + 1;
        }

        private void SendAck(int header, int id)
        {
            MemoryStream body = new MemoryStream();
            WriteUInt16(body, id);
            this.Send(header, body);
        }

        private void Send(int header, MemoryStream body)
        {
            MemoryStream packet = new MemoryStream();
            packet.WriteByte((byte)header);
            long length = body.Length;
            do
            {
                byte digit = (byte)(length % 128);
                length /= 128;
                packet.WriteByte((length > 0) ? (byte)(digit | 0x80) : digit);
            } while (length > 0);
            body.WriteTo(packet);
            lock (this._stream)
            {
                packet.WriteTo(this._stream);
                this._stream.Flush();
            }
        }

        private byte[] ReadPacket(out int type)
        {
            type = this.ReadByte();
            int length = 0;
            int digit;
            int multiplier = 1;
            do
            {
                digit = this.ReadByte();
                length += (digit & 0x7F) * multiplier;
                multiplier *= 128;
            } while ((digit & 0x80) != 0);

            byte[] body = new byte[length];
            int read = 0;
            while (read < length)
            {
                int count = this._stream.Read(body, read, length - read);
                if (count <= 0)
                {
                    throw new EndOfStreamException();
                }
                read += count;
            }
            return body;
        }

        private int ReadByte()
        {
            int value = this._stream.ReadByte();
            if (value < 0)
            {
                throw new EndOfStreamException();
            }
            return value;
        }

        private static void WriteString(MemoryStream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            WriteUInt16(stream, bytes.Length);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// MQTT's two-byte integer, most significant byte first: packet ids and string lengths.
        /// </summary>
        private static void WriteUInt16(MemoryStream stream, int value)
        {
            stream.WriteByte((byte)(value >> 8));
            stream.WriteByte((byte)value);
        }

        private static int ReadUInt16(byte[] bytes, int offset)
        {
            return (bytes[offset] << 8) | bytes[offset + 1];
        }
    }
}

/*
 * Holds the provider's shared constants: protocol and QoS codes, the "all" defaults, option key
 * names, URL fragments, content-type and format names, and range limits. It also holds the
 * MessageType enum and the ST_CONNECT_PARAM struct, which carries one connection's settings.
 * Protocol codes, QoS levels and most defaults are strings and are compared as text, while the
 * range limits are ints.
 */
namespace CaoProvIBMWatsonIoTPlatform
{
    /// <summary>
    /// Provider共有情報
    /// ここのVariable情報を編集しControllerProviderInfoAsRgsファイルのバージョン情報は上げる
    /// </summary>
    public static class WatsonIoTDefine
    {
        /// <summary>
        /// Same text as the name compared in GetSystemVariableValue, which uses its own literal
        /// rather than this constant.
        /// </summary>
        public const string SECURITY_PROTOCOLTYPE = "@SECURITY_PROTOCOLTYPE";

        //接続情報
        public static readonly string PROTOCOL_MQTT = "1";
        /// <summary>
        /// Protocol codes run from "1" to "3" as text, matching PROTOCOL_MINVALUE to
        /// PROTOCOL_MAXVALUE once parsed; only "1" selects MQTT in the variable code.
        /// </summary>
        public static readonly string PROTOCOL_HTTPS = "2";
        public static readonly string PROTOCOL_HTTP = "3";
        /// <summary>
        /// QoS levels run from "0" to "2", the same range as QOS_MINVALUE to QOS_MAXVALUE.
        /// </summary>
        public static readonly string QOS_LEVEL_0 = "0";
        public static readonly string QOS_LEVEL_1 = "1";
        public static readonly string QOS_LEVEL_2 = "2";
        /// <summary>
        /// "all" in the DeviceType, DeviceId, Event and Format defaults is the marker
        /// FinalInitialize tests. A connection left at "all" lets a variable's own option take over
        /// that field, and "all" in DeviceType or DeviceId also makes it rebuild the client.
        /// </summary>
        public static readonly string DEFAULT_PARAM_DEVICETYPE = "all";
        public static readonly string DEFAULT_PARAM_DEVICEID = "all";
        public static readonly string DEFAULT_PARAM_EVENT = "all";
        public static readonly string DEFAULT_PARAM_PROTOCOL = PROTOCOL_MQTT;
        public static readonly string DEFAULT_PARAM_QOS = QOS_LEVEL_0;
        public static readonly string DEFAULT_PARAM_FORMAT = "all";
        public static readonly string DEFAULT_PARAM_PORT_MQTT_HTTPS = "8883";
        public static readonly string DEFAULT_PARAM_PORT_HTTP = "1883";
        public static readonly string DEFAULT_PARAM_EVENTDISABLE = "False";
        /// <summary>
        /// Both defaults sit inside their limits below: "0" within 0 to 3600 for the wait, and "10"
        /// within 1 to 3600 for polling.
        /// </summary>
        public static readonly string DEFAULT_PARAM_WAITTIMESECS = "0";
        public static readonly string DEFAULT_PARAM_EVENTPOLLING = "10";
        public static readonly string DEFAULT_RECEIVE_COMMAND = "+";
        public static readonly string DEFAULT_RECEIVE_FORMAT = "json";
 
        //connectオプションの設定項目名
        public static readonly string OPTION_ORGID = "OrgId";
        /// <summary>
        /// These are the key names looked up in option strings; a variable reads only DeviceType,
        /// DeviceId, Format and Event. The "@" in the EventDisable key is part of the key itself.
        /// </summary>
        public static readonly string OPTION_DEVICETYPE = "DeviceType";
        public static readonly string OPTION_DEVICEID = "DeviceId";
        public static readonly string OPTION_AUTHENTICATION = "Authentication";
        public static readonly string OPTION_PROTOCOL = "Protocol";
        public static readonly string OPTION_FORMAT = "Format";
        public static readonly string OPTION_EVENT = "Event";
        public static readonly string OPTION_QOS = "QoS";
        public static readonly string OPTION_PORT = "Port";
        public static readonly string OPTION_EVENTDISABLE = "@EventDisable";
        public static readonly string OPTION_WAITTIMESECS = "WaitTimeSecs";
        public static readonly string OPTION_EVENTPOLLING = "EventPolling";
        public static readonly string OPTION_APIKEY = "ApiKey";
        public static readonly string OPTION_APIAUTHENTICATION = "ApiAuthentication";
        public static readonly string OPTION_RECEIVECOMMANDID = "ReceiveCommand";
        public static readonly string OPTION_RECEIVEFORMAT = "ReceiveFormat";

        public static readonly string SEND_MESSAGE_USERNAME = "use-token-auth";
        /// <summary>
        /// Wildcard user-variable name: GetUserVariableInfo falls back to the (parent kind, "*")
        /// entry when a name has no entry of its own.
        /// </summary>
        public static readonly string PUT_CONTROL = "*";

        public static readonly string POST_URL_PROTOCOL_HTTPS = "https://";
        public static readonly string POST_URL_PROTOCOL_HTTP = "http://";
        /// <summary>
        /// The fragments carry their own separators: a leading "." and trailing ":" on the host
        /// suffixes, and a leading "/" on the paths. They are shaped to be joined by plain
        /// concatenation.
        /// </summary>
        public static readonly string POST_URL_HOSTNAME = ".messaging.internetofthings.ibmcloud.com:";
        public static readonly string POST_URL_DEVICETYPE = "/api/v0002/device/types/";
        public static readonly string POST_URL_DEVICE = "/devices/";
        public static readonly string POST_URL_EVENT = "/events";
        public static readonly string POST_URL_COMMAND = "/commands";
        public static readonly string POST_URL_REQUEST = "/request";

        public static readonly string GET_URL_HOSTNAME = ".internetofthings.ibmcloud.com:";

        public static readonly string HTTP_DATA_TEXT = "text/plain";
        public static readonly string HTTP_DATA_JSON = "application/json";
        public static readonly string HTTP_DATA_XML = "application/xml";
        public static readonly string HTTP_DATA_CSV = "text/csv";
        public static readonly string HTTP_DATA_BIN = "application/octet-stream";

        /// <summary>
        /// The HTTP content types and the MQTT format names list the same five kinds in the same
        /// order: text, json, xml, csv, binary.
        /// </summary>
        public static readonly string MQTT_DATA_TEXT = "text";
        public static readonly string MQTT_DATA_JSON = "json";
        public static readonly string MQTT_DATA_XML = "xml";
        public static readonly string MQTT_DATA_CSV = "csv";
        public static readonly string MQTT_DATA_BIN = "bin";

        /// <summary>
        /// The OK status is the string "200" but the error value is the int 0, so each must be
        /// compared with a value of its own type.
        /// </summary>
        public static readonly string HTTP_STATUS_OK = "200";
        public static readonly int HTTP_STATUS_ERROR = 0;

        //接続情報の最大値、最小値定義
        public static readonly int QOS_MAXVALUE = 2;
        public static readonly int QOS_MINVALUE = 0;
        public static readonly int POLLING_MAXVALUE = 3600;
        public static readonly int POLLING_MINVALUE = 1;
        public static readonly int WAITTIME_MAXVALUE = 3600;
        public static readonly int WAITTIME_MINVALUE = 0;
        public static readonly int PROTOCOL_MAXVALUE = 3;
        public static readonly int PROTOCOL_MINVALUE = 1;

        /// <summary>
        /// Explicit values put Other_Type (4) between Csv_Type and Binary_Type, so these numbers do
        /// not follow the order of the type lists above.
        /// </summary>
        public enum MessageType
        {
            Json_Type=0,
            Text_Type=1,
            Xml_Type=2,
            Csv_Type=3,
            Other_Type=4,
            Binary_Type=5
        };
        /// <summary>
        /// All fields are strings, so numeric settings such as Qos, Port and EventPolling need
        /// parsing. As a struct it is copied on assignment, which PutUserVariableValue relies on to
        /// snapshot a client's settings before changing them.
        /// </summary>
        public struct ST_CONNECT_PARAM
        {
            public string OrgId;            //オーガニゼーションID
            public string DeviceType;       //デバイス型
            public string DeviceId;         //デバイスID
            public string Authentication;   //認証トークン
            public string Protocol;         //接続プロトコル
            public string Format;           //データ形式
            public string Event;            //イベント名
            public string Qos;              //QOSレベル
            public string Port;             //ポート番号
            public string EventDisable;     //GetValueイベント処理の有効化
            public string WaitTimeSecs;     //Credentialsファイル保存時のウェイト時間
            public string EventPolling;     //イベント監視周期
            public string ReceiveCommand;   //受信したいコマンドID
            public string ReceiveFormat;    //受信したいコマンドのフォーマット
        };
  }
}

/*
 * Connects a device to the Watson IoT Platform over MQTT through the IBMWIoTP DeviceClient,
 * publishes events and routes received commands. CreateMqttClient stores the parameters and, when
 * device id and type are not their defaults, connects first and then subscribes; the order matters
 * because SetReceiveSetting and ReceiveStart use the connected _deviceClient. Incoming commands
 * reach WatsonIoTReceiveMessageCtrl.MqttReceiveMessage through the client's commandCallback event.
 * SetVaribleOption changes event and format for later publishes, but a new device id or type
 * applies only if CreateClient runs again.
 */
namespace CaoProvIBMWatsonIoTPlatform
{
    using System;
    using System.Threading.Tasks;
    using IBMWIoTP;

    /// <summary>
    /// MQTT通信制御クラス
    /// </summary>
    public class WatsonIoTMqttClientCtrl
    {
        /// <summary>
        /// メインスレッド制御変数
        /// </summary>
        private CaoManagedProvController _mainThreadController;

        /// <summary>
        /// MQTT通信用クライアント宣言
        /// </summary>
        private DeviceClient _deviceClient;

        /// <summary>
        /// Created in ReceiveStart; its MqttReceiveMessage handles each command the client
        /// delivers.
        /// </summary>
        private WatsonIoTReceiveMessageCtrl _messageCtrl;

        /// <summary>
        /// 拡張機能パラメータ
        /// </summary>
        public WatsonIoTDefine.ST_CONNECT_PARAM ConnectParam { get; set; }

        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// MQTT通信コントロールコンストラクタ
        /// </summary>
        public WatsonIoTMqttClientCtrl(CaoManagedProvController MainThreadController)
        {
            this._mainThreadController = MainThreadController;
            // Parameters start at default values and nothing is connected until CreateMqttClient
            // runs.
            this.ConnectParam = default(WatsonIoTDefine.ST_CONNECT_PARAM);
        }   /// ----WatsonIoTMqttClientCtrlコンストラクタ終了---------------------------------------------

        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// 変数オプション指定されたパラメータをセットで設定する
        /// </summary>
        public void SetVaribleOption(string strDeviceId, string strDeviceType, string strFormat, string strEvent)
        {
            WatsonIoTErrorDefine.WriteLine("SetVaribleOption START");

            //プロトコルAPI_KEY上書き情報設定
            WatsonIoTDefine.ST_CONNECT_PARAM param = this.ConnectParam;

            // Null, empty or whitespace-only arguments keep the current value; each accepted
            // change is written back to ConnectParam through a local copy.
            if (!string.IsNullOrWhiteSpace(strFormat))
            {
                param.Format = strFormat;
                this.ConnectParam = param;
                WatsonIoTErrorDefine.WriteLine("SetVaribleOption Format = " + this.ConnectParam.Format);
            }
            if (!string.IsNullOrWhiteSpace(strDeviceId))
            {
                param.DeviceId = strDeviceId;
                this.ConnectParam = param;
                WatsonIoTErrorDefine.WriteLine("SetVaribleOption DeviceId = " + this.ConnectParam.DeviceId);
            }
            if (!string.IsNullOrWhiteSpace(strDeviceType))
            {
                param.DeviceType = strDeviceType;
                this.ConnectParam = param;
                WatsonIoTErrorDefine.WriteLine("SetVaribleOption DeviceType = " + this.ConnectParam.DeviceType);
            }
            if (!string.IsNullOrWhiteSpace(strEvent))
            {
                param.Event = strEvent;
                this.ConnectParam = param;
                WatsonIoTErrorDefine.WriteLine("SetVaribleOption Event = " + this.ConnectParam.Event);
            }

            WatsonIoTErrorDefine.WriteLine("SetVaribleOption END");
        }   /// ----SetVaribleOption終了---------------------------------------------

        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// MQTTベースのメッセージ受信通信開始
        /// </summary>
        public void SetReceiveSetting()
        {
            // A case-insensitive "True" skips subscribing, so no command handler is attached.
            if ((String.Compare(this.ConnectParam.EventDisable, "True", true) == 0))
            {
                return;
            }

            // The Qos text is parsed as int and cast to byte, for example "1" gives 1; a null or
            // non-numeric Qos throws here, before this method's try.
            byte byQos = ((byte)int.Parse(this.ConnectParam.Qos));
            WatsonIoTErrorDefine.WriteLine("SetReceiveSetting START ReceiveParam = cmd:[" + this.ConnectParam.ReceiveCommand + "] ,  Format:[" + this.ConnectParam.ReceiveFormat + "], Qos:[" + byQos.ToString() + "]");

            try
            {
                //MQTT受信
                this._deviceClient.subscribeCommand(this.ConnectParam.ReceiveCommand,
                                                   this.ConnectParam.ReceiveFormat, byQos);

                //受信開始
                this.ReceiveStart();
            }
            catch (Exception)
            {
                throw new System.Exception(WatsonIoTErrorDefine.E_ARGUMENTEXCEPTION_OPTION);
            }

            WatsonIoTErrorDefine.WriteLine("SetReceiveSetting END");
        }   /// ----SetReceiveSetting終了---------------------------------------------

        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// MQTTベースのメッセージ通信クライントを作成
        /// </summary>
        public void CreateMqttClient(WatsonIoTDefine.ST_CONNECT_PARAM Param)
        {
            WatsonIoTErrorDefine.WriteLine("ConnectMqttClient START");

            this.ConnectParam = Param;

            try
            {

                // Same defaults check as the HTTP path; if either value matches its default,
                // nothing connects and no error is raised.
                if ((this.ConnectParam.DeviceId != WatsonIoTDefine.DEFAULT_PARAM_DEVICEID) 
                    && (this.ConnectParam.DeviceType != WatsonIoTDefine.DEFAULT_PARAM_DEVICETYPE))
                {
                    //MQTTクライアント作成
                    this.CreateClient();

                    //受信情報を設定
                    this.SetReceiveSetting();
                }
            }
            catch (Exception)
            {
                // Every failure, including the E_EXCEPTION_FAILED_CONNECT_MQTT one from
                // CreateClient, is replaced with E_ARGUMENTEXCEPTION_OPTION, so callers see only
                // that message.
                throw new System.Exception(WatsonIoTErrorDefine.E_ARGUMENTEXCEPTION_OPTION);
            }

            WatsonIoTErrorDefine.WriteLine("ConnectMqttClient END");
        }   /// ----CreateMqttClient終了---------------------------------------------

        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// MQTTベースのメッセージ通信クライントを作成
        /// </summary>
        public void CreateClient()
        {
            try
            {
                WatsonIoTErrorDefine.WriteLine("CreateConnectClient START");
                // The client is built from org id, device type, device id, a fixed user name and
                // the Authentication value, and is connected at once.
                this._deviceClient = new DeviceClient(this.ConnectParam.OrgId, this.ConnectParam.DeviceType, this.ConnectParam.DeviceId, WatsonIoTDefine.SEND_MESSAGE_USERNAME, this.ConnectParam.Authentication);
                this._deviceClient.connect();
                WatsonIoTErrorDefine.WriteLine("CreateConnectClient END");
            }
            catch (System.ArgumentException)
            {
                // Only ArgumentException is translated; other connection errors pass up unchanged.
                throw new System.ArgumentException(WatsonIoTErrorDefine.E_EXCEPTION_FAILED_CONNECT_MQTT);
            }
        }   /// ----CreateClient終了---------------------------------------------

        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// MQTTのメッセージ通信
        /// </summary>
        public async Task SendMessageSync(object Data)
        {
            WatsonIoTErrorDefine.WriteLine("Publish START");

            try
            {
                bool bResult = true;
                string strValue = string.Empty;

                //送信データDevice_ID確認
                if (Data is string)
                {
                    strValue = Data as string;
                }
                else
                {
                    throw new System.ArgumentException();
                }

                WatsonIoTErrorDefine.WriteLine("PublishMessage = " + strValue);
                byte byQos = ((byte)int.Parse(this.ConnectParam.Qos));

                // The blocking publishEvent runs on a thread-pool thread with the current Event,
                // Format and Qos; a false result means the publish failed.
                await Task.Run(() => bResult = this._deviceClient.publishEvent(this.ConnectParam.Event, this.ConnectParam.Format, strValue, byQos));

                if (!bResult)
                {
                    throw new System.Exception(WatsonIoTErrorDefine.E_EXCEPTION_FAILED_PUBLISH_MQTT);
                }

                WatsonIoTErrorDefine.WriteLine("Publish END");
            }
            catch (System.Exception)
            {
                // Any failure, including a non-string argument or an unparsable Qos, becomes
                // E_EXCEPTION_FAILED_PUBLISH_MQTT and the original exception is discarded.
                throw new System.Exception(WatsonIoTErrorDefine.E_EXCEPTION_FAILED_PUBLISH_MQTT);
            }
        }   /// ----SendMessageSync終了---------------------------------------------

        /// -------------------------------------------------------------------------------------------
        private void ReceiveStart()
        {
            WatsonIoTErrorDefine.WriteLine("ReceiveStart");
            // Each call creates a new receiver and adds its handler to commandCallback with +=.
            this._messageCtrl = new WatsonIoTReceiveMessageCtrl(this._mainThreadController);
            this._deviceClient.commandCallback += this._messageCtrl.MqttReceiveMessage;

        }   /// ----ReceiveStart終了---------------------------------------------

        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// 切断
        /// </summary>
        public void Disconnect()
        {
            WatsonIoTErrorDefine.WriteLine("Disconnect");

            // Does nothing when no client has been created.
            if (null != this._deviceClient)
            {
                this._deviceClient.disconnect();
            }
        }   /// ----Disconnect終了---------------------------------------------
    }
}

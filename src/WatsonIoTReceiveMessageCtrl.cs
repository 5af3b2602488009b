/*
 * Receives commands and hands each one to the main controller's ReceiveDeviceClient, with a
 * message type derived from the format name. For HTTP, SetHttpParameter must run first to build
 * the client and a POST request with a JSON waitTimeSecs body; HttpReceiveStart then runs
 * HttpCheckReceiveMessageAsync on a pool task that repeats the request every polling interval
 * while the controller's FlagOnEvent stays true and no cancellation is requested. HttpReceiveStop
 * cancels through CancelTokenSrc, which the continuation set in HttpReceiveStart disposes and
 * clears when the loop ends. For MQTT, MqttReceiveMessage is attached as the client's command
 * callback and forwards each command as it arrives.
 */
namespace CaoProvIBMWatsonIoTPlatform
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using RestSharp;

    internal class WatsonIoTReceiveMessageCtrl
    {
        /// <summary>
        /// メインスレッド制御
        /// </summary>
        private CaoManagedProvController _mainThreadController;

        /// <summary>
        /// Interval in seconds, kept as text and parsed on every pass; a non-numeric value ends the
        /// loop through the catches after the first request.
        /// </summary>
        private string _pollingTimeSec;

        /// <summary>
        /// Passed with every HTTP message as its command name.
        /// </summary>
        private string _httpCmdName;

        /// <summary>
        /// Fixed at setup, so every HTTP message gets the same message type whatever its content.
        /// </summary>
        private string _formatName;

        /// <summary>
        /// The client and request are built once in SetHttpParameter and reused on every poll.
        /// </summary>
        private RestClient _client;

        private RestSharp.RestRequest _request;

        /// <summary>
        /// Created by HttpReceiveStart and disposed and set to null by its continuation; null means
        /// no loop is running.
        /// </summary>
        public CancellationTokenSource CancelTokenSrc { get; set; }

        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// 受信コントロールコンストラクタ
        /// </summary>
        public WatsonIoTReceiveMessageCtrl(CaoManagedProvController MainThreadController)
        {
            //メインスレッド制御移譲
            this._mainThreadController = MainThreadController;

            this._pollingTimeSec = string.Empty;
            this._httpCmdName = string.Empty;
            this._formatName = string.Empty;
            this.CancelTokenSrc = null;
        }   /// ----WatsonIoTReceiveMessageCtrlコンストラクタ終了---------------------------------------------

        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// Httpの各種パラメータをセットする
        /// </summary>
        public void SetHttpParameter(string strUrl, string strWait, string strPolling, string strAuthen, string strCmdName, string strFormat)
        {
            WatsonIoTErrorDefine.WriteLine("SetReceiveParameter START SENDURL = " + strUrl);

            //コマンド設定
            this._httpCmdName = strCmdName;

            //ループ時間設定
            this._pollingTimeSec = strPolling;

            //フォーマットタイプ設定
            this._formatName = strFormat;

            //送付データ作成
            string strJasonData = "{\"waitTimeSecs\" :" + strWait + "}";

            Object obj = RestSharp.SimpleJson.DeserializeObject(strJasonData);

            WatsonIoTErrorDefine.WriteLine("SetReceiveParameter SEND DATA = " + obj);

            //httpコネクション作成
            this._client = new RestSharp.RestClient(strUrl);
            this._client.Authenticator = new RestSharp.Authenticators.HttpBasicAuthenticator(WatsonIoTDefine.SEND_MESSAGE_USERNAME, strAuthen);

            // POST_URL_REQUEST is relative to strUrl, and the parsed waitTimeSecs object is sent
            // as a JSON body on each poll.
            RestSharp.RestRequest request = new RestSharp.RestRequest(WatsonIoTDefine.POST_URL_REQUEST, Method.POST);
            request.AddParameter(WatsonIoTDefine.HTTP_DATA_JSON, obj, RestSharp.ParameterType.RequestBody);
            this._request = request;

            WatsonIoTErrorDefine.WriteLine("SetReceiveParameter END");
        }   /// ----SetHttpParameter終了---------------------------------------------

        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// HTTP受信「開始」
        /// </summary>
        public void HttpReceiveStart()
        {
            // An existing source is reused; a new one is created only after the previous loop's
            // continuation has cleared it.
            if (null == this.CancelTokenSrc)
            {
                this.CancelTokenSrc = new System.Threading.CancellationTokenSource();
            }
            WatsonIoTErrorDefine.WriteLine("HttpReceiveStart ");

            // Task.Run unwraps the async loop, so the continuation runs only when the loop has
            // finished, for any reason, and it always disposes and clears the source even though
            // the log says cancel.
            Task.Run(() => this.HttpCheckReceiveMessageAsync(), this.CancelTokenSrc.Token).ContinueWith(t =>
            {
                WatsonIoTErrorDefine.WriteLine("HttpCheckReceiveMessageAsync Cancel");
                this.CancelTokenSrc.Dispose();
                this.CancelTokenSrc = null;
                return;
            });
        }   /// -------------------------------------------------------------------------------------------

        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// HTTP受信「終了」
        /// </summary>
        public void HttpReceiveStop()
        {
            // Does nothing when no loop is running or its cleanup has already cleared the source.
            if(null != this.CancelTokenSrc)
            {
                WatsonIoTErrorDefine.WriteLine("HttpReceiveStop");
                //ループ停止
                this.CancelTokenSrc.Cancel();
            }
        }   /// ----HttpReceiveStop終了---------------------------------------------

        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// Httpに対して定期的にメッセージをチェック
        /// </summary>
        public async Task HttpCheckReceiveMessageAsync()
        {
            string dStrData;
            try
            {
                // FlagOnEvent is read before each pass; once it is false the loop ends normally
                // and nothing is reported.
                WatsonIoTErrorDefine.WriteLine("HttpCheckReceiveMessageAsync START Flag = " + this._mainThreadController.FlagOnEvent.ToString());

                //メインが停止するまでは継続
                while (this._mainThreadController.FlagOnEvent)
                {
                    WatsonIoTErrorDefine.WriteLine("HttpCheckReceiveMessageAsync START");

                    //送付要求
                    if (this.CancelTokenSrc.Token.IsCancellationRequested)
                    {
                        break;
                    }
                    else
                    {
                        WatsonIoTErrorDefine.WriteLine("TLS Version = " + System.Net.ServicePointManager.SecurityProtocol.ToString());
                        // Execute blocks this pool thread until the server answers.
                        IRestResponse iResponse = this._client.Execute(this._request);
                        //リクエスト結果 レスポンス
                        if (iResponse.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            // A 200 response with an empty or whitespace-only body forwards
                            // nothing, and the loop goes on to the next poll.
                            if (!string.IsNullOrWhiteSpace(iResponse.Content))
                            {
                                //OnEvent処理
                                System.DateTime iDate = DateTime.Now;
                                dStrData = iResponse.Content;
                                // The message type comes from the format name set at setup, not
                                // from the response content.
                                int intType = this.ChangeFormatToMessageType(WatsonIoTDefine.PROTOCOL_HTTPS, this._formatName);

                                this._mainThreadController.ReceiveDeviceClient(intType,
                                                                                     dStrData,
                                                                                     iDate,
                                                                                     this._httpCmdName);

                                WatsonIoTErrorDefine.WriteLine("HttpReceive POST_Request  ResponseData　MessageType = " + intType.ToString() + ": ReceiveData = " + dStrData + ": CmdName" + this._httpCmdName);
                            }
                        }
                        else if ((int)iResponse.StatusCode == WatsonIoTDefine.HTTP_STATUS_ERROR)
                        {
                            // The HTTP_STATUS_ERROR status forwards ErrorMessage as a Text_Type
                            // message with no command name, and the loop then continues to the
                            // delay.
                            int status = (int)iResponse.StatusCode;
                            dStrData = iResponse.ErrorMessage;

                            WatsonIoTErrorDefine.WriteLine("HttpCheckReceiveMessageAsync POST_Request status = " + status.ToString());
                            WatsonIoTErrorDefine.WriteLine("HttpCheckReceiveMessageAsync POST_Request ErrorMessage = " + dStrData);

                            //監視終了
                            //エラーメッセージを表示
                            this._mainThreadController.ReceiveDeviceClient((int)WatsonIoTDefine.MessageType.Text_Type,
                                                                                 dStrData,
                                                                                 System.DateTime.Now,
                                                                                 null);
                        }
                        else
                        {
                            // Any other non-OK status is only logged and the polling continues.
                            int status = (int)iResponse.StatusCode;
                            dStrData = iResponse.ErrorMessage;

                            //監視終了
                            WatsonIoTErrorDefine.WriteLine("HttpCheckReceiveMessageAsync POST_Request status = " + status.ToString());
                            WatsonIoTErrorDefine.WriteLine("HttpCheckReceiveMessageAsync POST_Request ErrorMessage = " + dStrData);
                        }
                        WatsonIoTErrorDefine.WriteLine(" HttpCheckReceiveMessageAsync END");
                    }

                    // For example, "5" waits 5000 ms; a cancel during the wait throws
                    // TaskCanceledException, which is handled below.
                    await Task.Delay(int.Parse(this._pollingTimeSec) * 1000, this.CancelTokenSrc.Token);
                }
            }
            catch (System.ObjectDisposedException e)
            {
                //CancelTokenSourceは破棄済みです。CancellationTokenSource クラスのメソッドと Registerプロパティ以外
                //の ObjectDisposedException プロパティには、アクセスできません。
                WatsonIoTErrorDefine.WriteLine("RecieveLoop", e);
                // Each catch ends the loop and reports a Text_Type message with a null command
                // name; this one covers use of the source after it has been disposed.
                dStrData = "Reception process is aborted:" + e.Message;
                //メインコントローラーのエラーハンドリング
                this._mainThreadController.ReceiveDeviceClient((int)WatsonIoTDefine.MessageType.Text_Type,
                                                                     dStrData,
                                                                     System.DateTime.Now,
                                                                     null);
            }
            catch (System.ArgumentException e)
            {
                WatsonIoTErrorDefine.WriteLine("RecieveLoop", e);
                // This catch also covers ArgumentNullException, which int.Parse throws on a null
                // polling interval.
                dStrData = "Reception process is aborted:" + e.Message;
                //メインコントローラーのエラーハンドリング
                this._mainThreadController.ReceiveDeviceClient((int)WatsonIoTDefine.MessageType.Text_Type,
                                                                        dStrData,
                                                                        System.DateTime.Now,
                                                                        null);
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {
                WatsonIoTErrorDefine.WriteLine("RecieveLoop");
                // A cancelled delay reports this fixed text instead of the exception message.
                dStrData = "Reception process is aborted:Receive Message Task END";
                //メインコントローラーのエラーハンドリング
                this._mainThreadController.ReceiveDeviceClient((int)WatsonIoTDefine.MessageType.Text_Type,
                                                                     dStrData,
                                                                     System.DateTime.Now,
                                                                     null);
            }
            catch (System.Exception e)
            {
                WatsonIoTErrorDefine.WriteLine("RecieveLoop", e);
                // Everything else, such as a FormatException from a non-numeric polling interval,
                // is reported with its message.
                dStrData = "Reception process is aborted:" + e.Message;
                //メインコントローラーのエラーハンドリング
                this._mainThreadController.ReceiveDeviceClient((int)WatsonIoTDefine.MessageType.Text_Type,
                                                                     dStrData,
                                                                     System.DateTime.Now,
                                                                     null);
            }
        }   /// -------------------------------------------------------------------------------------------

        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// MQTT時の受信処理
        /// </summary>
        public void MqttReceiveMessage(string strCmdName, string strFormat, string strData)
        {
            //OnEvent処理
            DateTime dtDate = System.DateTime.Now;
            // On the MQTT path the format comes with each command, and the timestamp is taken when
            // the callback arrives.
            int iType = this.ChangeFormatToMessageType(WatsonIoTDefine.PROTOCOL_MQTT, strFormat);

            WatsonIoTErrorDefine.WriteLine("MqttReceiveMessage OnMessage =  MesageType：" + iType.ToString() + "  Data :" + strData + " Command :" + strCmdName);
            this._mainThreadController.ReceiveDeviceClient(iType, strData, dtDate, strCmdName);
        }   /// -------------------------------------------------------------------------------------------

        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// 監視用レスポンス指定文字列をメッセージタイプに変換する
        /// </summary>
        private int ChangeFormatToMessageType(string strProtocol, string strFormatType)
        {
            WatsonIoTErrorDefine.WriteLine("ChangeFormatToMessageType START");

            // Format names are matched case-insensitively. Any unmatched name maps to Other_Type.
            int iType = 0;

            // For example, "JSON" gives Json_Type; iType's starting 0 is overwritten in every
            // branch.
            if (0 == String.Compare(strFormatType, WatsonIoTDefine.MQTT_DATA_JSON, true))
            {
                iType = (int)WatsonIoTDefine.MessageType.Json_Type;
            }
            else if (0 == String.Compare(strFormatType, WatsonIoTDefine.MQTT_DATA_TEXT, true))
            {
                iType = (int)WatsonIoTDefine.MessageType.Text_Type;
            }
            else if (0 == String.Compare(strFormatType, WatsonIoTDefine.MQTT_DATA_XML, true))
            {
                iType = (int)WatsonIoTDefine.MessageType.Xml_Type;
            }
            else if (0 == String.Compare(strFormatType, WatsonIoTDefine.MQTT_DATA_CSV, true))
            {
                iType = (int)WatsonIoTDefine.MessageType.Csv_Type;
            }
            else
            {
                iType = (int)WatsonIoTDefine.MessageType.Other_Type;
            }
            WatsonIoTErrorDefine.WriteLine("ChangeFormatToMessageType END");
            return iType;
        }   /// ----ChangeFormatToMessageType終了---------------------------------------------
    }
}

/*
 * Sends device events to the Watson IoT Platform over HTTP with RestSharp and, unless events are
 * disabled, starts polling for incoming commands. CreateHttpClient stores the connection
 * parameters and, when device id and type differ from their defaults, builds the POST client first
 * and then the receive URL and a WatsonIoTReceiveMessageCtrl that polls on its own task.
 * SetVaribleOption overwrites fields of ConnectParam without rebuilding the client, so a new event
 * name or format applies to the next send, while device id and type in the URL change only if
 * CreateClient runs again. SendMessageAsync accepts only strings, maps the format to a content
 * type and returns the Send task, whose HTTP failures surface to whoever awaits it.
 */
namespace CaoProvIBMWatsonIoTPlatform
{
    using System;
    using System.Threading.Tasks;
    using RestSharp;

    /// <summary>
    /// HTTP通信制御クラス
    /// </summary>
    public class WatsonIoTHttpClientCtrl
    {
        /// <summary>
        /// メインスレッド制御変数
        /// </summary>
        private CaoManagedProvController _mainThreadController;

        /// <summary>
        /// POST通信先URL
        /// </summary>
        private string _postUrl;

        /// <summary>
        /// 受信監視用URL
        /// </summary>
        private string _receiveUrl;

        /// <summary>
        /// Rooted at the device event URL built by CreateClient and shared by every send;
        /// CreateClient must have run before Send is used.
        /// </summary>
        private RestClient _client;

        /// <summary>
        /// Created by SetReceiveSetting; it stays null when events are disabled or the defaults
        /// check skips setup, which is why the start and stop methods test for null.
        /// </summary>
        private WatsonIoTReceiveMessageCtrl _messageCtrl;

        /// <summary>
        /// 拡張機能パラメータ
        /// </summary>
        public WatsonIoTDefine.ST_CONNECT_PARAM ConnectParam { get; set; }

        ///-------------------------------------------------------------------------------------------
        /// <summary>
        /// HTTP通信コントロールコンストラクタ
        /// </summary>
        public WatsonIoTHttpClientCtrl(CaoManagedProvController MainThreadController)
        {
            // Until CreateHttpClient runs, both URLs are empty and ConnectParam holds default
            // values, so nothing can be sent yet.
            this._mainThreadController = MainThreadController;
            this._postUrl = string.Empty;
            this._receiveUrl = string.Empty;
            this.ConnectParam = default(WatsonIoTDefine.ST_CONNECT_PARAM);

        }   /// ----WatsonIoTHttpClientCtrlコンストラクタ終了---------------------------------------------
        
        ///-------------------------------------------------------------------------------------------
        /// <summary>
        /// HTTPクライアント作成
        /// </summary>
        public bool CreateHttpClient(WatsonIoTDefine.ST_CONNECT_PARAM Param)
        {
            WatsonIoTErrorDefine.WriteLine("CreateHttpClient START");
            bool iRet = true;

            this.ConnectParam = Param;

            // Both device id and device type must differ from their default placeholders; if
            // either still matches, no client or receiver is created and the method still returns
            // true.
            if ((this.ConnectParam.DeviceId != WatsonIoTDefine.DEFAULT_PARAM_DEVICEID)
                && (this.ConnectParam.DeviceType != WatsonIoTDefine.DEFAULT_PARAM_DEVICETYPE))
            {
                //クライアント作成
                this.CreateClient();

                //受信コマンド設定
                this.SetReceiveSetting();
            }

            WatsonIoTErrorDefine.WriteLine("CreateHttpClient END");
            return iRet;
        }   /// ----CreateHttpClient終了---------------------------------------------

        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// HTTPベースのメッセージ通信用のクライアントを作成
        /// </summary>
        public void CreateClient()
        {
            WatsonIoTErrorDefine.WriteLine("CreateClient START");
            string httpUrl = string.Empty;

            //URL作成
            if (this.ConnectParam.Protocol == WatsonIoTDefine.PROTOCOL_HTTPS)
            {
                httpUrl = WatsonIoTDefine.POST_URL_PROTOCOL_HTTPS;
            }
            else
            {
                httpUrl = WatsonIoTDefine.POST_URL_PROTOCOL_HTTP;
            }

            // The URL is prefix, org id, hostname, port, device type path, device id and event
            // path, in that order; the event name itself is left out because SendMessageAsync
            // appends it to each request.
            this._postUrl = string.Format(httpUrl +
                                         this.ConnectParam.OrgId + WatsonIoTDefine.POST_URL_HOSTNAME +
                                         this.ConnectParam.Port + WatsonIoTDefine.POST_URL_DEVICETYPE +
                                         this.ConnectParam.DeviceType + WatsonIoTDefine.POST_URL_DEVICE +
                                         this.ConnectParam.DeviceId + WatsonIoTDefine.POST_URL_EVENT);

            this._client = new RestSharp.RestClient(this._postUrl);
            // Basic authentication with a fixed user name and the Authentication value as
            // password, applied to every request made through this client.
            this._client.Authenticator = new RestSharp.Authenticators.HttpBasicAuthenticator(WatsonIoTDefine.SEND_MESSAGE_USERNAME, this.ConnectParam.Authentication);

            WatsonIoTErrorDefine.WriteLine("CreateClient END");
        }   /// ----CreateClient終了-------------------------------------------


        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// 変数オプション指定されたパラメータをセットで設定する
        /// </summary>
        public void SetVaribleOption(string strDeviceId, string strDeviceType, string strFormat, string strEvent)
        {
            WatsonIoTErrorDefine.WriteLine("SetVaribleOption START");

            //プロトコルAPI_KEY上書き情報設定
            WatsonIoTDefine.ST_CONNECT_PARAM param = this.ConnectParam;

            // Null, empty or whitespace-only arguments keep the current value; for example,
            // calling with ("", "", "json", "") changes only Format.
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
        /// IOTゲートウェイへのPOST通信依頼
        /// </summary>
        public Task SendMessageAsync(object Data)
        {
            WatsonIoTErrorDefine.WriteLine("SendMessage START");

            try
            {
                //送付先URL整理
                //      POST時 URL }/device/types/{type Type}/devices/{device Id}/events/{Event ID}
                string uri = string.Format("/" + this.ConnectParam.Event);

                //httpコネクション作成
                RestSharp.RestRequest request = new RestSharp.RestRequest(uri, RestSharp.Method.POST);

                //送付データ確認
                Object obj;
                // Only strings pass; any other type, and null because "is string" is false for
                // null, throws ArgumentException, which the catch below replaces with one carrying
                // E_ARGUMENTEXCEPTION.
                if (Data is string)
                {
                    obj = Data;
                }
                else
                {
                    throw new System.ArgumentException();
                }

                //formatを拡張リソースのformatに合わせる
                string strFormatParam = ChangeFormatParam(this.ConnectParam.Format);
                //送付データのパラメータ追加
                request.AddParameter(strFormatParam, obj, RestSharp.ParameterType.RequestBody);

                //送付データ
                WatsonIoTErrorDefine.WriteLine("POST_Request Format = " + this.ConnectParam.Format + ":Data = " + obj);

                // The task goes back to the caller, which sees the HTTP failures thrown inside
                // Send; this method's catch blocks see only those raised before it.
                Task task = this.Send(request);

                WatsonIoTErrorDefine.WriteLine("SendMessage END");
                return task;
            }
            catch (System.ArgumentException e)
            {
                WatsonIoTErrorDefine.WriteLine("SendMessageAsync", e);
                // The original exception reaches only the log; callers see a new ArgumentException
                // with the library message.
                throw new System.ArgumentException(WatsonIoTErrorDefine.E_ARGUMENTEXCEPTION);
            }
            catch (System.Exception e)
            {
                WatsonIoTErrorDefine.WriteLine("SendMessageAsync", e);
                throw e;
            }
        }
        /// <summary>
        /// Runs the blocking Execute on a thread-pool thread; any status other than 200, even
        /// another 2xx, faults the returned task with E_EXCEPTION_FAILED_POST_HTTP.
        /// </summary>
        public async Task Send(RestSharp.RestRequest request)
        {
            IRestResponse iResponse;

            await Task.Run(() =>
            {
                WatsonIoTErrorDefine.WriteLine("TLS Version = " + System.Net.ServicePointManager.SecurityProtocol.ToString());
                iResponse = this._client.Execute(request);

                // ErrorMessage is logged only for the HTTP_STATUS_ERROR status; that response
                // still goes on to the OK check below.
                if (WatsonIoTDefine.HTTP_STATUS_ERROR == (int)iResponse.StatusCode)
                {
                    WatsonIoTErrorDefine.WriteLine("Send POST_Request ErrorMessage = " + iResponse.ErrorMessage);
                }

                //リクエスト結果 レスポンス
                WatsonIoTErrorDefine.WriteLine("POST_Request  ResponseStatus = " + iResponse.StatusCode.ToString());
                if (System.Net.HttpStatusCode.OK != iResponse.StatusCode)
                {
                    throw new System.Exception(WatsonIoTErrorDefine.E_EXCEPTION_FAILED_POST_HTTP);
                }

                //戻り値処理
                WatsonIoTErrorDefine.WriteLine("POST_Responce END");
                return;
            });
        }   /// -------Send終了------------------------------------
        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// 監視用受信パラメータ設定
        /// </summary>
        private void SetReceiveSetting()
        {
            WatsonIoTErrorDefine.WriteLine("SetReceiveSetting START");
            // A case-insensitive "True" disables receiving; any other value, null included, goes
            // on to set up polling.
            if ((String.Compare(this.ConnectParam.EventDisable, "True", true) == 0))
            {
                WatsonIoTErrorDefine.WriteLine("SetReceiveSetting END");
                return;
            }

            try
            {
                string httpUrl = string.Empty;

                if (this.ConnectParam.Protocol == WatsonIoTDefine.PROTOCOL_HTTPS)
                {
                    httpUrl = WatsonIoTDefine.POST_URL_PROTOCOL_HTTPS;
                }
                else
                {
                    httpUrl = WatsonIoTDefine.POST_URL_PROTOCOL_HTTP;
                }

                //送付先URL整理
                //      GET時  {base URL}/device/types/{type Type}/devices/{device Id}/commands/{Command ID}
                WatsonIoTErrorDefine.WriteLine("SetReceiveSetting:CreateUrl" + "   " + this._receiveUrl);
                // Built like the post URL, but with the command path, a "/" and the receive
                // command name in place of the event path.
                this._receiveUrl = string.Format(httpUrl +
                                     this.ConnectParam.OrgId + WatsonIoTDefine.POST_URL_HOSTNAME +
                                     this.ConnectParam.Port + WatsonIoTDefine.POST_URL_DEVICETYPE +
                                     this.ConnectParam.DeviceType + WatsonIoTDefine.POST_URL_DEVICE +
                                     this.ConnectParam.DeviceId + WatsonIoTDefine.POST_URL_COMMAND + "/" +
                                     this.ConnectParam.ReceiveCommand);

                // Each call builds a fresh receiver and stores it in _messageCtrl, then hands it
                // the URL, wait time, polling interval, credentials, command name and format.
                this._messageCtrl = new WatsonIoTReceiveMessageCtrl(this._mainThreadController);
                this._messageCtrl.SetHttpParameter(this._receiveUrl,
                                                  this.ConnectParam.WaitTimeSecs,
                                                  this.ConnectParam.EventPolling,
                                                  this.ConnectParam.Authentication,
                                                  this.ConnectParam.ReceiveCommand,
                                                  this.ConnectParam.ReceiveFormat);

                // Polling runs on its own task, so this returns without waiting for any message.
                this.StartMessageReceiveAsync();
            }
            catch (Exception)
            {
                // Any failure while building the URL or receiver surfaces as an exception carrying
                // E_ARGUMENTEXCEPTION_OPTION, and the original exception is discarded.
                throw new System.Exception(WatsonIoTErrorDefine.E_ARGUMENTEXCEPTION_OPTION);
            }
            WatsonIoTErrorDefine.WriteLine("SetReceiveSetting END");
        }   /// ----SetReceiveSetting終了---------------------------------------------


        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// HTTPベースのメッセージ受信通信開始
        /// </summary>
        public void StartMessageReceiveAsync()
        {
            // Does nothing when no receiver was set up.
            if (null != this._messageCtrl)
            {
                WatsonIoTErrorDefine.WriteLine("StartMessageReceiveAsync");
                //定期的にリクエストを飛ばして受信データを拾う
                this._messageCtrl.HttpReceiveStart();
            }
        }   /// ----StartMessageReceiveAsync終了---------------------------------------------

        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// HTTPベースのメッセージ受信通信停止
        /// </summary>
        public void StopMessageReceive()
        {
            // Only requests cancellation; the polling loop ends at its next cancellation check or
            // during its delay.
            if (null != this._messageCtrl)
            {
                WatsonIoTErrorDefine.WriteLine("StopMessageReceive");
                //受信停止
                this._messageCtrl.HttpReceiveStop();
            }
        }   /// ----StopMessageReceive終了---------------------------------------------


        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// ApiKeyから変更したformatのパラメータ名称を返す
        /// </summary>
        private string ChangeFormatParam(string strFormat)
        {
            string strRet = string.Empty;

            // Matches json, text, xml and csv case-insensitively to content type constants; any
            // other string, null included, is returned as it is.
            if (0 == String.Compare(strFormat, "json", true))
            {
                strRet = WatsonIoTDefine.HTTP_DATA_JSON;
            }
            else if (0 == String.Compare(strFormat, "text", true))
            {
                strRet = WatsonIoTDefine.HTTP_DATA_TEXT;
            }
            else if (0 == String.Compare(strFormat, "xml", true))
            {
                strRet = WatsonIoTDefine.HTTP_DATA_XML;
            }
            else if (0 == String.Compare(strFormat, "csv", true))
            {
                strRet = WatsonIoTDefine.HTTP_DATA_CSV;
            }
            else
            {
                strRet = strFormat;
            }
            return strRet;
        }   /// ----ChangeFormatParam終了---------------------------------------------
    }
}

/*
 * Acts as the COM-registered controller of a CAO provider for the IBM Watson IoT Platform.
 * FinalConnect turns the option string into connection parameters, fills defaults, validates them,
 * stores the device settings and creates either an MQTT or an HTTP client through
 * WatsonIoTFactory. FinalDisconnect later releases whichever client the stored Protocol picked.
 * Received messages come back through ReceiveDeviceClient, which raises them as CAO message events
 * only while FlagOnEvent is set. Two static maps, seeded by the first constructed controller, hold
 * the variable names that this controller and its child objects report.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ORiN2.CAO.Provider.Utility;

namespace CaoProvIBMWatsonIoTPlatform
{
    /// <summary>
    /// Clients reach this class by the ProgId and GUID below. ClassInterfaceType.None exposes no
    /// generated class interface, and events are raised through the _ICaoProvControllerEvents
    /// source interface.
    /// </summary>
    [ComVisible(true)]
    [Serializable]
    [ComSourceInterfaces(typeof(CAOPROVLib._ICaoProvControllerEvents))]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("CaoProv.IBM.WatsonIoTPlatform")]
    [Guid("2e43db77-acaa-4c8d-b527-b21280ff5b7b")]
    public class CaoManagedProvController : ORiN2.ManagedCaoProvBase.CaoManagedProvOutprocessControllerBase
    {
        #region システム変数マップ
        /// <summary>
        /// システム変化変数マップ
        /// </summary>
        public static Dictionary<SystemVariableInfo, SystemVariableInfo> systemVariableMap;
        #endregion

        #region ユーザ定義変数マップ
        /// <summary>
        /// ユーザ定義変数マップ
        /// </summary>
        public static Dictionary<UserVariableInfo, UserVariableInfo> userVariableMap;
        #endregion

        // WatsonIoTClient
        private WatsonIoTHttpClientCtrl _clsHttpClient;
        /// <summary>
        /// FinalConnect assigns one of the two clients per connection, chosen by the Protocol
        /// value; the other keeps its previous value, which is null on a fresh controller.
        /// </summary>
        WatsonIoTMqttClientCtrl _clsMqttClient;

        /// <summary>
        /// The protocol of this controller's connection; FinalDisconnect releases the client of
        /// this protocol, and this controller's variables send through it.
        /// </summary>
        public string Protocol { get; set; }

        // イベントフラグ
        public bool FlagOnEvent { get; set; }
        // デバイスID
        public string DeviceId { get; set; }
        // デバイスタイプ
        public string DeviceType { get; set; }
        // フォーマット
        public string Format { get; set; }
        // イベントID
        public string Event { get; set; }

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CaoManagedProvController()
        {
            // The maps are static, so only the first controller built in the process seeds them;
            // later instances find them non-null and share the same entries.
            if (systemVariableMap == null)
            {
                systemVariableMap = new Dictionary<SystemVariableInfo, SystemVariableInfo>();
                InitializeSystemVariableMap();
            }
            if (userVariableMap == null)
            {
                userVariableMap = new Dictionary<UserVariableInfo, UserVariableInfo>();
                InitializeUserVariableMap();
            }
        }
        #endregion


        #region スタティックメソッド
        /// <summary>
        /// Keys compare names case-insensitively (see SystemVariableInfo.Equals), so adding the
        /// same parent and name twice, in any letter case, overwrites the entry instead of
        /// throwing.
        /// </summary>
        private void AddSystemVariable(ParentObjectType type, string name)
        {
            SystemVariableInfo info = new SystemVariableInfo(type, name);
            systemVariableMap[info] = info;
        }

        /// <summary>
        /// システム変数マップを初期化する
        /// </summary>
        private void InitializeSystemVariableMap()
        {
            // This is the controller's one system variable. The Extension, File, Robot and Task
            // lists filter this same map by parent type and find no entries of their own in it.
            AddSystemVariable(ParentObjectType.Controller, WatsonIoTDefine.SECURITY_PROTOCOLTYPE);
        }


        private void AddUserVariable(ParentObjectType type, string name)
        {
            UserVariableInfo info = new UserVariableInfo(type, name);
            userVariableMap[info] = info;
        }

        /// <summary>
        /// ユーザ定義変数マップを初期化する
        /// </summary>
        private void InitializeUserVariableMap()
        {
            try
            {
                // IO用の拡張変数の設定
                ParentObjectType parent = ParentObjectType.Controller;

                // Further controller-level user variable names go into this array. Each passes
                // through AddUserVariable, so names that differ only in case collapse into one
                // entry.
                string[] userVarN = new string[] { WatsonIoTDefine.PUT_CONTROL };

                for (int i = 0; i < userVarN.Length; i++)
                {
                    AddUserVariable(parent, userVarN[i]);
                }


            }
            catch (Exception ex)
            {
                // Any failure while seeding surfaces as an ArgumentException carrying the original
                // message, and it escapes the constructor.
                throw new ArgumentException(ex.Message);
            }
        }
        #endregion


        #region ワトソンIoTCAO登録
        /// <summary>
        /// Runs when regasm registers the assembly. It passes the type, the same ProgId as the
        /// class attribute, and a display description to the base class's local-server registration
        /// helper.
        /// </summary>
        [ComRegisterFunction]
        internal static void RegisterFunction(System.Type type)
        {
            RegasmRegisterLocalServer(type, "CaoProv.IBM.WatsonIoTPlatform", "IBM WatsonIoTPlatform CAO Provider");
        }
        #endregion

        #region ワトソンIoTCAO登録解除
        /// <summary>
        /// The counterpart of RegisterFunction, run by regasm on unregistration; only the type is
        /// passed to the base helper.
        /// </summary>
        [ComUnregisterFunction]
        internal static void UnregisterFunction(System.Type type)
        {
            RegasmUnregisterLocalServer(type);
        }
        #endregion

        #region ★重要★ワトソン接続（必須実装部分）★
        /// <summary>
        /// The steps run in a fixed order: read options, fill defaults, check the required fields,
        /// then check ranges. A missing optional value therefore never fails validation, while a
        /// missing OrgId or Authentication does. Example: an option string giving only OrgId and
        /// Authentication gets WatsonIoTDefine defaults for everything else, is validated on those
        /// defaults, and connects with the client for the default Protocol.
        /// </summary>
        protected override void FinalConnect(string bstrName, string bstrOption)
        {
            try
            {
                // Entry and END traces at debug level bracket the connect, so a log with no END
                // shows that the connect stopped partway.
                WatsonIoTErrorDefine.WriteLine("FinalConnect", null, WatsonIoTErrorDefine.FlagLL.fllvDebug);
                bool result = true;

                // ワトソン接続情報の格納
                WatsonIoTDefine.ST_CONNECT_PARAM setParam = new WatsonIoTDefine.ST_CONNECT_PARAM();
                // OrgId and Authentication have no defaults, so they can only come from this
                // option string.
                OptionStringParser op = new OptionStringParser(bstrOption);

                setParam.OrgId = op[WatsonIoTDefine.OPTION_ORGID];
                setParam.DeviceId = op[WatsonIoTDefine.OPTION_DEVICEID];
                setParam.DeviceType = op[WatsonIoTDefine.OPTION_DEVICETYPE];
                setParam.Authentication = op[WatsonIoTDefine.OPTION_AUTHENTICATION];
                setParam.Protocol = op[WatsonIoTDefine.OPTION_PROTOCOL];
                setParam.Format = op[WatsonIoTDefine.OPTION_FORMAT];
                setParam.Event = op[WatsonIoTDefine.OPTION_EVENT];
                setParam.Port = op[WatsonIoTDefine.OPTION_PORT];
                setParam.Qos = op[WatsonIoTDefine.OPTION_QOS];
                setParam.EventDisable = op[WatsonIoTDefine.OPTION_EVENTDISABLE];
                setParam.WaitTimeSecs = op[WatsonIoTDefine.OPTION_WAITTIMESECS];
                setParam.EventPolling = op[WatsonIoTDefine.OPTION_EVENTPOLLING];
                setParam.ReceiveCommand = op[WatsonIoTDefine.OPTION_RECEIVECOMMANDID];
                setParam.ReceiveFormat = op[WatsonIoTDefine.OPTION_RECEIVEFORMAT];


                // パラメータのデフォルト値設定
                SetDefaultParam(ref setParam);


                // This check runs after defaulting because neither field gets a default.
                // Whitespace-only values count as missing here, whereas SetDefaultParam only
                // replaces null or empty ones.
                if ((string.IsNullOrWhiteSpace(setParam.OrgId)) || (string.IsNullOrWhiteSpace(setParam.Authentication)))
                {
                    throw new System.ArgumentException(WatsonIoTErrorDefine.E_ARGUMENTEXCEPTION_OPTION);
                }

                // Validation sees the defaulted values, so the WatsonIoTDefine defaults must
                // themselves fall within the checked ranges.
                if (!CheckSetParamater(setParam))
                {
                    throw new System.ArgumentException(WatsonIoTErrorDefine.E_ARGUMENTEXCEPTION_OPTION);
                }

                // Saved for FinalDisconnect, which picks the client to release with the same
                // comparison used below.
                Protocol = setParam.Protocol;

                // インストラクションで使用するパラメータ設定
                DeviceId = setParam.DeviceId;
                DeviceType = setParam.DeviceType;
                Format = setParam.Format;
                Event = setParam.Event;


                // イベント判定
                if(!bool.Parse(setParam.EventDisable))
                {
                    // bool.Parse cannot fail here, because CheckSetParamater accepted only "true"
                    // or "false" in any letter case, which bool.Parse also accepts. Events are
                    // delivered when EventDisable is false.
                    FlagOnEvent = true;
                }
                else
                {
                    FlagOnEvent = false;
                }

                // Logs the connection options at debug level; Authentication and Format are left
                // out of the line.
                WatsonIoTErrorDefine.WriteLine("AddontrollerOption " + "QrgID = "            + setParam.OrgId       + ": "
                                                                     + "DeviceType ="        + setParam.DeviceType  + ": "
                                                                     + "DeviceID ="          + setParam.DeviceId    + ": "
                                                                     + "Event ="             + setParam.Event       + ": "
                                                                     + "Protocol ="          + setParam.Protocol    + ": "
                                                                     + "Port ="              + setParam.Port        + ": "
                                                                     + "Qos ="               + setParam.Qos         + ": "
                                                                     + "EventDisable ="      + setParam.EventDisable    + ": "
                                                                     + "WaitTimeSecs ="      + setParam.WaitTimeSecs    + ": "
                                                                     + "EventPolling ="      + setParam.EventPolling    + ": "
                                                                     + "ReceiveCmd ="        + setParam.ReceiveCommand  + ": "
                                                                     + "ReceiveFormat ="     + setParam.ReceiveFormat
                                                                     , null
                                                                     , WatsonIoTErrorDefine.FlagLL.fllvDebug);

                // 指定したプロトコルにより、インタフェースの通信プロトコルの確認
                if (setParam.Protocol == WatsonIoTDefine.PROTOCOL_MQTT)
                {
                    // This is an exact text comparison: only a Protocol equal to PROTOCOL_MQTT
                    // takes this branch, and every other value that passed validation uses the
                    // HTTP client. result stays true on this branch, so the connect-failure check
                    // below concerns the HTTP path.
                    _clsMqttClient = WatsonIoTFactory.CreateMqttClient(this);
                    _clsMqttClient.CreateMqttClient(setParam);
                }
                else
                {
                    // ワトソン調整用Httpクラス作成
                    _clsHttpClient = WatsonIoTFactory.CreateHttpClient(this);

                    // ワトソン接続とメッセージの受信を開始
                    result = _clsHttpClient.CreateHttpClient(setParam);
                }

                // Only CreateHttpClient can make result false. The failure is raised as a general
                // Exception and is caught by the last handler below in this same try.
                if (!result)
                {
                    throw new Exception(WatsonIoTErrorDefine.E_ARGUMENTEXCEPTION_FAILED_CONNECT_HTTP);
                }

                WatsonIoTErrorDefine.WriteLine("FinalConnect END", null, WatsonIoTErrorDefine.FlagLL.fllvDebug);
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                // SocketException and ArgumentException are logged at debug level and rethrown.
                WatsonIoTErrorDefine.WriteLine("FinalConnect", ex, WatsonIoTErrorDefine.FlagLL.fllvDebug);
                throw ex;
            }
            // 独自のエラー処理
            catch (System.ArgumentException ex)
            {
                WatsonIoTErrorDefine.WriteLine("FinalConnect", ex, WatsonIoTErrorDefine.FlagLL.fllvDebug);
                throw ex;
            }
            // 複数例外のエラー処理
            catch (System.AggregateException ex)
            {
                // Logs and rethrows the first inner exception, so the caller sees that error
                // rather than the AggregateException; the loop never reaches later inner
                // exceptions.
                foreach (var aex in ex.InnerExceptions)
                {
                    WatsonIoTErrorDefine.WriteLine("FinalConnect", aex, WatsonIoTErrorDefine.FlagLL.fllvDebug);
                    throw aex;
                }
            }
            catch (Exception ex)
            {
                // Also catches the connect-failure exception thrown above and any other error,
                // logging it before rethrowing.
                WatsonIoTErrorDefine.WriteLine("FinalConnect", ex, WatsonIoTErrorDefine.FlagLL.fllvDebug);
                throw ex;
            }
        }
        #endregion

        // イベント用のメソッド
        /// <summary>
        /// 受信したイベントメッセージを送る
        /// </summary>
        /// <param name="nMessageType"></param>
        /// <param name="bstrReceiveMessage"></param>
        /// <param name="dtTime"></param>
        /// <param name="strCmdName"></param>
        public void ReceiveDeviceClient(int nMessageType, string bstrReceiveMessage, DateTime dtTime, string strCmdName)
        {
            // Called with a received message. While events are off the message is dropped.
            // Otherwise it becomes a CaoManagedProvMessage, with the type as Number, the text as
            // Value, the receive time, and the command name as Description, and is raised to COM
            // clients through FireOnMessage.
            try
            {
                WatsonIoTErrorDefine.WriteLine("ReceiveDeviceClient", null, WatsonIoTErrorDefine.FlagLL.fllvDebug);

                // FlagOnEvent is false when EventDisable was true at connect time, and from the
                // moment FinalDisconnect starts stopping the HTTP client.
                if(!FlagOnEvent)
                {
                    return;
                }

                CaoManagedProvMessage cmsg = new CaoManagedProvMessage(nMessageType, bstrReceiveMessage,dtTime, strCmdName);
                FireOnMessage(cmsg, 0);

                WatsonIoTErrorDefine.WriteLine("ReceiveDeviceClient END", null, WatsonIoTErrorDefine.FlagLL.fllvDebug);
            }
            catch(Exception ex)
            {
                // The original exception goes only to the log; what propagates is a new Exception
                // with no message or inner exception.
                WatsonIoTErrorDefine.WriteLine("ReceiveDeviceClient", ex, WatsonIoTErrorDefine.FlagLL.fllvDebug);
                throw new Exception();
            }
        }

        #region ワトソン切断
        /// <summary>
        /// Chooses the client to release by this controller's Protocol, so the matching client must
        /// have been created by FinalConnect.
        /// </summary>
        protected override void FinalDisconnect()
        {
            // 指定したプロトコルにより、インタフェースの通信プロトコルの確認
            if (Protocol == WatsonIoTDefine.PROTOCOL_MQTT)
            {
                // クラス解放
                _clsMqttClient.Disconnect();
                WatsonIoTFactory.DestoryMqttClient();
            }
            else
            {
                // HTTPポーリング停止
                FlagOnEvent = false;
                // The flag is cleared before polling stops, so any message that arrives during
                // shutdown is dropped by ReceiveDeviceClient instead of being raised as an event.
                _clsHttpClient.StopMessageReceive();
                // クラス解放
                WatsonIoTFactory.DestoryHttpClient();
            }
        }
        #endregion

        #region ★重要★デストラクタ（必須実装部分）★
        /// <summary>
        /// Nothing is held here for disposal; the client objects are released in FinalDisconnect.
        /// </summary>
        protected override void DisposeManagedObjects()
        {
            //ハンドル済みのmanagedオブジェクトを解放する
            //コンストラクタで直接生成した場合は、自動解放されます。
        }

        protected override void DisposeUnmanagedObjects()
        {
            //ハンドル済みのunmanagedオブジェクトを解放する

        }
        #endregion

        #region ★重要★ワトソンIoTCAOのステート監視（必須実装部分）★
        /// <summary>
        /// コントローラの属性取得。
        /// </summary>
        public override int Attribute
        {
            // The controller always reports an attribute value of 0.
            get { return 0; }
        }
        #endregion

        #region ★重要★コントローラの実行メソッド（必須実装部分）★
        // なしでOK
        /// <summary>
        /// コントローラの実行。
        /// </summary>
        /// <param name="command">命令</param>
        /// <param name="data">パラメータ</param>
        /// <returns>命令の戻り値</returns>
        protected override object FinalExecute(string command, object data)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }
        #endregion

        #region ★重要★ワトソンIoTCAOの情報を取得（必須実装部分）★

        // なしでOK
        public override string Help
        {
            // Returns an empty help text instead of throwing.
            get { return ""; }
        }
        #endregion

        #region ★重要★CAOオブジェクトの列挙と生成（必須実装部分）★

        // 変数（なしでOK）
        public override object get_CommandNames(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        // 変数（なしでOK）
        public override object get_ExtensionNames(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        // 変数（なしでOK）
        public override object get_FileNames(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        // 変数（なしでOK）
        public override object get_RobotNames(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        // 変数（なしでOK）
        public override object get_TaskNames(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        // 変数（なしでOK）
        public override object get_VariableNames(string bstrOption)
        {
            // Builds the controller's variable list from the static maps: Controller-level system
            // variables plus Controller-level user variables, with PUT_CONTROL left out.
            List<string> list = new List<string>();

            foreach (SystemVariableInfo info in systemVariableMap.Keys)
            {
                if (info.ParentObject == ParentObjectType.Controller)
                {
                    list.Add(info.Name);
                }
            }

            // コントローラ拡張属性のうち、コントローラ変数をマップに追加する（変数）
            foreach (UserVariableInfo key in userVariableMap.Keys)
            {
                // The key's name is upper-cased before it is compared with PUT_CONTROL. An entry
                // that matches stays in userVariableMap but is omitted from the names reported
                // here.
                if ((key.ParentObject == ParentObjectType.Controller)&&(!(WatsonIoTDefine.PUT_CONTROL.Equals(key.Name.ToUpper()))))
                {
                    list.Add(key.Name);
                }
            }
            // マップに格納されている変数名の配列を返却
            return list.ToArray();
        }

        // 変数（なしでOK）
        protected override ORiN2.ManagedCaoProvBase.CaoManagedProvCommandBase CreateCommand(string name, string option)
        {
            // Each Create method ignores its name and option arguments and returns a new, empty
            // object of the matching type.
            return new CaoManagedProvCommand();
        }

        // 変数（なしでOK）
        protected override ORiN2.ManagedCaoProvBase.CaoManagedProvExtensionBase CreateExtension(string name, string option)
        {
            return new CaoManagedProvExtension();
        }

        // 変数（なしでOK）
        protected override ORiN2.ManagedCaoProvBase.CaoManagedProvFileBase CreateFile(string name, string option)
        {
            return new CaoManagedProvFile();
        }

        // 変数（なしでOK）
        protected override ORiN2.ManagedCaoProvBase.CaoManagedProvRobotBase CreateRobot(string name, string option)
        {
            return new CaoManagedProvRobot();
        }

        // 変数（なしでOK）
        protected override ORiN2.ManagedCaoProvBase.CaoManagedProvTaskBase CreateTask(string name, string option)
        {
            return new CaoManagedProvTask();
        }

        // 変数（なしでOK）
        protected override ORiN2.ManagedCaoProvBase.CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            return new CaoManagedProvVariable();
        }

        #endregion

        #region メソッド
        /// <summary>
        /// Each numeric option must parse as an int and fall within its inclusive MIN to MAX range;
        /// the first failure returns false. int.TryParse with default styles accepts surrounding
        /// whitespace and a sign. Port and the text options are not checked here. Example: a Qos of
        /// "x" fails to parse and returns false before the later checks run.
        /// </summary>
        private bool CheckSetParamater(WatsonIoTDefine.ST_CONNECT_PARAM param)
        {
            int intCheck = 0;
            bool isCheckOK = true;

            // パラメータの有効範囲チェック
            // プロトコル
            if (int.TryParse(param.Protocol, out intCheck))
            {
                // The bounds are inclusive, so a value equal to PROTOCOL_MINVALUE or
                // PROTOCOL_MAXVALUE passes.
                if((intCheck < WatsonIoTDefine.PROTOCOL_MINVALUE) || (intCheck > WatsonIoTDefine.PROTOCOL_MAXVALUE))
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            // Qos
            if (int.TryParse(param.Qos, out intCheck))
            {
                if ((intCheck < WatsonIoTDefine.QOS_MINVALUE) || (intCheck > WatsonIoTDefine.QOS_MAXVALUE))
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            // ポーリング間隔
            if (int.TryParse(param.EventPolling, out intCheck))
            {
                if ((intCheck < WatsonIoTDefine.POLLING_MINVALUE) || (intCheck > WatsonIoTDefine.POLLING_MAXVALUE))
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            // 返信待機時間
            if (int.TryParse(param.WaitTimeSecs, out intCheck))
            {
                if ((intCheck < WatsonIoTDefine.WAITTIME_MINVALUE) || (intCheck > WatsonIoTDefine.WAITTIME_MAXVALUE))
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            // イベント有効無効チェック
            if ((String.Compare(param.EventDisable, "true", true) != 0) &&
                (String.Compare(param.EventDisable, "false", true) != 0))
            {
                // EventDisable must be "true" or "false", compared ignoring case. For example,
                // "TRUE" passes while "1" or "yes" fails.
                return false;
            }


            // Reached only when every check above has passed.
            return isCheckOK;
        }

        /// <summary>
        /// パラメータのデフォルト値設定
        /// </summary>
        /// <param name="param"></param>
        private void SetDefaultParam(ref WatsonIoTDefine.ST_CONNECT_PARAM param)
        {
            // Fills each null or empty field with its WatsonIoTDefine default through the ref
            // parameter, so FinalConnect's setParam sees the changes. Whitespace-only values are
            // kept as given, and OrgId and Authentication get no default.
            if (string.IsNullOrEmpty(param.DeviceId))
            {
                param.DeviceId = WatsonIoTDefine.DEFAULT_PARAM_DEVICEID;
            }
            if (string.IsNullOrEmpty(param.DeviceType))
            {
                param.DeviceType = WatsonIoTDefine.DEFAULT_PARAM_DEVICETYPE;
            }
            if (string.IsNullOrEmpty(param.Event))
            {
                param.Event = WatsonIoTDefine.DEFAULT_PARAM_EVENT;
            }
            // Protocol is defaulted before Port because the Port default depends on it.
            if (string.IsNullOrEmpty(param.Protocol))
            {
                param.Protocol = WatsonIoTDefine.DEFAULT_PARAM_PROTOCOL;
            }
            if (string.IsNullOrEmpty(param.Qos))
            {
                param.Qos = WatsonIoTDefine.DEFAULT_PARAM_QOS;
            }
            if (string.IsNullOrEmpty(param.Format))
            {
                param.Format = WatsonIoTDefine.DEFAULT_PARAM_FORMAT;
            }
            // Example: with Protocol equal to PROTOCOL_HTTP and no Port, Port becomes
            // DEFAULT_PARAM_PORT_HTTP. Any other Protocol text, including one written differently
            // from the constant, gets DEFAULT_PARAM_PORT_MQTT_HTTPS.
            if (string.IsNullOrEmpty(param.Port))
            {
                // Plain HTTP defaults to its own port; MQTT and HTTPS share the TLS port.
                param.Port = (param.Protocol == WatsonIoTDefine.PROTOCOL_HTTP) ? WatsonIoTDefine.DEFAULT_PARAM_PORT_HTTP : WatsonIoTDefine.DEFAULT_PARAM_PORT_MQTT_HTTPS;
            }
            // A defaulted EventDisable still has to be "true" or "false" to pass CheckSetParamater
            // and bool.Parse.
            if (string.IsNullOrEmpty(param.EventDisable))
            {
                param.EventDisable = WatsonIoTDefine.DEFAULT_PARAM_EVENTDISABLE;
            }
            if (string.IsNullOrEmpty(param.WaitTimeSecs))
            {
                param.WaitTimeSecs = WatsonIoTDefine.DEFAULT_PARAM_WAITTIMESECS;
            }
            if (string.IsNullOrEmpty(param.EventPolling))
            {
                param.EventPolling = WatsonIoTDefine.DEFAULT_PARAM_EVENTPOLLING;
            }
            if (string.IsNullOrEmpty(param.ReceiveCommand))
            {
                param.ReceiveCommand = WatsonIoTDefine.DEFAULT_RECEIVE_COMMAND;
            }
            if (string.IsNullOrEmpty(param.ReceiveFormat))
            {
                param.ReceiveFormat = WatsonIoTDefine.DEFAULT_RECEIVE_FORMAT;
            }
        }
        #endregion
    }

}

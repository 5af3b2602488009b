/*
 * Implements a provider variable: a name starting with "@" is a system variable, and any other
 * name is a user variable whose written value is sent as a device event through the process-wide
 * MQTT or HTTP client from WatsonIoTFactory. FinalInitialize parses the variable's option string.
 * Each option overrides the connection's setting only where the connection left that setting at
 * "all", and the result is pushed into the shared client. Value reads and writes pick a path by
 * the "@" prefix, resolve a key in the controller's static variable maps and switch on the parent
 * kind. The only readable value is @SECURITY_PROTOCOLTYPE under a controller. Because the client
 * is shared, each write re-applies the connection's settings and then this variable's before
 * sending.
 */
using System;

using ORiN2.ManagedCaoProvBase;
using CAO;

namespace CaoProvIBMWatsonIoTPlatform
{
    /// <summary>
    /// 変数クラス
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class CaoManagedProvVariable : CaoManagedProvVariableBase
    {
        private string _name;
        /// <summary>
        /// These hold this variable's Format, DeviceId, DeviceType and Event options after
        /// FinalInitialize has blanked each one the connection already fixes. They stay null when
        /// no option string was given, and PutUserVariableValue applies them before every send.
        /// </summary>
        private String _option_Format;
        private String _option_DeviceId;
        private String _option_DeviceType;
        private String _option_Event;
        /// <summary>
        /// Variableオブジェクト初期化
        /// </summary>
        /// <see cref="CaoManagedProvVariableBase"/>
        /// <param name="bstrName">変数名称が格納されています</param>
        /// <param name="bstrOption">オプション文字列が格納されています</param>
        /// <param name="parent">親のオブジェクトへの参照</param>
        protected override void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
            // FinalInitialize reads the variable's DeviceId, DeviceType, Format and Event options,
            // passes them to the client of its controller's protocol, then accepts the variable
            // only if its name maps to a known system or user variable, or a client exists.
            try
            {
                // Set when the connection's device type or device id is still "all". In that case
                // the client is rebuilt once this variable's options are applied.
                bool bDefaultPayLoadParams = false;
                this._name = bstrName;
                // オプション設定
                if (!string.IsNullOrWhiteSpace(bstrOption))
                {
                    WatsonIoTErrorDefine.WriteLine("FinalInitialize START Option " + bstrOption, null, WatsonIoTErrorDefine.FlagLL.fllvDebug);

                    ORiN2.CAO.Provider.Utility.OptionStringParser p = new ORiN2.CAO.Provider.Utility.OptionStringParser( bstrOption );

                    // These four keys are the only options a variable reads; any other key in its
                    // option string is ignored.
                    _option_Format = p[WatsonIoTDefine.OPTION_FORMAT];
                    _option_DeviceId = p[WatsonIoTDefine.OPTION_DEVICEID];
                    _option_DeviceType = p[WatsonIoTDefine.OPTION_DEVICETYPE];
                    _option_Event = p[WatsonIoTDefine.OPTION_EVENT];
                    WatsonIoTErrorDefine.WriteLine("VaribleOption Format = " + _option_Format +
                       ": DeviceId =" + _option_DeviceId + ": DeviceType =" + _option_DeviceType +
                       ": Event =" + _option_Event, null, WatsonIoTErrorDefine.FlagLL.fllvDebug);

                    // Options are only processed under a controller parent. For any other parent
                    // this cast throws InvalidCastException, which the catch below rethrows.
                    CaoManagedProvController controller = (CaoManagedProvController)parent;
                    // Only PROTOCOL_MQTT ("1") picks the MQTT client. Every other protocol value,
                    // not just "2" or "3", falls to the HTTP client.
                    if (controller.Protocol == WatsonIoTDefine.PROTOCOL_MQTT)
                    {
                        WatsonIoTMqttClientCtrl mqttController = WatsonIoTFactory.GetMqttClient();
                        // The shared client still holds the options of the variable set up or
                        // written last, so the connection's own go back first for the checks below.
                        mqttController.SetVaribleOption(controller.DeviceId, controller.DeviceType, controller.Format, controller.Event);
                        // Either field at "all" means the connection is not bound to one device,
                        // so the client is rebuilt after this variable's options are applied.
                        if (mqttController.ConnectParam.DeviceType == WatsonIoTDefine.DEFAULT_PARAM_DEVICETYPE ||
                            mqttController.ConnectParam.DeviceId == WatsonIoTDefine.DEFAULT_PARAM_DEVICEID)
                        {
                            bDefaultPayLoadParams = true;
                        }
                        // From here on a variable option survives only where the connection's
                        // value is "all". Example: a connection with DeviceType "robot" and
                        // DeviceId "all", and options DeviceType "arm" and DeviceId "d7".
                        // DeviceType is blanked to "" while DeviceId stays "d7", and the rebuild
                        // runs because DeviceId was "all".
                        if (mqttController.ConnectParam.DeviceType != WatsonIoTDefine.DEFAULT_PARAM_DEVICETYPE) {
                            _option_DeviceType = "";
                        }
                        if (mqttController.ConnectParam.DeviceId != WatsonIoTDefine.DEFAULT_PARAM_DEVICEID) {
                            _option_DeviceId = "";
                        }
                        if (mqttController.ConnectParam.Format != WatsonIoTDefine.DEFAULT_PARAM_FORMAT) {
                            _option_Format = "";
                        }
                        if (mqttController.ConnectParam.Event != WatsonIoTDefine.DEFAULT_PARAM_EVENT) {
                            _option_Event = "";
                        }
                        // Applies the surviving options on top of the connection's values set just
                        // above.
                        mqttController.SetVaribleOption(_option_DeviceId, _option_DeviceType, _option_Format, _option_Event);

                        // SetReceiveSetting follows CreateClient, the same order
                        // PutUserVariableValue uses when the device changes.
                        if (bDefaultPayLoadParams)
                        {
                            mqttController.CreateClient();
                            mqttController.SetReceiveSetting();
                        }
                    }
                    else
                    {
                        // The HTTP branch applies the same blanking rule but, unlike MQTT, sets up
                        // no receiving after CreateClient.
                        WatsonIoTHttpClientCtrl httpController = WatsonIoTFactory.GetHttpClient();
                        httpController.SetVaribleOption(controller.DeviceId, controller.DeviceType, controller.Format, controller.Event);
                        if (httpController.ConnectParam.DeviceType == WatsonIoTDefine.DEFAULT_PARAM_DEVICETYPE ||
                            httpController.ConnectParam.DeviceId == WatsonIoTDefine.DEFAULT_PARAM_DEVICEID)
                        {
                            bDefaultPayLoadParams = true;
                        }
                        if (httpController.ConnectParam.DeviceType != WatsonIoTDefine.DEFAULT_PARAM_DEVICETYPE) {
                            _option_DeviceType = "";
                        }
                        if (httpController.ConnectParam.DeviceId != WatsonIoTDefine.DEFAULT_PARAM_DEVICEID) {
                            _option_DeviceId = "";
                        }
                        if (httpController.ConnectParam.Format != WatsonIoTDefine.DEFAULT_PARAM_FORMAT) {
                            _option_Format = "";
                        }
                        if (httpController.ConnectParam.Event != WatsonIoTDefine.DEFAULT_PARAM_EVENT) {
                            _option_Event = "";
                        }
                        httpController.SetVaribleOption(_option_DeviceId, _option_DeviceType, _option_Format, _option_Event);

                        if (bDefaultPayLoadParams)
                        {
                            httpController.CreateClient();
                        }
                    }
                    WatsonIoTErrorDefine.WriteLine("FinalInitialize END", null, WatsonIoTErrorDefine.FlagLL.fllvDebug);
                }
                // The name checks run whether or not an option string was given. A "@" name is
                // accepted only if its (parent kind, name) key is in systemVariableMap; otherwise
                // control reaches the throw at the end.
                if ( this.Name.StartsWith( "@" ) )
                {
                    // システム変数の場合
                    SystemVariableInfo info = new SystemVariableInfo( this.GetObjectType(), this.Name );
                    if ( CaoManagedProvController.systemVariableMap.ContainsKey( info ) )
                    {
                        return;
                    }
                }
                else
                {
                    // ユーザ定義変数の場合
                    UserVariableInfo info = new UserVariableInfo( this.GetObjectType(), this.Name );
                    // This exact-key check does not try the "*" fallback that GetUserVariableInfo
                    // uses.
                    if ( CaoManagedProvController.userVariableMap.ContainsKey( info ) )
                    {
                        return;
                    }
                    else if (!string.IsNullOrEmpty(bstrName))
                    {
                        // An unregistered non-empty name is still accepted once either shared
                        // client exists. Value then works only if GetUserVariableInfo finds the
                        // name or a "*" entry for this parent kind.
                        if (WatsonIoTFactory.GetHttpClient() == null && WatsonIoTFactory.GetMqttClient() == null)
                        {
                            throw new NotImplementedException("The method or operation is not implemented.");
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                // Reached by an unregistered system variable, or by an unregistered user variable
                // when bstrName is empty.
                throw new NotImplementedException("The method or operation is not implemented.  FinalInitialize" );
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Nothing to release: the clients this variable uses are held in WatsonIoTFactory's static
        /// fields, not by the variable.
        /// </summary>
        protected override void DisposeManagedObjects()
        {
        }

        protected override void DisposeUnmanagedObjects()
        {
        }

        #region 固有メソッド

        /// <summary>
        /// Attribute and Help are fixed: 0 and an empty string for every variable.
        /// </summary>
        public override int Attribute
        {
            get { return 0; }
        }

        public override string Help
        {
            get { return ""; }
        }

        /// <summary>
        /// Reading Microsecond always throws.
        /// </summary>
        public override int Microsecond
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override object Value
        {
            get
            {
                object value = null;
                // The "@" prefix alone picks the path. Reads of user variables always throw
                // NotImplementedException, so the only value that can come back is the
                // controller's @SECURITY_PROTOCOLTYPE string.
                if ( this.Name.StartsWith( "@" ) )
                {
                    value = this.GetSystemVariableValue();
                }
                else
                {
                    value = this.GetUserVariableValue();
                }

                // COMのCurrency型に変換し、受け渡す
                return ManagedCaoProvUtility.ConvertDecimalToCy( value );
            }
            set
            {
                // System variables cannot be written, since PutSystemVariableValue throws for
                // every parent kind; only user variables reach the send path.
                if ( this.Name.StartsWith( "@" ) )
                {
                    this.PutSystemVariableValue( value );
                }
                else
                {
                    this.PutUserVariableValue( value );
                }

            }
        }

        /// <summary>
        /// Maps the parent's runtime type to the kind stored in the variable-map keys. A parent of
        /// any other type throws InvalidOperationException from FinalInitialize's name check and
        /// from every Value access.
        /// </summary>
        private ParentObjectType GetObjectType()
        {
            if ( this.Parent is CaoManagedProvController )
            {
                return ParentObjectType.Controller;
            }
            else if ( this.Parent is CaoManagedProvTask )
            {
                return ParentObjectType.Task;
            }
            else if ( this.Parent is CaoManagedProvRobot )
            {
                return ParentObjectType.Robot;
            }
            else if ( this.Parent is CaoManagedProvExtension )
            {
                return ParentObjectType.Extension;
            }
            else if ( this.Parent is CaoManagedProvFile )
            {
                return ParentObjectType.File;
            }
            throw new InvalidOperationException();
        }

        private SystemVariableInfo GetSystemVariableInfo()
        {
            SystemVariableInfo result = new SystemVariableInfo( this.GetObjectType(), this.Name );
            // Insisting on a registered key means the callers' switches only ever see a known
            // system variable.
            if ( !CaoManagedProvController.systemVariableMap.ContainsKey( result ) )
            {
                throw new NotImplementedException();
            }

            return result;
        }

        private UserVariableInfo GetUserVariableInfo()
        {
            UserVariableInfo result = new UserVariableInfo( this.GetObjectType(), this.Name );
            // Falls back to the parent kind's "*" entry, so one PUT_CONTROL registration accepts
            // any user variable name under that parent. For example, "Temp" under a controller
            // resolves to the (Controller, "*") key when only that key exists, and the returned
            // key then holds "*", not "Temp".
            if ( !CaoManagedProvController.userVariableMap.ContainsKey( result ) )
            {
                result = new UserVariableInfo(this.GetObjectType(), WatsonIoTDefine.PUT_CONTROL);
                if ( !CaoManagedProvController.userVariableMap.ContainsKey( result ) )
                {
                    // With neither the name nor "*" registered under this parent kind, both
                    // reading and writing the value throw.
                    throw new NotImplementedException();
                }
            }

            return result;
        }

        private object GetSystemVariableValue()
        {
            SystemVariableInfo info = this.GetSystemVariableInfo();
            bool notImplemented = false;
            object value = null;

            switch ( info.ParentObject )
            {
                case ParentObjectType.Controller:
                    // Matched case-insensitively by upper-casing the name. The result is the
                    // process's ServicePointManager.SecurityProtocol flags as text, such as
                    // "Tls12", or a comma-separated list such as "Tls11, Tls12" when several are
                    // set.
                    if (info.Name.ToUpper() == "@SECURITY_PROTOCOLTYPE")
                    {
                        value = System.Net.ServicePointManager.SecurityProtocol.ToString();
                    }
                    else
                    {
                        notImplemented = true;
                    }
                    break;

                case ParentObjectType.Extension:
                    notImplemented = true; // no variable defined
                    break;

                case ParentObjectType.File:
                    notImplemented = true; // no variable defined
                    break;

                case ParentObjectType.Robot:
                    notImplemented = true; // no variable defined
                    break;

                case ParentObjectType.Task:
                    notImplemented = true; // no variable defined
                    break;

                default:
                    notImplemented = true; // no variable defined
                    break;
            }

            // Every case without a reader ends in NotImplementedException rather than returning
            // null.
            if ( notImplemented )
            {
                throw new NotImplementedException();
            }

            return value;
        }

        private object GetUserVariableValue()
        {
            UserVariableInfo info = this.GetUserVariableInfo();
            bool notImplemented = false;
            object value = null;

            // Every parent kind sets notImplemented, so a user variable that passed
            // GetUserVariableInfo is still write-only.
            switch ( info.ParentObject )
            {
                case ParentObjectType.Controller:
                    notImplemented = true; // no variable defined
                    break;

                case ParentObjectType.Extension:
                    notImplemented = true; // no variable defined
                    break;

                case ParentObjectType.File:
                    notImplemented = true; // no variable defined
                    break;

                case ParentObjectType.Robot:
                    notImplemented = true; // no variable defined
                    break;

                case ParentObjectType.Task:
                    notImplemented = true; // no variable defined
                    break;

                default:
                    notImplemented = true; // no variable defined
                    break;

            }

            if ( notImplemented )
            {
                throw new NotImplementedException();
            }

            return value;
        }

        private void PutSystemVariableValue( object value )
        {
            SystemVariableInfo info = this.GetSystemVariableInfo();
            bool notImplemented = false;

            // Every branch sets notImplemented, so a registered system variable can be read but
            // never written.
            switch ( info.ParentObject )
            {
                case ParentObjectType.Controller:
                    notImplemented = true; // no variable defined
                    break;

                case ParentObjectType.Extension:
                    notImplemented = true; // no variable defined
                    break;

                case ParentObjectType.File:
                    notImplemented = true; // no variable defined
                    break;

                case ParentObjectType.Robot:
                    notImplemented = true; // no variable defined
                    break;

                case ParentObjectType.Task:
                    notImplemented = true; // no variable defined
                    break;

                default:
                    notImplemented = true; // no variable defined
                    break;
            }

            if ( notImplemented )
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Only Controller-level user variables can be written; the value is sent as a device event
        /// over the controller's protocol, with this variable's options.
        /// </summary>
        private void PutUserVariableValue( object value )
        {
            UserVariableInfo info = this.GetUserVariableInfo();
            bool notImplemented = false;

            switch ( info.ParentObject )
            {
                case ParentObjectType.Controller:
                    // The direct cast holds because GetObjectType returned Controller only for a
                    // CaoManagedProvController parent.
                    CaoManagedProvController controller = (CaoManagedProvController)this.Parent;
                    // Protocol "1" uses MQTT and "2" or "3" use HTTP(S). Any other value ends in
                    // NotImplementedException, unlike FinalInitialize, which sends every non-MQTT
                    // protocol to the HTTP client.
                    if (controller.Protocol == WatsonIoTDefine.PROTOCOL_MQTT)
                    {
                        WatsonIoTErrorDefine.WriteLine("PutUserVariableValue MQTT START", null, WatsonIoTErrorDefine.FlagLL.fllvDebug);

                        WatsonIoTMqttClientCtrl mqttController = WatsonIoTFactory.GetMqttClient();
                        // The shared client holds the options of the variable set up or written
                        // last: this variable's go back on the connection's, and a change of
                        // device needs a client for that device, as in FinalInitialize.
                        WatsonIoTDefine.ST_CONNECT_PARAM param = mqttController.ConnectParam;
                        mqttController.SetVaribleOption(controller.DeviceId, controller.DeviceType, controller.Format, controller.Event);
                        mqttController.SetVaribleOption(this._option_DeviceId, this._option_DeviceType, this._option_Format, this._option_Event);
                        // ST_CONNECT_PARAM is a struct, so param kept the values from before the
                        // two calls. If the last write used DeviceId "d1" and this variable's
                        // option is "d2", the ids differ and the client is rebuilt before sending.
                        if ((param.DeviceId != mqttController.ConnectParam.DeviceId) || (param.DeviceType != mqttController.ConnectParam.DeviceType))
                        {
                            mqttController.CreateClient();
                            mqttController.SetReceiveSetting();
                        }
                        // Wait blocks the caller until the publish task ends; a failed task
                        // surfaces as an AggregateException wrapping the send error.
                        mqttController.SendMessageSync(value).Wait();

                        WatsonIoTErrorDefine.WriteLine("PutUserVariableValue MQTT END", null, WatsonIoTErrorDefine.FlagLL.fllvDebug);
                    }
                    else if (controller.Protocol == WatsonIoTDefine.PROTOCOL_HTTPS || 
                                controller.Protocol == WatsonIoTDefine.PROTOCOL_HTTP)
                    {
                        WatsonIoTErrorDefine.WriteLine("PutUserVariableValue HTTP START", null, WatsonIoTErrorDefine.FlagLL.fllvDebug);

                        WatsonIoTHttpClientCtrl httpController = WatsonIoTFactory.GetHttpClient();
                        // Same as the MQTT branch: the post URL holds the device, so a change of
                        // device needs a new client.
                        WatsonIoTDefine.ST_CONNECT_PARAM param = httpController.ConnectParam;
                        httpController.SetVaribleOption(controller.DeviceId, controller.DeviceType, controller.Format, controller.Event);
                        httpController.SetVaribleOption(this._option_DeviceId, this._option_DeviceType, this._option_Format, this._option_Event);
                        // A change of Format or Event alone does not rebuild the client, here or
                        // in the MQTT branch.
                        if ((param.DeviceId != httpController.ConnectParam.DeviceId) || (param.DeviceType != httpController.ConnectParam.DeviceType))
                        {
                            httpController.CreateClient();
                        }
                        // HTTP send blocks until the post task completes, as MQTT does, so the
                        // caller sees its failures.
                        httpController.SendMessageAsync(value).Wait();

                        WatsonIoTErrorDefine.WriteLine("PutUserVariableValue HTTP END", null, WatsonIoTErrorDefine.FlagLL.fllvDebug);
                    }
                    else
                    {
                        notImplemented = true;
                    }
                    break;

                case ParentObjectType.Extension:
                    notImplemented = true; // no variable defined
                    break;

                case ParentObjectType.File:
                    notImplemented = true; // no variable defined
                    break;

                case ParentObjectType.Robot:
                    notImplemented = true; // no variable defined
                    break;

                case ParentObjectType.Task:
                    notImplemented = true; // no variable defined
                    break;

                default:
                    notImplemented = true; // no variable defined
                    break;
            }

            if ( notImplemented )
            {
                throw new NotImplementedException();
            }
            return;
        }
        #endregion
    }
}

// Stand-in for ORiN2.ManagedCaoProvBase, the CAO provider base of the ORiN2 SDK, which no registry
// serves. Written from src/'s callers: only the members that src/ uses and overrides. The CAO engine
// that loads providers over COM is not rebuilt; its calls are Connect, Disconnect and AddVariable,
// and it hears the OnMessage event.
using System;

namespace ORiN2.ManagedCaoProvBase
{
    /// <summary>
    /// Base of every provider object.
    /// </summary>
    public abstract class CaoManagedProvBase
    {
        public string Name { get; internal set; }

        public CaoManagedProvBase Parent { get; internal set; }

        /// <summary>
        /// Called once the object has its Name and Parent.
        /// </summary>
        protected internal virtual void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
        }

        protected abstract void DisposeManagedObjects();

        protected abstract void DisposeUnmanagedObjects();
    }

    /// <summary>
    /// Base of a controller served by an out-of-process COM server.
    /// </summary>
    public abstract class CaoManagedProvOutprocessControllerBase : CaoManagedProvBase
    {
        /// <summary>
        /// Raised by FireOnMessage for each message the provider sends to the engine.
        /// </summary>
        public event global::CAO.OnMessageEventHandler OnMessage;

        #region エンジンからの呼び出し
        public void Connect(string bstrName, string bstrOption)
        {
            this.FinalConnect(bstrName, bstrOption);
        }

        public void Disconnect()
        {
            this.FinalDisconnect();
        }

        public CaoManagedProvVariableBase AddVariable(string bstrName, string bstrOption)
        {
            CaoManagedProvVariableBase variable = this.CreateVariable(bstrName, bstrOption);
            variable.Name = bstrName;
            variable.Parent = this;
            variable.FinalInitialize(bstrName, bstrOption, this);
            return variable;
        }
        #endregion

        protected void FireOnMessage(CaoManagedProvMessageBase message, int index)
        {
            global::CAO.OnMessageEventHandler handler = this.OnMessage;
            if (handler != null)
            {
                handler(message);
            }
        }

        #region COM登録
        /// <summary>
        /// Registers the type as a COM local server: HKCR\{ProgId} and HKCR\CLSID\{Guid}.
        /// </summary>
        protected static void RegasmRegisterLocalServer(Type type, string progId, string description)
        {
            string clsid = type.GUID.ToString("B");
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(progId))
            {
                key.SetValue("", description);
                key.CreateSubKey("CLSID").SetValue("", clsid);
            }
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(@"CLSID\" + clsid))
            {
                key.SetValue("", description);
                key.CreateSubKey("ProgID").SetValue("", progId);
                key.CreateSubKey("LocalServer32").SetValue("", type.Assembly.Location);
            }
        }

        protected static void RegasmUnregisterLocalServer(Type type)
        {
            string clsid = type.GUID.ToString("B");
            Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree(ExeCOMServer.GetProgId(type), false);
            Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + clsid, false);
        }
        #endregion

        public abstract int Attribute { get; }

        public abstract string Help { get; }

        protected abstract void FinalConnect(string bstrName, string bstrOption);

        protected abstract void FinalDisconnect();

        protected abstract object FinalExecute(string command, object data);

        public abstract object get_CommandNames(string bstrOption);

        public abstract object get_ExtensionNames(string bstrOption);

        public abstract object get_FileNames(string bstrOption);

        public abstract object get_RobotNames(string bstrOption);

        public abstract object get_TaskNames(string bstrOption);

        public abstract object get_VariableNames(string bstrOption);

        protected abstract CaoManagedProvCommandBase CreateCommand(string name, string option);

        protected abstract CaoManagedProvExtensionBase CreateExtension(string name, string option);

        protected abstract CaoManagedProvFileBase CreateFile(string name, string option);

        protected abstract CaoManagedProvRobotBase CreateRobot(string name, string option);

        protected abstract CaoManagedProvTaskBase CreateTask(string name, string option);

        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);
    }

    public abstract class CaoManagedProvCommandBase : CaoManagedProvBase
    {
        public abstract int Attribute { get; }

        public abstract string Help { get; }

        public abstract object ID { get; set; }

        public abstract object Parameters { get; set; }

        public abstract int State { get; }

        public abstract int Timeout { get; set; }

        public abstract void Cancel();

        public abstract object Execute(int lOption);
    }

    public abstract class CaoManagedProvExtensionBase : CaoManagedProvBase
    {
        public abstract int Attribute { get; }

        public abstract string Help { get; }

        public abstract object ID { get; set; }

        protected abstract object FinalExecute(string bstrCommand, object vntParam);

        public abstract object get_VariableNames(string bstrOption);

        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);
    }

    public abstract class CaoManagedProvFileBase : CaoManagedProvBase
    {
        public abstract int Attribute { get; }

        public abstract string Help { get; }

        public abstract object ID { get; set; }

        public abstract object DateCreated { get; }

        public abstract object DateLastAccessed { get; }

        public abstract object DateLastModified { get; }

        public abstract string Path { get; }

        public abstract int Size { get; }

        public abstract string Type { get; }

        public abstract object Value { get; set; }

        public abstract void Copy(string bstrName, string bstrOption);

        public abstract void Delete(string bstrOption);

        public abstract void Move(string bstrName, string bstrOption);

        public abstract string Run(string bstrOption);

        protected abstract object FinalExecute(string bstrCommand, object vntParam);

        public abstract object get_FileNames(string bstrOption);

        public abstract object get_VariableNames(string bstrOption);

        protected abstract CaoManagedProvFileBase CreateFile(string name, string option);

        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);
    }

    public abstract class CaoManagedProvRobotBase : CaoManagedProvBase
    {
        public abstract int Attribute { get; }

        public abstract string Help { get; }

        public abstract object ID { get; set; }

        public abstract void Accelerate(int lAxis, float fAccel, float fDecel);

        public abstract void Change(string bstrName);

        public abstract void Chuck(string bstrOption);

        public abstract void Drive(int lNo, float fMov, string bstrOpt);

        public abstract void GoHome();

        public abstract void Halt(string bstrOption);

        public abstract void Hold(string bstrOption);

        public abstract void Move(int lComp, object vntPose, string bstrOpt);

        public abstract void Rotate(object vntRotSuf, float fDeg, object vntPivot, string bstrOpt);

        public abstract void Speed(int lAxis, float fSpeed);

        public abstract void Unchuck(string bstrOption);

        public abstract void Unhold(string bstrOption);

        protected abstract object FinalExecute(string bstrCommand, object vntParam);

        public abstract object get_VariableNames(string bstrOption);

        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);
    }

    public abstract class CaoManagedProvTaskBase : CaoManagedProvBase
    {
        public abstract int Attribute { get; }

        public abstract string Help { get; }

        public abstract object ID { get; set; }

        public abstract string FileName { get; }

        public abstract void Delete(string bstrOption);

        public abstract void Start(int lMode, string bstrOption);

        public abstract void Stop(int lMode, string bstrOption);

        protected abstract object FinalExecute(string bstrCommand, object vntParam);

        public abstract object get_VariableNames(string bstrOption);

        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);
    }

    public abstract class CaoManagedProvVariableBase : CaoManagedProvBase
    {
        public abstract int Attribute { get; }

        public abstract string Help { get; }

        public abstract int Microsecond { get; }

        public abstract object Value { get; set; }
    }

    /// <summary>
    /// A message that the provider sends to the engine through OnMessage.
    /// </summary>
    public abstract class CaoManagedProvMessageBase : CaoManagedProvBase
    {
        public abstract object DateTime { get; }

        public abstract string Description { get; }

        public abstract string Destination { get; }

        public abstract int Number { get; }

        public abstract string Source { get; }

        public abstract object Value { get; }

        public abstract void Clear();

        public abstract void Reply(object vntData);
    }
}

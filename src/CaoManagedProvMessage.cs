/*
 * Carries one message for CAO clients: a number, value, timestamp, description, source and
 * destination, all fixed at construction and read back through the overridden properties. The
 * shorter constructors chain into the six-argument one, filling missing strings with String.Empty.
 * The two-argument form also uses the current local time as the timestamp. The controller builds
 * one message per received item, passing the message type, text, receive time and command name.
 */
using System;
using System.Runtime.InteropServices;

namespace CaoProvIBMWatsonIoTPlatform
{
    /// <summary>
    /// COM-visible with a fixed GUID, since these objects reach COM clients through the
    /// controller's message events.
    /// </summary>
    [ComVisible(true)]
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("73f8de8a-8736-4c27-b678-eb7adc47c534")]
    public class CaoManagedProvMessage : ORiN2.ManagedCaoProvBase.CaoManagedProvMessageBase
    {
        private int _number;
        private object _value;
        private DateTime _datetime;
        private string _description;
        private string _source;
        private string _destination;


        #region コンストラクタ
        /// <summary>
        /// DateTime.Now gives local time, read when the message is built.
        /// </summary>
        public CaoManagedProvMessage(int number, object value)
            : this(number, value, System.DateTime.Now, String.Empty, String.Empty, String.Empty)
        {
        }

        public CaoManagedProvMessage(int number, object value, DateTime datetime)
            : this(number, value, datetime, String.Empty, String.Empty, String.Empty)
        {
        }

        public CaoManagedProvMessage(int number, object value, DateTime datetime, string description)
            : this(number, value, datetime, description, String.Empty, String.Empty)
        {
        }

        public CaoManagedProvMessage(int number, object value, DateTime datetime, string description, string source)
            : this(number, value, datetime, description, source, String.Empty)
        {
        }

        public CaoManagedProvMessage(int number, object value, DateTime datetime, string description, string source, string destination)
        {
            _number = number;
            _value = value;
            _datetime = datetime;
            _description = description;
            _source = source;
            _destination = destination;
        }
        #endregion


        #region ★重要★デストラクタ（必須実装部分）★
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


        #region メンバー
        /// <summary>
        /// Does nothing: the fields have no setters and keep their constructed values.
        /// </summary>
        public override void Clear()
        {
        }
        public override void Reply(object vntData)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Returns the stored DateTime boxed as an object, matching the base property's type.
        /// </summary>
        public override object DateTime
        {
            get { return _datetime; }
        }

        public override string Description
        {
            get { return _description; }
        }

        public override string Destination
        {
            get { return _destination; }
        }

        public override int Number
        {
            get { return _number; }
        }

        public override string Source
        {
            get { return _source; }
        }

        public override object Value
        {
            get { return _value; }
        }
        #endregion
    }
}

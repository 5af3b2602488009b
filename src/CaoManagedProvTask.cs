/*
 * Serves as the provider's Task object, created fresh by the controller's CreateTask with no use
 * of the requested name or option. Its working members report variable names, taken from the
 * controller's static systemVariableMap and filtered to the Task parent type, and create new
 * CaoManagedProvVariable instances. The class keeps no fields, so its dispose overrides are empty.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CaoProvIBMWatsonIoTPlatform
{
    [ComVisible(false)]
    [Serializable]
    public class CaoManagedProvTask : ORiN2.ManagedCaoProvBase.CaoManagedProvTaskBase
    {
        #region ☆ユーザー独自情報☆
        #endregion


        #region コンストラクタ
        /// <summary>
        /// Stateless; construction sets up nothing.
        /// </summary>
        public CaoManagedProvTask()
        {

        }
        #endregion


        #region ★重要★ワトソンIoTCAO独自の実装（初期化）（必須実装部分）★
        protected override void FinalInitialize(string bstrName, string bstrOption, ORiN2.ManagedCaoProvBase.CaoManagedProvBase parent)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }
        #endregion


        #region ★重要★デストラクタ（必須実装部分）★
        /// <summary>
        /// There are no owned resources, so neither dispose override releases anything.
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
        public override int Attribute
        {
            get { throw new System.NotImplementedException("The method or operation is not implemented."); }
        }

        public override void Delete(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        protected override object FinalExecute(string bstrCommand, object vntParam)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override string FileName
        {
            get { throw new System.NotImplementedException("The method or operation is not implemented."); }
        }

        public override string Help
        {
            get { throw new System.NotImplementedException("The method or operation is not implemented."); }
        }

        public override object ID
        {
            get
            {
                throw new System.NotImplementedException("The method or operation is not implemented.");
            }
            set
            {
                throw new System.NotImplementedException("The method or operation is not implemented.");
            }
        }

        public override void Start(int lMode, string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override void Stop(int lMode, string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Requires the static map that only the controller constructor creates. With the map as
        /// the controller seeds it, no entry has Task as its parent, so the returned array is empty
        /// until a Task entry is added in InitializeSystemVariableMap.
        /// </summary>
        public override object get_VariableNames(string bstrOption)
        {
            List<string> list = new List<string>();

            foreach (SystemVariableInfo info in CaoManagedProvController.systemVariableMap.Keys)
            {
                if (info.ParentObject == ParentObjectType.Task)
                {
                    list.Add(info.Name);
                }
            }

            // マップに格納されている変数名の配列を返却
            return list.ToArray();
        }

        /// <summary>
        /// Hands back a new variable for any name and option.
        /// </summary>
        protected override ORiN2.ManagedCaoProvBase.CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            return new CaoManagedProvVariable();
        }
        #endregion
    }
}

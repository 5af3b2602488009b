/*
 * Serves as the provider's Robot object, returned fresh by the controller's CreateRobot without
 * applying any name or option. Its working members list variable names from the controller's
 * static systemVariableMap, keeping the entries whose parent is Robot, and create new
 * CaoManagedProvVariable instances. It has no fields, so disposal has nothing to release.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CaoProvIBMWatsonIoTPlatform
{
    [ComVisible(false)]
    [Serializable]
    public class CaoManagedProvRobot : ORiN2.ManagedCaoProvBase.CaoManagedProvRobotBase
    {
        #region ☆ユーザー独自情報☆
        #endregion


        #region コンストラクタ
        /// <summary>
        /// Stateless, so nothing is set up at construction.
        /// </summary>
        public CaoManagedProvRobot()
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
        /// Both dispose overrides are empty because the class owns no managed or unmanaged
        /// resources.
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
        public override void Accelerate(int lAxis, float fAccel, float fDecel)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override int Attribute
        {
            get { throw new System.NotImplementedException("The method or operation is not implemented."); }
        }

        public override void Change(string bstrName)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override void Chuck(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override void Drive(int lNo, float fMov, string bstrOpt)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        protected override object FinalExecute(string bstrCommand, object vntParam)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override void GoHome()
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override void Halt(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override string Help
        {
            get { throw new System.NotImplementedException("The method or operation is not implemented."); }
        }

        public override void Hold(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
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

        public override void Move(int lComp, object vntPose, string bstrOpt)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override void Rotate(object vntRotSuf, float fDeg, object vntPivot, string bstrOpt)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override void Speed(int lAxis, float fSpeed)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override void Unchuck(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }
        public override void Unhold(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Depends on the static map created by the controller constructor, so a controller must be
        /// built first. The filter keeps only Robot-parented entries; as the controller seeds the
        /// map there are none, and the array is empty. A Robot entry added through
        /// AddSystemVariable in InitializeSystemVariableMap would appear here.
        /// </summary>
        public override object get_VariableNames(string bstrOption)
        {
            List<string> list = new List<string>();

            foreach (SystemVariableInfo info in CaoManagedProvController.systemVariableMap.Keys)
            {
                if (info.ParentObject == ParentObjectType.Robot)
                {
                    list.Add(info.Name);
                }
            }

            // マップに格納されている変数名の配列を返却
            return list.ToArray();
        }

        /// <summary>
        /// Every requested variable is a new instance; the name and option are ignored.
        /// </summary>
        protected override ORiN2.ManagedCaoProvBase.CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            return new CaoManagedProvVariable();
        }
        #endregion
    }
}

/*
 * Serves as the provider's Extension object, which the controller's CreateExtension hands out as a
 * fresh instance. Its working part is listing variable names: it reads the controller's static
 * systemVariableMap and keeps the entries whose parent is Extension. Each variable it creates is a
 * new CaoManagedProvVariable. It has no fields, so the dispose overrides have nothing to release.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CaoProvIBMWatsonIoTPlatform
{
    [ComVisible(false)]
    [Serializable]
    public class CaoManagedProvExtension : ORiN2.ManagedCaoProvBase.CaoManagedProvExtensionBase
    {
        #region ☆ユーザー独自情報☆

        #endregion


        #region コンストラクタ
        /// <summary>
        /// Takes no arguments, since the controller builds it without using the requested name or
        /// option.
        /// </summary>
        public CaoManagedProvExtension()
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
        #endregion


        #region ★重要★コントローラの実行に関するメソッド（必須実装部分）★
        protected override object FinalExecute(string bstrCommand, object vntParam)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }
        #endregion


        #region ★重要★ワトソンIoTCAOの情報を取得（必須実装部分）★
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
        #endregion


        #region ★重要★CAOオブジェクトの列挙と生成（必須実装部分）★
        /// <summary>
        /// Needs the static map that the controller constructor creates, so a controller must exist
        /// before this runs. As that constructor seeds the map, no entry has Extension as its
        /// parent, and the returned array is empty.
        /// </summary>
        public override object get_VariableNames(string bstrOption)
        {
            List<string> list = new List<string>();

            foreach (SystemVariableInfo info in CaoManagedProvController.systemVariableMap.Keys)
            {
                if (info.ParentObject == ParentObjectType.Extension)
                {
                    list.Add(info.Name);
                }
            }
            // マップに格納されている変数名の配列を返却
            return list.ToArray();
        }
        #endregion


        #region ★重要★CAOオブジェクトの生成（必須実装部分）★
        /// <summary>
        /// Returns a fresh variable for every name and option.
        /// </summary>
        protected override ORiN2.ManagedCaoProvBase.CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            return new CaoManagedProvVariable();
        }
        #endregion
    }
}

/*
 * Stands as the provider's File object. The controller's CreateFile and this class's own
 * CreateFile each return a new instance built without arguments, so nested files carry no link to
 * their parent. Its working members list variable names, taken from the controller's static
 * systemVariableMap filtered to the File parent type, and create child variables and files. It has
 * no fields and nothing to dispose.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CaoProvIBMWatsonIoTPlatform
{
    /// <summary>
    /// ComVisible(false) keeps the type out of COM registration, while Serializable marks it for
    /// .NET serialization.
    /// </summary>
    [ComVisible(false)]
    [Serializable]
    public class CaoManagedProvFile : ORiN2.ManagedCaoProvBase.CaoManagedProvFileBase
    {
        #region ☆ユーザー独自情報☆
        #endregion


        #region コンストラクタ
        /// <summary>
        /// Holds no state, so construction needs no name or option.
        /// </summary>
        public CaoManagedProvFile()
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
        /// No fields are held, so neither dispose override has anything to release.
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
        #endregion


        #region ★重要★コントローラの実行に関するメソッド（必須実装部分）★
        public override void Copy(string bstrName, string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override object DateCreated
        {
            get { throw new System.NotImplementedException("The method or operation is not implemented."); }
        }

        public override object DateLastAccessed
        {
            get { throw new System.NotImplementedException("The method or operation is not implemented."); }
        }

        public override object DateLastModified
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

        public override void Move(string bstrName, string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override string Path
        {
            get { throw new System.NotImplementedException("The method or operation is not implemented."); }
        }


        public override string Run(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override int Size
        {
            get { throw new System.NotImplementedException("The method or operation is not implemented."); }
        }

        public override string Type
        {
            get { throw new System.NotImplementedException("The method or operation is not implemented."); }
        }

        public override object Value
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


        #region ★重要★ワトソンIoTCAOの情報を取得（必須実装部分）★
        // ★重要★CAOオブジェクトの列挙と生成（必須実装部分）★
        public override object get_FileNames(string bstrOption)
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Reads the static map that the controller constructor creates, so a controller must exist
        /// first. As that constructor seeds the map, no entry has File as its parent, and the
        /// result is an empty array.
        /// </summary>
        public override object get_VariableNames(string bstrOption)
        {
            List<string> list = new List<string>();

            foreach (SystemVariableInfo info in CaoManagedProvController.systemVariableMap.Keys)
            {
                if (info.ParentObject == ParentObjectType.File)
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
        /// Each nested file is a new, empty instance; the name and option are not used.
        /// </summary>
        protected override ORiN2.ManagedCaoProvBase.CaoManagedProvFileBase CreateFile(string name, string option)
        {
            return new CaoManagedProvFile();
        }


        /// <summary>
        /// Variables under a file are also fresh instances with no link back to the file.
        /// </summary>
        protected override ORiN2.ManagedCaoProvBase.CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            return new CaoManagedProvVariable();
        }
        #endregion
    }
}

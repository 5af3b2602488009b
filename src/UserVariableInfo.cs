/*
 * Keys the controller's user-defined variable map by parent object type and name, with the same
 * entry serving as key and value. Equals, GetHashCode and CompareTo all ignore the name's case, so
 * the three agree with one another.
 */
using System;
using System.Runtime.InteropServices;

namespace CaoProvIBMWatsonIoTPlatform
{
    [ComVisible(false)]
    public class UserVariableInfo : IComparable<UserVariableInfo>
    {
        private string _name;
        private ParentObjectType _parentObject;

        public UserVariableInfo(ParentObjectType parent, string name)
        {
            this._parentObject = parent;
            this._name = name;
        }

        //親オブジェクト
        public ParentObjectType ParentObject
        {
            get { return _parentObject; }
        }

        //ユーザ定義変数名
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Returns false for null or for an object of another type. Otherwise the parents must
        /// match and the names must match after ToUpper; for example, "put" and "PUT" under
        /// Controller are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            UserVariableInfo info = obj as UserVariableInfo;
            if (info == null)
            {
                return false;
            }

            return ((this.ParentObject == info.ParentObject) && (this.Name.ToUpper() == info.Name.ToUpper()));
        }

        public override int GetHashCode()
        {
            // Built from the same parent and upper-cased name that Equals uses, which keeps
            // hashing consistent with equality.
            return String.Format("{0}\t{1}", this.ParentObject, this.Name.ToUpper()).GetHashCode();
        }

        #region IComparable メンバー

        /// <summary>
        /// Sorts by parent first; names break ties and are compared in upper case.
        /// </summary>
        public int CompareTo(UserVariableInfo other)
        {
            int i = ParentObject.CompareTo(other.ParentObject);
            if (i == 0)
            {
                i = Name.ToUpper().CompareTo(other.Name.ToUpper());
            }

            return i;
        }

        #endregion
    }
}

/*
 * Identifies a system variable by parent object type and name; the same instance serves as both
 * key and value in the controller's static map. Equality, hashing and ordering all treat the name
 * case-insensitively, so map lookups and overwrites ignore letter case.
 */
using System;
using System.Runtime.InteropServices;

namespace CaoProvIBMWatsonIoTPlatform
{
    [ComVisible(false)]
    public class SystemVariableInfo : IComparable<SystemVariableInfo>
    {
        private string _name;
        private ParentObjectType _parentObject;

        public SystemVariableInfo(ParentObjectType parent, string name)
        {
            this._parentObject = parent;
            this._name = name;
        }

        //親オブジェクト
        public ParentObjectType ParentObject
        {
            get { return _parentObject; }
        }

        //システム変数名
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Example: (Controller, "abc") equals (Controller, "ABC"), while the same name under Robot
        /// does not. The name must not be null, because it is upper-cased.
        /// </summary>
        public override bool Equals(object obj)
        {
            SystemVariableInfo info = obj as SystemVariableInfo;
            if (info == null)
            {
                return false;
            }

            return ((this.ParentObject == info.ParentObject) && (this.Name.ToUpper() == info.Name.ToUpper()));
        }

        public override int GetHashCode()
        {
            // Hashes the parent together with the upper-cased name, so objects that are equal
            // under Equals share a hash code.
            return String.Format("{0}\t{1}", this.ParentObject, this.Name.ToUpper()).GetHashCode();
        }

        #region IComparable メンバー

        /// <summary>
        /// Orders by parent enum value first, then by upper-cased name.
        /// </summary>
        public int CompareTo(SystemVariableInfo other)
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

/*
 * Supplies the provider's Command object, which the controller's CreateCommand returns as a new
 * instance for any requested name. It keeps no fields, its initialization and dispose hooks do
 * nothing, and it is marked serializable but hidden from COM registration.
 */
using System;
using System.Runtime.InteropServices;

namespace CaoProvIBMWatsonIoTPlatform
{
    [ComVisible(false)]
    [Serializable]
    public class CaoManagedProvCommand : ORiN2.ManagedCaoProvBase.CaoManagedProvCommandBase
    {
        /// <summary>
        /// Accepts any name, option and parent without storing them, so every command starts out
        /// empty and independent of its controller.
        /// </summary>
        protected override void FinalInitialize(string bstrName, string bstrOption, ORiN2.ManagedCaoProvBase.CaoManagedProvBase parent)
        {
        }
        /// <summary>
        /// No managed or unmanaged resources are owned, so both dispose overrides are left empty.
        /// </summary>
        protected override void DisposeManagedObjects()
        {
        }
        protected override void DisposeUnmanagedObjects()
        {
        }

        public override int Attribute
        {
            get { throw new System.NotImplementedException("The method or operation is not implemented."); }
        }

        public override void Cancel()
        {
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        public override object Execute(int lOption)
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

        public override object Parameters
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

        public override int State
        {
            get { throw new System.NotImplementedException("The method or operation is not implemented."); }
        }

        public override int Timeout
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
    }
}

using System.ComponentModel;
using System.Configuration.Install;
using ORiN2.ManagedCaoProvBase;

namespace CaoProvIBMWatsonIoTPlatform
{
    /// <summary>
    /// The installer runs this class during install, commit, rollback and uninstall.
    /// </summary>
    [RunInstaller(true)]
    public class ProviderInstaller : Installer
    {
        /// <summary>
        /// このプロジェクトがインストールされて
        /// アウトインストールされた後に呼ばれるメソッド
        /// </summary>
        /// <param name="stateSaver">
        /// The state of the computer after installation.
        /// </param>
        public override void Commit(System.Collections.IDictionary stateSaver)
        {
            // COM registration is done at Commit, after every install step has succeeded.
            CaoManagedProvController.RegisterFunction(typeof(CaoManagedProvController));
        }

        /// <summary>
        /// Rolls back an attempted installation.
        /// </summary>
        /// <param name="savedState">The computer's state after installation.</param>
        public override void Rollback(System.Collections.IDictionary savedState)
        {
            // 失敗した時にuninstall
            CaoManagedProvController.UnregisterFunction(typeof(CaoManagedProvController));
        }

        /// <summary>
        /// uninstallする前に呼ばれるメソッド
        /// </summary>
        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            // Unregisters the COM server so the provider is no longer reachable once removed.
            CaoManagedProvController.UnregisterFunction(typeof(CaoManagedProvController));
        }

    }
}

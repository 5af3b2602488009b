/*
 * Checks the provider executable and its installer. Started under mono, the program prints its
 * ProgID and CLSID and keeps running until its standard input closes. ProviderInstaller.Commit
 * writes the COM registration under HKEY_CLASSES_ROOT, and Uninstall removes it again.
 */
using System;
using System.Collections;
using CaoProvIBMWatsonIoTPlatform;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The provider's start and install.
    /// </summary>
    public class ProgramTests
    {
        private const string ProgId = "CaoProv.IBM.WatsonIoTPlatform";
        /// <summary>
        /// Relative to HKEY_CLASSES_ROOT, and the same CLSID the program prints at start.
        /// </summary>
        private const string Clsid = @"CLSID\{2e43db77-acaa-4c8d-b527-b21280ff5b7b}";

        [Fact]
        public void ServesTheControllerUntilStandardInputCloses()
        {
            using (Tool program = new Tool("mono", System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CaoProvIBMWatsonIoTPlatform.exe")))
            {
                Assert.Single(program.WaitFor(ProgId + " {2e43db77-acaa-4c8d-b527-b21280ff5b7b}"));
                Assert.False(program.Process.HasExited);

                // Closing standard input is the shutdown signal, and the 10000 ms limit makes a
                // hang fail rather than block the run.
                program.Process.StandardInput.Close();
                Assert.True(program.Process.WaitForExit(10000));
            }
        }

        [Fact]
        public void CommitRegistersAndUninstallRemoves()
        {
            ProviderInstaller installer = new ProviderInstaller();
            installer.Commit(new Hashtable());
            try
            {
                Assert.Equal("{2e43db77-acaa-4c8d-b527-b21280ff5b7b}", Registry.ClassesRoot.OpenSubKey(ProgId + @"\CLSID").GetValue(""));
                Assert.Equal(ProgId, Registry.ClassesRoot.OpenSubKey(Clsid + @"\ProgID").GetValue(""));
                // LocalServer32 names the assembly that holds the controller, so COM starts the
                // provider as an out-of-process server.
                Assert.Equal(typeof(CaoManagedProvController).Assembly.Location, Registry.ClassesRoot.OpenSubKey(Clsid + @"\LocalServer32").GetValue(""));
            }
            finally
            {
                // Uninstall runs in finally so the keys are removed even after a failed check; the
                // asserts below confirm that both trees are gone.
                installer.Uninstall(new Hashtable());
            }
            Assert.Null(Registry.ClassesRoot.OpenSubKey(ProgId));
            Assert.Null(Registry.ClassesRoot.OpenSubKey(Clsid));
        }
    }
}

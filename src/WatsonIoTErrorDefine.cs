/*
 * Holds the provider's error message texts, a log level enum and the debug logging helpers.
 * WriteLine builds one message, adding an exception's message and HResult when one is given, and
 * hands it to a file writer and a trace writer. The file writer only writes after LogFileOpen has
 * created its stream in the temp folder.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace CaoProvIBMWatsonIoTPlatform
{
    public static class WatsonIoTErrorDefine
    {
        public static readonly string E_ARGUMENTEXCEPTION = "Represents one or more errors that occur during application execution.";
        public static readonly string E_ARGUMENTEXCEPTION_OPTION = "The connection string is missing the Option.";
        public static readonly string E_ARGUMENTEXCEPTION_PROTOCOL = "The connection string is missing the protocol.";
        public static readonly string E_ARGUMENTEXCEPTION_FAILED_CONNECT_HTTP = "HTTP Connection Failed.";
        public static readonly string E_EXCEPTION_FAILED_CONNECT_MQTT = "MQTT Connection Failed.";
        public static readonly string E_EXCEPTION_FAILED_PUBLISH_MQTT = "MQTT Publish Failed.";
        public static readonly string E_EXCEPTION_FAILED_POST_HTTP = "HTTP PostRequest Failed.";

        // ログフラグ.
        [Flags()]
        public enum FlagLL
        {
            fllvDebug = 0,
            fllvInfo = 1,
            fllvWarn = 2,
            fllvError = 3,
            fllvFatal = 4
        };

        /// <summary>
        /// ログ出力（ファイル、デバッグビューへの出力）
        /// </summary>
        public static void WriteLine(string sMsgBase, Exception ex = null, FlagLL fll = FlagLL.fllvDebug)
        {
            string sMsg;
            if (ex == null)
            {
                sMsg = sMsgBase;
            }
            else
            {
                // Example: base "Send", message "Timeout" and HResult -2146233088 give
                // "Send:Timeout(0x80131500)", since X prints a negative int as its
                // two's-complement hex.
                sMsg = string.Format("{0}:{1}(0x{2:X})", sMsgBase, ex.Message, ex.HResult);
            }

            // Each call, with the formatting done above it, is only compiled in when its symbol,
            // DEBUG_LOGFILEOUT or DEBUG_VIEWOUT, is defined.
            LogFileWriteLine(sMsg);
            LogDebugViewWriteLine(sMsg);
        }

        /// <summary>
        /// Shared by the three file methods. It is null until LogFileOpen runs, and while it is
        /// null LogFileWriteLine writes nothing.
        /// </summary>
        private static StreamWriter _sWriter = null;
        [Conditional("DEBUG_LOGFILEOUT")]
        public static void LogFileOpen()
        {
            // GetTempPath ends with a separator, so GetDirectoryName trims it and the separator is
            // added back before "App.log". The writer appends to an existing file.
            string sFile = Path.GetDirectoryName(Path.GetTempPath());
            sFile = sFile + Path.DirectorySeparatorChar.ToString() + "App.log";
            _sWriter = new StreamWriter( sFile, true);
        }
        [Conditional("DEBUG_LOGFILEOUT")]
        public static void LogFileClose()
        {
            if (_sWriter == null) return;
            _sWriter.Flush();
            _sWriter.Close();
        }
        [Conditional("DEBUG_LOGFILEOUT")]
        public static void LogFileWriteLine(string sLog)
        {
            if (_sWriter == null) return;
            DateTime time = DateTime.Now;
            _sWriter.WriteLine(string.Format("{0} {1}", time.ToString("hh:mm:ss.fff"), sLog));
            // Flushing each line keeps the file complete up to the last message even if the
            // process ends without LogFileClose.
            _sWriter.Flush();
        }

        [Conditional("DEBUG_VIEWOUT")]
        public static void LogDebugViewWriteLine(string sLog)
        {
            DateTime time = DateTime.Now;
            // Goes to the Trace listeners, such as a debugger's output view.
            Trace.WriteLine(string.Format("{0} {1}", time.ToString("hh:mm:ss.fff"), sLog));
        }
    }
}

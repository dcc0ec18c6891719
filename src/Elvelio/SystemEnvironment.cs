/*
 * Writes four information-level log lines about the host: the OS version string, the runtime name
 * with its CLR version, whether the OS and the process are 64-bit, and the processor count.
 */
using System;
using System.Diagnostics;

namespace Elvelio
{
    /// <summary>
    /// 実行環境の情報を取得してログに記録するクラス
    /// </summary>
    public class SystemEnvironment
    {
        /// <summary>
        /// OS、ランタイム、ビット数、プロセッサ数を記録する
        /// </summary>
        public void LogEnvironment(LogWriter oLogWriter)
        {
            oLogWriter.LogMessage(TraceEventType.Information, "OS：" + Environment.OSVersion.VersionString);
            oLogWriter.LogMessage(TraceEventType.Information, "ランタイム：" + RuntimeName() + " " + Environment.Version.ToString());
            oLogWriter.LogMessage(TraceEventType.Information, "64 ビット OS：" + Environment.Is64BitOperatingSystem.ToString() + "、64 ビットプロセス：" + Environment.Is64BitProcess.ToString());
            oLogWriter.LogMessage(TraceEventType.Information, "プロセッサ数：" + Environment.ProcessorCount.ToString());
        }

        private string RuntimeName()
        {
            // Mono is detected by whether the type "Mono.Runtime" can be resolved; any other
            // runtime is reported as ".NET Framework".
            return (Type.GetType("Mono.Runtime") != null) ? "Mono" : ".NET Framework";
        }
    }
}

/*
 * Records every message in LogInfos and in the Trace output. ShowLogMessage also shows Critical,
 * Error, Warning and Information messages in an OK message box owned by MainForm, titled with
 * ApplicationName. With ShowsMessageBox false the messages are recorded but no box appears.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

namespace Elvelio
{
    /// <summary>
    /// ログを記録し、必要に応じてメッセージボックスで表示するクラス
    /// </summary>
    public class LogWriter
    {
        /// <summary>メッセージボックスのタイトル </summary>
        public string ApplicationName { get; set; }
        /// <summary>メッセージボックスの親ウィンドウ </summary>
        public IWin32Window MainForm { get; set; }
        /// <summary>false ならメッセージボックスを出さずに記録だけする（自動テスト用） </summary>
        public bool ShowsMessageBox { get; set; }
        /// <summary>記録したログ </summary>
        public List<LogInfo> LogInfos { get; private set; }

        public LogWriter(string oApplicationName)
        {
            this.ApplicationName = oApplicationName;
            this.ShowsMessageBox = true;
            // The list only grows, one entry per LogMessage call, and is never cleared here.
            this.LogInfos = new List<LogInfo>();
        }

        /// <summary>
        /// ログを記録する
        /// </summary>
        public void LogMessage(TraceEventType oEventType, string oMessage)
        {
            this.LogInfos.Add(new LogInfo(oEventType, oMessage));
            Trace.WriteLine(oEventType.ToString() + ": " + oMessage);
        }

        /// <summary>
        /// ログを記録し、エラー・警告・情報はメッセージボックスでも表示する（詳細や状況の記録は表示しない）
        /// </summary>
        public void ShowLogMessage(TraceEventType oEventType, string oMessage)
        {
            // Logging comes first, so Verbose, suppressed and other messages are still recorded
            // even when no box is shown.
            LogMessage(oEventType, oMessage);

            MessageBoxIcon tIcon;
            switch (oEventType)
            {
                case TraceEventType.Critical:
                case TraceEventType.Error:
                    tIcon = MessageBoxIcon.Error;
                    break;
                case TraceEventType.Warning:
                    tIcon = MessageBoxIcon.Warning;
                    break;
                case TraceEventType.Information:
                    tIcon = MessageBoxIcon.Information;
                    break;
                // Any other event type (Verbose, Start, Stop and so on) is recorded only, whatever
                // ShowsMessageBox is set to.
                default:
                    return;
            }
            if (!this.ShowsMessageBox)
            {
                return;
            }
            MessageBox.Show(this.MainForm, oMessage, this.ApplicationName, MessageBoxButtons.OK, tIcon);
        }
    }
}

/*
 * Starts Updater.exe from the program's own folder and passes the launcher's properties to it as
 * command-line switches. Callers set the properties first and then call Launch. Arguments builds
 * one quoted "/Name=Value" token per value through Argument. If the process cannot be started, the
 * error is logged when LogWriter is set and reported as StatusT.Error instead of being thrown.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Elvelio
{
    /// <summary>
    /// プログラム本体と同じフォルダーにある更新プログラムを、このクラスのプロパティを引数として起動するクラス
    /// </summary>
    public class UpdaterLauncher
    {
        /// <summary>更新プログラムのファイル名 </summary>
        private const string FILE_NAME_UPDATER = "Updater.exe";

        public string ID { get; set; }
        public string Name { get; set; }
        /// <summary>更新確認を始めるまでの待ち時間（秒） </summary>
        public int Wait { get; set; }
        public string UpdateRss { get; set; }
        public string LatestRss { get; set; }
        public string CurrentVer { get; set; }
        public LogWriter LogWriter { get; set; }
        public bool ForceShow { get; set; }
        /// <summary>更新プログラムからの通知先ウィンドウ </summary>
        public IntPtr NotifyHWnd { get; set; }
        public bool ClearUpdateCache { get; set; }
        public bool ForceInstall { get; set; }

        /// <summary>
        /// 更新プログラムを起動する。起動できなければ記録して StatusT.Error を返す。
        /// </summary>
        public StatusT Launch(bool oForceShow)
        {
            try
            {
                // BaseDirectory is used rather than the current directory, so the path points next
                // to the program however it was started.
                string tPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FILE_NAME_UPDATER);
                ProcessStartInfo tStartInfo = new ProcessStartInfo(tPath, Arguments(oForceShow));
                tStartInfo.UseShellExecute = false;
                Process.Start(tStartInfo);
                // Ok means only that the process was started; the updater is not waited for.
                return StatusT.Ok;
            }
            catch (Exception oEx)
            {
                if (this.LogWriter != null)
                {
                    this.LogWriter.LogMessage(TraceEventType.Error, "更新プログラムを起動できませんでした：\n" + oEx.Message);
                }
                return StatusT.Error;
            }
        }

        private string Arguments(bool oForceShow)
        {
            // The ForceShow switch comes from the oForceShow parameter, not from the ForceShow
            // property. LogWriter is not passed on.
            return Argument("ID", this.ID) + Argument("Name", this.Name) + Argument("Wait", this.Wait.ToString())
                    + Argument("UpdateRss", this.UpdateRss) + Argument("LatestRss", this.LatestRss)
                    + Argument("CurrentVer", this.CurrentVer) + Argument("ForceShow", oForceShow.ToString())
                    + Argument("NotifyHWnd", this.NotifyHWnd.ToString()) + Argument("ClearUpdateCache", this.ClearUpdateCache.ToString())
                    + Argument("ForceInstall", this.ForceInstall.ToString());
        }

        private string Argument(string oName, string oValue)
        {
            // For example, Argument("Wait", "5") gives "/Wait=5" in double quotes plus a trailing
            // space, so a value with spaces stays one argument.
            return "\"/" + oName + "=" + oValue + "\" ";
        }
    }
}

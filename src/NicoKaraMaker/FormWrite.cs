/*
 * Runs the output graph that the caller built while showing its progress, then closes with a
 * DialogResult that tells how the output ended. On Shown it sizes the progress bar from the
 * karaoke filter's frame estimate, starts the graph and enables a timer. Each tick rethrows any
 * error the filter recorded, refreshes the count and, on completion, stops the graph and closes
 * with OK. Cancel closes with Cancel. A failure while starting or polling goes to EndWithError,
 * which closes with Abort.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using DirectShowLib;
using Elvelio;
using Elvelio.NkmShared;

namespace NicoKaraMaker
{
    /// <summary>
    /// 動画出力の進捗を表示するダイアログ
    /// 表示されると WriteGraphManager を再生し、完了したら OK、中止やエラーではそれ以外で閉じる
    /// </summary>
    public partial class FormWrite : Form
    {
        private LogWriter mLogWriter;

        /// <summary>出力に使うグラフ（呼び出し側が構築し、破棄する）</summary>
        public GraphManager WriteGraphManager { get; set; }

        public FormWrite(LogWriter oLogWriter)
        {
            InitializeComponent();

            mLogWriter = oLogWriter;
        }

        /// <summary>
        /// 出力中の映像を表示する領域
        /// </summary>
        public Control Screen()
        {
            return PanelScreen;
        }

        /// <summary>
        /// 出力設定をラベルに表示
        /// </summary>
        public void SetLabelSettings(ProjectSettings oProjectSettings)
        {
            LabelSourceMovie.Text = "元動画：" + oProjectSettings.SourceMoviePath;
            LabelLyrics.Text = "歌詞ファイル：" + oProjectSettings.LyricsPath;
            LabelDestMovie.Text = "出力先：" + oProjectSettings.DestMoviePath;
            // The name table is indexed by the enum's numeric value, so its order has to follow
            // the order in which DestFormat's members are declared.
            LabelDestFormat.Text = "出力形式：" + NkmCommon.DEST_FORMAT_NAMES[(int)oProjectSettings.DestFormat];
        }

        private void ButtonCancel_Click(object oSender, EventArgs oEventArgs)
        {
            try
            {
                // The timer is stopped before the graph, so no later tick can poll the stopped
                // graph and close the dialog with OK after a cancel.
                TimerProgress.Enabled = false;
                WriteGraphManager.Stop();
                mLogWriter.LogMessage(TraceEventType.Information, "動画出力を中止しました。");
            }
            catch (Exception oEx)
            {
                mLogWriter.ShowLogMessage(TraceEventType.Error, "動画出力中止時エラー：\n" + oEx.Message);
            }
            // This is set outside the try, so the modal dialog closes as Cancel even when stopping
            // the graph failed.
            DialogResult = DialogResult.Cancel;
        }

        private void FormWrite_Shown(object oSender, EventArgs oEventArgs)
        {
            try
            {
                // Maximum is set before the first UpdateProgress call, because the clamp there
                // reads it.
                ProgressBarWrite.Maximum = WriteGraphManager.KaraokeFilter.NumMaxFrames;
                UpdateProgress();
                WriteGraphManager.Run();
                TimerProgress.Enabled = true;
            }
            catch (Exception oEx)
            {
                EndWithError(oEx);
            }
        }

        private void TimerProgress_Tick(object oSender, EventArgs oEventArgs)
        {
            try
            {
                // BufferCB で起きたエラーはここで例外になる
                WriteGraphManager.KaraokeFilter.ThrowIfError();
                UpdateProgress();

                if (WriteGraphManager.ExitCode() == EventCode.Complete)
                {
                    TimerProgress.Enabled = false;
                    WriteGraphManager.Stop();
                    mLogWriter.ShowLogMessage(TraceEventType.Information, "動画出力が完了しました。\n" + WriteGraphManager.DestMoviePath);
                    DialogResult = DialogResult.OK;
                }
            }
            catch (Exception oEx)
            {
                EndWithError(oEx);
            }
        }

        /// <summary>
        /// エラーを表示して出力を中止する
        /// </summary>
        private void EndWithError(Exception oEx)
        {
            TimerProgress.Enabled = false;
            try
            {
                // 出力先ファイルを閉じるため、グラフを止める
                WriteGraphManager.Stop();
            }
            catch (Exception)
            {
            }
            mLogWriter.ShowLogMessage(TraceEventType.Error, "動画出力時エラー：\n" + oEx.Message);
            // Abort is kept apart from the user's Cancel, so the caller can tell that the output
            // failed.
            DialogResult = DialogResult.Abort;
        }

        /// <summary>
        /// 描画済みフレーム数をプログレスバーとラベルに表示
        /// </summary>
        private void UpdateProgress()
        {
            int lNumDrawnFrames = WriteGraphManager.KaraokeFilter.NumDrawnFrames;
            // NumMaxFrames は余裕を持たせた概算なので、超えた分は切り詰める
            ProgressBarWrite.Value = Math.Min(lNumDrawnFrames, ProgressBarWrite.Maximum);
            // The label shows the raw count against the estimate, so it may read more than the
            // maximum, for example "1,210 / 1,200 フレーム", while the bar stays full.
            LabelFrames.Text = lNumDrawnFrames.ToString("#,0") + " / " + WriteGraphManager.KaraokeFilter.NumMaxFrames.ToString("#,0") + " フレーム";
        }
    }
}

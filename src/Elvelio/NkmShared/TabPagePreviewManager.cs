/*
 * Manages the preview tab: it builds a video panel and a strip of playback controls once, then
 * prepares the playback graph each time the tab is activated. Activation validates the project,
 * rebuilds the graph when the source movie has changed, and reapplies the checkbox and volume
 * settings that could not be applied while there was no graph. The play/pause, step and stop
 * buttons move PreviewState between Stopped, Running and Paused, and SetPreviewState keeps the
 * button image and the position timer in step with it. While running, the timer pushes the
 * position to the filter, seek bar and label, checks for filter errors and detects the end of
 * playback. CreateComponents must run before Activated, because activation uses the panels and
 * controls it creates.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DirectShowLib;
using NicoKaraMaker;
using NicoKaraMaker.Properties;

namespace Elvelio.NkmShared
{
    /// <summary>
    /// 「プレビュー」タブページのマネージャです。
    /// </summary>
    public class TabPagePreviewManager : TabPageManager
    {
        /// <summary>
        /// シークバーの最大値を取得します。
        /// </summary>
        private const int SEEK_BAR_MAXIMUM = 1000;

        /// <summary>
        /// 音量バーの最大値を取得します（GraphManager.SetVolume は 0～100 で 0 が最大）。
        /// </summary>
        private const int VOLUME_BAR_MAXIMUM = 100;

        /// <summary>
        /// 再生位置を更新する間隔 [ms] を取得します。
        /// </summary>
        private const int POSITION_TIMER_INTERVAL = 50;

        /// <summary>
        /// プレビュー用のフィルターグラフ
        /// </summary>
        private GraphManager mGraphManager;

        /// <summary>
        /// 映像を表示するパネル
        /// </summary>
        private Panel mPanelScreen;

        /// <summary>
        /// 操作用のコンポーネントを載せるパネル
        /// </summary>
        private Panel mPanelOperation;

        /// <summary>
        /// 再生／一時停止ボタン
        /// </summary>
        private Button mButtonPlayPause;

        /// <summary>
        /// 停止ボタン
        /// </summary>
        private Button mButtonStop;

        /// <summary>
        /// コマ送りボタン
        /// </summary>
        private Button mButtonStep;

        /// <summary>
        /// シークバー
        /// </summary>
        private TrackBar mTrackBarSeek;

        /// <summary>
        /// 音量バー
        /// </summary>
        private TrackBar mTrackBarVolume;

        /// <summary>
        /// 簡易モードのチェックボックス
        /// </summary>
        private CheckBox mCheckBoxEasyMode;

        /// <summary>
        /// 経過時間表示のチェックボックス
        /// </summary>
        private CheckBox mCheckBoxTimeStamp;

        /// <summary>
        /// 再生位置のラベル
        /// </summary>
        private Label mLabelPosition;

        /// <summary>
        /// 再生中に再生位置を更新するタイマー
        /// </summary>
        private Timer mTimerPosition;

        /// <summary>
        /// プレビューの状態を取得します。
        /// </summary>
        public PreviewState PreviewState { get; private set; }

        public TabPagePreviewManager(FormNicoKaraMaker oMainForm, TabPageManagerIndex oTargetPageIndex)
            : base(oMainForm, oTargetPageIndex)
        {
        }

        /// <summary>
        /// タブが選択された：フィルターグラフを準備する
        /// </summary>
        public override void Activated()
        {
            // The base call runs UpdateComponents when invalidated; this class does not override
            // it, so that only clears the flag.
            base.Activated();

            try
            {
                // 元動画が変わったら作り直す
                if (this.MainForm.mCurrentProjectSettings.IsSourceMoviePathChanged)
                {
                    // The old graph is released only when the movie path has changed, and the flag
                    // is cleared at once so later activations reuse the graph.
                    this.mGraphManager = NkmCommon.DisposeResource(this.mGraphManager);
                    this.MainForm.mCurrentProjectSettings.IsSourceMoviePathChanged = false;
                }

                // The controls stay disabled if anything below throws, because the re-enable at
                // the end of the try is skipped, so the buttons cannot act on a graph that failed
                // to set up.
                this.mPanelOperation.Enabled = false;
                // Invalid settings throw here, and the catch shows the reason.
                this.MainForm.CheckProjectSettings(TabPageManagerIndex.Preview);
                // The field is passed by ref so the main form can store a newly built graph in it,
                // with the screen panel as the place for the video.
                this.MainForm.SetupGraphIfNeeded(ref this.mGraphManager, true, this.mPanelScreen);

                // Checkbox changes made while no graph existed were ignored by their handlers, so
                // they are applied here.
                this.mGraphManager.KaraokeFilter.EasyMode = this.mCheckBoxEasyMode.Checked;
                this.mGraphManager.KaraokeFilter.TimeStampMode = this.mCheckBoxTimeStamp.Checked;
                // The bar is inverted because SetVolume treats 0 as loudest; for example, a bar
                // value of 30 sends 70, and the initial 100 sends 0.
                this.mGraphManager.SetVolume(VOLUME_BAR_MAXIMUM - this.mTrackBarVolume.Value);
                UpdatePosition();
                this.mPanelOperation.Enabled = true;
            }
            catch (Exception oEx)
            {
                this.MainForm.mLogWriter.ShowLogMessage(TraceEventType.Error, "プレビューできません：\n" + oEx.Message);
            }
        }

        /// <summary>
        /// 再生／一時停止ボタンクリック
        /// </summary>
        private void ButtonPlayPause_Click(object oSender, EventArgs oEventArgs)
        {
            try
            {
                if (this.PreviewState == PreviewState.Running)
                {
                    // 停止しても再生位置は保たれるので、次の再生はここから続く
                    this.mGraphManager.Stop();
                    SetPreviewState(PreviewState.Paused);
                }
                else
                {
                    if (this.PreviewState == PreviewState.Stopped)
                    {
                        // The drop count is reset only when starting from Stopped, so pausing and
                        // resuming keeps counting over one playthrough, and the total is shown at
                        // the end.
                        this.mGraphManager.KaraokeFilter.NumDropFrames = 0;
                    }
                    this.mGraphManager.Run();
                    SetPreviewState(PreviewState.Running);
                }
            }
            catch (Exception oEx)
            {
                this.MainForm.mLogWriter.ShowLogMessage(TraceEventType.Error, "プレビュー再生時エラー：\n" + oEx.Message);
            }
        }

        /// <summary>
        /// コマ送りボタンクリック
        /// </summary>
        private void ButtonStep_Click(object oSender, EventArgs oEventArgs)
        {
            try
            {
                // Stepping stops a running graph first and always leaves the state Paused, even
                // when it was Stopped.
                if (this.PreviewState == PreviewState.Running)
                {
                    this.mGraphManager.Stop();
                }
                this.mGraphManager.Step();
                SetPreviewState(PreviewState.Paused);
                UpdatePosition();
                // Checking the filter after the step sends any rendering error to the catch below.
                this.mGraphManager.KaraokeFilter.ThrowIfError();
            }
            catch (Exception oEx)
            {
                this.MainForm.mLogWriter.ShowLogMessage(TraceEventType.Error, "プレビューのコマ送り時エラー：\n" + oEx.Message);
            }
        }

        /// <summary>
        /// 停止ボタンクリック
        /// </summary>
        private void ButtonStop_Click(object oSender, EventArgs oEventArgs)
        {
            try
            {
                StopPreview();
            }
            catch (Exception oEx)
            {
                this.MainForm.mLogWriter.ShowLogMessage(TraceEventType.Error, "プレビュー停止時エラー：\n" + oEx.Message);
            }
        }

        /// <summary>
        /// 簡易モードのチェック変更
        /// </summary>
        private void CheckBoxEasyMode_CheckedChanged(object oSender, EventArgs oEventArgs)
        {
            // Before the first activation there is no graph; the checkbox value is applied later
            // by Activated.
            if (this.mGraphManager == null)
            {
                return;
            }
            this.mGraphManager.KaraokeFilter.EasyMode = this.mCheckBoxEasyMode.Checked;
        }

        /// <summary>
        /// 経過時間表示のチェック変更
        /// </summary>
        private void CheckBoxTimeStamp_CheckedChanged(object oSender, EventArgs oEventArgs)
        {
            if (this.mGraphManager == null)
            {
                return;
            }
            this.mGraphManager.KaraokeFilter.TimeStampMode = this.mCheckBoxTimeStamp.Checked;
        }

        /// <summary>
        /// タブのコンポーネントを作成する
        /// </summary>
        public override void CreateComponents()
        {
            // 映像（残りの領域全体）
            this.mPanelScreen = new Panel();
            this.mPanelScreen.BackColor = Color.Black;
            this.mPanelScreen.Dock = DockStyle.Fill;
            this.MainForm.TabPagePreview.Controls.Add(this.mPanelScreen);

            // 操作（下端）
            this.mPanelOperation = new Panel();
            this.mPanelOperation.Dock = DockStyle.Bottom;
            this.mPanelOperation.Size = new Size(736, 80);
            // The panel stays disabled until an activation succeeds, so the seek handler, which
            // does no null check, never runs without a graph.
            this.mPanelOperation.Enabled = false;
            // The fill panel was added first, so this panel comes later in the collection;
            // WinForms docks later controls first, which reserves the bottom strip before the
            // screen fills the rest.
            this.MainForm.TabPagePreview.Controls.Add(this.mPanelOperation);

            this.mTrackBarSeek = new TrackBar();
            this.mTrackBarSeek.Dock = DockStyle.Top;
            // Values run from 0 to 1000, so each step is a thousandth of the duration.
            this.mTrackBarSeek.Maximum = SEEK_BAR_MAXIMUM;
            this.mTrackBarSeek.TickStyle = TickStyle.None;
            // Scroll is raised by user moves and not when UpdatePosition sets Value, so timer
            // updates do not trigger seeks.
            this.mTrackBarSeek.Scroll += this.TrackBarSeek_Scroll;
            this.mPanelOperation.Controls.Add(this.mTrackBarSeek);
            this.MainForm.ToolTipMain.SetToolTip(this.mTrackBarSeek, "再生位置");

            this.mButtonPlayPause = new Button();
            this.mButtonPlayPause.BackgroundImageLayout = ImageLayout.Zoom;
            this.mButtonPlayPause.Location = new Point(8, 44);
            this.mButtonPlayPause.Size = new Size(32, 28);
            this.mButtonPlayPause.UseVisualStyleBackColor = true;
            // No image is set here; SetPreviewState at the end of this method sets the image and
            // tooltip.
            this.mButtonPlayPause.Click += this.ButtonPlayPause_Click;
            this.mPanelOperation.Controls.Add(this.mButtonPlayPause);

            this.mButtonStop = new Button();
            this.mButtonStop.BackgroundImage = Resources.ButtonStop;
            this.mButtonStop.BackgroundImageLayout = ImageLayout.Zoom;
            this.mButtonStop.Location = new Point(48, 44);
            this.mButtonStop.Size = new Size(32, 28);
            this.mButtonStop.UseVisualStyleBackColor = true;
            this.mButtonStop.Click += this.ButtonStop_Click;
            this.mPanelOperation.Controls.Add(this.mButtonStop);
            this.MainForm.ToolTipMain.SetToolTip(this.mButtonStop, "停止");

            this.mButtonStep = new Button();
            this.mButtonStep.BackgroundImage = Resources.ButtonStep;
            this.mButtonStep.BackgroundImageLayout = ImageLayout.Zoom;
            this.mButtonStep.Location = new Point(88, 44);
            this.mButtonStep.Size = new Size(32, 28);
            this.mButtonStep.UseVisualStyleBackColor = true;
            this.mButtonStep.Click += this.ButtonStep_Click;
            this.mPanelOperation.Controls.Add(this.mButtonStep);
            this.MainForm.ToolTipMain.SetToolTip(this.mButtonStep, "コマ送り");

            this.mLabelPosition = new Label();
            this.mLabelPosition.Location = new Point(128, 50);
            this.mLabelPosition.Size = new Size(160, 20);
            this.mPanelOperation.Controls.Add(this.mLabelPosition);

            this.mCheckBoxEasyMode = new CheckBox();
            this.mCheckBoxEasyMode.Location = new Point(296, 48);
            this.mCheckBoxEasyMode.Size = new Size(96, 20);
            this.mCheckBoxEasyMode.Text = "簡易モード";
            this.mCheckBoxEasyMode.UseVisualStyleBackColor = true;
            this.mCheckBoxEasyMode.CheckedChanged += this.CheckBoxEasyMode_CheckedChanged;
            this.mPanelOperation.Controls.Add(this.mCheckBoxEasyMode);
            this.MainForm.ToolTipMain.SetToolTip(this.mCheckBoxEasyMode, "影を描画せず、プレビューを軽くします（出力される動画には影響しません）");

            this.mCheckBoxTimeStamp = new CheckBox();
            this.mCheckBoxTimeStamp.Location = new Point(400, 48);
            this.mCheckBoxTimeStamp.Size = new Size(120, 20);
            this.mCheckBoxTimeStamp.Text = "経過時間を表示";
            this.mCheckBoxTimeStamp.UseVisualStyleBackColor = true;
            this.mCheckBoxTimeStamp.CheckedChanged += this.CheckBoxTimeStamp_CheckedChanged;
            this.mPanelOperation.Controls.Add(this.mCheckBoxTimeStamp);
            this.MainForm.ToolTipMain.SetToolTip(this.mCheckBoxTimeStamp, "映像の左上に経過時間を表示します");

            Label tLabel = new Label();
            tLabel.Location = new Point(528, 50);
            tLabel.Size = new Size(40, 20);
            tLabel.Text = "音量";
            this.mPanelOperation.Controls.Add(tLabel);

            this.mTrackBarVolume = new TrackBar();
            this.mTrackBarVolume.AutoSize = false;
            this.mTrackBarVolume.Location = new Point(568, 44);
            this.mTrackBarVolume.Size = new Size(160, 28);
            this.mTrackBarVolume.Maximum = VOLUME_BAR_MAXIMUM;
            // Starting at the maximum gives full volume, because the inversion sends 0 to
            // SetVolume.
            this.mTrackBarVolume.Value = VOLUME_BAR_MAXIMUM;
            this.mTrackBarVolume.TickStyle = TickStyle.None;
            this.mTrackBarVolume.Scroll += this.TrackBarVolume_Scroll;
            this.mPanelOperation.Controls.Add(this.mTrackBarVolume);
            this.MainForm.ToolTipMain.SetToolTip(this.mTrackBarVolume, "音量");

            // The Windows Forms timer ticks on the UI thread, so the tick handler can update the
            // controls; it is switched on and off only by SetPreviewState.
            this.mTimerPosition = new Timer();
            this.mTimerPosition.Interval = POSITION_TIMER_INTERVAL;
            this.mTimerPosition.Tick += this.TimerPosition_Tick;

            // This must come last because it sets the play button image and the timer created
            // above.
            SetPreviewState(PreviewState.Stopped);
        }

        /// <summary>
        /// タブの選択が外れた：再生を止める
        /// </summary>
        public override void Deactivated()
        {
            try
            {
                // StopPreview returns early when there is no graph, so leaving the tab before a
                // graph exists does nothing.
                StopPreview();
            }
            catch (Exception oEx)
            {
                this.MainForm.mLogWriter.ShowLogMessage(TraceEventType.Error, "プレビュー停止時エラー：\n" + oEx.Message);
            }
        }

        /// <summary>
        /// 再生中の定期処理：再生位置を反映し、再生終了を検知する
        /// </summary>
        private void TimerPosition_Tick(object oSender, EventArgs oEventArgs)
        {
            try
            {
                UpdatePosition();
                this.mGraphManager.KaraokeFilter.ThrowIfError();

                // Until the graph reports completion, a tick only refreshes the position and
                // checks for errors.
                if (this.mGraphManager.ExitCode() != EventCode.Complete)
                {
                    return;
                }

                // 再生終了
                StopPreview();
                // The settings flag limits the drop warning to one showing, and playback has
                // already been stopped and rewound before the message appears.
                if (this.mGraphManager.KaraokeFilter.NumDropFrames > 0 && !this.MainForm.mCurrentProjectSettings.IsFrameDropWarningsShown)
                {
                    this.MainForm.mCurrentProjectSettings.IsFrameDropWarningsShown = true;
                    this.MainForm.mLogWriter.ShowLogMessage(TraceEventType.Warning,
                        "プレビューの描画が間に合わず、字幕を省略したフレームがありました（" + this.mGraphManager.KaraokeFilter.NumDropFrames.ToString() + " フレーム）。\n"
                        + "「簡易モード」にすると改善する場合があります。\n"
                        + "出力される動画では、字幕は省略されません。");
                }
            }
            catch (Exception oEx)
            {
                // The timer is disabled first so the failing step does not repeat every 50 ms.
                this.mTimerPosition.Enabled = false;
                this.MainForm.mLogWriter.ShowLogMessage(TraceEventType.Error, "プレビュー再生中エラー：\n" + oEx.Message);
                // A failure while stopping is swallowed, so only the first error is reported.
                try
                {
                    StopPreview();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// シークバー操作
        /// </summary>
        private void TrackBarSeek_Scroll(object oSender, EventArgs oEventArgs)
        {
            try
            {
                // The bar value becomes a fraction of the duration; for example, 250 seeks to
                // 0.25.
                this.mGraphManager.Seek((double)this.mTrackBarSeek.Value / SEEK_BAR_MAXIMUM);
                UpdatePosition();
            }
            catch (Exception oEx)
            {
                this.MainForm.mLogWriter.ShowLogMessage(TraceEventType.Error, "プレビューのシーク時エラー：\n" + oEx.Message);
            }
        }

        /// <summary>
        /// 音量バー操作
        /// </summary>
        private void TrackBarVolume_Scroll(object oSender, EventArgs oEventArgs)
        {
            if (this.mGraphManager == null)
            {
                return;
            }
            this.mGraphManager.SetVolume(VOLUME_BAR_MAXIMUM - this.mTrackBarVolume.Value);
        }

        /// <summary>
        /// 状態を設定し、再生／一時停止ボタンとタイマーを状態に合わせる
        /// </summary>
        private void SetPreviewState(PreviewState oPreviewState)
        {
            this.PreviewState = oPreviewState;
            if (oPreviewState == PreviewState.Running)
            {
                this.mButtonPlayPause.BackgroundImage = Resources.ButtonPause;
                this.MainForm.ToolTipMain.SetToolTip(this.mButtonPlayPause, "一時停止");
            }
            else
            {
                this.mButtonPlayPause.BackgroundImage = Resources.ButtonPlay;
                this.MainForm.ToolTipMain.SetToolTip(this.mButtonPlayPause, "再生");
            }
            // The timer runs only while playing, so a pause or stop freezes the position display.
            this.mTimerPosition.Enabled = oPreviewState == PreviewState.Running;
        }

        /// <summary>
        /// 停止して先頭に戻る
        /// </summary>
        private void StopPreview()
        {
            if (this.mGraphManager == null)
            {
                return;
            }
            this.mGraphManager.Stop();
            SetPreviewState(PreviewState.Stopped);
            // Rewinding comes after the stop, and UpdatePosition then shows the start position.
            this.mGraphManager.Seek(0);
            UpdatePosition();
        }

        /// <summary>
        /// 再生位置をカラオケフィルター・シークバー・ラベルに反映する
        /// </summary>
        private void UpdatePosition()
        {
            // Both values are in 100 ns units, as the division by 10000 to milliseconds below
            // assumes.
            long tPosition = this.mGraphManager.Position();
            long tDuration = this.mGraphManager.Duration();

            // 100ns -> ms
            this.mGraphManager.KaraokeFilter.CachedPosition = (int)(tPosition / 10000);
            // Multiplying before dividing keeps precision in long arithmetic; for example, a
            // position of 25,000,000 with a duration of 100,000,000 gives 250.
            this.mTrackBarSeek.Value = (int)(tPosition * SEEK_BAR_MAXIMUM / tDuration);
            // For that example the label shows the time tags for 2500 ms and 10000 ms.
            this.mLabelPosition.Text = NkmCommon.TimeToTimeTag((int)(tPosition / 10000)) + " / " + NkmCommon.TimeToTimeTag((int)(tDuration / 10000));
        }
    }
}

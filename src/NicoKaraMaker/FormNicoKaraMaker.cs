/*
 * Runs the main window: one manager per tab is created, stored in mTabPageManagers, and given this
 * form so it can share the project settings, the persistent settings and the log writer held in
 * public fields. Buttons and menu items mostly forward to the welcome or write manager. Switching
 * tabs calls Deactivated on the previous manager before Activated on the new one. The project flag
 * mIsDirty and the ruby flag mIsRubyDirty decide whether saving is offered before closing. A
 * FileSystemWatcher marks the project and all tabs stale when the lyrics file changes, and a timer
 * flashes a label by swapping its background color.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Elvelio;
using Elvelio.NkmShared;

namespace NicoKaraMaker
{
    /// <summary>
    /// メインウィンドウ
    /// </summary>
    public partial class FormNicoKaraMaker : Form
    {
        /// <summary>ラベルを点滅させる回数（色の切り替え回数） </summary>
        private const int FLASH_LABEL_COUNT = 6;

        /// <summary>現在のプロジェクト </summary>
        public ProjectSettings mCurrentProjectSettings;
        /// <summary>起動をまたいで保持する設定 </summary>
        public NicoKaraMakerSettings mNicoKaraMakerSettings;
        /// <summary>ログ </summary>
        public LogWriter mLogWriter;
        /// <summary>プロジェクトが変更されたか </summary>
        public bool mIsDirty;
        /// <summary>各タブの管理クラス（TabPageManagerIndex 順） </summary>
        public TabPageManager[] mTabPageManagers;

        // ルビが変更されたか（歌詞ファイルへの書き戻しが必要か）
        private bool mIsRubyDirty;
        // 直前に選択されていたタブ
        private int mPrevTabIndex;
        // 点滅中のラベル
        private Label mFlashLabel;
        /// <summary>
        /// State for the current flash: the color shown on even ticks, the color restored on odd
        /// ticks and at the end, and the number of ticks since FlashLabel started it.
        /// </summary>
        private Color mFlashColor;
        private Color mFlashNormalColor;
        private int mFlashCount;

        /// <summary>
        /// InitializeComponent must run first, because JoinTabPageManagerEvents subscribes to
        /// controls that it creates.
        /// </summary>
        public FormNicoKaraMaker()
        {
            InitializeComponent();

            mLogWriter = new LogWriter(NkmCommon.APP_NAME_J);
            mLogWriter.MainForm = this;
            mNicoKaraMakerSettings = new NicoKaraMakerSettings();
            // 新規プロジェクト作成時に参照されるため、空のプロジェクトを用意しておく
            mCurrentProjectSettings = new ProjectSettings();

            // タブの管理クラスを作成
            mTabPageManagers = new TabPageManager[(int)TabPageManagerIndex.End];
            // Each manager goes into the slot of the index it is given. Lookups by
            // TabControlMain.SelectedIndex assume the page order of TabControlMain matches the
            // TabPageManagerIndex order.
            mTabPageManagers[(int)TabPageManagerIndex.Welcome] = new TabPageWelcomeManager(this, TabPageManagerIndex.Welcome);
            mTabPageManagers[(int)TabPageManagerIndex.Source] = new TabPageSourceManager(this, TabPageManagerIndex.Source);
            mTabPageManagers[(int)TabPageManagerIndex.Ruby] = new TabPageRubyManager(this, TabPageManagerIndex.Ruby);
            mTabPageManagers[(int)TabPageManagerIndex.Font] = new TabPageFontManager(this, TabPageManagerIndex.Font);
            mTabPageManagers[(int)TabPageManagerIndex.Layout] = new TabPageLayoutManager(this, TabPageManagerIndex.Layout);
            mTabPageManagers[(int)TabPageManagerIndex.Style] = new TabPageStyleManager(this, TabPageManagerIndex.Style);
            mTabPageManagers[(int)TabPageManagerIndex.Preview] = new TabPagePreviewManager(this, TabPageManagerIndex.Preview);
            mTabPageManagers[(int)TabPageManagerIndex.Write] = new TabPageWriteManager(this, TabPageManagerIndex.Write);
            // CreateComponents is called only after every slot is filled, and event wiring comes
            // after that, because it casts specific slots to their manager types.
            foreach (TabPageManager tTabPageManager in mTabPageManagers)
            {
                tTabPageManager.CreateComponents();
            }
            JoinTabPageManagerEvents();
        }

        /// <summary>
        /// ルビ変更時、歌詞ファイルへ書き戻すためにプロジェクトを保存するかを確認する
        /// </summary>
        public void CheckAndSaveProjectIfRubyDirty()
        {
            // Nothing is asked when the ruby has not been changed.
            if (!IsRubyDirty())
            {
                return;
            }
            // Only Yes saves; the result of SaveProjectIfNamed is ignored here, so the caller
            // continues either way.
            if (MessageBox.Show(this, "ルビが変更されています。\nルビを歌詞ファイルに書き込むため、プロジェクトを保存しますか？", "確認",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
            {
                return;
            }
            WriteManager().SaveProjectIfNamed();
        }

        /// <summary>
        /// プロジェクトが変更されていれば保存するかを確認する
        /// 作業を続けてよい場合は OK、中止する場合は Cancel を返す
        /// </summary>
        public DialogResult CheckAndSaveProjectIfNeeded()
        {
            // Either flag triggers the prompt, so an edited ruby alone is enough to ask about
            // saving on close.
            if (!mIsDirty && !IsRubyDirty())
            {
                return DialogResult.OK;
            }
            switch (MessageBox.Show(this, mCurrentProjectSettings.ProjectName() + " は変更されています。\n保存しますか？", "確認",
                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation))
            {
                case DialogResult.Yes:
                    // Whatever SaveProjectIfNamed returns is passed through, so a non-OK result
                    // from saving also makes the caller stop, just as Cancel does.
                    return WriteManager().SaveProjectIfNamed();
                case DialogResult.No:
                    return DialogResult.OK;
                // Cancel, and closing the message box without choosing, both land here and stop
                // the caller.
                default:
                    return DialogResult.Cancel;
            }
        }

        /// <summary>
        /// 先頭のタブから指定したタブまでの設定を順に確認する（問題があれば例外を投げる）
        /// </summary>
        public void CheckProjectSettings(TabPageManagerIndex oIndex)
        {
            // The upper bound is inclusive, so the selected tab is checked along with every slot
            // from 0. The first manager that throws ends the loop, and later tabs are not checked.
            for (int i = 0; i <= (int)oIndex; i++)
            {
                mTabPageManagers[i].CheckProjectSettings();
            }
        }

        /// <summary>
        /// ラベルとテキストボックスの組を作成する
        /// テキストボックスはラベルの右に置き、Name は "TextBox" + oName とする
        /// </summary>
        public void CreateLabelTextComponents(string oName, Control oParent, int oX, int oY, int oLabelWidth, string oCaption, out Label oLabel, out TextBox oTextBox)
        {
            // Fixed heights (label 20, text box 19) keep the pair on one row. For oX = 8 and
            // oLabelWidth = 80, the 32-pixel-wide text box starts at x = 88, right after the
            // right-aligned caption.
            oLabel = new Label();
            oLabel.Location = new Point(oX, oY);
            oLabel.Size = new Size(oLabelWidth, 20);
            oLabel.Text = oCaption;
            oLabel.TextAlign = ContentAlignment.MiddleRight;
            oParent.Controls.Add(oLabel);

            oTextBox = new TextBox();
            oTextBox.Name = "TextBox" + oName;
            oTextBox.Location = new Point(oX + oLabelWidth, oY);
            oTextBox.Size = new Size(32, 19);
            oParent.Controls.Add(oTextBox);
        }

        /// <summary>
        /// ラベルの背景色を何回か切り替えて目立たせる
        /// </summary>
        public void FlashLabel(Label oLabel, Color oFlashColor, Color oNormalColor)
        {
            // A flash still in progress is cut short: its label gets its normal color back, so it
            // cannot stay in the flash color once the fields point to the new label.
            if (mFlashLabel != null)
            {
                mFlashLabel.BackColor = mFlashNormalColor;
            }
            mFlashLabel = oLabel;
            mFlashColor = oFlashColor;
            mFlashNormalColor = oNormalColor;
            mFlashCount = 0;
            // The flash color is applied at count 0, before the first tick, so the highlight
            // appears at once.
            mFlashLabel.BackColor = mFlashColor;
            TimerFlashLabel.Start();
        }

        /// <summary>
        /// 全タブを更新が必要な状態にし、表示中のタブはすぐに更新する
        /// </summary>
        public void InvalidateAllTabs()
        {
            // Invalidate is called on every manager, including tabs that are not shown.
            foreach (TabPageManager tTabPageManager in mTabPageManagers)
            {
                tTabPageManager.Invalidate();
            }
        }

        public bool IsRubyDirty()
        {
            return mIsRubyDirty;
        }

        public void SelectTabControlMain(int oIndex)
        {
            TabControlMain.SelectedIndex = oIndex;
        }

        /// <summary>
        /// 歌詞ファイルの監視を現在のプロジェクトの歌詞ファイルに合わせる
        /// </summary>
        public void SetFileSystemWatcherLyrics()
        {
            // The watcher is turned off first, so the old file stops being watched even when the
            // new path is empty, missing or cannot be watched.
            FileSystemWatcherLyrics.EnableRaisingEvents = false;
            // With no lyrics path, or a file that does not exist, the watcher stays off.
            if (String.IsNullOrEmpty(mCurrentProjectSettings.LyricsPath) || !File.Exists(mCurrentProjectSettings.LyricsPath))
            {
                return;
            }
            // A failure is only logged, not thrown, so the caller carries on without a watcher.
            try
            {
                // FileSystemWatcher watches a directory, so the path is split into the folder and
                // a file-name filter that matches only the lyrics file.
                FileSystemWatcherLyrics.Path = Path.GetDirectoryName(mCurrentProjectSettings.LyricsPath);
                FileSystemWatcherLyrics.Filter = Path.GetFileName(mCurrentProjectSettings.LyricsPath);
                FileSystemWatcherLyrics.EnableRaisingEvents = true;
            }
            catch (Exception oEx)
            {
                mLogWriter.LogMessage(TraceEventType.Warning, "歌詞ファイルを監視できません：\n" + oEx.Message);
            }
        }

        public void SetRubyDirty(bool oIsRubyDirty)
        {
            mIsRubyDirty = oIsRubyDirty;
        }

        /// <summary>
        /// 必要ならグラフを作成し、現在のプロジェクトで字幕データを準備する
        /// </summary>
        public void SetupGraphIfNeeded(ref GraphManager oGraphManager, bool oIsPreview, Control oScreen)
        {
            // oGraphManager is passed by ref, so a graph created here is stored in the caller's
            // variable and reused on later calls.
            if (oGraphManager == null)
            {
                oGraphManager = new GraphManager(mNicoKaraMakerSettings, mCurrentProjectSettings, oScreen, mLogWriter, oIsPreview);
            }
            // The current project is pushed in on every call, so a reused graph sees the current
            // project's settings before the karaoke data is rebuilt.
            oGraphManager.KaraokeFilter.SetProjectSettings(mCurrentProjectSettings);
            string tWarnings = null;
            oGraphManager.KaraokeFilter.SetupKaraokeData(ref tWarnings);

            // 警告はプロジェクトごとに 1 回だけ表示する
            if (!String.IsNullOrEmpty(tWarnings) && !mCurrentProjectSettings.IsKaraokeDataWarningsShown)
            {
                mLogWriter.ShowLogMessage(TraceEventType.Warning, tWarnings);
                mCurrentProjectSettings.IsKaraokeDataWarningsShown = true;
            }
        }

        /// <summary>
        /// ルビタブの操作説明をステータスバーに表示する
        /// </summary>
        public void ShowRubyStatusMessage()
        {
            ShowStatusMessage("ルビ " + mCurrentProjectSettings.RubyInfos.Count.ToString()
                    + " 件。漢字を選択してルビを入力し、Enter キーで適用します。");
        }

        public void ShowStatusMessage(string oMessage)
        {
            ToolStripStatusLabelMain.Text = oMessage;
        }

        public void UpdateTitleBar()
        {
            // Shows the project name first. For a project named "song" the title is "song - "
            // followed by the app name, a space and the version.
            Text = mCurrentProjectSettings.ProjectName() + " - " + NkmCommon.APP_NAME_J + " " + NkmCommon.APP_VER;
        }

        private void ButtonNewProject_Click(object oSender, EventArgs oEventArgs)
        {
            WelcomeManager().NewProject(true, true);
        }

        /// <summary>
        /// 表示中のタブの設定を確認して、次のタブへ進む
        /// </summary>
        private void ButtonNext_Click(object oSender, EventArgs oEventArgs)
        {
            try
            {
                // The check throws on a problem, which skips the step to the next tab and shows
                // the message instead. On the last tab this button is disabled by
                // TabControlMain_SelectedIndexChanged.
                mTabPageManagers[TabControlMain.SelectedIndex].CheckProjectSettings();
                SelectTabControlMain(TabControlMain.SelectedIndex + 1);
            }
            catch (Exception oEx)
            {
                mLogWriter.ShowLogMessage(TraceEventType.Error, oEx.Message);
            }
        }

        private void ButtonOpenProject_Click(object oSender, EventArgs oEventArgs)
        {
            WelcomeManager().OpenProject();
        }

        /// <summary>
        /// 歌詞ファイルが外部で変更されたら、読み込み直しが必要な状態にする
        /// </summary>
        private void FileSystemWatcherLyrics_Changed(object oSender, FileSystemEventArgs oFileSystemEventArgs)
        {
            // Without karaoke styles the lyrics only need reloading. Once styles exist, the lyrics
            // held in them must be updated instead.
            if (mCurrentProjectSettings.KaraokeStyles.Count == 0)
            {
                mCurrentProjectSettings.IsLyricsPathChanged = true;
            }
            else
            {
                mCurrentProjectSettings.IsLyricsInStylesUpdateNeeded = true;
            }
            // Every tab is invalidated, because the lyrics can feed several tabs.
            InvalidateAllTabs();
            ShowStatusMessage(Path.GetFileName(mCurrentProjectSettings.LyricsPath) + " が更新されました。");
        }

        private void FormNicoKaraMaker_FormClosed(object oSender, FormClosedEventArgs oFormClosedEventArgs)
        {
            try
            {
                // Settings are saved after the window has closed; a failure is logged so closing
                // still completes.
                mNicoKaraMakerSettings.Save();
            }
            catch (Exception oEx)
            {
                mLogWriter.LogMessage(TraceEventType.Error, "設定を保存できませんでした：\n" + oEx.Message);
            }
        }

        private void FormNicoKaraMaker_FormClosing(object oSender, FormClosingEventArgs oFormClosingEventArgs)
        {
            // Only OK lets the window close. Cancel, or a non-OK result from saving, keeps it
            // open.
            if (CheckAndSaveProjectIfNeeded() != DialogResult.OK)
            {
                oFormClosingEventArgs.Cancel = true;
            }
        }

        private void FormNicoKaraMaker_Load(object oSender, EventArgs oEventArgs)
        {
            NkmCommon.LogEnvironmentInfo(mLogWriter);
            UpdateMenuItems();

            // The starting tab is recorded before NewProject, so the first SelectedIndexChanged
            // deactivates the tab that was really shown.
            mPrevTabIndex = TabControlMain.SelectedIndex;
            WelcomeManager().NewProject(false, false);
        }

        /// <summary>
        /// 各タブの管理クラスのイベントハンドラーをコントロールに結び付ける
        /// </summary>
        private void JoinTabPageManagerEvents()
        {
            // The casts assume each slot holds the manager type set up in the constructor; any
            // other type there throws InvalidCastException.
            TabPageSourceManager tSourceManager = (TabPageSourceManager)mTabPageManagers[(int)TabPageManagerIndex.Source];
            ButtonBrowseSourceMovie.Click += tSourceManager.ButtonBrowseSourceMovie_Click;
            ButtonBrowseLyrics.Click += tSourceManager.ButtonBrowseLyrics_Click;
            TextBoxSourceMoviePath.TextChanged += tSourceManager.TextBoxSourceMoviePath_TextChanged;
            TextBoxLyricsPath.TextChanged += tSourceManager.TextBoxLyricsPath_TextChanged;

            TabPageRubyManager tRubyManager = (TabPageRubyManager)mTabPageManagers[(int)TabPageManagerIndex.Ruby];
            ButtonEnlargeLeft.Click += tRubyManager.ButtonEnlargeLeft_Click;
            ButtonEnlargeRight.Click += tRubyManager.ButtonEnlargeRight_Click;
            ButtonNextKanji.Click += tRubyManager.ButtonNextKanji_Click;
            ButtonPrevKanji.Click += tRubyManager.ButtonPrevKanji_Click;
            ButtonSetRuby.Click += tRubyManager.ButtonSetRuby_Click;
            CheckBoxManualTime.CheckedChanged += tRubyManager.CheckBoxManualTime_CheckedChanged;
            DataGridViewLyrics.SelectionChanged += tRubyManager.DataGridViewLyrics_SelectionChanged;
            TextBoxRuby.KeyDown += tRubyManager.TextBoxRuby_KeyDown;

            TabPageStyleManager tStyleManager = (TabPageStyleManager)mTabPageManagers[(int)TabPageManagerIndex.Style];
            ButtonAutoBreak.Click += tStyleManager.ButtonAutoBreak_Click;
            ButtonAutoStyle.Click += tStyleManager.ButtonAutoStyle_Click;
            ButtonDeleteBreak.Click += tStyleManager.ButtonDeleteBreak_Click;
            ButtonPageBreak.Click += tStyleManager.ButtonPageBreak_Click;
            ButtonParagraphBreak.Click += tStyleManager.ButtonParagraphBreak_Click;
            DataGridViewStyle.CellEndEdit += tStyleManager.DataGridViewStyle_CellEndEdit;
            DataGridViewStyle.CellEnter += tStyleManager.DataGridViewStyle_CellEnter;
            DataGridViewStyle.CellValueChanged += tStyleManager.DataGridViewStyle_CellValueChanged;
            DataGridViewStyle.EditingControlShowing += tStyleManager.DataGridViewStyle_EditingControlShowing;
            DataGridViewStyle.SortCompare += tStyleManager.DataGridViewStyle_SortCompare;

            TabPageWriteManager tWriteManager = WriteManager();
            ButtonBrowseDestMovie.Click += tWriteManager.ButtonBrowseDestMovie_Click;
            ButtonSaveProject.Click += tWriteManager.ButtonSaveProject_Click;
            ButtonWrite.Click += tWriteManager.ButtonWrite_Click;
            CheckBoxDoubleFrame.CheckedChanged += tWriteManager.CheckBoxDoubleFrame_CheckedChanged;
            ComboBoxDestFormat.SelectedIndexChanged += tWriteManager.ComboBoxDestFormat_SelectedIndexChanged;
            LinkLabelUploadInfo2.LinkClicked += tWriteManager.LinkLabelUploadInfo2_LinkClicked;
            TextBoxDestMoviePath.TextChanged += tWriteManager.TextBoxDestMoviePath_TextChanged;
        }

        /// <summary>
        /// 色の指定方法を変更し、フォントタブの色入力欄を表示し直す
        /// </summary>
        private void SetColorSpecifyType(ColorSpecifyType oColorSpecifyType)
        {
            // The setting is stored before UpdateMenuItems, which reads it to check the matching
            // menu item.
            mNicoKaraMakerSettings.ColorSpecifyType = oColorSpecifyType;
            UpdateMenuItems();

            TabPageFontManager tFontManager = (TabPageFontManager)mTabPageManagers[(int)TabPageManagerIndex.Font];
            // フォントタブのサブページは TabControlFont のページと 1 対 1 に対応している
            for (int i = 0; i < TabControlFont.TabPages.Count; i++)
            {
                tFontManager.SetColorComponentsVisibility(i);
            }
            // 入力欄の値は表示中の指定方法の分しか書かれていないため、書き直させる
            tFontManager.Invalidate();
        }

        private void TabControlMain_SelectedIndexChanged(object oSender, EventArgs oEventArgs)
        {
            // The previous tab is deactivated before mPrevTabIndex moves on, then the newly
            // selected one is activated.
            mTabPageManagers[mPrevTabIndex].Deactivated();
            mPrevTabIndex = TabControlMain.SelectedIndex;
            mTabPageManagers[TabControlMain.SelectedIndex].Activated();

            // 最後のタブには次が無い
            ButtonNext.Enabled = TabControlMain.SelectedIndex < (int)TabPageManagerIndex.End - 1;
        }

        private void TimerFlashLabel_Tick(object oSender, EventArgs oEventArgs)
        {
            // Worked sequence: FlashLabel shows the flash color at count 0, and ticks 1 to 5
            // alternate normal, flash, normal, flash, normal. At tick 6 the timer stops, so the
            // flash color appears three times.
            mFlashCount++;
            if (mFlashCount >= FLASH_LABEL_COUNT)
            {
                TimerFlashLabel.Stop();
                // The normal color is restored even though tick 5 already set it, so the label
                // always ends in the normal color.
                mFlashLabel.BackColor = mFlashNormalColor;
                // Clearing the label tells FlashLabel that no flash is running, so it does not
                // restore an old label.
                mFlashLabel = null;
                return;
            }
            mFlashLabel.BackColor = (mFlashCount % 2 == 0) ? mFlashColor : mFlashNormalColor;
        }

        private void ToolStripMenuItemCheckUpdate_Click(object oSender, EventArgs oEventArgs)
        {
            // Any status other than StatusT.Ok shows an error message.
            if (NkmCommon.LaunchUpdater(true, true, Handle, false, false, mLogWriter) != StatusT.Ok)
            {
                mLogWriter.ShowLogMessage(TraceEventType.Error, "最新版を確認できませんでした。");
            }
        }

        private void ToolStripMenuItemColorSpecifyTypeRgb_Click(object oSender, EventArgs oEventArgs)
        {
            SetColorSpecifyType(ColorSpecifyType.Rgb);
        }

        private void ToolStripMenuItemColorSpecifyTypeWebCode_Click(object oSender, EventArgs oEventArgs)
        {
            SetColorSpecifyType(ColorSpecifyType.WebCode);
        }

        private void ToolStripMenuItemExit_Click(object oSender, EventArgs oEventArgs)
        {
            Close();
        }

        private void ToolStripMenuItemSaveProject_Click(object oSender, EventArgs oEventArgs)
        {
            WriteManager().SaveProjectIfNamed();
        }

        private void ToolStripMenuItemSaveProjectAs_Click(object oSender, EventArgs oEventArgs)
        {
            WriteManager().SaveProjectAs();
        }

        private void ToolStripMenuItemUseBooster_Click(object oSender, EventArgs oEventArgs)
        {
            // The new Checked state is stored in the persistent settings, and all tabs are
            // invalidated so they pick up the change.
            mNicoKaraMakerSettings.UseBooster = ToolStripMenuItemUseBooster.Checked;
            // 出力タブの「2 倍滑らか」はブースター使用時のみ有効
            InvalidateAllTabs();
        }

        /// <summary>
        /// メニューのチェック状態を設定に合わせる
        /// </summary>
        private void UpdateMenuItems()
        {
            // Brings the menu check marks in line with the stored settings. For the color options,
            // exactly one item is checked when the setting is Rgb or WebCode.
            ToolStripMenuItemUseBooster.Checked = mNicoKaraMakerSettings.UseBooster;
            ToolStripMenuItemColorSpecifyTypeRgb.Checked = mNicoKaraMakerSettings.ColorSpecifyType == ColorSpecifyType.Rgb;
            ToolStripMenuItemColorSpecifyTypeWebCode.Checked = mNicoKaraMakerSettings.ColorSpecifyType == ColorSpecifyType.WebCode;
        }

        /// <summary>
        /// Casts the Welcome slot; it throws InvalidCastException if that slot holds another
        /// manager type.
        /// </summary>
        private TabPageWelcomeManager WelcomeManager()
        {
            return (TabPageWelcomeManager)mTabPageManagers[(int)TabPageManagerIndex.Welcome];
        }

        /// <summary>
        /// Casts the Write slot in the same way as WelcomeManager.
        /// </summary>
        private TabPageWriteManager WriteManager()
        {
            return (TabPageWriteManager)mTabPageManagers[(int)TabPageManagerIndex.Write];
        }
    }
}

/*
 * Runs the output tab: it keeps DestFormat, DestMoviePath and DoubleFrame in
 * mCurrentProjectSettings in step with the combo box, text box and checkbox. Each handler returns
 * early when the stored value already matches, so values pushed into the controls by
 * UpdateComponents do not mark the project dirty again. ButtonWrite_Click checks the settings,
 * builds a graph, logs the settings and shows FormWrite, and it deletes the output file if the
 * dialog does not end with OK. Saving goes through SaveProjectIfNamed, which picks SaveProjectAs
 * or SaveProject; SaveProject serializes the settings with paths relative to the project folder.
 * Formats, combo items and dialog filters all rely on NkmCommon.DEST_FORMAT_NAMES and
 * DEST_FORMAT_EXTS being indexed by DestFormat value.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Elvelio.NkmShared
{
    public class TabPageWriteManager : TabPageManager
    {
        /// <summary>
        /// Compared against DriveInfo.DriveFormat to warn that the output drive cannot hold files
        /// over 4 GB.
        /// </summary>
        private const string FILE_SYSTEM_FAT32 = "FAT32";
        private const string URL_SETSUMEISHO_DOUGA = "http://www.video.example/watch/setsumeisho";
        /// <summary>
        /// Not a named TraceEventType member. It is the event type for every line
        /// LogProjectSettings writes.
        /// </summary>
        private const TraceEventType TRACE_EVENT_TYPE_STATUS = (TraceEventType)1001;

        public TabPageWriteManager(NicoKaraMaker.FormNicoKaraMaker oMainForm, NicoKaraMaker.TabPageManagerIndex oTargetPageIndex)
            : base(oMainForm, oTargetPageIndex) { }

        public void ButtonBrowseDestMovie_Click(object oSender, EventArgs oEventArgs)
        {
            try
            {
                MainForm.SaveDestMovieDialog.FileName = null;
                // FilterIndex starts at 1 while DestFormat starts at 0, and CreateComponents lists
                // the filters in enum order. Format 0 therefore selects filter 1, the current
                // format's own filter.
                MainForm.SaveDestMovieDialog.FilterIndex = (int)MainForm.mCurrentProjectSettings.DestFormat + 1;
                if (MainForm.SaveDestMovieDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                // Only the text box is set here. Storing the path in the settings and syncing the
                // format are left to TextBoxDestMoviePath_TextChanged.
                MainForm.TextBoxDestMoviePath.Text = MainForm.SaveDestMovieDialog.FileName;
            }
            catch (Exception oEx)
            {
                MainForm.mLogWriter.ShowLogMessage(TraceEventType.Error, "出力先ファイル名指定時エラー：\n" + oEx.Message);
            }
        }

        public void ButtonSaveProject_Click(object oSender, EventArgs oEventArgs)
        {
            SaveProjectIfNamed();
        }

        public void ButtonWrite_Click(object oSender, EventArgs oEventArgs)
        {
            // Declared outside the try so the finally block can dispose it even when checking,
            // graph setup or the dialog throws.
            GraphManager lGraphManager = null;

            try
            {
                using (NicoKaraMaker.FormWrite lForm = new NicoKaraMaker.FormWrite(MainForm.mLogWriter))
                {
                    // A failed check throws before any graph is built. The outer catch reports it,
                    // and the using block still disposes the form.
                    MainForm.CheckProjectSettings(NicoKaraMaker.TabPageManagerIndex.Write);

                    MainForm.SetupGraphIfNeeded(ref lGraphManager, false, lForm.Screen());
                    lForm.WriteGraphManager = lGraphManager;

                    lForm.SetLabelSettings(MainForm.mCurrentProjectSettings);

                    LogProjectSettings();

                    // Any result other than OK deletes the output file. Errors from the delete are
                    // ignored, for example when nothing was written yet.
                    if (lForm.ShowDialog() != DialogResult.OK)
                    {
                        // ファイルの中途半端な状態が残ってしまうので削除する
                        try
                        {
                            File.Delete(MainForm.mCurrentProjectSettings.DestMoviePath);
                        }
                        catch (Exception) { }
                    }
                }
            }
            catch (Exception oEx)
            {
                MainForm.mLogWriter.ShowLogMessage(TraceEventType.Error, "動画出力できません：\n" + oEx.Message);
                MainForm.mLogWriter.ShowLogMessage(TraceEventType.Verbose, "　スタックトレース：\n" + oEx.StackTrace);
            }
            finally
            {
                // Runs after the form has been disposed, whether writing succeeded, was cancelled
                // or threw.
                NkmCommon.DisposeResource(lGraphManager);
            }
        }

        public void CheckBoxDoubleFrame_CheckedChanged(object oSender, EventArgs oEventArgs)
        {
            // The early return keeps a programmatic Checked update from UpdateCheckBoxDoubleFrame
            // from marking the project dirty.
            if (MainForm.mCurrentProjectSettings.DoubleFrame == MainForm.CheckBoxDoubleFrame.Checked)
            {
                return;
            }
            MainForm.mCurrentProjectSettings.DoubleFrame = MainForm.CheckBoxDoubleFrame.Checked;
            SetDirty(true);
        }

        /// <summary>
        /// Throws at the first failed check, in this order: empty path, same as source, same as
        /// lyrics, missing folder, existing file. The paths are compared as exact strings.
        /// </summary>
        public override void CheckProjectSettings()
        {
            if (String.IsNullOrEmpty(MainForm.mCurrentProjectSettings.DestMoviePath))
            {
                throw new Exception("出力先を指定して下さい。");
            }
            if (MainForm.mCurrentProjectSettings.DestMoviePath == MainForm.mCurrentProjectSettings.SourceMoviePath)
            {
                throw new Exception("元動画と出力先ファイルには、それぞれ異なるファイルを指定して下さい。");
            }
            if (MainForm.mCurrentProjectSettings.DestMoviePath == MainForm.mCurrentProjectSettings.LyricsPath)
            {
                throw new Exception("歌詞ファイルと出力先ファイルには、それぞれ異なるファイルを指定して下さい。");
            }

            // For "C:\out\a.avi" this gives "C:\out".
            string lDestDir = Path.GetDirectoryName(MainForm.mCurrentProjectSettings.DestMoviePath);
            if (!Directory.Exists(lDestDir))
            {
                // Answering No throws, which aborts the caller. Yes creates the folder together
                // with any missing parent folders.
                if (MessageBox.Show("出力先フォルダ\n" + lDestDir + " が存在しません。\n作成しますか？", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
                {
                    throw new Exception("出力先フォルダが存在しないため中止しました。");
                }
                else
                {
                    Directory.CreateDirectory(lDestDir);
                }
            }
            if (File.Exists(MainForm.mCurrentProjectSettings.DestMoviePath))
            {
                // On Yes the existing file is deleted before writing. A failed delete is ignored
                // and the check still passes.
                if (MessageBox.Show("出力先ファイル " + Path.GetFileName(MainForm.mCurrentProjectSettings.DestMoviePath) + " は既に存在します。\n上書きしますか？", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
                {
                    throw new Exception("出力先ファイルが既に存在します。");
                }
                else
                {
                    try
                    {
                        File.Delete(MainForm.mCurrentProjectSettings.DestMoviePath);
                    }
                    catch (Exception) { }
                }
            }
        }

        public void ComboBoxDestFormat_SelectedIndexChanged(object oSender, EventArgs oEventArgs)
        {
            if ((int)MainForm.mCurrentProjectSettings.DestFormat == MainForm.ComboBoxDestFormat.SelectedIndex)
            {
                return;
            }
            MainForm.mCurrentProjectSettings.DestFormat = (DestFormat)MainForm.ComboBoxDestFormat.SelectedIndex;
            SetDirty(true);

            // After the format is stored, the extension is rewritten unless the path is empty or
            // already ends with the format's extension, compared case-insensitively. For example,
            // "C:\out\a.old" with a selected extension of ".new" becomes "C:\out\a.new".
            if (String.IsNullOrEmpty(MainForm.mCurrentProjectSettings.DestMoviePath) ||
                String.Compare(Path.GetExtension(MainForm.mCurrentProjectSettings.DestMoviePath), NkmCommon.DEST_FORMAT_EXTS[(int)MainForm.mCurrentProjectSettings.DestFormat], true) == 0)
            {
                return;
            }

            MainForm.mCurrentProjectSettings.DestMoviePath = Path.ChangeExtension(MainForm.mCurrentProjectSettings.DestMoviePath, NkmCommon.DEST_FORMAT_EXTS[(int)MainForm.mCurrentProjectSettings.DestFormat]);
            // When TextBoxDestMoviePath_TextChanged runs from this assignment, it finds
            // DestMoviePath already equal and returns at once.
            MainForm.TextBoxDestMoviePath.Text = MainForm.mCurrentProjectSettings.DestMoviePath;
        }

        public override void CreateComponents()
        {
            // Items are added in DestFormat order up to End, so the combo's SelectedIndex and the
            // DestFormat value map one to one. Only UnCompressedAvi gets the recommendation
            // suffix.
            for (int i = 0; i < (int)DestFormat.End; ++i)
            {
                string lName = NkmCommon.DEST_FORMAT_NAMES[i];
                if (i == (int)DestFormat.UnCompressedAvi)
                {
                    lName += "（通常はこちらを選択して下さい）";
                }

                MainForm.ComboBoxDestFormat.Items.Add(lName);
            }

            MainForm.LabelUploadInfo3.Text = "ニコカラメーカーは、お住まいの国・地域の法令を確認の上、正しくお使い下さい。";

            string lDialogFilter = String.Empty;
            for (int i = 0; i < (int)DestFormat.End; ++i)
            {
                // Each format adds a "name|*ext|" pair, and a catch-all pair closes the list, so
                // the filter string stays well formed.
                lDialogFilter += NkmCommon.DEST_FORMAT_NAMES[i] + "|*" + NkmCommon.DEST_FORMAT_EXTS[i] + "|";
            }
            lDialogFilter += "すべてのファイル|*.*";
            MainForm.SaveDestMovieDialog.Filter = lDialogFilter;
        }

        public void LinkLabelUploadInfo2_LinkClicked(object oSender, LinkLabelLinkClickedEventArgs oLinkLabelLinkClickedEventArgs)
        {
            try
            {
                // The address is opened with the shell's default handler. Any failure is shown
                // together with the address.
                Process.Start(URL_SETSUMEISHO_DOUGA);
            }
            catch (Exception)
            {
                MainForm.mLogWriter.ShowLogMessage(TraceEventType.Error, "動画を表示できませんでした。\n" + URL_SETSUMEISHO_DOUGA);
            }
        }

        public DialogResult SaveProjectAs()
        {
            try
            {
                // When the project is new, ProjectPath is null and so is the suggested name.
                MainForm.SaveProjectDialog.FileName = Path.GetFileName(MainForm.mCurrentProjectSettings.ProjectPath);
                if (MainForm.SaveProjectDialog.ShowDialog() != DialogResult.OK)
                {
                    // Cancelling returns Cancel and leaves ProjectPath unchanged.
                    return DialogResult.Cancel;
                }
                // ProjectPath is assigned before SaveProject runs, so it stays set to the new name
                // even if that save fails.
                MainForm.mCurrentProjectSettings.ProjectPath = MainForm.SaveProjectDialog.FileName;
                DialogResult lResult = SaveProject();
                MainForm.UpdateTitleBar();
                return lResult;
            }
            catch (Exception oEx)
            {
                MainForm.mLogWriter.ShowLogMessage(TraceEventType.Error, "プロジェクトに名前を付けて保存時エラー：\n" + oEx.Message);
                return DialogResult.Cancel;
            }
        }

        public DialogResult SaveProjectIfNamed()
        {
            // Stays Cancel if either save path throws, which tells callers that nothing was saved.
            DialogResult lResult = DialogResult.Cancel;

            try
            {
                if (String.IsNullOrEmpty(MainForm.mCurrentProjectSettings.ProjectPath))
                {
                    lResult = SaveProjectAs();
                }
                else
                {
                    lResult = SaveProject();
                }
            }
            catch (Exception oEx)
            {
                MainForm.mLogWriter.ShowLogMessage(TraceEventType.Error, "プロジェクト保存時エラー：\n" + oEx.Message);
            }
            return lResult;
        }

        public void TextBoxDestMoviePath_TextChanged(object oSender, EventArgs oEventArgs)
        {
            if (MainForm.mCurrentProjectSettings.DestMoviePath == MainForm.TextBoxDestMoviePath.Text)
            {
                return;
            }
            // The path is stored and the drive label refreshed before the format is synced. That
            // way a path typed with a new extension still updates the label when no format matches
            // it.
            MainForm.mCurrentProjectSettings.DestMoviePath = MainForm.TextBoxDestMoviePath.Text;
            SetDirty(true);
            UpdateLabelDestInfo();

            // The combo is changed only when the new extension differs from the selected format's.
            // Setting SelectedIndex then stores the format through
            // ComboBoxDestFormat_SelectedIndexChanged, which finds the path already matching and
            // does not rename it.
            if (String.Compare(Path.GetExtension(MainForm.mCurrentProjectSettings.DestMoviePath), NkmCommon.DEST_FORMAT_EXTS[MainForm.ComboBoxDestFormat.SelectedIndex], true) == 0)
            {
                return;
            }

            int lFoundIndex = DestFormatIndexFromDestMoviePath();
            // An extension that no format uses leaves the combo and the stored format unchanged.
            if (lFoundIndex < 0)
            {
                return;
            }
            MainForm.ComboBoxDestFormat.SelectedIndex = lFoundIndex;
        }

        protected override void UpdateComponents()
        {
            // The format is restored before the path text, so the text handler compares the path's
            // extension against the project's own format.
            MainForm.ComboBoxDestFormat.SelectedIndex = (int)MainForm.mCurrentProjectSettings.DestFormat;
            MainForm.TextBoxDestMoviePath.Text = MainForm.mCurrentProjectSettings.DestMoviePath;
            UpdateLabelDestInfo();
            UpdateCheckBoxDoubleFrame();

            Invalidated = false;
        }

        /// <summary>
        /// Returns the first index whose extension matches case-insensitively, or -1 when none
        /// does, including paths with no extension.
        /// </summary>
        private int DestFormatIndexFromDestMoviePath()
        {
            for (int i = 0; i < NkmCommon.DEST_FORMAT_EXTS.Length; ++i)
            {
                if (String.Compare(Path.GetExtension(MainForm.mCurrentProjectSettings.DestMoviePath), NkmCommon.DEST_FORMAT_EXTS[i], true) == 0)
                {
                    return i;
                }
            }
            return -1;
        }

        private void LogProjectSettings()
        {
            MainForm.mLogWriter.ShowLogMessage(TRACE_EVENT_TYPE_STATUS, "動画出力時のプロジェクト設定");
            MainForm.mLogWriter.ShowLogMessage(TRACE_EVENT_TYPE_STATUS, "  元動画：" + MainForm.mCurrentProjectSettings.SourceMoviePath);
            MainForm.mLogWriter.ShowLogMessage(TRACE_EVENT_TYPE_STATUS, "  歌詞ファイル：" + MainForm.mCurrentProjectSettings.LyricsPath);
            MainForm.mLogWriter.ShowLogMessage(TRACE_EVENT_TYPE_STATUS, "  出力先：" + MainForm.mCurrentProjectSettings.DestMoviePath);
            try
            {
                // Only the first character of the path is taken as the drive. A path with no drive
                // letter, such as a relative or network path, leaves the drive lines out.
                DriveInfo lDriveInfo = new DriveInfo(new string(MainForm.mCurrentProjectSettings.DestMoviePath[0], 1));
                MainForm.mLogWriter.ShowLogMessage(TRACE_EVENT_TYPE_STATUS, "  出力先ドライブの種類：" + lDriveInfo.DriveType.ToString());
                MainForm.mLogWriter.ShowLogMessage(TRACE_EVENT_TYPE_STATUS, "  出力先ファイルシステム：" + lDriveInfo.DriveFormat);
                // Formatted with thousands separators, so 1234567 is logged as "1,234,567 バイト".
                MainForm.mLogWriter.ShowLogMessage(TRACE_EVENT_TYPE_STATUS, "  出力先空き容量：" + lDriveInfo.AvailableFreeSpace.ToString("#,0") + " バイト");
            }
            catch (Exception) { }
            MainForm.mLogWriter.ShowLogMessage(TRACE_EVENT_TYPE_STATUS, "  出力形式：" + NkmCommon.DEST_FORMAT_NAMES[(int)MainForm.mCurrentProjectSettings.DestFormat]);
            MainForm.mLogWriter.ShowLogMessage(TRACE_EVENT_TYPE_STATUS, "  字幕ワイプを 2 倍滑らかにする：" + MainForm.mCurrentProjectSettings.DoubleFrame);
            MainForm.mLogWriter.ShowLogMessage(TRACE_EVENT_TYPE_STATUS, "動画出力時の環境設定");
            MainForm.mLogWriter.ShowLogMessage(TRACE_EVENT_TYPE_STATUS, "  ブースターを使用する：" + MainForm.mNicoKaraMakerSettings.UseBooster);
        }

        /// <summary>
        /// LyricsPath is nulled only while the watcher is rebound, which detaches it from the
        /// lyrics file as LyricsSaver writes that file. The path is restored before saving. The
        /// finally block rebinds the watcher to the real path even if Save throws, and the
        /// exception passes on to SaveProject.
        /// </summary>
        private void SaveLyrics()
        {
            try
            {
                string lTmpLyricsPath = MainForm.mCurrentProjectSettings.LyricsPath;
                MainForm.mCurrentProjectSettings.LyricsPath = null;
                MainForm.SetFileSystemWatcherLyrics();
                MainForm.mCurrentProjectSettings.LyricsPath = lTmpLyricsPath;

                LyricsSaver lLyricsSaver = new LyricsSaver(MainForm.mNicoKaraMakerSettings, MainForm.mCurrentProjectSettings, MainForm.mLogWriter);
                lLyricsSaver.Save();

            }
            finally
            {
                MainForm.SetFileSystemWatcherLyrics();
            }
        }

        private DialogResult SaveProject()
        {
            try
            {
                // The relative paths are computed from the project folder before serializing. This
                // lets OpenProject's SelectPath find the movie and lyrics after the folder has
                // moved.
                MainForm.mCurrentProjectSettings.AppVer = NkmCommon.APP_VER;
                MainForm.mCurrentProjectSettings.SourceMovieRelativePath = Common.MakeRelativePath(Path.GetDirectoryName(MainForm.mCurrentProjectSettings.ProjectPath), MainForm.mCurrentProjectSettings.SourceMoviePath);
                MainForm.mCurrentProjectSettings.LyricsRelativePath = Common.MakeRelativePath(Path.GetDirectoryName(MainForm.mCurrentProjectSettings.ProjectPath), MainForm.mCurrentProjectSettings.LyricsPath);
                NkmCommon.Serialize(MainForm.mCurrentProjectSettings.ProjectPath, MainForm.mCurrentProjectSettings);
                // Lyrics are written only when ruby edits are pending. The dirty flag is cleared
                // only after both writes succeed, so a failure returns Cancel with the project
                // still dirty.
                if (MainForm.IsRubyDirty())
                {
                    SaveLyrics();
                }
                SetDirty(false);
                MainForm.ShowStatusMessage(Path.GetFileName(MainForm.mCurrentProjectSettings.ProjectPath) + " を保存しました。");
                return DialogResult.OK;
            }
            catch (Exception oEx)
            {
                MainForm.mLogWriter.ShowLogMessage(TraceEventType.Error, "プロジェクト保存時エラー：\n" + oEx.Message);
                MainForm.mLogWriter.ShowLogMessage(TraceEventType.Verbose, "　スタックトレース：\n" + oEx.StackTrace);
                return DialogResult.Cancel;
            }
        }

        private void UpdateCheckBoxDoubleFrame()
        {
            // The checkbox is enabled only with the booster and shows checked only when both
            // settings are on. The stored DoubleFrame value is not changed here.
            MainForm.CheckBoxDoubleFrame.Enabled = MainForm.mNicoKaraMakerSettings.UseBooster;
            MainForm.CheckBoxDoubleFrame.Checked = MainForm.mNicoKaraMakerSettings.UseBooster && MainForm.mCurrentProjectSettings.DoubleFrame;
        }

        private void UpdateLabelDestInfo()
        {
            try
            {
                if (String.IsNullOrEmpty(MainForm.mCurrentProjectSettings.DestMoviePath))
                {
                    MainForm.LabelDestInfo.Text = null;
                    return;
                }

                // Only the first character of the path is taken as the drive. Paths without a
                // drive letter throw, and the catch clears the label.
                DriveInfo lDriveInfo = new DriveInfo(new string(MainForm.mCurrentProjectSettings.DestMoviePath[0], 1));

                if (lDriveInfo.DriveFormat == FILE_SYSTEM_FAT32)
                {
                    MainForm.LabelDestInfo.Text = "出力先ドライブは FAT32 でフォーマットされているため、4GB を超える動画は出力できません。";
                }
                else
                {
                    // Integer division by 1024 three times rounds down to whole GB, so
                    // 5,368,709,120 bytes shows as 5 GB and anything under 1 GB shows as 0.
                    MainForm.LabelDestInfo.Text = "出力先ドライブの空き容量：" + (lDriveInfo.AvailableFreeSpace / 1024 / 1024 / 1024).ToString("#,0") + " GB";
                }
            }
            catch (Exception)
            {
                MainForm.LabelDestInfo.Text = null;
            }
        }
    }
}

/*
 * Handles the source tab, where the source movie and lyrics file paths are chosen. The browse
 * buttons only write the chosen path into a text box; the TextChanged handlers then copy the text
 * into the project settings, set the change flags and mark the project dirty. UpdateComponents
 * copies the settings back into the boxes while a guard flag makes those handlers ignore the
 * writes. CheckProjectSettings checks the movie first and then the lyrics, and throws on the first
 * problem it finds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Elvelio.NkmShared
{
    /// <summary>
    /// 「素材」タブ（元動画と歌詞ファイル）の管理クラス
    /// </summary>
    public class TabPageSourceManager : TabPageManager
    {
        /// <summary>
        /// コンポーネントを更新中か（テキストボックスのイベントを無視する）
        /// </summary>
        private bool mAreComponentsUpdating;

        public TabPageSourceManager(NicoKaraMaker.FormNicoKaraMaker oMainForm, NicoKaraMaker.TabPageManagerIndex oTargetPageIndex)
            : base(oMainForm, oTargetPageIndex) { }

        public void ButtonBrowseLyrics_Click(object oSender, EventArgs oEventArgs)
        {
            try
            {
                // Clearing FileName means the dialog does not start with the previous pick.
                MainForm.OpenLyricsDialog.FileName = null;
                // Cancelling leaves the current path and settings unchanged.
                if (MainForm.OpenLyricsDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                // The text box handler takes the path into the project.
                MainForm.TextBoxLyricsPath.Text = MainForm.OpenLyricsDialog.FileName;
            }
            catch (Exception oEx)
            {
                MainForm.mLogWriter.ShowLogMessage(TraceEventType.Error, "歌詞ファイル指定時エラー：\n" + oEx.Message);
            }
        }

        public void ButtonBrowseSourceMovie_Click(object oSender, EventArgs oEventArgs)
        {
            try
            {
                MainForm.OpenSourceMovieDialog.FileName = null;
                if (MainForm.OpenSourceMovieDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                // Assigning the text raises the TextChanged handler, which records the path and
                // marks the movie as changed.
                MainForm.TextBoxSourceMoviePath.Text = MainForm.OpenSourceMovieDialog.FileName;
            }
            catch (Exception oEx)
            {
                MainForm.mLogWriter.ShowLogMessage(TraceEventType.Error, "元動画指定時エラー：\n" + oEx.Message);
            }
        }

        /// <summary>
        /// 元動画と歌詞ファイルが存在しなければ、理由を添えて例外を投げる
        /// </summary>
        public override void CheckProjectSettings()
        {
            // Because the movie is checked first, when both paths are empty only the movie message
            // is shown.
            if (String.IsNullOrEmpty(MainForm.mCurrentProjectSettings.SourceMoviePath))
            {
                throw new Exception("元動画を指定して下さい。");
            }
            // File.Exists is also false for a directory or for a path that cannot be accessed, so
            // those cases get the same message.
            if (!File.Exists(MainForm.mCurrentProjectSettings.SourceMoviePath))
            {
                throw new Exception("元動画 " + MainForm.mCurrentProjectSettings.SourceMoviePath + " が存在しません。");
            }
            if (String.IsNullOrEmpty(MainForm.mCurrentProjectSettings.LyricsPath))
            {
                throw new Exception("歌詞ファイルを指定して下さい。");
            }
            if (!File.Exists(MainForm.mCurrentProjectSettings.LyricsPath))
            {
                throw new Exception("歌詞ファイル " + MainForm.mCurrentProjectSettings.LyricsPath + " が存在しません。");
            }
        }

        public override void CreateComponents()
        {
            MainForm.LabelSource.Text = "歌詞ファイルは、タイムタグ [mm:ss:xx] 付きのテキストファイルを指定して下さい。";

            // The patterns are joined with semicolons; for example, extensions ".txt" and ".lrc"
            // would give "*.txt;*.lrc".
            string tLyricsExts = String.Empty;
            foreach (string tExt in NkmCommon.LYRICS_FILE_EXTS)
            {
                if (tLyricsExts.Length > 0)
                {
                    tLyricsExts += ";";
                }
                tLyricsExts += "*" + tExt;
            }
            // The filter string alternates labels and patterns, giving two entries, the second
            // matching any file.
            MainForm.OpenLyricsDialog.Filter = "歌詞ファイル|" + tLyricsExts + "|すべてのファイル|*.*";
        }

        public void TextBoxLyricsPath_TextChanged(object oSender, EventArgs oEventArgs)
        {
            // Besides the guard, the equality check ignores text that already matches the setting,
            // so nothing is marked dirty.
            if (mAreComponentsUpdating || MainForm.mCurrentProjectSettings.LyricsPath == MainForm.TextBoxLyricsPath.Text)
            {
                return;
            }
            MainForm.mCurrentProjectSettings.LyricsPath = MainForm.TextBoxLyricsPath.Text;
            // The new file is read from scratch, not merged into the styles of the old one.
            MainForm.mCurrentProjectSettings.IsLyricsPathChanged = true;
            MainForm.mCurrentProjectSettings.IsLyricsInStylesUpdateNeeded = false;
            SetDirty(true);
            MainForm.SetFileSystemWatcherLyrics();

            // The other tabs still show the lyrics of the previous file.
            MainForm.InvalidateAllTabs();
        }

        public void TextBoxSourceMoviePath_TextChanged(object oSender, EventArgs oEventArgs)
        {
            if (mAreComponentsUpdating || MainForm.mCurrentProjectSettings.SourceMoviePath == MainForm.TextBoxSourceMoviePath.Text)
            {
                return;
            }
            MainForm.mCurrentProjectSettings.SourceMoviePath = MainForm.TextBoxSourceMoviePath.Text;
            // The preview tab reads this flag on activation, releases its graph and clears the
            // flag.
            MainForm.mCurrentProjectSettings.IsSourceMoviePathChanged = true;
            // Unlike a lyrics change, no tabs are invalidated here; the preview relies on the flag
            // above.
            SetDirty(true);
        }

        protected override void UpdateComponents()
        {
            // A null path would show as an empty box, which the handlers would otherwise take for
            // a change.
            mAreComponentsUpdating = true;
            MainForm.TextBoxSourceMoviePath.Text = MainForm.mCurrentProjectSettings.SourceMoviePath;
            MainForm.TextBoxLyricsPath.Text = MainForm.mCurrentProjectSettings.LyricsPath;
            // The guard is lowered only after both boxes are written, so events raised by either
            // assignment are ignored.
            mAreComponentsUpdating = false;

            // The base UpdateComponents is not called, so the flag is cleared here.
            Invalidated = false;
        }
    }
}

/*
 * Runs the welcome tab: it sets the greeting texts and either starts a new project or loads a
 * saved one into the shared MainForm.mCurrentProjectSettings. NewProject and OpenProject both
 * begin with CheckAndSaveProjectIfNeeded and stop unless it returns OK. After that they replace
 * the settings, rebind the lyrics file watcher, invalidate every tab, clear the dirty flag and
 * refresh the title bar and status message. ProjectInfoMessage supplies the text for both the
 * status bar and the project info label, so the two always match. UpdateComponents redraws the
 * labels from the current project path and then clears Invalidated.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Elvelio.NkmShared
{
    public class TabPageWelcomeManager : TabPageManager
    {
        public TabPageWelcomeManager(NicoKaraMaker.FormNicoKaraMaker oMainForm, NicoKaraMaker.TabPageManagerIndex oTargetPageIndex)
            : base(oMainForm, oTargetPageIndex) { }

        public override void CreateComponents()
        {
            MainForm.LabelWelcome1.Text = "ようこそ「ニコカラメーカー」 Ver 7.21 へ。";
            MainForm.LabelWelcome2.Text = "ニコカラメーカーでは、各タブでの設定を終えてから「次へ」をクリックすることで作業が進み、ニコカラができあがります。";
        }

        /// <summary>
        /// oActivateSource switches to the Source tab before the settings are replaced. oIsFlash
        /// only decides whether the project info label flashes at the end.
        /// </summary>
        public void NewProject(bool oIsFlash, bool oActivateSource)
        {
            // Any result other than OK, such as cancelling the save prompt, leaves the current
            // project as it is.
            if (MainForm.CheckAndSaveProjectIfNeeded() != DialogResult.OK)
            {
                return;
            }

            if (oActivateSource)
            {
                MainForm.SelectTabControlMain((int)NicoKaraMaker.TabPageManagerIndex.Source);
            }

            MainForm.mCurrentProjectSettings.ProjectPath = null;
            MainForm.mCurrentProjectSettings = new ProjectSettings(true);
            // The watcher is rebound after the settings object is replaced, so it follows the new
            // project's lyrics path and not the old one.
            MainForm.SetFileSystemWatcherLyrics();
            MainForm.InvalidateAllTabs();

            // A freshly created project starts with no unsaved changes recorded.
            SetDirty(false);
            MainForm.UpdateTitleBar();
            MainForm.ShowStatusMessage(ProjectInfoMessage());

            if (oIsFlash)
            {
                MainForm.FlashLabel(MainForm.LabelProjectInfo, Color.GreenYellow, SystemColors.Control);
            }
        }

        public void OpenProject()
        {
            try
            {
                if (MainForm.CheckAndSaveProjectIfNeeded() != DialogResult.OK)
                {
                    return;
                }

                // The name is cleared so the dialog does not preselect a file left over from an
                // earlier use.
                MainForm.OpenProjectDialog.FileName = null;
                if (MainForm.OpenProjectDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                // If deserializing throws, the old settings stay in place. If a later step throws,
                // the new settings are already assigned but the watcher, tabs and dirty flag have
                // not been refreshed; the catch only logs the error.
                MainForm.mCurrentProjectSettings = NkmCommon.Deserialize<ProjectSettings>(MainForm.OpenProjectDialog.FileName);
                // ProjectPath comes from the dialog rather than the file. It is set before the two
                // SelectPath calls, which each receive a relative and a stored absolute path and
                // pick one.
                MainForm.mCurrentProjectSettings.ProjectPath = MainForm.OpenProjectDialog.FileName;
                MainForm.mCurrentProjectSettings.SourceMoviePath = MainForm.mCurrentProjectSettings.SelectPath(MainForm.mCurrentProjectSettings.SourceMovieRelativePath, MainForm.mCurrentProjectSettings.SourceMoviePath);
                MainForm.mCurrentProjectSettings.LyricsPath = MainForm.mCurrentProjectSettings.SelectPath(MainForm.mCurrentProjectSettings.LyricsRelativePath, MainForm.mCurrentProjectSettings.LyricsPath);
                MainForm.mCurrentProjectSettings.KeepCompatibility();

                // The source movie is always flagged as changed. For lyrics exactly one of the two
                // flags is set: with no styles the lyrics path counts as changed, otherwise the
                // lyrics held in the styles are marked for update.
                MainForm.mCurrentProjectSettings.IsSourceMoviePathChanged = true;
                if (MainForm.mCurrentProjectSettings.KaraokeStyles.Count == 0)
                {
                    MainForm.mCurrentProjectSettings.IsLyricsPathChanged = true;
                    MainForm.mCurrentProjectSettings.IsLyricsInStylesUpdateNeeded = false;
                }
                else
                {
                    MainForm.mCurrentProjectSettings.IsLyricsPathChanged = false;
                    MainForm.mCurrentProjectSettings.IsLyricsInStylesUpdateNeeded = true;
                }

                // Opening still continues, with the styles cleared as for a project that has none.
                if (!File.Exists(MainForm.mCurrentProjectSettings.LyricsPath) && MainForm.mCurrentProjectSettings.KaraokeStyles.Count > 0)
                {
                    MainForm.mLogWriter.ShowLogMessage(TraceEventType.Warning, "歌詞ファイルが存在しません。\n字幕スタイル適用設定をクリアします。");
                    MainForm.mCurrentProjectSettings.KaraokeStyles.Clear();
                    MainForm.mCurrentProjectSettings.IsLyricsPathChanged = true;
                    MainForm.mCurrentProjectSettings.IsLyricsInStylesUpdateNeeded = false;
                }

                MainForm.SetFileSystemWatcherLyrics();
                MainForm.InvalidateAllTabs();

                SetDirty(false);
                MainForm.UpdateTitleBar();
                MainForm.ShowStatusMessage(ProjectInfoMessage());
                MainForm.FlashLabel(MainForm.LabelProjectInfo, Color.GreenYellow, SystemColors.Control);
            }
            catch (Exception oEx)
            {
                MainForm.mLogWriter.ShowLogMessage(TraceEventType.Error, "プロジェクトを開く時エラー：\n" + oEx.Message);
            }
        }

        protected override void UpdateComponents()
        {
            UpdateProjectLabels();

            Invalidated = false;
        }

        /// <summary>
        /// The result depends only on ProjectPath. When it is empty the message says a project was
        /// created; otherwise it names the file only, so "C:\work\b.prj" gives "b.prj を開きました。".
        /// </summary>
        private string ProjectInfoMessage()
        {
            if (String.IsNullOrEmpty(MainForm.mCurrentProjectSettings.ProjectPath))
            {
                return "新規プロジェクトを作成しました。";
            }
            else
            {
                return Path.GetFileName(MainForm.mCurrentProjectSettings.ProjectPath) + " を開きました。";
            }
        }

        private void UpdateProjectLabels()
        {
            // The path label shows only the folder, so "C:\work\b.prj" is shown as "パス：C:\work".
            // An empty project path clears the label.
            MainForm.LabelProjectInfo.Text = ProjectInfoMessage();

            if (String.IsNullOrEmpty(MainForm.mCurrentProjectSettings.ProjectPath))
            {
                MainForm.LabelProjectPath.Text = null;
            }
            else
            {
                MainForm.LabelProjectPath.Text = "パス：" + Path.GetDirectoryName(MainForm.mCurrentProjectSettings.ProjectPath);
            }
        }
    }
}

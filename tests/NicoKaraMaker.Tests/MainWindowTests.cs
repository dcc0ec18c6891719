/*
 * Drives the real main form end to end: each test builds, shows and pumps a FormNicoKaraMaker,
 * fills its text boxes, presses its buttons and menu items, then checks the project settings, the
 * grids, the log and files on disk. Modal dialogs block the call that opens them, so AnswerDialog
 * arms a UI timer beforehand that finds the dialog and answers it from inside its modal loop.
 * Every test works in its own temp root holding a project folder that can be moved; Dispose clears
 * the dirty flags before disposing the form and deletes the root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Elvelio.NkmShared;
using Xunit;

namespace NicoKaraMaker.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another; the form, its dialogs and the
    /// saved application settings are process-wide.
    /// </summary>
    [Collection("Serial")]
    public class MainWindowTests : IDisposable
    {
        /// <summary>
        /// Unique temp root deleted in Dispose; files that must not move with the project, such as
        /// out.avi, go here outside mDir.
        /// </summary>
        private readonly string mRoot;
        /// <summary>
        /// Project folder: movie, lyrics and project files are written here, and one test moves it.
        /// </summary>
        private readonly string mDir;
        private readonly FormNicoKaraMaker mForm;

        public MainWindowTests()
        {
            mRoot = Path.Combine(Path.GetTempPath(), "MainWindowTests_" + Guid.NewGuid().ToString("N"));
            mDir = Path.Combine(mRoot, "project");
            Directory.CreateDirectory(mDir);
            // As Program.Main creates it; message boxes go to the log only.
            mForm = new FormNicoKaraMaker();
            mForm.mLogWriter.ShowsMessageBox = false;
            // Show and DoEvents process pending window messages before the test starts pressing
            // controls.
            mForm.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            // A changed project would ask to be saved in a message box.
            mForm.mIsDirty = false;
            // Ruby changes have their own dirty flag, which is cleared separately.
            mForm.SetRubyDirty(false);
            mForm.Dispose();
            Directory.Delete(mRoot, true);
        }

        /// <summary>
        /// Answers the next modal dialog (a file dialog or a message box) with oAnswer.
        /// </summary>
        private static void AnswerDialog(Action<Form> oAnswer)
        {
            // A Windows Forms timer ticks on the UI thread, and ShowDialog's modal loop keeps
            // pumping messages, so this handler runs while the call that opened the dialog is
            // still blocked; it must therefore be armed before that call, never after.
            Timer tTimer = new Timer { Interval = 100 };
            tTimer.Tick += (oSender, oArgs) =>
            {
                // Polls every 100 ms; the last open modal form is the newest dialog, and if none
                // is open yet the tick just waits for the next one.
                Form tDialog = Application.OpenForms.Cast<Form>().LastOrDefault(oForm => oForm.Modal);
                if (tDialog == null)
                {
                    return;
                }
                // Disposing first stops the timer, so it answers a single dialog even if oAnswer
                // opens another.
                tTimer.Dispose();
                oAnswer(tDialog);
            };
            tTimer.Start();
        }

        /// <summary>
        /// Answers the next file dialog with oPath. Mono's file dialog is a modal form whose
        /// editable combo box holds the file name; its accept button then closes it with OK.
        /// </summary>
        private static void AnswerFileDialog(string oPath)
        {
            AnswerDialog(oDialog =>
            {
                // First throws if the dialog holds no editable combo box.
                oDialog.Controls.OfType<ComboBox>().First(oBox => oBox.DropDownStyle == ComboBoxStyle.DropDown).Text = oPath;
                ((Button)oDialog.AcceptButton).PerformClick();
            });
        }

        /// <summary>
        /// Presses the button of oPage with tooltip oToolTip and answers the message box it shows with Yes.
        /// </summary>
        private static void ClickAndAnswerYes(FormNicoKaraMaker oForm, TabPage oPage, string oToolTip)
        {
            // The & of a mnemonic is removed, so both Yes and &Yes match.
            AnswerDialog(oDialog => oDialog.Controls.OfType<Button>().First(oButton => oButton.Text.Replace("&", "") == "Yes").PerformClick());
            ButtonWithToolTip(oForm, oPage, oToolTip).PerformClick();
        }

        private static Button ButtonWithToolTip(FormNicoKaraMaker oForm, TabPage oPage, string oToolTip)
        {
            // Only direct children of the page are searched, matched by their tooltip text; First
            // throws if no button has it.
            return oPage.Controls.OfType<Button>().First(oButton => oForm.ToolTipMain.GetToolTip(oButton) == oToolTip);
        }

        private string WriteFile(string oName, string oText)
        {
            string tPath = Path.Combine(mDir, oName);
            // Written as UTF-8 with a BOM; the full path is returned so it can go straight into a
            // text box.
            File.WriteAllText(tPath, oText, new UTF8Encoding(true));
            return tPath;
        }

        /// <summary>
        /// Chooses the movie and the lyrics on the Source tab and goes on with "次へ".
        /// </summary>
        private void SetSource(string oLyrics)
        {
            mForm.SelectTabControlMain((int)TabPageManagerIndex.Source);
            mForm.TextBoxSourceMoviePath.Text = WriteFile("movie.avi", "RIFF");
            mForm.TextBoxLyricsPath.Text = WriteFile("lyrics.txt", oLyrics);
            // If the check passes, the main tab moves on to Ruby and the project becomes dirty, as
            // later tests assert.
            mForm.ButtonNext.PerformClick();
        }

        private int[] SelectedColumns(int oRow)
        {
            // Returns the column indexes of the selected cells in row oRow, in SelectedCells
            // order, or an empty array if none are selected there.
            return mForm.DataGridViewLyrics.SelectedCells.Cast<DataGridViewCell>()
                    .Where(oCell => oCell.RowIndex == oRow).Select(oCell => oCell.ColumnIndex).ToArray();
        }

        [Fact]
        public void StartsWithEightTabsAndANewProject()
        {
            // The Ruby test compares SelectedIndex with TabPageManagerIndex values, which relies
            // on this page order.
            Assert.Equal(new[] { mForm.TabPageWelcome, mForm.TabPageSource, mForm.TabPageRuby, mForm.TabPageFont,
                    mForm.TabPageLayout, mForm.TabPageStyle, mForm.TabPagePreview, mForm.TabPageWrite },
                    mForm.TabControlMain.TabPages.Cast<TabPage>());
            Assert.Equal(10, mForm.mCurrentProjectSettings.KaraokeFonts.Count);
            Assert.Equal(10, mForm.mCurrentProjectSettings.KaraokeLayouts.Count);
            Assert.StartsWith("新規プロジェクト - ニコカラメーカー", mForm.Text);
            Assert.Equal("新規プロジェクトを作成しました。", mForm.LabelProjectInfo.Text);
            Assert.Contains(mForm.mLogWriter.LogInfos, oInfo => oInfo.Message.StartsWith("OS："));
        }

        [Fact]
        public void SavedProjectOpensAgainWithItsPathsAndSettings()
        {
            SetSource("[00:01:00]空[00:02:00]\r\n");
            // A change to the third font setting must survive saving and reopening.
            mForm.mCurrentProjectSettings.KaraokeFonts[2].Name = "変えたフォント";
            mForm.SelectTabControlMain((int)TabPageManagerIndex.Write);
            // out.avi lies in mRoot, outside the folder moved below, and is expected back
            // unchanged as an absolute path.
            mForm.TextBoxDestMoviePath.Text = Path.Combine(mRoot, "out.avi");
            // Armed before the click, which blocks until the save dialog closes.
            AnswerFileDialog(Path.Combine(mDir, "project.nkmp"));
            mForm.ButtonSaveProject.PerformClick();
            Assert.False(mForm.mIsDirty);

            // The folder moves with its files: only the relative paths still lead to them.
            string tMoved = Path.Combine(mRoot, "moved");
            Directory.Move(mDir, tMoved);
            mForm.SelectTabControlMain((int)TabPageManagerIndex.Welcome);
            AnswerFileDialog(Path.Combine(tMoved, "project.nkmp"));
            mForm.ButtonOpenProject.PerformClick();

            Assert.Equal(Path.Combine(tMoved, "project.nkmp"), mForm.mCurrentProjectSettings.ProjectPath);
            Assert.Equal(Path.Combine(tMoved, "movie.avi"), mForm.mCurrentProjectSettings.SourceMoviePath);
            Assert.Equal(Path.Combine(tMoved, "lyrics.txt"), mForm.mCurrentProjectSettings.LyricsPath);
            Assert.Equal(Path.Combine(mRoot, "out.avi"), mForm.mCurrentProjectSettings.DestMoviePath);
            Assert.Equal("変えたフォント", mForm.mCurrentProjectSettings.KaraokeFonts[2].Name);
            Assert.Equal("空", mForm.mCurrentProjectSettings.KaraokeStyles[0].PlainText);
            Assert.Equal("project.nkmp を開きました。", mForm.LabelProjectInfo.Text);
            Assert.StartsWith("project.nkmp - ", mForm.Text);
            // The Source text box shows the moved path once that tab is selected again.
            mForm.SelectTabControlMain((int)TabPageManagerIndex.Source);
            Assert.Equal(Path.Combine(tMoved, "movie.avi"), mForm.TextBoxSourceMoviePath.Text);

            // Without its lyrics file, the project opens with its styles cleared, as the warning says.
            File.Delete(Path.Combine(tMoved, "lyrics.txt"));
            mForm.SelectTabControlMain((int)TabPageManagerIndex.Welcome);
            AnswerFileDialog(Path.Combine(tMoved, "project.nkmp"));
            mForm.ButtonOpenProject.PerformClick();
            Assert.Equal("歌詞ファイルが存在しません。\n字幕スタイル適用設定をクリアします。", mForm.mLogWriter.LogInfos.Last(oInfo => oInfo.EventType == System.Diagnostics.TraceEventType.Warning).Message);
            Assert.Empty(mForm.mCurrentProjectSettings.KaraokeStyles);
            Assert.False(mForm.mCurrentProjectSettings.IsLyricsInStylesUpdateNeeded);
            // Puts the folder back under its first name.
            Directory.Move(tMoved, mDir);
        }

        [Fact]
        public void NewProjectKeepsTheChangedOneWhenSavingItFails()
        {
            SetSource("[00:01:00]空[00:02:00]\r\n");
            // Loading the source marks the project dirty, so New asks to save first.
            Assert.True(mForm.mIsDirty);
            mForm.SelectTabControlMain((int)TabPageManagerIndex.Welcome);
            // Yes to the save prompt, then a project file in a folder that does not exist.
            AnswerDialog(oDialog =>
            {
                // Yes closes the message box; the file dialog that follows is answered by a second
                // timer armed from inside this handler.
                oDialog.Controls.OfType<Button>().First(oButton => oButton.Text.Replace("&", "") == "Yes").PerformClick();
                AnswerFileDialog(Path.Combine(mRoot, "none", "project.nkmp"));
            });
            // Saving fails, so no new project replaces the old one: its styles, the dirty flag and
            // an error log entry remain.
            mForm.ButtonNewProject.PerformClick();

            Assert.Equal("空", mForm.mCurrentProjectSettings.KaraokeStyles[0].PlainText);
            Assert.True(mForm.mIsDirty);
            Assert.StartsWith("プロジェクト保存時エラー：", mForm.mLogWriter.LogInfos.Last(oInfo => oInfo.EventType == System.Diagnostics.TraceEventType.Error).Message);
        }

        [Fact]
        public void SourceCheckRefusesAMissingLyricsFile()
        {
            mForm.SelectTabControlMain((int)TabPageManagerIndex.Source);
            mForm.TextBoxSourceMoviePath.Text = WriteFile("movie.avi", "RIFF");
            // Only the movie exists; none.txt is never written, so the check must stop on the
            // Source tab.
            mForm.TextBoxLyricsPath.Text = Path.Combine(mDir, "none.txt");
            mForm.ButtonNext.PerformClick();

            Assert.Equal((int)TabPageManagerIndex.Source, mForm.TabControlMain.SelectedIndex);
            Assert.Contains("none.txt が存在しません", mForm.mLogWriter.LogInfos.Last().Message);
        }

        [Fact]
        public void RubySetOnTheRubyTabReachesRubyInfosTheGridAndTheLyricsFile()
        {
            // Four characters with five timestamps: 空 and 見 are kanji, を and る are not.
            SetSource("[00:01:00]空[00:02:00]を[00:03:00]見[00:04:00]る[00:05:00]\r\n");
            Assert.Equal((int)TabPageManagerIndex.Ruby, mForm.TabControlMain.SelectedIndex);
            // Activating the tab selects the first kanji (lyrics row 1, column 0).
            Assert.Equal(new[] { 0 }, SelectedColumns(1));

            mForm.TextBoxRuby.Text = "そら";
            mForm.ButtonSetRuby.PerformClick();

            RubyInfo tRubyInfo = Assert.Single(mForm.mCurrentProjectSettings.RubyInfos);
            Assert.Equal("空", tRubyInfo.Kanji);
            Assert.Equal("そら", tRubyInfo.Ruby);
            // Row 0 holds the rubies above lyrics row 1; the next selection skips を at column 1
            // and lands on 見 at column 2.
            Assert.Equal("そら", mForm.DataGridViewLyrics.Rows[0].Cells[0].Value);
            // Setting moves on to the next kanji.
            Assert.Equal(new[] { 2 }, SelectedColumns(1));

            // Saving the project writes the ruby into the lyrics file.
            Assert.True(mForm.IsRubyDirty());
            // The project is saved by calling the Write tab's handler directly, with null sender
            // and arguments, without switching to that tab.
            AnswerFileDialog(Path.Combine(mDir, "project.nkmp"));
            ((TabPageWriteManager)mForm.mTabPageManagers[(int)TabPageManagerIndex.Write]).ButtonSaveProject_Click(null, null);
            // The ruby goes into the lyrics file itself, and the ruby dirty flag is cleared
            // afterwards.
            Assert.Contains("@Ruby1=空,そら,", File.ReadAllText(mForm.mCurrentProjectSettings.LyricsPath));
            Assert.False(mForm.IsRubyDirty());
        }

        [Fact]
        public void PageBreakIsInsertedAndDeletedOnTheStyleTab()
        {
            // Three lyrics lines with no empty line between them.
            SetSource("[00:01:00]一[00:02:00]\r\n[00:03:00]二[00:04:00]\r\n[00:05:00]三[00:06:00]\r\n");
            mForm.SelectTabControlMain((int)TabPageManagerIndex.Style);
            // The same list the form edits, so changes show up without reading it again.
            var tStyles = mForm.mCurrentProjectSettings.KaraokeStyles;
            // The default breaks are in by now; a lyrics line after a lyrics line takes one more.
            int tLine = tStyles.FindIndex(1, oStyle => oStyle.Kind == LyricsLineKind.Lyrics);
            Assert.Equal(LyricsLineKind.Lyrics, tStyles[tLine - 1].Kind);
            string tText = tStyles[tLine].PlainText;
            // Count and text are kept to check that deleting the break restores them.
            int tCount = tStyles.Count;

            // Clearing first leaves exactly one selected cell, the one the button acts on.
            mForm.DataGridViewStyle.ClearSelection();
            mForm.DataGridViewStyle.Rows[tLine].Cells[(int)TabPageStyleManager.StyleColumns.Lyrics].Selected = true;
            mForm.ButtonPageBreak.PerformClick();
            // The selected row now holds the break, shown in the grid with its own label.
            Assert.Equal(LyricsLineKind.PageBreak, tStyles[tLine].Kind);
            Assert.Equal("（ページ区切り）", mForm.DataGridViewStyle.Rows[tLine].Cells[(int)TabPageStyleManager.StyleColumns.Lyrics].Value);

            mForm.DataGridViewStyle.ClearSelection();
            mForm.DataGridViewStyle.Rows[tLine].Cells[(int)TabPageStyleManager.StyleColumns.Lyrics].Selected = true;
            mForm.ButtonDeleteBreak.PerformClick();
            Assert.Equal(tCount, tStyles.Count);
            Assert.Equal(tText, tStyles[tLine].PlainText);
            Assert.Equal(tText, mForm.DataGridViewStyle.Rows[tLine].Cells[(int)TabPageStyleManager.StyleColumns.Lyrics].Value);
        }

        [Fact]
        public void WriteRefusesAnEmptyOutputPathOrTheSourceMovie()
        {
            SetSource("[00:01:00]空[00:02:00]\r\n");
            mForm.SelectTabControlMain((int)TabPageManagerIndex.Write);

            mForm.TextBoxDestMoviePath.Text = "";
            mForm.ButtonWrite.PerformClick();
            Assert.Equal("動画出力できません：\n出力先を指定して下さい。", mForm.mLogWriter.LogInfos.Last(oInfo => oInfo.EventType == System.Diagnostics.TraceEventType.Error).Message);

            // An output path equal to the source movie is refused as well, and the source file
            // remains.
            mForm.TextBoxDestMoviePath.Text = mForm.mCurrentProjectSettings.SourceMoviePath;
            mForm.ButtonWrite.PerformClick();
            Assert.Contains("元動画と出力先ファイルには", mForm.mLogWriter.LogInfos.Last(oInfo => oInfo.EventType == System.Diagnostics.TraceEventType.Error).Message);
            Assert.True(File.Exists(mForm.mCurrentProjectSettings.SourceMoviePath));
        }

        [Fact]
        public void FontAndLayoutSettingsAreSavedOpenedAddedAndRemoved()
        {
            mForm.SelectTabControlMain((int)TabPageManagerIndex.Font);
            // Saved from page 0's button and opened from page 1's, so the name travels from
            // setting 0 to setting 1 and onto the tab label.
            mForm.mCurrentProjectSettings.KaraokeFonts[0].Name = "保存したフォント";
            AnswerFileDialog(Path.Combine(mDir, "font.nkmf"));
            ButtonWithToolTip(mForm, mForm.TabControlFont.TabPages[0], "字幕フォント設定に名前を付けて保存").PerformClick();
            mForm.TabControlFont.SelectedIndex = 1;
            AnswerFileDialog(Path.Combine(mDir, "font.nkmf"));
            ButtonWithToolTip(mForm, mForm.TabControlFont.TabPages[1], "字幕フォント設定を開く").PerformClick();

            Assert.Equal("保存したフォント", mForm.mCurrentProjectSettings.KaraokeFonts[1].Name);
            Assert.Equal("保存したフォント", mForm.TabControlFont.TabPages[1].Text);

            // A setting added by copy, and removed again, shows on the tab at once.
            ClickAndAnswerYes(mForm, mForm.TabControlFont.TabPages[1], "字幕フォント設定追加");
            // The copy is appended as page 10, named after the selected setting plus " コピー".
            Assert.Equal(11, mForm.TabControlFont.TabPages.Count);
            Assert.Equal("保存したフォント コピー", mForm.TabControlFont.TabPages[10].Text);
            // The copy is selected first so that the removal applies to it.
            mForm.TabControlFont.SelectedIndex = 10;
            ClickAndAnswerYes(mForm, mForm.TabControlFont.TabPages[10], "字幕フォント設定削除");
            Assert.Equal(10, mForm.TabControlFont.TabPages.Count);

            mForm.SelectTabControlMain((int)TabPageManagerIndex.Layout);
            // The same round trip for layouts, checked through a margin value.
            mForm.mCurrentProjectSettings.KaraokeLayouts[0].HorizontalMargin = 123;
            AnswerFileDialog(Path.Combine(mDir, "layout.nkml"));
            ButtonWithToolTip(mForm, mForm.TabControlLayout.TabPages[0], "字幕位置設定に名前を付けて保存").PerformClick();
            mForm.TabControlLayout.SelectedIndex = 1;
            AnswerFileDialog(Path.Combine(mDir, "layout.nkml"));
            ButtonWithToolTip(mForm, mForm.TabControlLayout.TabPages[1], "字幕位置設定を開く").PerformClick();

            Assert.Equal(123, mForm.mCurrentProjectSettings.KaraokeLayouts[1].HorizontalMargin);

            ClickAndAnswerYes(mForm, mForm.TabControlLayout.TabPages[1], "字幕位置設定追加");
            Assert.Equal(11, mForm.TabControlLayout.TabPages.Count);
            Assert.Equal(mForm.mCurrentProjectSettings.KaraokeLayouts[1].Name + " コピー", mForm.TabControlLayout.TabPages[10].Text);
            mForm.TabControlLayout.SelectedIndex = 10;
            ClickAndAnswerYes(mForm, mForm.TabControlLayout.TabPages[10], "字幕位置設定削除");
            Assert.Equal(10, mForm.TabControlLayout.TabPages.Count);
            // No error was logged anywhere in these round trips.
            Assert.DoesNotContain(mForm.mLogWriter.LogInfos, oInfo => oInfo.EventType == System.Diagnostics.TraceEventType.Error);
        }

        private ToolStripItem MenuItem(string oName)
        {
            // Declared null first so the lambda can call itself; it flattens items depth-first,
            // each item followed by its drop-down items.
            Func<ToolStripItemCollection, IEnumerable<ToolStripItem>> tAll = null;
            tAll = oItems => oItems.Cast<ToolStripItem>().SelectMany(oItem => new[] { oItem }
                    .Concat((oItem is ToolStripMenuItem) ? tAll(((ToolStripMenuItem)oItem).DropDownItems) : new ToolStripItem[0]));
            // Single throws if no item, or more than one, has the name.
            return tAll(mForm.MainMenuStrip.Items).Single(oItem => oItem.Name == oName);
        }

        [Fact]
        public void MenuSettingsAreKeptForTheNextRun()
        {
            // Read before the change, so that Save puts them back afterwards.
            Elvelio.NicoKaraMakerSettings tBefore = new Elvelio.NicoKaraMakerSettings();
            // Picks a type other than the current one: Rgb becomes WebCode, and anything else
            // becomes Rgb.
            bool tUseBooster = tBefore.UseBooster;
            ColorSpecifyType tOtherType = (tBefore.ColorSpecifyType == ColorSpecifyType.Rgb) ? ColorSpecifyType.WebCode : ColorSpecifyType.Rgb;
            try
            {
                MenuItem("ToolStripMenuItemUseBooster").PerformClick();
                // The item name is built from the enum name, for example
                // ToolStripMenuItemColorSpecifyTypeWebCode.
                MenuItem("ToolStripMenuItemColorSpecifyType" + tOtherType).PerformClick();
                // Closing the form persists the settings, so a fresh settings object sees the
                // toggled values.
                mForm.Close();

                Elvelio.NicoKaraMakerSettings tNextRun = new Elvelio.NicoKaraMakerSettings();
                Assert.Equal(!tUseBooster, tNextRun.UseBooster);
                Assert.Equal(tOtherType, tNextRun.ColorSpecifyType);
            }
            finally
            {
                // Saving the values read first restores the settings for later runs, even when an
                // assertion fails.
                tBefore.Save();
            }
        }

        [Fact]
        public void UpdateCheckStartsTheUpdaterWithItsSettings()
        {
            // Updater.log lies in the test base directory; an old one is deleted so that only this
            // run's log counts.
            string tLogPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Updater.log");
            File.Delete(tLogPath);
            MenuItem("ToolStripMenuItemCheckUpdate").PerformClick();

            // Waits up to 100 × 100 ms, 10 s, for the log to appear.
            for (int tWait = 0; tWait < 100 && !File.Exists(tLogPath); tWait++)
            {
                System.Threading.Thread.Sleep(100);
            }
            // A further 200 ms passes before reading, as the file may exist before all its lines
            // are written.
            System.Threading.Thread.Sleep(200);
            // The updater gets the app ID and the current version as /Name=value lines.
            Assert.Contains("/ID=NicoKaraMaker", File.ReadAllLines(tLogPath));
            Assert.Contains("/CurrentVer=" + NkmCommon.APP_VER, File.ReadAllLines(tLogPath));
            // The feeds are fetched over HTTPS.
            Assert.Contains(File.ReadAllLines(tLogPath), oLine => oLine.StartsWith("/UpdateRss=https://"));
        }
    }
}

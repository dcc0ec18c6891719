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
    /// The Style tab's automatic breaks and styles, through the main window as Program creates it.
    /// </summary>
    [Collection("Serial")]
    public class AutoLineTests : IDisposable
    {
        // Lines of 1 s each, sung back to back from 00:01.
        private const string FOUR_LINES = "[00:01:00]あ[00:02:00]\r\n[00:02:00]い[00:03:00]\r\n[00:03:00]う[00:04:00]\r\n[00:04:00]え[00:05:00]\r\n";

        private readonly string mDir;
        private readonly FormNicoKaraMaker mForm;
        private readonly SortedDictionary<string, string> mSavedSettings;

        public AutoLineTests()
        {
            mDir = Path.Combine(Path.GetTempPath(), "AutoLineTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(mDir);
            mForm = new FormNicoKaraMaker();
            mForm.mLogWriter.ShowsMessageBox = false;
            // The settings are kept between runs: start from the defaults, and give back the
            // machine's own before the form saves them at its close.
            mSavedSettings = new SortedDictionary<string, string>(mForm.mNicoKaraMakerSettings.AutoStyleSettings);
            mForm.mNicoKaraMakerSettings.AutoStyleSettings.Clear();
            mForm.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            mForm.mNicoKaraMakerSettings.AutoStyleSettings.Clear();
            foreach (KeyValuePair<string, string> tSetting in mSavedSettings)
            {
                mForm.mNicoKaraMakerSettings.AutoStyleSettings[tSetting.Key] = tSetting.Value;
            }
            mForm.Dispose();
            Directory.Delete(mDir, true);
        }

        /// <summary>
        /// Loads the lyrics on the Source tab and opens the Style tab (the default style is applied then).
        /// </summary>
        private void OpenStyleTab(string oLyrics)
        {
            mForm.SelectTabControlMain((int)TabPageManagerIndex.Source);
            mForm.TextBoxSourceMoviePath.Text = Path.Combine(mDir, "movie.avi");
            File.WriteAllText(mForm.TextBoxSourceMoviePath.Text, "RIFF");
            mForm.TextBoxLyricsPath.Text = Path.Combine(mDir, "lyrics.txt");
            File.WriteAllText(mForm.TextBoxLyricsPath.Text, oLyrics, new UTF8Encoding(true));
            mForm.ButtonNext.PerformClick();
            mForm.SelectTabControlMain((int)TabPageManagerIndex.Style);
        }

        /// <summary>
        /// Clicks oButton and answers the FormAutoLine it opens: oAction on the dialog, then OK or Cancel.
        /// </summary>
        private void ClickAndAnswer(Button oButton, Action<FormAutoLine> oAction, bool oOK)
        {
            bool tAnswered = false;
            Timer tTimer = new Timer { Interval = 100 };
            tTimer.Tick += (oSender, oArgs) =>
            {
                FormAutoLine tDialog = Application.OpenForms.OfType<FormAutoLine>().FirstOrDefault(oForm => oForm.Visible);
                if (tDialog == null)
                {
                    return;
                }
                tTimer.Stop();
                oAction?.Invoke(tDialog);
                ((Button)(oOK ? tDialog.AcceptButton : tDialog.CancelButton)).PerformClick();
                tAnswered = true;
            };
            tTimer.Start();
            oButton.PerformClick();
            tTimer.Dispose();
            Assert.True(tAnswered);
        }

        /// <summary>
        /// The grid's visible rows, each as its show begin, show end and layout (or other columns).
        /// </summary>
        private string[] Grid(params TabPageStyleManager.StyleColumns[] oColumns)
        {
            if (oColumns.Length == 0)
            {
                oColumns = new[] { TabPageStyleManager.StyleColumns.ShowBeginTime, TabPageStyleManager.StyleColumns.ShowEndTime,
                        TabPageStyleManager.StyleColumns.Layout };
            }
            return mForm.DataGridViewStyle.Rows.Cast<DataGridViewRow>().Where(oRow => oRow.Visible)
                    .Select(oRow => string.Join(" ", oColumns.Select(oColumn => oRow.Cells[(int)oColumn].Value))).ToArray();
        }

        [Fact]
        public void DefaultStyleOnFirstLoadGivesTwoLinePagesAtTheBottom()
        {
            OpenStyleTab(FOUR_LINES);

            // Page 1 shows 1000 ms before its first lyric; page 2 would start at 00:02:00 but
            // waits for the line that held the same layout on page 1 (sung end + 250 ms).
            Assert.Equal(new[]
            {
                "[00:00:00] [00:02:25] 下-2",
                "[00:00:00] [00:03:25] 下-1",
                "---------- ---------- 下-1",
                "[00:02:25] [00:04:25] 下-2",
                "[00:03:25] [00:05:25] 下-1",
            }, Grid());
        }

        [Fact]
        public void AutoStyleWithTheTopAreaChosenGivesTopLayoutsAndFollowsContinuations()
        {
            OpenStyleTab(FOUR_LINES);
            // A second entry of file line 0, sung after the first.
            mForm.mCurrentProjectSettings.KaraokeStyles.Insert(1, NkmCommon.AnalyzeLyricsLine("[00:02:00]か[00:02:50]", 0));

            ClickAndAnswer(mForm.ButtonAutoStyle,
                    oDialog => ControlTree.Descendants(oDialog).OfType<RadioButton>().Single(oRadio => oRadio.Text == "上部").Checked = true, true);

            // The followed line stays until its continuation has been sung.
            Assert.Equal(new[]
            {
                "[00:00:00] [00:02:75] 上-1",
                "[00:00:00] [00:02:75] 前行追随",
                "[00:00:00] [00:03:25] 上-2",
                "---------- ---------- 下-1",
                "[00:02:75] [00:04:25] 上-1",
                "[00:03:25] [00:05:25] 上-2",
            }, Grid());
        }

        [Fact]
        public void AutoBreakWithTheEmptyLinesBreakerChosenBreaksAtEmptyLines()
        {
            OpenStyleTab("[00:01:00]あ[00:02:00]\r\n\r\n[00:02:00]い[00:03:00]\r\n\r\n\r\n[00:03:00]う[00:04:00]\r\n");

            ClickAndAnswer(mForm.ButtonAutoBreak, oDialog => ControlTree.Descendants(oDialog).OfType<ListBox>().Single().SelectedIndex = 1, true);

            // One empty line makes a page break, two a paragraph break (the empty rows are hidden).
            Assert.Equal(new[] { "あ", "（ページ区切り）", "い", "（段落区切り）", "う" }, Grid(TabPageStyleManager.StyleColumns.Lyrics));
        }

        [Fact]
        public void CancelInTheDialogLeavesTheSettingsExactlyAsTheyWere()
        {
            mForm.SelectTabControlMain((int)TabPageManagerIndex.Style);
            mForm.mNicoKaraMakerSettings.AutoStyleSettings["IntervalTime"] = "500";

            // The stylist's panel stores its defaults as it opens; then the user changes them.
            ClickAndAnswer(mForm.ButtonAutoStyle, oDialog =>
            {
                ControlTree.Descendants(oDialog).OfType<RadioButton>().Single(oRadio => oRadio.Text == "上部").Checked = true;
                ControlTree.Descendants(oDialog).OfType<TextBox>().First().Text = "9999";
            }, false);

            Assert.Equal(new[] { new KeyValuePair<string, string>("IntervalTime", "500") }, mForm.mNicoKaraMakerSettings.AutoStyleSettings);
        }
    }
}

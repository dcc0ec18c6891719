using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Elvelio.NkmShared;
using NicoKaraMaker;
using Xunit;

namespace NicoKaraMaker.Tests
{
    [Collection("Serial")]
    public class AutoLineTests
    {
        // Lines of 1 s each, sung back to back from 00:01.
        private static readonly string[] FOUR_LINES =
        {
            "[00:01:00]あ[00:02:00]",
            "[00:02:00]い[00:03:00]",
            "[00:03:00]う[00:04:00]",
            "[00:04:00]え[00:05:00]",
        };

        private static ProjectSettings Project(params string[] oLines)
        {
            ProjectSettings aProject = new ProjectSettings(true);
            for (int i = 0; i < oLines.Length; i++)
            {
                aProject.KaraokeStyles.Add(NkmCommon.AnalyzeLyricsLine(oLines[i], i)
                    ?? new KaraokeStyle() { Kind = LyricsLineKind.Empty, LineIndexInFile = i });
            }
            return aProject;
        }

        private static IEnumerable<Control> AllControls(Control oParent)
        {
            foreach (Control aChild in oParent.Controls)
            {
                yield return aChild;
                foreach (Control aGrandChild in AllControls(aChild))
                {
                    yield return aGrandChild;
                }
            }
        }

        // Opens the dialog as the Style tab does, lets oAction work on it once shown, then presses
        // OK or Cancel. Returns the dialog result and the add-on the program would then use.
        private static LineAddOn RunDialog(AddOnType oType, List<LineAddOn> oAddOns, SortedDictionary<string, string> oSettings,
            Action<FormAutoLine> oAction, bool oOK, out DialogResult oResult)
        {
            using (FormAutoLine aForm = new FormAutoLine())
            {
                aForm.AddOnType = oType;
                aForm.LineAddOns = new List<LineAddOn>(oAddOns);
                aForm.AutoStyleSettings = oSettings;
                aForm.Shown += (s, e) =>
                {
                    oAction?.Invoke(aForm);
                    ((Button)(oOK ? aForm.AcceptButton : aForm.CancelButton)).PerformClick();
                };
                oResult = aForm.ShowDialog();
            }
            string aKey = (oType == AddOnType.LineBraker)
                ? NkmCommon.AUTO_STYLE_SETTINGS_LAST_SELECTED_LINE_BREAKER
                : NkmCommon.AUTO_STYLE_SETTINGS_LAST_SELECTED_LINE_STYLIST;
            string aID;
            oSettings.TryGetValue(aKey, out aID);
            return oAddOns.FirstOrDefault(a => a.ID == aID) ?? oAddOns[0];
        }

        private static List<LineAddOn> Breakers(SortedDictionary<string, string> oSettings)
        {
            return new List<LineAddOn>() { new LineBreakerTwoLines(oSettings), new LineBreakerEmptyLines(oSettings) };
        }

        private static void Apply(LineAddOn oAddOn, ProjectSettings oProject)
        {
            string aErrMessage;
            oAddOn.Adjust(oProject, out aErrMessage);
            Assert.Equal(string.Empty, aErrMessage);
        }

        private static string Layouts(ProjectSettings oProject)
        {
            return string.Join(" ", oProject.KaraokeStyles.Select(s =>
                s.Kind == LyricsLineKind.Lyrics ? oProject.KaraokeLayouts[s.KaraokeLayoutIndex].Name : s.Kind.ToString()));
        }

        [Fact]
        public void TwoLinePagesGetBottomLayoutsAndShowTimes()
        {
            SortedDictionary<string, string> aSettings = new SortedDictionary<string, string>();
            ProjectSettings aProject = Project(FOUR_LINES);
            DialogResult aResult;

            Apply(RunDialog(AddOnType.LineBraker, Breakers(aSettings), aSettings, null, true, out aResult), aProject);
            Assert.Equal(DialogResult.OK, aResult);
            Apply(RunDialog(AddOnType.LineStylist, new List<LineAddOn>() { new LineStylistPageBreak(aSettings) }, aSettings, null, true, out aResult), aProject);

            Assert.Equal("下-2 下-1 PageBreak 下-2 下-1", Layouts(aProject));
            // Page 1 starts 1000 ms before its first lyric; page 2 would start at 2000 but waits
            // for the line that held the same layout on page 1 (ends + 250 ms).
            Assert.Equal(new[] { 0, 0, 0, 2250, 3250 }, aProject.KaraokeStyles.Select(s => s.ShowBeginTime));
            Assert.Equal(new[] { 2250, 3250, 0, 4250, 5250 }, aProject.KaraokeStyles.Select(s => s.ShowEndTime));
        }

        [Fact]
        public void TopAreaChosenInPanelGivesTopLayouts()
        {
            SortedDictionary<string, string> aSettings = new SortedDictionary<string, string>();
            ProjectSettings aProject = Project("[00:03:00]あ[00:04:00]", "[00:04:00]い[00:05:00]");
            DialogResult aResult;

            LineAddOn aStylist = RunDialog(AddOnType.LineStylist, new List<LineAddOn>() { new LineStylistPageBreak(aSettings) }, aSettings,
                f => AllControls(f).OfType<RadioButton>().Single(r => r.Text == "上部").Checked = true, true, out aResult);
            Apply(aStylist, aProject);

            Assert.Equal("上-1 上-2", Layouts(aProject));
            Assert.Equal(new[] { 2000, 2000 }, aProject.KaraokeStyles.Select(s => s.ShowBeginTime));
        }

        [Fact]
        public void EntryOfTheSameFileLineFollowsThePreviousLine()
        {
            SortedDictionary<string, string> aSettings = new SortedDictionary<string, string>();
            ProjectSettings aProject = Project(FOUR_LINES[0], FOUR_LINES[1]);
            // A second entry of file line 0, sung after the first.
            aProject.KaraokeStyles.Insert(1, NkmCommon.AnalyzeLyricsLine("[00:02:00]か[00:02:50]", 0));
            aProject.KaraokeStyles[1].KaraokeLayoutIndex = 3;

            Apply(new LineStylistPageBreak(aSettings), aProject);

            Assert.Equal("下-2 前行追随 下-1", Layouts(aProject));
            Assert.Equal(NkmCommon.LAYOUT_INDEX_CONTINUOUS, aProject.KaraokeStyles[1].KaraokeLayoutIndex);
            // The followed line stays until its continuation has been sung.
            Assert.Equal(new[] { 2750, 2750, 3250 }, aProject.KaraokeStyles.Select(s => s.ShowEndTime));
        }

        [Fact]
        public void EmptyLinesBreakerChosenInListIsKeptAndApplied()
        {
            SortedDictionary<string, string> aSettings = new SortedDictionary<string, string>();
            ProjectSettings aProject = Project(FOUR_LINES[0], "", FOUR_LINES[1], "", "", FOUR_LINES[2]);
            DialogResult aResult;

            RunDialog(AddOnType.LineBraker, Breakers(aSettings), aSettings,
                f => AllControls(f).OfType<ListBox>().Single().SelectedIndex = 1, true, out aResult);
            // Opened again, the dialog starts on the breaker chosen last.
            Apply(RunDialog(AddOnType.LineBraker, Breakers(aSettings), aSettings, null, true, out aResult), aProject);

            Assert.Equal("ELVELIO.EmptyLines", aSettings[NkmCommon.AUTO_STYLE_SETTINGS_LAST_SELECTED_LINE_BREAKER]);
            Assert.Equal("下-1 Empty PageBreak 下-1 Empty Empty ParagraphBreak 下-1", Layouts(aProject));
        }

        [Fact]
        public void CancelReturnsCancelAndKeepsTheChoice()
        {
            SortedDictionary<string, string> aSettings = new SortedDictionary<string, string>();
            DialogResult aResult;

            RunDialog(AddOnType.LineBraker, Breakers(aSettings), aSettings,
                f => AllControls(f).OfType<ListBox>().Single().SelectedIndex = 1, false, out aResult);

            Assert.Equal(DialogResult.Cancel, aResult);
            Assert.False(aSettings.ContainsKey(NkmCommon.AUTO_STYLE_SETTINGS_LAST_SELECTED_LINE_BREAKER));
        }
    }
}

/*
 * Checks the shared core: time tags, splitting a lyrics line into timed parts, per-character
 * timing, ruby placement, the two automatic line breakers, moving between lines of a project,
 * saving and loading a project, painting brushes, and reading an old project file. ProjectOf
 * builds a project from lyrics-file lines, and Kinds reduces a project to the kind of each entry,
 * so a breaker's result can be compared as one array. Tests that write a project use a temp file,
 * which is deleted in finally even when an assertion fails.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Elvelio.NkmShared;
using Xunit;

namespace NicoKaraMaker.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Each line is analysed with its index in the file. A line that gives no style becomes an
        /// Empty entry with the same index, so entry n stands for file line n. AnalyzeLyricsLine
        /// returns null for a line of tags only, as the split test below checks.
        /// </summary>
        private static ProjectSettings ProjectOf(params string[] oLines)
        {
            ProjectSettings tProject = new ProjectSettings(true);
            for (int tIndex = 0; tIndex < oLines.Length; tIndex++)
            {
                KaraokeStyle tStyle = NkmCommon.AnalyzeLyricsLine(oLines[tIndex], tIndex) ?? new KaraokeStyle { Kind = LyricsLineKind.Empty, LineIndexInFile = tIndex };
                tProject.KaraokeStyles.Add(tStyle);
            }
            return tProject;
        }

        private static LyricsLineKind[] Kinds(ProjectSettings oProject)
        {
            return oProject.KaraokeStyles.Select(tStyle => tStyle.Kind).ToArray();
        }

        [Fact]
        public void TimeTagsAreReadAndWrittenBothWays()
        {
            int tTime;
            // The 2 returned is the index of the opening bracket. 01:23:45 reads as minutes,
            // seconds and hundredths: 60000 + 23000 + 450 = 83450 ms.
            Assert.Equal(2, NkmCommon.FindTimeTag("ab[01:23:45]c", 0, out tTime));
            Assert.Equal(83450, tTime);
            // A tag cut off before its closing part is not found, so the call gives -1.
            Assert.Equal(-1, NkmCommon.FindTimeTag("ab[01:23", 0, out tTime));
            // Writing keeps hundredths only, so the final 6 of 83456 is dropped.
            Assert.Equal("[01:23:45]", NkmCommon.TimeToTimeTag(83456));
            Assert.Equal("[99:59:99]", NkmCommon.TimeToTimeTag(NkmCommon.TIME_TAG_TIME_MAX));
            // A negative time and a time one past the largest the tag can hold must each throw
            // Exception itself, since xUnit's Assert.Throws fails on a derived exception type.
            Assert.Throws<Exception>(() => NkmCommon.TimeToTimeTag(-1));
            Assert.Throws<Exception>(() => NkmCommon.TimeToTimeTag(NkmCommon.TIME_TAG_TIME_MAX + 1));
        }

        [Fact]
        public void LyricsLineIsSplitIntoTimedParts()
        {
            // This gives two parts: あい from 1000 to 2000 ms and う from 2000 to 3000 ms. The line's
            // begin and end come from its first and last tags, and 4 is kept as the file line
            // index.
            KaraokeStyle tStyle = NkmCommon.AnalyzeLyricsLine("[00:01:00]あい[00:02:00]う[00:03:00]", 4);
            Assert.Equal(LyricsLineKind.Lyrics, tStyle.Kind);
            Assert.Equal(4, tStyle.LineIndexInFile);
            Assert.Equal("あいう", tStyle.PlainText);
            Assert.Equal(new[] { "あい", "う" }, tStyle.LyricsParts.Select(tPart => tPart.Lyrics));
            Assert.Equal(1000, tStyle.LyricsBeginTime());
            Assert.Equal(3000, tStyle.LyricsEndTime());
            // Tags with no text between them give null, not a style.
            Assert.Null(NkmCommon.AnalyzeLyricsLine("[00:01:00][00:02:00]", 0));
        }

        [Fact]
        public void SpacesTakeNoneOfThePartTime()
        {
            List<int> tBegins;
            List<int> tEnds;
            // The part's 200 ms go to a and b only, 100 ms each. The leading space takes 1000 to
            // 1000 and the trailing space 1200 to 1200, so each list has one entry per character
            // of " ab ".
            List<LyricsPart> tParts = new List<LyricsPart> { new LyricsPart { Lyrics = " ab ", BeginTime = 1000, EndTime = 1200 } };
            NkmCommon.GetBeginAndEndTimes(tParts, new List<EmojiInfo>(), out tBegins, out tEnds);
            Assert.Equal(new[] { 1000, 1000, 1100, 1200 }, tBegins);
            Assert.Equal(new[] { 1000, 1100, 1200, 1200 }, tEnds);
        }

        [Fact]
        public void RubyEndTimeIsCheckedAtTheLastGlyphOfASurrogatePairKanji()
        {
            // This gives three parts of 1000 ms each: the kanji at 1000 to 2000, 野 at 2000 to
            // 3000, and the same kanji again at 3000 to 4000. The kanji lies outside the Basic
            // Multilingual Plane, so it is two UTF-16 chars.
            KaraokeStyle tStyle = NkmCommon.AnalyzeLyricsLine("[00:01:00]\U00020BB7[00:02:00]野[00:03:00]\U00020BB7[00:04:00]", 0);
            List<string> tChars = NkmCommon.StringToCombiningCharacters(tStyle.PlainText, new List<EmojiInfo>());
            List<int> tBegins;
            List<int> tEnds;
            NkmCommon.GetBeginAndEndTimes(tStyle.LyricsParts, new List<EmojiInfo>(), out tBegins, out tEnds);
            // The expected single key 0 is where the first kanji starts, the one ending at 2000
            // ms. The second kanji ends at 4000 ms and gets no ruby.
            tStyle.ApplyRubies = new List<RubyInfo> { new RubyInfo { Kanji = "\U00020BB7", Ruby = "よし", BeginTime = -1, EndTime = 2000 } };

            // The first one ends at 2000 ms; the one at the line's end ends later.
            Assert.Equal(new[] { 0 }, NkmCommon.ApplyRubiesWithPos(tStyle, tChars, tBegins, tEnds).Keys);
        }

        [Fact]
        public void TwoLinesBreakerMakesPagesOfTwoAndParagraphsAtGaps()
        {
            // a, b and c are sung back to back from 1 s to 4 s, and d starts at 10 s, six seconds
            // after c ends.
            ProjectSettings tProject = ProjectOf(
                "[00:01:00]a[00:02:00]", "[00:02:00]b[00:03:00]", "[00:03:00]c[00:04:00]",
                "[00:10:00]d[00:11:00]");
            string tError;
            // Empty settings make the breaker use its defaults. The expected kinds have a
            // PageBreak entry inserted after two lyrics lines and a ParagraphBreak before d, so
            // the list grows from four entries to six.
            new LineBreakerTwoLines(new SortedDictionary<string, string>()).Adjust(tProject, out tError);
            Assert.Equal(new[] { LyricsLineKind.Lyrics, LyricsLineKind.Lyrics, LyricsLineKind.PageBreak, LyricsLineKind.Lyrics,
                                 LyricsLineKind.ParagraphBreak, LyricsLineKind.Lyrics }, Kinds(tProject));
        }

        [Fact]
        public void EmptyLinesBreakerMakesPagesAndParagraphs()
        {
            // Seven file lines: an empty line at the start, one empty line between a and b, and
            // two between b and c.
            ProjectSettings tProject = ProjectOf("", "[00:01:00]a[00:02:00]", "", "[00:02:00]b[00:03:00]", "", "", "[00:03:00]c[00:04:00]");
            string tError;
            // The empty lines stay. A single empty line is followed by an inserted PageBreak and a
            // pair by a ParagraphBreak, while the leading empty line gets neither, giving nine
            // entries.
            new LineBreakerEmptyLines(new SortedDictionary<string, string>()).Adjust(tProject, out tError);
            Assert.Equal(new[] { LyricsLineKind.Empty, LyricsLineKind.Lyrics, LyricsLineKind.Empty, LyricsLineKind.PageBreak, LyricsLineKind.Lyrics,
                                 LyricsLineKind.Empty, LyricsLineKind.Empty, LyricsLineKind.ParagraphBreak, LyricsLineKind.Lyrics }, Kinds(tProject));
        }

        [Fact]
        public void LineWalkingFollowsContinuousLinesAndBreaks()
        {
            // PageBreak, Empty, Lyrics, continuous Lyrics, Empty, Lyrics, PageBreak
            ProjectSettings tProject = ProjectOf("", "", "[00:01:00]a", "[00:02:00]b", "", "[00:03:00]c", "");
            // Indexes 0 and 6 become page breaks, and b at index 3 is marked as continuing a at
            // index 2.
            tProject.KaraokeStyles[0] = new KaraokeStyle { Kind = LyricsLineKind.PageBreak };
            tProject.KaraokeStyles[6] = new KaraokeStyle { Kind = LyricsLineKind.PageBreak };
            tProject.KaraokeStyles[3].KaraokeLayoutIndex = NkmCommon.LAYOUT_INDEX_CONTINUOUS;

            Assert.Equal(3, tProject.ContinuousLineIndex(2));
            Assert.Equal(2, tProject.CountPageLinesWithoutContinuous(1));
            Assert.Equal(2, tProject.PrevLineIndexWithoutEmpty(5));
            Assert.Equal(0, tProject.PrevLineIndexWithoutEmpty(2));
            Assert.Equal(2, tProject.TopLineIndex(5));
        }

        [Fact]
        public void ProjectKeepsFontsLayoutsAndStylesThroughItsFile()
        {
            ProjectSettings tProject = ProjectOf("[00:01:00]a[00:02:00]");
            BrushInfo tBrush = tProject.KaraokeFonts[2].BrushInfos[0];
            tBrush.Type = BrushType.Gradient;
            tBrush.GradientColors = new List<Color> { Color.Red, Color.FromArgb(10, 20, 30), Color.Blue };
            tProject.KaraokeStyles[0].KaraokeFontIndex = 2;
            tProject.KaraokeStyles[0].KaraokeLayoutIndex = 5;
            tProject.KaraokeStyles[0].ShowBeginTime = 500;
            string tPath = Path.GetTempFileName();
            try
            {
                NkmCommon.Serialize(tPath, tProject);
                ProjectSettings tLoaded = NkmCommon.Deserialize<ProjectSettings>(tPath);

                BrushInfo tLoadedBrush = tLoaded.KaraokeFonts[2].BrushInfos[0];
                Assert.Equal(BrushType.Gradient, tLoadedBrush.Type);
                // Colours are compared as ARGB values because Color equality also compares
                // named-colour state, so Color.Red does not equal an unnamed colour with the same
                // channels.
                Assert.Equal(tBrush.GradientColors.Select(tColor => tColor.ToArgb()), tLoadedBrush.GradientColors.Select(tColor => tColor.ToArgb()));
                // GradientPositions is not set by this test, so whatever list the brush started
                // with must come back unchanged.
                Assert.Equal(tBrush.GradientPositions, tLoadedBrush.GradientPositions);
                Assert.Equal(tProject.KaraokeFonts[2].BrushInfos[1].SolidColor.ToArgb(), tLoaded.KaraokeFonts[2].BrushInfos[1].SolidColor.ToArgb());
                Assert.Equal(tProject.KaraokeLayouts.Select(tLayout => tLayout.Name), tLoaded.KaraokeLayouts.Select(tLayout => tLayout.Name));
                KaraokeStyle tStyle = tLoaded.KaraokeStyles[0];
                Assert.Equal(new object[] { 2, 5, 500, "a" }, new object[] { tStyle.KaraokeFontIndex, tStyle.KaraokeLayoutIndex, tStyle.ShowBeginTime, tStyle.PlainText });
            }
            finally
            {
                File.Delete(tPath);
            }
        }

        [Fact]
        public void GradientBlendsAndMilleFeuilleBandsThroughTheMarkers()
        {
            BrushInfo tBrushInfo = new BrushInfo();
            tBrushInfo.GradientColors = new List<Color> { Color.Red, Color.Lime, Color.Blue };
            tBrushInfo.GradientPositions = new List<float> { 0.0F, 0.5F, 1.0F };
            // tPaint fills a 1x100 bitmap with the brush made for the span 0 to 100 and reads one
            // pixel at row oY. The three markers sit at positions 0, 0.5 and 1 of that span.
            Func<BrushType, int, Color> tPaint = (oType, oY) =>
            {
                tBrushInfo.Type = oType;
                using (Bitmap tBitmap = new Bitmap(1, 100))
                using (Graphics tGraphics = Graphics.FromImage(tBitmap))
                using (Brush tBrush = tBrushInfo.CreateBrush(0, 100))
                {
                    tGraphics.FillRectangle(tBrush, 0, 0, 1, 100);
                    return tBitmap.GetPixel(0, oY);
                }
            };

            // At row 25, half way from the red marker to the lime one, a gradient mixes the two,
            // so both red and green are expected above 60.
            Color tGradientMiddle = tPaint(BrushType.Gradient, 25);
            Assert.True(tGradientMiddle.R > 60 && tGradientMiddle.G > 60, tGradientMiddle.ToString());
            // Mille-feuille paints flat bands instead: red up to the middle marker and lime from
            // it onward. Row 95 is still lime, so the last marker's blue does not show there.
            Assert.Equal(Color.Red.ToArgb(), tPaint(BrushType.MilleFeuille, 45).ToArgb());
            Assert.Equal(Color.Lime.ToArgb(), tPaint(BrushType.MilleFeuille, 55).ToArgb());
            Assert.Equal(Color.Lime.ToArgb(), tPaint(BrushType.MilleFeuille, 95).ToArgb());
        }

        [Fact]
        public void OldProjectFileIsConverted()
        {
            // A project in the Ver 4.62 shape has one font's edge colour, character size and ruby
            // edge size changed. It is written to a file and read back as the current
            // ProjectSettings.
            Elvelio.NkmShared.Ver462.ProjectSettings tOld = new Elvelio.NkmShared.Ver462.ProjectSettings(true);
            tOld.AppVer = "Ver 4.62";
            tOld.KaraokeFonts[1].MainEdgeBeforeColor.SolidColor = Color.FromArgb(1, 2, 3);
            tOld.KaraokeFonts[1].LyricsCharSize = 33;
            tOld.KaraokeFonts[1].RubyEdgeSize = 7;
            string tPath = Path.GetTempFileName();
            try
            {
                NkmCommon.Serialize(tPath, tOld);
                ProjectSettings tProject = NkmCommon.Deserialize<ProjectSettings>(tPath);
                tProject.ProjectPath = tPath;
                // KeepCompatibility must move the old single fields into the per-tab lists: the
                // edge colour to the MainEdgeBefore brush, the character size to the kanji lyric
                // font and the ruby edge size to the kanji ruby font. The kana lyric font's size
                // is left at -1.
                tProject.KeepCompatibility();

                KaraokeFont tFont = tProject.KaraokeFonts[1];
                Assert.Equal(Color.FromArgb(1, 2, 3).ToArgb(), tFont.BrushInfos[(int)ColorTabs.MainEdgeBefore].SolidColor.ToArgb());
                Assert.Equal(33, tFont.FontInfos[(int)FontFaceTabs.LyricKanji].CharSize);
                Assert.Equal(7, tFont.FontInfos[(int)FontFaceTabs.RubyKanji].EdgeSize);
                Assert.Equal(-1, tFont.FontInfos[(int)FontFaceTabs.LyricKana].CharSize);
            }
            finally
            {
                File.Delete(tPath);
            }
        }
    }
}

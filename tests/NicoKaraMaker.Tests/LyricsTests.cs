/*
 * Writes lyrics text in several Japanese encodings into a fresh temp folder, loads it through
 * LyricsLoader into a new ProjectSettings and checks styles, timings, rubies and emoji, then saves
 * an added ruby with LyricsSaver and compares the file byte for byte. The constructor creates the
 * folder and two small PNGs for the emoji line, and Dispose deletes it; Write must run before
 * Load, which reads the fixed path mPath.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using Elvelio;
using Elvelio.NkmShared;
using Xunit;

namespace NicoKaraMaker.Tests
{
    public class LyricsTests : IDisposable
    {
        /// <summary>
        /// Timestamps are read as minutes, seconds and hundredths: [00:01:00] is 1000 ms and
        /// [00:03:50] is 3500 ms, as the tests assert.
        /// </summary>
        private const string LYRICS =
            "[00:01:00]赤い[00:02:00]花[00:03:00]\r\n" +
            "\r\n" +
            "@Title=テスト\r\n" +
            "@Ruby1=花,はな,,\r\n" +
            "@Emoji1=星,b.png,a.png,Zoom\r\n" +
            "[00:04:00]青空の花[00:05:00]\r\n";

        /// <summary>
        /// A Guid makes the folder unique, and xUnit builds a new instance per test, so tests never
        /// share files.
        /// </summary>
        private readonly string mFolder = Path.Combine(Path.GetTempPath(), "LyricsTests" + Guid.NewGuid().ToString("N"));
        private readonly string mPath;

        public LyricsTests()
        {
            Directory.CreateDirectory(mFolder);
            mPath = Path.Combine(mFolder, "lyrics.txt");
            using (Bitmap tBitmap = new Bitmap(4, 2))
            {
                tBitmap.Save(Path.Combine(mFolder, "b.png"));
                tBitmap.Save(Path.Combine(mFolder, "a.png"));
            }
        }

        public void Dispose()
        {
            Directory.Delete(mFolder, true);
        }

        private static Encoding EncodingOf(int oCodePage, bool oBom)
        {
            // UTF-8 is built directly so that the BOM flag applies; other code pages come from
            // Encoding.GetEncoding.
            return (oCodePage == 65001) ? new UTF8Encoding(oBom) : Encoding.GetEncoding(oCodePage);
        }

        private void Write(string oText, Encoding oEncoding)
        {
            // GetBytes writes no BOM, so the preamble is prepended by hand.
            File.WriteAllBytes(mPath, Concat(oEncoding.GetPreamble(), oEncoding.GetBytes(oText)));
        }

        private static byte[] Concat(byte[] oA, byte[] oB)
        {
            byte[] tBytes = new byte[oA.Length + oB.Length];
            oA.CopyTo(tBytes, 0);
            oB.CopyTo(tBytes, oA.Length);
            return tBytes;
        }

        private ProjectSettings Load()
        {
            ProjectSettings tProjectSettings = new ProjectSettings();
            tProjectSettings.LyricsPath = mPath;
            tProjectSettings.IsLyricsPathChanged = true;
            // Loading clears the flag set above, as the first test asserts; with message boxes
            // off, a load error surfaces as a thrown Exception.
            new LyricsLoader(new NicoKaraMakerSettings(), tProjectSettings, new LogWriter("test") { ShowsMessageBox = false }).Load();
            return tProjectSettings;
        }

        [Theory]
        [InlineData(932)]
        [InlineData(65001)]
        [InlineData(51932)]
        [InlineData(50220)]
        public void LoadReadsEncodingLinesRubiesAndEmoji(int oCodePage)
        {
            Write(LYRICS.Replace("花,はな,,", "花,はな,,\r\n@Ruby2=青空,あお[00:00:50]ぞら,[00:03:50],"), EncodingOf(oCodePage, false));

            ProjectSettings tProjectSettings = Load();

            Assert.False(tProjectSettings.IsLyricsPathChanged);
            // Only lyrics and empty lines become styles; the @ lines and the final CRLF add none.
            Assert.Equal(new[] { LyricsLineKind.Lyrics, LyricsLineKind.Empty, LyricsLineKind.Lyrics },
                tProjectSettings.KaraokeStyles.ConvertAll(tStyle => tStyle.Kind).ToArray());
            KaraokeStyle tFirst = tProjectSettings.KaraokeStyles[0];
            KaraokeStyle tLast = tProjectSettings.KaraokeStyles[2];
            Assert.Equal("赤い花", tFirst.PlainText);
            Assert.Equal(new[] { 1000, 2000, 3000 }, new[] { tFirst.LyricsBeginTime(), tFirst.LyricsParts[1].BeginTime, tFirst.LyricsEndTime() });
            Assert.Equal(new[] { 1, 6 }, new[] { tProjectSettings.KaraokeStyles[1].LineIndexInFile, tLast.LineIndexInFile });
            Assert.Equal("青空の花", tLast.PlainText);

            // Longer kanji first; each line gets only the rubies it contains.
            Assert.Equal(new[] { "花" }, tFirst.ApplyRubies.ConvertAll(tRuby => tRuby.Kanji));
            Assert.Equal(new[] { "青空", "花" }, tLast.ApplyRubies.ConvertAll(tRuby => tRuby.Kanji));
            RubyInfo tAozora = tProjectSettings.RubyInfos[1];
            // あお[00:00:50]ぞら splits into two parts, the first ending at 500 ms; the empty end
            // field gives -1.
            Assert.Equal(new object[] { "あおぞら", 2, 500, 3500, -1 },
                new object[] { tAozora.Ruby, tAozora.RubyParts.Count, tAozora.RubyParts[0].EndTime, tAozora.BeginTime, tAozora.EndTime });
            // @Ruby1 has empty time fields, so its BeginTime is -1.
            Assert.Equal(-1, tProjectSettings.RubyInfos[0].BeginTime);

            EmojiInfo tEmoji = Assert.Single(tProjectSettings.EmojiInfos);
            Assert.Equal(new object[] { "星", EmojiLayout.Zoom, 4 }, new object[] { tEmoji.Kanji, tEmoji.Layout, tEmoji.AfterImage.Width });
        }

        [Theory]
        [InlineData(932, false)]
        [InlineData(65001, true)]
        [InlineData(50220, false)]
        public void SavedRubyComesBackAndOtherLinesStay(int oCodePage, bool oBom)
        {
            Encoding tEncoding = EncodingOf(oCodePage, oBom);
            Write(LYRICS, tEncoding);
            ProjectSettings tProjectSettings = Load();

            // As the Ruby tab adds a ruby.
            KaraokeStyle tRubyStyle = NkmCommon.AnalyzeLyricsLine("あお[00:00:50]ぞら", 5);
            tProjectSettings.RubyInfos.Add(new RubyInfo { Kanji = "青空", Ruby = tRubyStyle.PlainText, RubyParts = tRubyStyle.LyricsParts, BeginTime = 3500, EndTime = -1 });
            // Comparing whole bytes checks that the saver keeps the encoding and BOM, leaves the
            // other lines as they were, and writes the new ruby right after @Ruby1 with its times
            // in bracket form.
            new LyricsSaver(new NicoKaraMakerSettings(), tProjectSettings, new LogWriter("test") { ShowsMessageBox = false }).Save();

            string tExpected = LYRICS.Replace("花,はな,,", "花,はな,,\r\n@Ruby2=青空,あお[00:00:50]ぞら,[00:03:50],");
            Assert.Equal(Concat(tEncoding.GetPreamble(), tEncoding.GetBytes(tExpected)), File.ReadAllBytes(mPath));
            Assert.Equal(new[] { "青空", "花" }, Load().KaraokeStyles[2].ApplyRubies.ConvertAll(tRuby => tRuby.Kanji));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("[00:01:00]花\n@Ruby1=花,はな,[0")]
        public void MissingFileOrUnreadableRubyLineThrows(string oText)
        {
            // With null, no file is written, so loading fails on the missing path.
            if (oText != null)
            {
                Write(oText, new UTF8Encoding(false));
            }

            Exception tException = Assert.Throws<Exception>(() => Load());
            // The missing file is named in the message; the unterminated [0 is reported by its
            // 1-based line number, 2.
            Assert.Contains(oText == null ? "lyrics.txt" : "2 行目", tException.Message);
        }
    }
}

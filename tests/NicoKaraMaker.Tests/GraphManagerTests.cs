/*
 * Writes a one-line karaoke project over a generated video through GraphManager, then checks the
 * frames that come out as PNG images or as an uncompressed AVI. MakeSourceAvi puts an ffmpeg-made
 * source in the test's own temp folder. Write builds the project, runs the graph until it reports
 * completion and collects the images, and the tests then read pixels. The red band at the bottom
 * of the source lets each test tell an upright frame from one stored upside down.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DirectShowLib;
using Elvelio;
using Elvelio.NkmShared;
using Xunit;

namespace NicoKaraMaker.Tests
{
    /// <summary>
    /// Being in the Serial collection, these tests do not run in parallel with the other tests of
    /// that collection.
    /// </summary>
    [Collection("Serial")]
    public class GraphManagerTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets a folder of its own, which
        /// Dispose deletes with everything in it.
        /// </summary>
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "GraphManagerTests_" + Guid.NewGuid().ToString("N"));

        public GraphManagerTests()
        {
            Directory.CreateDirectory(this.mDir);
        }

        public void Dispose()
        {
            Directory.Delete(this.mDir, true);
        }


        /// <summary>A blue 320x240 uncompressed AVI of 10 frames at 5 fps with a red band at the bottom, made with ffmpeg.</summary>
        private string MakeSourceAvi()
        {
            string tPath = Path.Combine(this.mDir, "source.avi");
            // 5 fps for 2 s gives the 10 frames, and the box fills rows 200 to 239, the bottom 40.
            // The frames are stored as uncompressed bgr24.
            MediaTool.Run("ffmpeg", "-y -f lavfi -i color=c=blue:size=320x240:rate=5:duration=2 -vf drawbox=y=200:h=40:color=red:t=fill -c:v rawvideo -pix_fmt bgr24 \"" + tPath + "\"");
            return tPath;
        }

        /// <summary>Writes as the Write tab does: graph, karaoke data, run until complete.</summary>
        private string[] Write(DestFormat oDestFormat, string oDestName = "out.png")
        {
            ProjectSettings tProject = new ProjectSettings(true);
            // The line is sung from 200 to 1600 ms and shown from 0 to 2000 ms. At 5 fps, frame 0
            // (0 ms) comes before the wipe, frame 4 (800 ms) falls inside it, and frame 9 (1800
            // ms) comes after it.
            KaraokeStyle tStyle = NkmCommon.AnalyzeLyricsLine("[00:00:20]あいう[00:01:60]", 0);
            tStyle.KaraokeFontIndex = 0;
            tStyle.KaraokeLayoutIndex = 1;
            tStyle.ShowBeginTime = 0;
            tStyle.ShowEndTime = 2000;
            tProject.KaraokeStyles.Add(tStyle);
            tProject.SourceMoviePath = MakeSourceAvi();
            tProject.DestMoviePath = Path.Combine(this.mDir, oDestName);
            tProject.DestFormat = oDestFormat;

            LogWriter tLogWriter = new LogWriter("GraphManagerTests") { ShowsMessageBox = false };
            using (PictureBox tScreen = new PictureBox { Size = new Size(320, 240) })
            using (GraphManager tGraphManager = new GraphManager(new NicoKaraMakerSettings(), tProject, tScreen, tLogWriter, false))
            {
                tGraphManager.KaraokeFilter.SetProjectSettings(tProject);
                string tWarnings = "";
                tGraphManager.KaraokeFilter.SetupKaraokeData(ref tWarnings);
                tGraphManager.Run();
                Stopwatch tWatch = Stopwatch.StartNew();
                // Polls every 20 ms until the graph reports EventCode.Complete, and fails the test
                // after 60 s instead of hanging.
                while (tGraphManager.ExitCode() != EventCode.Complete)
                {
                    Assert.True(tWatch.Elapsed.TotalSeconds < 60, "writing did not complete");
                    System.Threading.Thread.Sleep(20);
                }
                tGraphManager.KaraokeFilter.ThrowIfError();
                tGraphManager.Stop();
            }
            // Only files matching out_*.png are returned, sorted by name. The zero-padded frame
            // numbers make that sort the frame order.
            return Directory.GetFiles(this.mDir, "out_*.png").OrderBy(tName => tName).ToArray();
        }

        [Fact]
        public void ArgbPngHasOneImagePerFrameWithTheWipePassing()
        {
            string[] tFiles = Write(DestFormat.ArgbPng);
            // The PNG output must be out_00 to out_09, one file per source frame.
            Assert.Equal(Enumerable.Range(0, 10).Select(i => Path.Combine(this.mDir, "out_" + i.ToString("D2") + ".png")), tFiles);
            using (Bitmap tFirst = new Bitmap(tFiles[0]))
            using (Bitmap tMiddle = new Bitmap(tFiles[4]))
            using (Bitmap tLast = new Bitmap(tFiles[9]))
            {
                // The video's blue is read from the corner of the first frame.
                Color tBlue = tFirst.GetPixel(0, 0);
                int tLyrics = 0, tMiddleAsFirst = 0, tMiddleAsLast = 0;
                for (int y = 0; y < 240; y++)
                {
                    for (int x = 0; x < 320; x++)
                    {
                        Color tBefore = tFirst.GetPixel(x, y);
                        Color tAfter = tLast.GetPixel(x, y);
                        // Skips video pixels and any pixel that frame 0 and frame 9 share.
                        if (tBefore == tBlue || tBefore == tAfter)
                        {
                            continue;
                        }
                        // A lyrics pixel whose colour the wipe changed.
                        tLyrics++;
                        Color tNow = tMiddle.GetPixel(x, y);
                        // Frame 4 must have some of these pixels still in the before colour and
                        // some already in the after colour.
                        tMiddleAsFirst += tNow == tBefore ? 1 : 0;
                        tMiddleAsLast += tNow == tAfter ? 1 : 0;
                    }
                }
                Assert.True(tBlue.A == 255 && tBlue.B > 200 && tBlue.R < 50, "the video shows: " + tBlue);
                // The red band lies at rows 200 to 239 of the source, so red at row 230 shows the
                // frame was not stored bottom-up.
                Assert.True(tFirst.GetPixel(0, 230).R > 200, "the video is upright");
                Assert.True(tLyrics > 100, "lyrics pixels changed by the wipe: " + tLyrics);
                Assert.True(tMiddleAsFirst > 0 && tMiddleAsLast > 0, "half way the wipe has passed part of the line");
            }
        }

        [Fact]
        public void UncompressedAviHasEveryFrameWithTheLyricsDrawnIn()
        {
            Write(DestFormat.UnCompressedAvi, "out.avi");
            string tAvi = Path.Combine(this.mDir, "out.avi");
            // ffprobe decodes the stream to count frames, then prints width, height and that count
            // as one CSV row with no header.
            Assert.Equal("320,240,10", MediaTool.Run("ffprobe", "-count_frames -select_streams v -show_entries stream=width,height,nb_read_frames -of csv=p=0 \"" + tAvi + "\""));
            string tLast = Path.Combine(this.mDir, "last.png");
            // Frame 9, the last, is extracted as an image.
            MediaTool.Run("ffmpeg", "-y -i \"" + tAvi + "\" -vf \"select='eq(n,9)'\" -vframes 1 \"" + tLast + "\"");
            using (Bitmap tImage = new Bitmap(tLast))
            {
                int tUpper = 0, tLower = 0;
                // Only rows above the red band are scanned. The blue video has little red or green
                // there, so a pixel with either above 100 counts as lyrics.
                for (int y = 0; y < 200; y++)
                {
                    for (int x = 0; x < 320; x++)
                    {
                        Color tPixel = tImage.GetPixel(x, y);
                        bool tLyrics = tPixel.R > 100 || tPixel.G > 100;
                        tUpper += tLyrics && y < 120 ? 1 : 0;
                        tLower += tLyrics && y >= 120 ? 1 : 0;
                    }
                }
                // Upright: the line in the upper half, the red band at the bottom.
                Assert.True(tUpper > 100 && tLower == 0, "lyrics pixels over the blue video: " + tUpper + " above, " + tLower + " below");
                Assert.True(tImage.GetPixel(0, 230).R > 200, "the video is upright");
            }
        }

        [Fact]
        public void ArgbPngOnlyJimakuIsTransparentOutsideTheLyrics()
        {
            string[] tFiles = Write(DestFormat.ArgbPngOnlyJimaku);
            // Ten images, one per source frame; the last one, frame 9, is checked.
            Assert.Equal(10, tFiles.Length);
            using (Bitmap tImage = new Bitmap(tFiles[9]))
            {
                int tOpaque = 0;
                for (int y = 0; y < 240; y++)
                {
                    for (int x = 0; x < 320; x++)
                    {
                        Color tPixel = tImage.GetPixel(x, y);
                        // The line sits in the upper half; nothing of the video shows below it.
                        Assert.True(y < 120 || tPixel.A == 0, "transparent at " + x + "," + y);
                        tOpaque += tPixel.A == 255 ? 1 : 0;
                    }
                }
                Assert.True(tOpaque > 100, "lyrics pixels: " + tOpaque);
            }
        }
    }
}

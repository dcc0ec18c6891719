using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Elvelio.NkmShared;
using Xunit;

namespace NicoKaraMaker.Tests
{
    [Collection("Serial")]
    public class WriteTests : IDisposable
    {
        private const int WIDTH = 64;
        private const int HEIGHT = 48;

        private readonly string mDir = Path.Combine(Path.GetTempPath(), "WriteTests_" + Guid.NewGuid().ToString("N"));
        private readonly FormNicoKaraMaker mForm;

        public WriteTests()
        {
            Directory.CreateDirectory(mDir);
            // As Program.Main creates it; message boxes go to the log only.
            mForm = new FormNicoKaraMaker();
            mForm.mLogWriter.ShowsMessageBox = false;
            mForm.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            mForm.Dispose();
            Directory.Delete(mDir, true);
        }


        /// <summary>The frames of a movie as RGB24 bytes, one array per frame.</summary>
        private byte[][] Frames(string oMovie)
        {
            string tRaw = oMovie + ".rgb";
            MediaTool.Run("ffmpeg", "-y -i \"" + oMovie + "\" -f rawvideo -pix_fmt rgb24 \"" + tRaw + "\"");
            int tSize = WIDTH * HEIGHT * 3;
            byte[] tBytes = File.ReadAllBytes(tRaw);
            return Enumerable.Range(0, tBytes.Length / tSize).Select(i => tBytes.Skip(i * tSize).Take(tSize).ToArray()).ToArray();
        }

        /// <summary>The audio of a movie as ffprobe describes it, and its samples as raw s16le bytes.</summary>
        private string Audio(string oMovie, out byte[] oSamples)
        {
            MediaTool.Run("ffmpeg", "-y -i \"" + oMovie + "\" -map 0:a -f s16le \"" + oMovie + ".pcm\"");
            oSamples = File.ReadAllBytes(oMovie + ".pcm");
            return MediaTool.Run("ffprobe", "-select_streams a -show_entries stream=codec_name,sample_rate,channels -of csv=p=0 \"" + oMovie + "\"");
        }

        /// <summary>
        /// Chooses a testsrc AVI of oSeconds at 10 fps with a stereo PCM sine and a lyrics line sung
        /// from 0.2 s to 0.8 s, with a ruby, on the Source tab, the output path on the Write tab, and
        /// clicks its button. While the write dialog is up, oWhileOpen is called when idle until it
        /// returns true.
        /// </summary>
        private DialogResult Write(int oSeconds, string oDestPath, Func<Form, bool> oWhileOpen)
        {
            string tMovie = Path.Combine(mDir, "source.avi");
            MediaTool.Run("ffmpeg", "-y -f lavfi -i testsrc=size=" + WIDTH + "x" + HEIGHT + ":rate=10 -f lavfi -i sine=frequency=440:sample_rate=22050 -t " + oSeconds + " -c:v rawvideo -pix_fmt bgr24 -c:a pcm_s16le -ac 2 \"" + tMovie + "\"");
            string tLyrics = Path.Combine(mDir, "lyrics.txt");
            // The line ends with a kanji of two UTF-16 units, under a ruby.
            File.WriteAllText(tLyrics, "[00:00:20]あ[00:00:50]\U00020BB7[00:00:80]\r\n@Ruby1=\U00020BB7,よし,,\r\n", new UTF8Encoding(true));

            mForm.SelectTabControlMain((int)TabPageManagerIndex.Source);
            mForm.TextBoxSourceMoviePath.Text = tMovie;
            mForm.TextBoxLyricsPath.Text = tLyrics;
            mForm.ButtonNext.PerformClick();
            mForm.SelectTabControlMain((int)TabPageManagerIndex.Write);
            mForm.TextBoxDestMoviePath.Text = oDestPath;

            DialogResult tResult = DialogResult.None;
            FormWrite tForm = null;
            EventHandler tIdle = null;
            tIdle = (oSender, oArgs) =>
            {
                if (tForm == null)
                {
                    tForm = Application.OpenForms.OfType<FormWrite>().FirstOrDefault();
                    if (tForm == null)
                    {
                        return;
                    }
                    tForm.FormClosed += (oSender2, oArgs2) => tResult = tForm.DialogResult;
                }
                if (oWhileOpen(tForm))
                {
                    Application.Idle -= tIdle;
                }
            };
            Application.Idle += tIdle;
            mForm.ButtonWrite.PerformClick();
            Application.Idle -= tIdle;
            return tResult;
        }

        [Fact]
        public void AviOutputHasTheSourceFramesWithTheLyricsDrawnInTheWipedOnesAndTheSong()
        {
            string tDest = Path.Combine(mDir, "out.avi");
            Assert.Equal(DialogResult.OK, Write(1, tDest, oForm => true));

            Assert.Equal(WIDTH + "," + HEIGHT + ",10", MediaTool.Run("ffprobe", "-count_frames -select_streams v -show_entries stream=width,height,nb_read_frames -of csv=p=0 \"" + tDest + "\""));
            byte[][] tSource = Frames(Path.Combine(mDir, "source.avi"));
            byte[][] tOut = Frames(tDest);
            for (int i = 2; i <= 8; i++)
            {
                int tChanged = Enumerable.Range(0, tOut[i].Length).Count(b => tOut[i][b] != tSource[i][b]);
                Assert.True(tChanged > 100, "frame " + i + ": " + tChanged + " bytes of lyrics");
            }
            byte[] tSourceSamples, tOutSamples;
            Assert.Equal("pcm_s16le,22050,2", Audio(Path.Combine(mDir, "source.avi"), out tSourceSamples));
            Assert.Equal("pcm_s16le,22050,2", Audio(tDest, out tOutSamples));
            // One second of 16-bit stereo, sample for sample.
            Assert.Equal(22050 * 4, tSourceSamples.Length);
            Assert.Equal(tSourceSamples, tOutSamples);
            Assert.Equal("動画出力が完了しました。\n" + tDest, mForm.mLogWriter.LogInfos.Last().Message);
        }

        [Fact]
        public void ARelativeOutputPathIsWritten()
        {
            string tCurrent = Environment.CurrentDirectory;
            Directory.CreateDirectory(Path.Combine(mDir, "out"));
            Environment.CurrentDirectory = mDir;
            try
            {
                // Its first character names no drive.
                Assert.Equal(DialogResult.OK, Write(1, Path.Combine("out", "out.avi"), oForm => true));
            }
            finally
            {
                Environment.CurrentDirectory = tCurrent;
            }
            Assert.True(File.Exists(Path.Combine(mDir, "out", "out.avi")));
        }

        [Fact]
        public void CancellingLeavesNoOutputFile()
        {
            string tDest = Path.Combine(mDir, "out.avi");
            Assert.Equal(DialogResult.Cancel, Write(60, tDest, oForm =>
            {
                // The partial file is there: cancel.
                if (File.Exists(tDest))
                {
                    oForm.CancelButton.PerformClick();
                    return true;
                }
                return false;
            }));
            Assert.False(File.Exists(tDest));
        }

        [Fact]
        public void AnErrorWhileDrawingEndsTheWritingAsNotOk()
        {
            string tPngDir = Path.Combine(mDir, "png");
            Directory.CreateDirectory(tPngDir);
            DialogResult tResult = Write(60, Path.Combine(tPngDir, "out.png"), oForm =>
            {
                // Once the first images are saved, the folder goes away: the next save fails.
                if (Directory.GetFiles(tPngDir).Length == 0)
                {
                    return false;
                }
                Directory.Move(tPngDir, tPngDir + "_moved");
                return true;
            });

            Assert.Equal(DialogResult.Abort, tResult);
            Assert.Contains(mForm.mLogWriter.LogInfos, oInfo => oInfo.EventType == TraceEventType.Error && oInfo.Message.StartsWith("動画出力時エラー："));
            Assert.True(Directory.GetFiles(tPngDir + "_moved").Length < 600, "writing stopped");
        }
    }
}

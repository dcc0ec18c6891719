/*
 * Exercises the Preview tab of the main form through its UI. Each test gets a fresh form and its
 * own temp folder, which Dispose removes. Most tests generate a short AVI with ffmpeg and a lyrics
 * file, set both on the Source tab and then switch to Preview. Buttons are then clicked, found by
 * their tooltip text, and the tests check the position label, the manager's PreviewState and the
 * form's log.
 */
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
    /// <summary>
    /// Classes in the same xUnit collection do not run in parallel with each other.
    /// </summary>
    [Collection("Serial")]
    public class PreviewTests : IDisposable
    {
        private readonly string mDir;
        private readonly FormNicoKaraMaker mForm;

        public PreviewTests()
        {
            // xUnit makes a new instance per test, so a GUID-named folder keeps each test's files
            // apart.
            mDir = Path.Combine(Path.GetTempPath(), "PreviewTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(mDir);
            mForm = new FormNicoKaraMaker();
            mForm.mLogWriter.ShowsMessageBox = false;
            mForm.Show();
            // Lets the newly shown form process its pending messages before a test drives it.
            Application.DoEvents();
        }

        public void Dispose()
        {
            mForm.Dispose();
            Directory.Delete(mDir, true);
        }

        private TabPagePreviewManager Manager
        {
            get { return (TabPagePreviewManager)mForm.mTabPageManagers[(int)TabPageManagerIndex.Preview]; }
        }

        private Control Find(string oToolTip)
        {
            // Searches two levels: each direct child of the tab page, then that child's own
            // controls. First throws if no control has the tooltip.
            return mForm.TabPagePreview.Controls.Cast<Control>().SelectMany(oPanel => oPanel.Controls.Cast<Control>())
                    .First(oControl => mForm.ToolTipMain.GetToolTip(oControl) == oToolTip);
        }

        /// <summary>The position label: "[mm:ss:xx] / [mm:ss:xx]".</summary>
        private string Position()
        {
            return mForm.TabPagePreview.Controls.Cast<Control>().SelectMany(oPanel => oPanel.Controls.OfType<Label>())
                    .First(oLabel => oLabel.Text.Contains(" / ")).Text;
        }

        /// <summary>A 1-second 64x48 uncompressed AVI at 10 fps with a PCM sine and a lyrics file; then the Preview tab.</summary>
        private void OpenPreview()
        {
            string tMovie = Path.Combine(mDir, "x.avi");
            // Ten frames in all (1 s at 10 fps), so the full length reads [00:01:00].
            MediaTool.Run("ffmpeg", "-y -f lavfi -i testsrc=size=64x48:rate=10 -f lavfi -i sine=frequency=440 -t 1 -c:v rawvideo -pix_fmt bgr24 -c:a pcm_s16le \"" + tMovie + "\"");
            string tLyrics = Path.Combine(mDir, "lyrics.txt");
            // The true argument makes the file start with a UTF-8 byte order mark.
            File.WriteAllText(tLyrics, "[00:00:00]あい[00:00:50]う[00:00:90]\r\n", new UTF8Encoding(true));

            // The paths are set on the Source tab before switching, so the Preview tab sees them
            // when it is activated.
            mForm.SelectTabControlMain((int)TabPageManagerIndex.Source);
            mForm.TextBoxSourceMoviePath.Text = tMovie;
            mForm.TextBoxLyricsPath.Text = tLyrics;
            mForm.SelectTabControlMain((int)TabPageManagerIndex.Preview);
        }

        /// <summary>Pumps messages (the position timer) until oDone or 5 seconds.</summary>
        private void PumpUntil(Func<bool> oDone)
        {
            Stopwatch tWatch = Stopwatch.StartNew();
            // A timeout ends the loop without failing, so the caller's assertions report the
            // result.
            while (!oDone() && tWatch.ElapsedMilliseconds < 5000)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        [Fact]
        public void ActivatingThePreviewTabBuildsTheGraph()
        {
            OpenPreview();

            Assert.Equal("[00:00:00] / [00:01:00]", Position());
            Assert.True(Find("再生").Parent.Enabled);
            Assert.DoesNotContain(mForm.mLogWriter.LogInfos, oInfo => oInfo.EventType == TraceEventType.Error);
        }

        [Fact]
        public void PlayThenStopMovesThePositionAndReturnsToStopped()
        {
            OpenPreview();

            ((Button)Find("再生")).PerformClick();
            Assert.Equal(PreviewState.Running, Manager.PreviewState);
            // Waits for the timer to move the label off zero before asserting on it.
            PumpUntil(() => !Position().StartsWith("[00:00:00]"));
            Assert.NotEqual("[00:00:00] / [00:01:00]", Position());

            ((Button)Find("停止")).PerformClick();
            Assert.Equal(PreviewState.Stopped, Manager.PreviewState);
            Assert.Equal("[00:00:00] / [00:01:00]", Position());
        }

        [Fact]
        public void PlayingToTheEndReturnsToStopped()
        {
            OpenPreview();

            ((Button)Find("再生")).PerformClick();
            PumpUntil(() => Manager.PreviewState == PreviewState.Stopped);

            Assert.Equal(PreviewState.Stopped, Manager.PreviewState);
            Assert.DoesNotContain(mForm.mLogWriter.LogInfos, oInfo => oInfo.EventType == TraceEventType.Error);
        }

        [Fact]
        public void StepAdvancesOneFrame()
        {
            OpenPreview();

            ((Button)Find("コマ送り")).PerformClick();

            // One frame at 10 fps is 0.1 s, shown as [00:00:10].
            Assert.Equal("[00:00:10] / [00:01:00]", Position());
            Assert.Equal(PreviewState.Paused, Manager.PreviewState);
        }

        [Fact]
        public void AProjectWithNoMovieShowsTheCheckMessageInsteadOfAGraph()
        {
            // No movie or lyrics are set here, only the tab switch.
            mForm.SelectTabControlMain((int)TabPageManagerIndex.Preview);

            Assert.Equal("プレビューできません：\n元動画を指定して下さい。", mForm.mLogWriter.LogInfos.Last().Message);
            Assert.False(Find("再生").Parent.Enabled);
        }
    }
}

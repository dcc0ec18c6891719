using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Elvelio.NkmShared;
using Xunit;

namespace NicoKaraMaker.Tests
{
    /// <summary>
    /// The gradient marker bar on the Font tab, through the main window as Program creates it.
    /// </summary>
    [Collection("Serial")]
    public class MultiMarkerTests : IDisposable
    {
        private readonly FormNicoKaraMaker mForm;

        public MultiMarkerTests()
        {
            mForm = new FormNicoKaraMaker();
            mForm.mLogWriter.ShowsMessageBox = false;
            mForm.Show();
            Application.DoEvents();
            mForm.SelectTabControlMain((int)TabPageManagerIndex.Font);
        }

        public void Dispose()
        {
            mForm.mIsDirty = false;
            mForm.Dispose();
        }

        /// <summary>
        /// Shows font setting oFont; returns its first colour page's marker bar (172 px high, so
        /// position p sits at y = p * 171) and that colour's brush.
        /// </summary>
        private MultiMarker ShowFont(int oFont, out BrushInfo oBrushInfo)
        {
            mForm.TabControlFont.SelectedIndex = oFont;
            Application.DoEvents();
            oBrushInfo = mForm.mCurrentProjectSettings.KaraokeFonts[oFont].BrushInfos[0];
            return ControlTree.Descendants(mForm.TabControlFont.TabPages[oFont]).OfType<MultiMarker>().First();
        }

        /// <summary>Raises the control's own mouse handler oName at (8, oY) with the left button.</summary>
        private static void Mouse(MultiMarker oMarker, string oName, int oY)
        {
            typeof(Control).GetMethod(oName, BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(oMarker, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 8, oY, 0) });
        }

        private static void AssertColors(List<Color> oActual, params Color[] oExpected)
        {
            Assert.Equal(oExpected.Select(oColor => oColor.ToArgb()).ToArray(), oActual.Select(oColor => oColor.ToArgb()).ToArray());
        }

        private static void Drag(MultiMarker oMarker, int oFromY, int oToY)
        {
            Mouse(oMarker, "OnMouseDown", oFromY);
            Mouse(oMarker, "OnMouseMove", oToY);
            Mouse(oMarker, "OnMouseUp", oToY);
        }

        [Fact]
        public void DragOfAMiddleMarkerMovesItsPositionAndKeepsItSortedWithItsColour()
        {
            // アイス: a gradient of Blue, Blue, Aqua, Blue, Blue at 0, 0.5, 0.7, 0.9, 1.
            BrushInfo tBrushInfo;
            MultiMarker tMarker = ShowFont(1, out tBrushInfo);
            Assert.Equal(BrushType.Gradient, tBrushInfo.Type);

            // The Aqua marker (0.7) dragged below the one at 0.9.
            Drag(tMarker, 120, 154);

            Assert.Equal(new List<float> { 0f, 0.5f, 0.9f, 154f / 171, 1f }, tBrushInfo.GradientPositions);
            AssertColors(tBrushInfo.GradientColors, Color.Blue, Color.Blue, Color.Blue, Color.Aqua, Color.Blue);
            Assert.Equal(tBrushInfo.GradientPositions, tMarker.Positions);
            Assert.Equal(3, tMarker.SelectedIndex);
        }

        [Fact]
        public void DragFromAnEndAddsAPositionAndAColour()
        {
            // 標準配色's main colour, switched to its gradient of Gray, Blue, Blue at 0, 0.5, 1.
            BrushInfo tBrushInfo;
            MultiMarker tMarker = ShowFont(0, out tBrushInfo);
            ControlTree.Descendants(tMarker.Parent).OfType<RadioButton>().Single(oRadio => oRadio.Text == "グラデーション").Checked = true;
            Assert.Equal(BrushType.Gradient, tBrushInfo.Type);

            Drag(tMarker, 0, 50);

            // The top marker stays; the new one takes the top colour.
            Assert.Equal(new List<float> { 0f, 50f / 171, 0.5f, 1f }, tBrushInfo.GradientPositions);
            AssertColors(tBrushInfo.GradientColors, Color.Gray, Color.Gray, Color.Blue, Color.Blue);
            Assert.Equal(1, tMarker.SelectedIndex);
        }

        [Fact]
        public void ClickOnTheBarThenPlusAddsAMarkerThereWithTheSelectedColour()
        {
            BrushInfo tBrushInfo;
            MultiMarker tMarker = ShowFont(1, out tBrushInfo);
            // Select the Aqua marker, then choose a point away from every marker.
            Drag(tMarker, 120, 120);
            Drag(tMarker, 40, 40);
            ControlTree.Descendants(tMarker.Parent).OfType<Button>().Single(oButton => mForm.ToolTipMain.GetToolTip(oButton) == "マーカーを追加").PerformClick();

            Assert.Equal(new List<float> { 0f, 40f / 171, 0.5f, 0.7f, 0.9f, 1f }, tBrushInfo.GradientPositions);
            AssertColors(tBrushInfo.GradientColors, Color.Blue, Color.Aqua, Color.Blue, Color.Aqua, Color.Blue, Color.Blue);
            Assert.Equal(1, tMarker.SelectedIndex);
        }
    }
}

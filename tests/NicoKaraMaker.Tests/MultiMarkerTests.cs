using System.Collections.Generic;
using System.Windows.Forms;
using Elvelio.NkmShared;
using Xunit;

namespace NicoKaraMaker.Tests
{
    [Collection("Serial")]
    public class MultiMarkerTests
    {
        // The Font tab's size: 172 px high, so position p sits at y = p * 171.
        private class TestMarker : MultiMarker
        {
            public int PositionsChangedCount;
            public int SelectedIndexChangedCount;

            public TestMarker(params float[] oPositions)
            {
                this.Size = new System.Drawing.Size(16, 172);
                this.Positions = new List<float>(oPositions);
                this.PositionsChanged += (s, e) => this.PositionsChangedCount++;
                this.SelectedIndexChanged += (s, e) => this.SelectedIndexChangedCount++;
            }

            public void Drag(int oFromY, int oToY)
            {
                this.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 8, oFromY, 0));
                this.OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, 8, oToY, 0));
                this.OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, 8, oToY, 0));
            }
        }

        [Fact]
        public void DragOfMiddleMarkerMovesItAndKeepsItSelected()
        {
            TestMarker tMarker = new TestMarker(0f, 0.5f, 1f);
            tMarker.Drag(86, 120);
            Assert.Equal(new List<float> { 0f, 120f / 171, 1f }, tMarker.Positions);
            Assert.Equal(1, tMarker.SelectedIndex);
            Assert.Equal(1, tMarker.SelectedIndexChangedCount);
            Assert.True(tMarker.AdditionalPosition < 0);
            Assert.True(tMarker.PositionsChangedCount > 0);
        }

        [Fact]
        public void DragFromEndLeavesEndAndAppendsNewSelectedPosition()
        {
            // The tab's AddGradientColorIfNeeded reads the newest position as the last entry.
            TestMarker tMarker = new TestMarker(0f, 1f);
            tMarker.Drag(0, 50);
            Assert.Equal(new List<float> { 0f, 1f, 50f / 171 }, tMarker.Positions);
            Assert.Equal(2, tMarker.SelectedIndex);
            Assert.Equal(1, tMarker.PositionsChangedCount);
        }

        [Fact]
        public void ClickAwayFromMarkersSetsAdditionalPositionAndKeepsSelection()
        {
            TestMarker tMarker = new TestMarker(0f, 1f);
            tMarker.SelectedIndex = 1;
            tMarker.Drag(100, 100);
            Assert.Equal(100f / 171, tMarker.AdditionalPosition);
            Assert.Equal(1, tMarker.SelectedIndex);
            Assert.Equal(0, tMarker.SelectedIndexChangedCount + tMarker.PositionsChangedCount);
        }
    }
}

/*
 * Shows a column of marker positions in the range 0 to 1, mapped onto the control's height, and
 * lets the user select, drag or place them with the left mouse button. A mouse press either
 * selects the nearest marker within five pixels or records an empty spot as a position to add.
 * Mouse moves then drag the held marker once the system drag threshold is passed. Dragging the
 * first or last marker appends a new position instead of moving it. The position list is shared by
 * reference with whoever sets it, and PositionsChanged handlers get the same list after each
 * change.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Elvelio.NkmShared
{
    /// <summary>
    /// 色のグラデーションの位置を示すマーカーを縦に並べて表示し、選択・ドラッグ・追加位置の指定を行うコントロールです。
    /// </summary>
    public class MultiMarker : Control
    {
        /// <summary>
        /// マーカーの三角形の高さの半分 [px] を取得します。
        /// </summary>
        private const int MARKER_HALF_HEIGHT = 5;

        /// <summary>
        /// マーカーの位置 (0 = 上端、1 = 下端) のリストです。
        /// </summary>
        private List<float> mPositions;

        /// <summary>
        /// 選択されているマーカーのインデックス (-1 = 選択なし) です。
        /// </summary>
        private int mSelectedIndex;

        /// <summary>
        /// マウスボタンが押された時の Y 座標です。
        /// </summary>
        private int mMouseDownY;

        /// <summary>
        /// マーカーをつかんでいるかどうかです。
        /// </summary>
        private bool mIsMarkerHeld;

        /// <summary>
        /// ドラッグ中かどうかです。
        /// </summary>
        private bool mIsDragging;

        /// <summary>
        /// マーカーの位置がドラッグで変更された時に発生します。
        /// </summary>
        public event EventHandler PositionsChanged;

        /// <summary>
        /// マーカーの選択がクリックで変更された時に発生します。
        /// </summary>
        public event EventHandler SelectedIndexChanged;

        /// <summary>
        /// <see cref="MultiMarker"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        public MultiMarker()
        {
            this.mPositions = new List<float>();
            this.mSelectedIndex = -1;
            // A negative value means no add position has been chosen, which OnPaint checks before
            // drawing the outline marker.
            this.AdditionalPosition = -1;
            // Double buffering reduces flicker, since each mouse move during a drag invalidates
            // and repaints the whole strip.
            this.DoubleBuffered = true;
        }

        /// <summary>
        /// マーカーの位置 (0 = 上端、1 = 下端) のリストを取得・設定します。
        /// 渡されたリストはコピーせずにそのまま保持し、ドラッグではこのリストを書き換えます。
        /// </summary>
        public List<float> Positions
        {
            get
            {
                return this.mPositions;
            }
            set
            {
                // A selection that still fits the new list is kept even if it now points at a
                // different marker; for example, index 2 survives a new list of 5 but becomes -1
                // with a list of 2.
                this.mPositions = value;
                // 範囲外になった選択は解除する（イベントは発生させない）。
                if (this.mSelectedIndex >= this.mPositions.Count)
                {
                    this.mSelectedIndex = -1;
                }
                // 追加予定の位置は、マーカーが変わったので選び直してもらう。
                this.AdditionalPosition = -1;
                this.Invalidate();
            }
        }

        /// <summary>
        /// 選択されているマーカーのインデックス (-1 = 選択なし) を取得・設定します。
        /// コードから設定した場合はイベントを発生させません。
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return this.mSelectedIndex;
            }
            set
            {
                // No range check is made; an out-of-range index highlights nothing in OnPaint and
                // is ignored by the guard in OnMouseMove.
                this.mSelectedIndex = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// マーカーを追加する位置 (0～1) を取得します。
        /// 位置が選ばれていない時や、マーカーを追加できない位置の時は負の値です。
        /// </summary>
        public float AdditionalPosition { get; private set; }

        /// <summary>
        /// マウスボタンが押された時の処理を行います。
        /// </summary>
        /// <param name="oEvent">イベントのパラメーター</param>
        protected override void OnMouseDown(MouseEventArgs oEvent)
        {
            base.OnMouseDown(oEvent);
            // Other buttons leave the held and dragging state as it was.
            if (oEvent.Button != MouseButtons.Left)
            {
                return;
            }
            int tIndex = this.FindMarker(oEvent.Y);
            // The press point is the reference for the drag threshold in OnMouseMove.
            this.mMouseDownY = oEvent.Y;
            this.mIsDragging = false;
            // Only a press on a marker allows OnMouseMove to drag, so pressing on empty space and
            // moving never changes positions.
            this.mIsMarkerHeld = tIndex >= 0;
            if (tIndex < 0)
            {
                // マーカー以外の場所なら、そこを追加する位置とする（選択はそのまま）。
                this.AdditionalPosition = this.YToPosition(oEvent.Y);
                this.Invalidate();
                return;
            }

            // マーカーの上なら、そのマーカーを選択する。
            this.AdditionalPosition = -1;
            // Clicking the marker that is already selected raises no event, but the add position
            // is still cleared and the strip repainted.
            if (tIndex != this.mSelectedIndex)
            {
                this.mSelectedIndex = tIndex;
                this.SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
            this.Invalidate();
        }

        /// <summary>
        /// マウスが移動した時の処理を行います。
        /// </summary>
        /// <param name="oEvent">イベントのパラメーター</param>
        protected override void OnMouseMove(MouseEventArgs oEvent)
        {
            base.OnMouseMove(oEvent);
            // Dragging needs a held marker and a selection that is valid in the current list,
            // which a Positions or SelectedIndex set from code may have changed.
            if (!this.mIsMarkerHeld || (this.mSelectedIndex < 0) || (this.mSelectedIndex >= this.mPositions.Count))
            {
                return;
            }
            if (!this.mIsDragging)
            {
                // クリック時の手ぶれでマーカーが動かないよう、少し動いてからドラッグとみなす。
                if (Math.Abs(oEvent.Y - this.mMouseDownY) < SystemInformation.DragSize.Height)
                {
                    return;
                }
                this.mIsDragging = true;
            }
            float tPos = this.YToPosition(oEvent.Y);
            // The exact comparison skips moves that land on the same position, so handlers are not
            // called when the pixel row has not changed.
            if (this.mPositions[this.mSelectedIndex] == tPos)
            {
                return;
            }
            // With a single marker, index 0 is both first and last, so it too appends rather than
            // moves; the appended entry becomes the selection, so the branch later moves take
            // depends on where the handlers re-sort it.
            if ((this.mSelectedIndex == 0) || (this.mSelectedIndex == this.mPositions.Count - 1))
            {
                // 先頭か末尾のマーカーなら、端のマーカーは動かさず、新しい位置を末尾に足してそれをドラッグする。
                // 色はタブ側が AddGradientColorIfNeeded で末尾の位置を見て足す。
                this.mPositions.Add(tPos);
                this.mSelectedIndex = this.mPositions.Count - 1;
            }
            else
            {
                // This writes straight into the list the caller passed to Positions.
                this.mPositions[this.mSelectedIndex] = tPos;
            }
            // ハンドラーが並べ替えた Positions と SelectedIndex を設定し直す。
            this.PositionsChanged?.Invoke(this, EventArgs.Empty);
            this.Invalidate();
        }

        /// <summary>
        /// マウスボタンが離された時の処理を行います。
        /// </summary>
        /// <param name="oEvent">イベントのパラメーター</param>
        protected override void OnMouseUp(MouseEventArgs oEvent)
        {
            base.OnMouseUp(oEvent);
            // Releasing any button ends both the hold and the drag; no event is raised on release.
            this.mIsMarkerHeld = false;
            this.mIsDragging = false;
        }

        /// <summary>
        /// マーカーを描画します。
        /// </summary>
        /// <param name="oEvent">イベントのパラメーター</param>
        protected override void OnPaint(PaintEventArgs oEvent)
        {
            base.OnPaint(oEvent);
            for (int i = 0; i < this.mPositions.Count; i++)
            {
                Point[] tTriangle = this.MarkerTriangle(this.PositionToY(this.mPositions[i]));
                // 選択されているマーカーは強調色で塗る。
                Brush tBrush = (i == this.mSelectedIndex) ? SystemBrushes.Highlight : SystemBrushes.ControlDark;
                // Filling before outlining keeps the border visible on top of the fill.
                oEvent.Graphics.FillPolygon(tBrush, tTriangle);
                oEvent.Graphics.DrawPolygon(SystemPens.ControlText, tTriangle);
            }
            if (this.AdditionalPosition >= 0)
            {
                // 追加する位置は枠だけのマーカーで示す。
                oEvent.Graphics.DrawPolygon(SystemPens.ControlText, this.MarkerTriangle(this.PositionToY(this.AdditionalPosition)));
            }
        }

        /// <summary>
        /// 指定した Y 座標にあるマーカーのうち、最も近いもののインデックスを返します。
        /// </summary>
        /// <param name="oY">Y 座標</param>
        /// <returns>マーカーのインデックス、なければ -1</returns>
        private int FindMarker(int oY)
        {
            int tFound = -1;
            // Starting at half height plus one means only markers within 5 pixels, inclusive, can
            // match; for example, with a marker at y 50, a press at y 54 (distance 4) finds it but
            // y 56 (distance 6) does not.
            int tMinDistance = MultiMarker.MARKER_HALF_HEIGHT + 1;
            for (int i = 0; i < this.mPositions.Count; i++)
            {
                int tDistance = Math.Abs(this.PositionToY(this.mPositions[i]) - oY);
                // The strict comparison keeps the earlier index when two markers are equally
                // close.
                if (tDistance < tMinDistance)
                {
                    tFound = i;
                    tMinDistance = tDistance;
                }
            }
            return tFound;
        }

        /// <summary>
        /// 位置 (0～1) を Y 座標に変換します。
        /// </summary>
        private int PositionToY(float oPos)
        {
            // Scaling by Height - 1 maps 1 onto the last pixel row; for a height of 101, position
            // 0.25 gives y 25.
            return (int)Math.Round(oPos * (this.Height - 1));
        }

        /// <summary>
        /// Y 座標を位置 (0～1) に変換します。コントロールの外は端に寄せます。
        /// </summary>
        private float YToPosition(int oY)
        {
            // The clamp keeps drags outside the control inside 0 to 1; for a height of 101, y -10
            // gives 0 and y 150 gives 1.
            return Math.Max(0.0f, Math.Min(1.0f, (float)oY / (this.Height - 1)));
        }

        /// <summary>
        /// 左（グラデーションのサンプル側）を指す、Y 座標に先端のあるマーカーの三角形を返します。
        /// </summary>
        private Point[] MarkerTriangle(int oY)
        {
            // The tip sits at the left edge and the base spans the right edge, 10 pixels tall;
            // markers near either end extend past the control and are clipped.
            return new Point[]
            {
                new Point(0, oY),
                new Point(this.Width - 1, oY - MultiMarker.MARKER_HALF_HEIGHT),
                new Point(this.Width - 1, oY + MultiMarker.MARKER_HALF_HEIGHT),
            };
        }
    }
}

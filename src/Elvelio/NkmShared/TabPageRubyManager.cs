/*
 * Drives the ruby (reading) tab. Each lyrics line is laid out as a pair of grid rows: an
 * even-indexed row of readings above an odd-indexed row holding one character per column, and the
 * header cells of both rows store the line's index into the project's KaraokeStyles. The
 * navigation handlers move through the lyrics rows to the next or previous kanji cell, run of
 * ASCII letters, or span that already has a ruby, and the selection handler loads any matching
 * RubyInfo into the input boxes. Applying a ruby updates or adds a RubyInfo, takes its times from
 * the wipe timestamps unless manual time entry is on, reapplies the rubies through LyricsLoader
 * and redraws the reading rows. Lyrics are reloaded lazily, only when the project flags a path
 * change or a style refresh.
 */
using NicoKaraMaker;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Elvelio.NkmShared {
    /// <summary>
    /// ルビタブコンポーネント管理クラス
    /// </summary>
    public class TabPageRubyManager : TabPageManager {
        /// <summary>
        /// ルビタブの列挙型
        /// </summary>
        public enum RubyColumns {
            Kanji,
            Ruby,
            BeginTime,
            EndTime,
        }

        // ルビタブの行の高さ
        private int mRowHeight;

        // ルビタブに使用する書式
        private DataGridViewCellStyle mLyricsStyle;
        /// <summary>
        /// Style for the even reading rows; CreateComponents gives it an unscaled font and bottom
        /// alignment, unlike the lyrics rows.
        /// </summary>
        private DataGridViewCellStyle mRubyStyle;

        // 文字倍率
        private const float LYRICS_FONT_SIZE_SCALE = 1.5f;
        /// <summary>
        /// Pixels added to the scaled font's pixel height to get mRowHeight, which is also used as
        /// every column's width, so lyric cells come out square.
        /// </summary>
        private const int CELL_MARGIN = 6;

        public TabPageRubyManager(FormNicoKaraMaker oMainForm, TabPageManagerIndex oTargetPageIndex)
            : base(oMainForm, oTargetPageIndex) {
        }

        /// <summary>
        /// The selection is saved before the grid is rebuilt, because UpdateDataGridViewLyrics
        /// clears all rows. Afterwards the same cells are reselected if their row still exists,
        /// with the column range clipped to the current column count.
        /// </summary>
        public override void Activated() {
            base.Activated();

            // 選択範囲を保存
            int wSelectedRow;
            int wSelectedBegin;
            int wSelectedEnd;
            GetSelectedLyrics(out wSelectedRow, out wSelectedBegin, out wSelectedEnd);

            // DataGridViewLyricsの内容を更新
            UpdateDataGridViewLyrics();

            // ルビ情報メッセージの表示
            MainForm.ShowRubyStatusMessage();

            // 選択範囲の補正
            bool wSelected = false;
            if (0 <= wSelectedRow && wSelectedRow < MainForm.DataGridViewLyrics.Rows.Count) {
                for (int i = wSelectedBegin; i < Math.Min(wSelectedEnd, MainForm.DataGridViewLyrics.Columns.Count); i++) {
                    MainForm.DataGridViewLyrics.Rows[wSelectedRow].Cells[i].Selected = true;
                    wSelected = true;
                }
            }
            if (!wSelected) {
                // When nothing could be restored (no earlier selection, or the row is gone), this
                // selects the first target from the top of the lyrics.
                ButtonNextKanji_Click(null, null);
            }
        }
        /// <summary>
        /// 歌詞の選択範囲を左に拡大
        /// </summary>
        public void ButtonEnlargeLeft_Click(object oSender, EventArgs oEventArgs) {
            int wSelectedRow;
            int wSelectedBegin;
            int wSelectedEnd;
            GetSelectedLyrics(out wSelectedRow, out wSelectedBegin, out wSelectedEnd);
            if (wSelectedRow < 0) {
                return;
            }
            // At the left edge the selection collapses to its rightmost cell instead of growing;
            // for example, columns 0–2 selected (end 3) leaves only column 2. Otherwise the cell
            // just left of the start is added to the selection.
            if (wSelectedBegin == 0) {
                MainForm.DataGridViewLyrics.ClearSelection();
                MainForm.DataGridViewLyrics.Rows[wSelectedRow].Cells[wSelectedEnd - 1].Selected = true;
            } else {
                MainForm.DataGridViewLyrics.Rows[wSelectedRow].Cells[wSelectedBegin - 1].Selected = true;
            }
        }
        /// <summary>
        /// 歌詞の選択範囲を右に拡大
        /// </summary>
        public void ButtonEnlargeRight_Click(object oSender, EventArgs oEventArgs) {
            int wSelectedRow;
            int wSelectedBegin;
            int wSelectedEnd;
            GetSelectedLyrics(out wSelectedRow, out wSelectedBegin, out wSelectedEnd);
            if (wSelectedRow < 0) {
                return;
            }
            // Growing stops at the last column or at an empty cell past the end of the line, and
            // then the selection collapses to its leftmost cell. For example, columns 4–5 selected
            // with column 6 empty leaves only column 4.
            if (wSelectedEnd >= MainForm.DataGridViewLyrics.Columns.Count ||
                    MainForm.DataGridViewLyrics.Rows[wSelectedRow].Cells[wSelectedEnd].Value == null) {
                MainForm.DataGridViewLyrics.ClearSelection();
                MainForm.DataGridViewLyrics.Rows[wSelectedRow].Cells[wSelectedBegin].Selected = true;
            } else {
                MainForm.DataGridViewLyrics.Rows[wSelectedRow].Cells[wSelectedEnd].Selected = true;
            }
        }
        /// <summary>
        /// 次の漢字セルを選択
        /// </summary>
        public void ButtonNextKanji_Click(object oSender, EventArgs oEventArgs) {
            int wSelectedRow;
            int wSelectedBegin;
            int wSelectedEnd;
            GetSelectedLyrics(out wSelectedRow, out wSelectedBegin, out wSelectedEnd);
            // With no usable selection, the search starts at row 1, the first lyrics row (row 0
            // holds its readings), from column 0.
            if (wSelectedRow < 0 && MainForm.DataGridViewLyrics.Rows.Count >= 0) {
                wSelectedRow = 1;
                wSelectedBegin = 0;
                wSelectedEnd = 0;
            }
            // The search starts at the current end column, so a target at or before the selection
            // is not found again; the row comes back -1 when no lyrics row from here down holds a
            // target.
            GetNextKanji(ref wSelectedRow, ref wSelectedBegin, ref wSelectedEnd);
            if (wSelectedRow < 0) {
                return;
            }
            // 選択
            MainForm.DataGridViewLyrics.ClearSelection();
            for (int i = wSelectedBegin; i < wSelectedEnd; i++) {
                MainForm.DataGridViewLyrics.Rows[wSelectedRow].Cells[i].Selected = true;
            }
            // 必要に応じてスクロール
            ScrollToActiveLyricsIfNeeded(wSelectedRow, wSelectedBegin);
        }
        /// <summary>
        /// 前の漢字セルを選択
        /// </summary>
        public void ButtonPrevKanji_Click(object oSender, EventArgs oEventArgs) {
            int wSelectedRow;
            int wSelectedBegin;
            int wSelectedEnd;
            GetSelectedLyrics(out wSelectedRow, out wSelectedBegin, out wSelectedEnd);
            // With nothing selected there is no point to search backwards from, so this falls back
            // to the forward search from the top.
            if (wSelectedRow < 0 && MainForm.DataGridViewLyrics.Rows.Count >= 0) {
                ButtonNextKanji_Click(oSender, oEventArgs);
                return;
            }
            // Searches leftwards from the selection start and moves up two rows (one lyrics line)
            // when the current row has nothing left; the row comes back negative once it passes
            // the first line.
            GetPrevKanji(ref wSelectedRow, ref wSelectedBegin, ref wSelectedEnd);
            if (wSelectedRow < 0) {
                return;
            }
            // 選択
            MainForm.DataGridViewLyrics.ClearSelection();
            for (int i = wSelectedBegin; i < wSelectedEnd; i++) {
                MainForm.DataGridViewLyrics.Rows[wSelectedRow].Cells[i].Selected = true;
            }
            // 必要に応じてスクロール
            ScrollToActiveLyricsIfNeeded(wSelectedRow, wSelectedBegin);
        }
        /// <summary>
        /// ルビ適用ボタンクリック
        /// </summary>
        public void ButtonSetRuby_Click(object oSender, EventArgs oEventArgs) {
            int wSelectedRow;
            int wSelectedBegin;
            int wSelectedEnd;
            GetSelectedLyrics(out wSelectedRow, out wSelectedBegin, out wSelectedEnd);
            if (wSelectedRow < 0) {
                return;
            }
            // 既存ルビ情報
            string wKanji;
            int wExistWipeTime;
            // Collects the selected text and, if a RubyInfo is already applied starting at this
            // exact column with the same text, returns that object; wExistWipeTime is the wipe
            // start of the first selected character.
            RubyInfo wExistRubyInfo = FindApplyRubyInfo(
                wSelectedRow, wSelectedBegin, wSelectedEnd, out wKanji, out wExistWipeTime);
            // There is nothing to attach a reading to when every selected cell is empty.
            if (String.IsNullOrEmpty(wKanji)) {
                return;
            }
            // ルビを歌詞行を使って更新
            KaraokeStyle wKaraokeStyle = NkmCommon.AnalyzeLyricsLine(
                                    MainForm.TextBoxRuby.Text,
                                    KaraokeStyleByRow(wSelectedRow).LineIndexInFile);
            // The reading box is parsed like a lyrics line, using the source line index of the
            // selected row. PlainText becomes the reading and LyricsParts keeps the parsed parts;
            // if the parse yields null, both stay null.
            string wRuby = (wKaraokeStyle != null) ? wKaraokeStyle.PlainText : null;
            List<LyricsPart> wRubyParts = (wKaraokeStyle != null) ? wKaraokeStyle.LyricsParts : null;
            // 表示開始位置、表示終了位置を取得
            int wBeginTime = -1;
            int wEndTime = -1;
            // In manual mode both times are parsed from the two time boxes, starting at position
            // 0. Otherwise only a begin time is derived, and the end time stays -1.
            if (MainForm.CheckBoxManualTime.Checked) {
                // 入力された文字から取得
                NkmCommon.FindTimeTag(MainForm.TextBoxRubyBeginTime.Text, 0, out wBeginTime);
                NkmCommon.FindTimeTag(MainForm.TextBoxRubyEndTime.Text, 0, out wEndTime);

            } else {
                // 漢字部分のタイムスタンプとワイプタイムから計算（既存ならタイムスタンプも更新）
                AdjustRubyTime(wKanji, wExistWipeTime, ref wExistRubyInfo, out wBeginTime);
            }
            // ルビ情報コレクションを更新
            if (wExistRubyInfo == null) {
                // 新規追加
                wExistRubyInfo = new RubyInfo();
                wExistRubyInfo.Kanji = wKanji;
                MainForm.mCurrentProjectSettings.RubyInfos.Add(wExistRubyInfo);
            }
            wExistRubyInfo.Ruby = wRuby;
            wExistRubyInfo.RubyParts = wRubyParts;
            wExistRubyInfo.BeginTime = wBeginTime;
            wExistRubyInfo.EndTime = wEndTime;
            // Flags unsaved ruby edits for CheckAndSaveProjectIfRubyDirty, which Deactivated calls
            // when the tab is left.
            MainForm.SetRubyDirty(true);

            // LyricsLoaderを使用して更新
            LyricsLoader wLyricsLoader = new LyricsLoader(MainForm.mNicoKaraMakerSettings, MainForm.mCurrentProjectSettings, MainForm.mLogWriter);
            // Recomputes which rubies apply where, so the changed entry takes effect before the
            // reading rows are redrawn.
            wLyricsLoader.UpdateApplyRubies();

            // DataGridViewLyricsの内容を更新
            UpdateDataGridViewLyricsRuby();

            // 次の漢字セルを選択
            ButtonNextKanji_Click(null, null);
        }
        /// <summary>
        /// ルビ時間手動入力モードの状態変更
        /// </summary>
        public void CheckBoxManualTime_CheckedChanged(object oSender, EventArgs oEventArgs) {
            UpdateRubyTimesEnabled();
        }
        /// <summary>
        /// Only ensures the lyrics are loaded; the grid itself is rebuilt in Activated.
        /// </summary>
        public override void CheckProjectSettings() {
            LoadLyricsIfNeeded();
        }
        public override void CreateComponents() {
            // Row height is the pixel size of the 1.5× lyrics font plus CELL_MARGIN;
            // UpdateDataGridViewLyrics uses the same value as each column's width.
            mRowHeight = (int)NkmCommon.PointToPixel(
                System.Windows.Forms.Control.DefaultFont.Size * LYRICS_FONT_SIZE_SCALE) + CELL_MARGIN;
            mLyricsStyle = new DataGridViewCellStyle();
            mLyricsStyle.Font = new Font(
                System.Windows.Forms.Control.DefaultFont.FontFamily,
                System.Windows.Forms.Control.DefaultFont.Size * LYRICS_FONT_SIZE_SCALE);
            mLyricsStyle.BackColor = Color.DarkSlateBlue;
            mLyricsStyle.ForeColor = Color.White;
            mLyricsStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            mLyricsStyle.WrapMode = DataGridViewTriState.NotSet;
            mRubyStyle = new DataGridViewCellStyle();
            // The reading keeps the unscaled default size.
            mRubyStyle.Font = new Font(
                System.Windows.Forms.Control.DefaultFont.FontFamily,
                System.Windows.Forms.Control.DefaultFont.Size);
            mRubyStyle.BackColor = Color.DarkSlateBlue;
            mRubyStyle.ForeColor = Color.White;
            // Selected reading cells keep the normal background, so the selection highlight shows
            // only on lyrics cells.
            mRubyStyle.SelectionBackColor = Color.DarkSlateBlue;
            // Bottom alignment places each reading directly above its character in the row below.
            mRubyStyle.Alignment = DataGridViewContentAlignment.BottomLeft;
            mRubyStyle.WrapMode = DataGridViewTriState.False;

            // ButtonEnlargeLeft画像
            MainForm.ButtonEnlargeLeft.BackgroundImage = NicoKaraMaker.Properties.Resources.ButtonEnlargeLeft;
            MainForm.ButtonEnlargeLeft.BackgroundImageLayout = ImageLayout.Zoom;
            MainForm.ToolTipMain.SetToolTip(MainForm.ButtonEnlargeLeft, "選択範囲を左に拡大");
            // ButtonEnlargeRight画像
            MainForm.ButtonEnlargeRight.BackgroundImage = NicoKaraMaker.Properties.Resources.ButtonEnlargeRight;
            MainForm.ButtonEnlargeRight.BackgroundImageLayout = ImageLayout.Zoom;
            MainForm.ToolTipMain.SetToolTip(MainForm.ButtonEnlargeRight, "選択範囲を右に拡大");
        }
        /// <summary>
        /// Applies the selection rules: only the topmost selected lyrics row keeps its selected
        /// cells, empty cells are dropped, and a selection that touches only reading rows or starts
        /// on an empty cell is cleared. The boxes are blanked first, so a span with no stored ruby
        /// shows empty fields.
        /// </summary>
        public void DataGridViewLyrics_SelectionChanged(object oSender, EventArgs oEventArgs) {
            MainForm.TextBoxRuby.Text = null;
            MainForm.LabelRuby.Text = null;
            MainForm.TextBoxRubyBeginTime.Text = null;
            MainForm.TextBoxRubyEndTime.Text = null;

            // 歌詞の選択範囲を取得
            int wSelectedRow;
            int wSelectedBegin;
            int wSelectedEnd;
            GetSelectedLyrics(out wSelectedRow, out wSelectedBegin, out wSelectedEnd);

            // 選択外の行をキャンセル
            DeselectExceptRow(wSelectedRow);

            // 空欄の文字をキャンセル
            DeselectEmptyKanji();

            // When no row qualified, DeselectExceptRow has already cleared the whole selection.
            if (wSelectedRow < 0) {
                return;
            }

            // 既存ルビを歌詞テキストボックスに表示
            string wKanji;
            int wExistWipeTime;
            RubyInfo wExistRubyInfo = FindApplyRubyInfo(
                wSelectedRow, wSelectedBegin, wSelectedEnd, out wKanji, out wExistWipeTime);
            // The label shows the joined selected text even when no ruby is stored for it.
            MainForm.LabelRuby.Text = wKanji;
            if (wExistRubyInfo == null) {
                return;
            }
            // Shows the stored reading rebuilt from its parts, because ButtonSetRuby_Click parses
            // this box again when the ruby is reapplied.
            MainForm.TextBoxRuby.Text = NkmCommon.RubyPartsToString(wExistRubyInfo.RubyParts);

            // 表示開始位置と表示終了位置
            if (0 < wExistRubyInfo.BeginTime && wExistRubyInfo.BeginTime < NkmCommon.TIME_TAG_TIME_MAX) {
                // A time is shown only if it is greater than 0 and less than TIME_TAG_TIME_MAX.
                // Anything else leaves the box blank.
                MainForm.TextBoxRubyBeginTime.Text = NkmCommon.TimeToTimeTag(wExistRubyInfo.BeginTime);
            }
            if (0 < wExistRubyInfo.EndTime && wExistRubyInfo.EndTime < NkmCommon.TIME_TAG_TIME_MAX) {
                MainForm.TextBoxRubyEndTime.Text = NkmCommon.TimeToTimeTag(wExistRubyInfo.EndTime);
            }
            // Focusing the box and selecting all lets the user type over the reading at once;
            // Enter then applies it through TextBoxRuby_KeyDown.
            MainForm.TextBoxRuby.Focus();
            MainForm.TextBoxRuby.SelectAll();
        }
        /// <summary>
        /// Leaving the tab gives a chance to save ruby edits flagged through SetRubyDirty.
        /// </summary>
        public override void Deactivated() {
            MainForm.CheckAndSaveProjectIfRubyDirty();
        }

        /// <summary>
        /// ルビ入力テキストボックスでキーダウン
        /// </summary>
        public void TextBoxRuby_KeyDown(object oSender, KeyEventArgs oKeyEventArgs) {
            // Return applies the current reading, and that call then moves the selection to the
            // next target.
            if (oKeyEventArgs.KeyCode == Keys.Return) {
                ButtonSetRuby_Click(null, null);
            }
        }

        /// <summary>
        /// Invalidated is reset after the lyrics are loaded and the time boxes are synced with the
        /// manual-time checkbox.
        /// </summary>
        protected override void UpdateComponents() {
            LoadLyricsIfNeeded();
            UpdateRubyTimesEnabled();
            Invalidated = false;
        }

        /// <summary>
        /// 漢字に対する適切な表示時間を調整する
        /// </summary>
        private void AdjustRubyTime(string oExistKanji, int oExistWipeTime, ref RubyInfo oExistRubyInfo, out int oBeginTime) {
            // Stays -1 when no earlier occurrence is found, and the caller then stores -1 as the
            // begin time.
            oBeginTime = -1;

            // 自身ルビタイム調整用データ
            int wSelectedRow;
            int wSelectedBegin;
            int wSelectedEnd;
            GetSelectedLyrics(out wSelectedRow, out wSelectedBegin, out wSelectedEnd);
            if (wSelectedRow < 0) {
                return;
            }

            // 上段から選択位置を調査し、必要ならば終了時間を調整
            for (int iRow = 1; iRow <= wSelectedRow; iRow += 2) {
                KaraokeStyle wKaraokeStyle = KaraokeStyleByRow(iRow);

                // ルビ情報から文字位置
                List<string> wCombiningCharacters = NkmCommon.StringToCombiningCharacters(
                    wKaraokeStyle.PlainText,  MainForm.mCurrentProjectSettings.EmojiInfos);
                List<int> wBeginTimes;
                List<int> wEndTimes;
                NkmCommon.GetBeginAndEndTimes(
                    wKaraokeStyle.LyricsParts,  MainForm.mCurrentProjectSettings.EmojiInfos, 
                    out wBeginTimes, out wEndTimes);
                // Maps each start column to the RubyInfo applied there; the identity check below
                // looks for the same RubyInfo object at an earlier position.
                var wRubyCol = NkmCommon.ApplyRubiesWithPos(wKaraokeStyle, wCombiningCharacters, wBeginTimes, wEndTimes);

                // Rows above the selected one are scanned in full; in the selected row, the scan
                // ends at the first entry at or after the selection start.
                foreach (var wRubyPair in wRubyCol) {
                    // 選択行かつ選択カラム以降を調べたらbreak
                    if (iRow == wSelectedRow && wRubyPair.Key >= wSelectedBegin) {
                        break;
                    }

                    // ルビ情報オブジェクトが既に自身と一致
                    if (oExistRubyInfo == wRubyPair.Value) {
                        // 終了時間を設定し、オブジェクトはnullに
                        wRubyPair.Value.EndTime = oExistWipeTime;
                        // Example: a kanji's ruby applies at row 1 column 3, and the user selects
                        // the same kanji at row 5 column 2 with wipe time T. The row-1 entry gets
                        // EndTime T and the reference is dropped, so ButtonSetRuby_Click adds a
                        // new RubyInfo with BeginTime T instead of rewriting the shared one.
                        oExistRubyInfo = null;
                        oBeginTime = oExistWipeTime;

                    // 漢字を比較し、含んでいて終了時間より早かったら更新
                    } else if (oExistKanji.IndexOf(wRubyPair.Value.Kanji) >= 0 ||
                            wRubyPair.Value.Kanji.IndexOf(oExistKanji) >= 0) {
                        // A related ruby, where either kanji text contains the other, is cut off
                        // at this wipe time if it had no end (negative) or ended later; the begin
                        // time is set to the same value.
                        if (wRubyPair.Value.EndTime < 0 || wRubyPair.Value.EndTime > oExistWipeTime) {
                            wRubyPair.Value.EndTime = oExistWipeTime;
                            oBeginTime = oExistWipeTime;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 選択範囲のうちから空欄を除去
        /// </summary>
        private void DeselectEmptyKanji() {
            // Null cells lie past the end of a line's characters, so they never belong to a
            // target.
            foreach (DataGridViewCell wCell in MainForm.DataGridViewLyrics.SelectedCells) {
                if (wCell.Value == null) {
                    wCell.Selected = false;
                }
            }
        }

        /// <summary>
        /// 指定行以外を選択から除去
        /// </summary>
        /// <param name="oRowIndex">指定行</param>
        private void DeselectExceptRow(int oRowIndex) {
            // A negative row means no valid target, so the whole selection is dropped; the count
            // check skips clearing a selection that is already empty.
            if (oRowIndex < 0) {
                if (MainForm.DataGridViewLyrics.SelectedCells.Count > 0) {
                    MainForm.DataGridViewLyrics.ClearSelection();
                }
                return;
            }
            foreach (DataGridViewCell wCell in MainForm.DataGridViewLyrics.SelectedCells) {
                if (wCell.RowIndex != oRowIndex) {
                    wCell.Selected = false;
                }
            }
        }

        /// <summary>
        /// 選択範囲に既に設定されたルビ情報を取得
        /// </summary>
        /// <param name="oKanji">選択範囲内の漢字</param>
        /// <param name="oWipeTime">ルビ情報のワイプタイム</param>
        /// <returns>ルビ情報、見つからなかった場合はnull</returns>
        private RubyInfo FindApplyRubyInfo(int oRowIndex, int oColBegin, int oColEnd,
                out string oKanji, out int oWipeTime) {
            // 選択範囲を漢字
            oKanji = string.Empty;
            oWipeTime = -1;
            // Joins the values of the non-null selected cells, for example "明" and "日" into "明日".
            for (int iCol = oColBegin; iCol < oColEnd; iCol++) {
                if (MainForm.DataGridViewLyrics.Rows[oRowIndex].Cells[iCol].Value != null) {
                    oKanji +=  MainForm.DataGridViewLyrics.Rows[oRowIndex].Cells[iCol].Value.ToString();
                }
            }
            if (String.IsNullOrEmpty(oKanji)) {
                return null;
            }

            // ルビ情報から文字位置
            KaraokeStyle wKaraokeStyle = KaraokeStyleByRow(oRowIndex);
            List<string> wCombiningCharacters = NkmCommon.StringToCombiningCharacters(
                wKaraokeStyle.PlainText,  MainForm.mCurrentProjectSettings.EmojiInfos);
            List<int> wBeginTimes;
            List<int> wEndTimes;
            NkmCommon.GetBeginAndEndTimes(
                wKaraokeStyle.LyricsParts,  MainForm.mCurrentProjectSettings.EmojiInfos, 
                out wBeginTimes, out wEndTimes);
            // Begin times are indexed by the same character positions as the grid columns, so this
            // is the wipe start of the first selected character.
            oWipeTime = wBeginTimes[oColBegin];
            var wRubyCol = NkmCommon.ApplyRubiesWithPos(wKaraokeStyle, wCombiningCharacters, wBeginTimes, wEndTimes);

            // 位置と漢字が一致したら返す
            RubyInfo wRubyInfo;
            // Only a ruby that starts exactly at the selection start with exactly the selected
            // text counts; a ruby starting here for longer or shorter text gives null.
            if (wRubyCol.TryGetValue(oColBegin, out wRubyInfo) && wRubyInfo.Kanji == oKanji) {
                return wRubyInfo;
            }

            return null;
        }

        /// <summary>
        /// 選択範囲から次の漢字を取得
        /// </summary>
        private void GetNextKanji(ref int oRowIndex, ref int oColBegin, ref int oColEnd) {
            // Each pass searches one lyrics row from oColEnd; when neither search finds anything,
            // the next lyrics row is tried from column 0.
            while (0 <= oRowIndex && oRowIndex < MainForm.DataGridViewLyrics.Rows.Count) {
                int wCellColBegin = oColEnd;
                int wCellColEnd;
                GetNextKanjiByCell(oRowIndex, ref wCellColBegin, out wCellColEnd);
                int wRubyColBegin = oColEnd;
                int wRubyColEnd;
                GetNextKanjiByExistsRuby(oRowIndex, ref wRubyColBegin, out wRubyColEnd);
                if (wCellColBegin < 0 && wRubyColBegin < 0) {
                    oRowIndex += 2;
                    oColEnd = 0;
                    continue;
                }
                if (wCellColBegin < 0) {
                    oColBegin = wRubyColBegin;
                    oColEnd = wRubyColEnd;
                } else if (wRubyColBegin < 0) {
                    oColBegin = wCellColBegin;
                    oColEnd = wCellColEnd;
                } else if (wRubyColBegin <= wCellColBegin) {
                    oColBegin = wRubyColBegin;
                    oColEnd = wRubyColEnd;
                } else {
                    oColBegin = wCellColBegin;
                    oColEnd = wCellColEnd;
                }
                break;
            }

            // Running past the last row reports -1, which the callers treat as no target.
            if (!(0 <= oRowIndex && oRowIndex < MainForm.DataGridViewLyrics.Rows.Count)) {
                oRowIndex = -1;
            }
        }
        /// <summary>
        /// 選択範囲から適用したルビの次の漢字を取得
        /// </summary>
        private void GetNextKanjiByExistsRuby(int oRowIndex, ref int oColBegin, out int oColEnd) {
            // ルビ情報から漢字位置
            KaraokeStyle wKaraokeStyle = KaraokeStyleByRow(oRowIndex);
            List<string> wCombiningCharacters = NkmCommon.StringToCombiningCharacters(
                wKaraokeStyle.PlainText,  MainForm.mCurrentProjectSettings.EmojiInfos);
            List<int> wBeginTimes;
            List<int> wEndTimes;
            NkmCommon.GetBeginAndEndTimes(
                wKaraokeStyle.LyricsParts,  MainForm.mCurrentProjectSettings.EmojiInfos, 
                out wBeginTimes, out wEndTimes);
            var wRubyCol = NkmCommon.ApplyRubiesWithPos(wKaraokeStyle, wCombiningCharacters, wBeginTimes, wEndTimes);

            oColEnd = -1;
            // Scans columns rightwards from oColBegin and stops at the first column where an
            // applied ruby starts; if there is none, both outputs end as -1.
            while (oColBegin < MainForm.DataGridViewLyrics.Columns.Count) {
                foreach (var wRubyItem in wRubyCol) {
                    if (wRubyItem.Key == oColBegin) {
                        // The span is the start column plus the glyphs of the stored kanji text.
                        oColEnd = wRubyItem.Key + new StringInfo(wRubyItem.Value.Kanji).LengthInTextElements;
                        return;
                    }
                }
                oColBegin++;
            }
            oColBegin = -1;
        }
        /// <summary>
        /// 選択範囲からセル内にテキストが入っている次の漢字を取得
        /// </summary>
        private void GetNextKanjiByCell(int oRowIndex, ref int oColBegin, out int oColEnd) {
            // Finds the first kanji cell or run of ASCII letters at or after oColBegin. For
            // example, letters in columns 2–5 give begin 2 and end 6, so a whole English word is
            // one target; kana and other cells are skipped.
            oColEnd = -1;
            while (oColBegin < MainForm.DataGridViewLyrics.Columns.Count) {
                if (IsAlphaCell(oRowIndex, oColBegin)) {
                    oColEnd = oColBegin + 1;
                    while (oColEnd < MainForm.DataGridViewLyrics.Columns.Count && IsAlphaCell(oRowIndex, oColEnd)) {
                        oColEnd++;
                    }
                    return;

                }  else if (IsKanjiCell(oRowIndex, oColBegin)) {
                    oColEnd = oColBegin + 1;
                    return;
                }
                oColBegin++;
            }
            oColBegin = -1;
        }

        /// <summary>
        /// 選択範囲から前の漢字を取得
        /// </summary>
        private void GetPrevKanji(ref int oRowIndex, ref int oColBegin, ref int oColEnd) {
            // Mirrors GetNextKanji. When both searches fail it moves up one lyrics line and
            // restarts at the column count; the row ends negative once it goes above row 1.
            while (oRowIndex >= 0) {
                int wCellColBegin = oColBegin;
                int wCellColEnd;
                GetPrevKanjiByCell(oRowIndex, ref wCellColBegin, out wCellColEnd);
                int wRubyColBegin = oColBegin;
                int wRubyColEnd;
                GetPrevKanjiByExistsRuby(oRowIndex, ref wRubyColBegin, out wRubyColEnd);
                if (wCellColBegin < 0 && wRubyColBegin < 0) {
                    oRowIndex -= 2;
                    oColBegin = MainForm.DataGridViewLyrics.Columns.Count;
                    continue;
                } 
                if (wCellColBegin < 0) {
                    oColBegin = wRubyColBegin;
                    oColEnd = wRubyColEnd;
                } else if (wRubyColBegin < 0) {
                    oColBegin = wCellColBegin;
                    oColEnd = wCellColEnd;
                } else if (wRubyColBegin >= wCellColBegin) {
                    oColBegin = wRubyColBegin;
                    oColEnd = wRubyColEnd;
                } else {
                    oColBegin = wCellColBegin;
                    oColEnd = wCellColEnd;
                }
                break;
            }
        }
        /// <summary>
        /// 選択範囲から適用したルビの前の漢字を取得
        /// </summary>
        private void GetPrevKanjiByExistsRuby(int oRowIndex, ref int oColBegin, out int oColEnd) {
            // ルビ情報から漢字位置
            KaraokeStyle wKaraokeStyle = KaraokeStyleByRow(oRowIndex);
            List<string> wCombiningCharacters = NkmCommon.StringToCombiningCharacters(
                wKaraokeStyle.PlainText,  MainForm.mCurrentProjectSettings.EmojiInfos);
            List<int> wBeginTimes;
            List<int> wEndTimes;
            NkmCommon.GetBeginAndEndTimes(
                wKaraokeStyle.LyricsParts,  MainForm.mCurrentProjectSettings.EmojiInfos, 
                out wBeginTimes, out wEndTimes);
            var wRubyCol = NkmCommon.ApplyRubiesWithPos(wKaraokeStyle, wCombiningCharacters, wBeginTimes, wEndTimes);

            // Starts one column to the left, so the current selection start is not found again.
            oColBegin--;
            oColEnd = -1;
            // When no ruby starts to the left, the loop ends with oColBegin at -1 and oColEnd
            // still -1.
            while (oColBegin >= 0) {
                foreach (var wRubyItem in wRubyCol) {
                    if (wRubyItem.Key == oColBegin) {
                        oColEnd = wRubyItem.Key + new StringInfo(wRubyItem.Value.Kanji).LengthInTextElements;
                        return;
                    }
                }
                oColBegin--;
            }
        }
        /// <summary>
        /// 選択範囲からセル内にテキストが入っている前の漢字を取得
        /// </summary>
        private void GetPrevKanjiByCell(int oRowIndex, ref int oColBegin, out int oColEnd) {
            // Steps left first so the current start is excluded; if nothing matches, oColBegin
            // ends at -1.
            oColBegin--;
            oColEnd = -1;
            while (oColBegin >= 0) {
                // For letters the span is widened to the whole run in both directions; for
                // example, stepping back into column 4 of a word in columns 2–5 gives begin 2 and
                // end 6.
                if (IsAlphaCell(oRowIndex, oColBegin)) {
                    while (oColBegin - 1 >= 0 && IsAlphaCell(oRowIndex, oColBegin - 1)) {
                        oColBegin--;
                    }
                    oColEnd = oColBegin + 1;
                    while (oColEnd < MainForm.DataGridViewLyrics.Columns.Count && IsAlphaCell(oRowIndex, oColEnd)) {
                        oColEnd++;
                    }
                    return;

                }  else if (IsKanjiCell(oRowIndex, oColBegin)) {
                    oColEnd = oColBegin + 1;
                    return;
                }
                oColBegin--;
            }
        }

        /// <summary>
        /// 歌詞の選択範囲の行、選択範囲開始位置、選択範囲終了位置を取得
        /// </summary>
        private void GetSelectedLyrics(out int oRowIndex, out int oColBegin, out int oColEnd) {
            // 歌詞行（奇数行）の選択範囲開始列と、その行を取得
            oRowIndex = Int32.MaxValue;
            oColBegin = Int32.MaxValue;
            oColEnd = Int32.MaxValue;
            // Reading rows (even indexes) are ignored; the topmost selected lyrics row wins, and
            // within it the leftmost selected column.
            foreach (DataGridViewCell wCell in MainForm.DataGridViewLyrics.SelectedCells) {
                if (wCell.RowIndex % 2 == 0) {
                    continue;
                }
                if (wCell.RowIndex < oRowIndex) {
                    oRowIndex = wCell.RowIndex;
                    oColBegin = wCell.ColumnIndex;
                } else if (wCell.RowIndex == oRowIndex && wCell.ColumnIndex < oColBegin) {
                    oColBegin = wCell.ColumnIndex;
                }
            }
            // Row still at MaxValue means no lyrics cell is selected.
            if (oRowIndex == Int32.MaxValue) {
                oRowIndex = -1;
                return;
            }
            // 先頭が空欄だったら戻る
            if (MainForm.DataGridViewLyrics.Rows[oRowIndex].Cells[oColBegin].Value == null) {
                // A selection starting on an empty cell counts as no selection; oColEnd stays
                // Int32.MaxValue on these early returns.
                oRowIndex = -1;
                return;
            }
            // 選択された列が終わる場所を取得
            oColEnd = oColBegin + 1;
            // The span runs rightwards while cells stay selected, so a gap ends it; for example,
            // columns 2, 3 and 5 selected give begin 2 and end 4.
            while (oColEnd < MainForm.DataGridViewLyrics.Columns.Count &&
                    MainForm.DataGridViewLyrics.Rows[oRowIndex].Cells[oColEnd].Selected)
            {
                oColEnd++;
            }
        }
        /// <summary>
        /// アルファベットセルか
        /// </summary>
        private bool IsAlphaCell(int oRowIndex, int oColIndex) {
            var wValue = MainForm.DataGridViewLyrics.Rows[oRowIndex].Cells[oColIndex].Value;
            // Matches only values made entirely of ASCII letters; a null cell is never alphabetic.
            return wValue != null && Regex.IsMatch(wValue.ToString(), @"^[a-zA-Z]+$");
        }
        /// <summary>
        /// 漢字セルか
        /// </summary>
        private bool IsKanjiCell(int oRowIndex, int oColIndex) {
            var wValue = MainForm.DataGridViewLyrics.Rows[oRowIndex].Cells[oColIndex].Value;
            // Matches values made only of 々, 〇 and 〻 and code points U+3400–U+9FFF or
            // U+F900–U+FAFF; any kana or Latin letter makes it fail.
            return wValue != null && Regex.IsMatch(wValue.ToString(), @"^[々〇〻\u3400-\u9FFF\uF900-\uFAFF]+$");
        }

        /// <summary>
        /// DataGridViewLyricsの歌詞行indexから歌詞情報列挙のKaraokeStyleを取得
        /// </summary>
        private KaraokeStyle KaraokeStyleByRow(int oRowIndex) {
            // Both rows of a pair carry the same KaraokeStyles index as header text, so the
            // reading row and the lyrics row resolve to the same style. Grid rows don't line up
            // with style indexes, because non-lyrics and empty lines get no rows.
            return MainForm.mCurrentProjectSettings.KaraokeStyles[int.Parse(MainForm.DataGridViewLyrics.Rows[oRowIndex].HeaderCell.Value.ToString())];
        }

        /// <summary>
        /// 歌詞ファイルを読込
        /// </summary>
        private void LoadLyricsIfNeeded() {
            try {
                // A changed lyrics path is loaded straight into the current project settings.
                if (MainForm.mCurrentProjectSettings.IsLyricsPathChanged) {
                    LyricsLoader wLyricsLoader = new LyricsLoader(MainForm.mNicoKaraMakerSettings, MainForm.mCurrentProjectSettings, MainForm.mLogWriter);
                    wLyricsLoader.Load();
                }
                // A style refresh loads into a throwaway ProjectSettings that holds only the
                // lyrics path, so the loaded lines can be merged into the existing list entry by
                // entry.
                if (MainForm.mCurrentProjectSettings.IsLyricsInStylesUpdateNeeded) {
                    ProjectSettings wTmpProjectSettings = new ProjectSettings();
                    wTmpProjectSettings.LyricsPath = MainForm.mCurrentProjectSettings.LyricsPath;
                    LyricsLoader wLyricsLoader = new LyricsLoader(MainForm.mNicoKaraMakerSettings, wTmpProjectSettings, MainForm.mLogWriter);
                    wLyricsLoader.Load();

                    // 歌詞部分以外の設定を更新（ルビ、絵文字）
                    MainForm.mCurrentProjectSettings.RubyInfos = wTmpProjectSettings.RubyInfos;
                    MainForm.mCurrentProjectSettings.EmojiInfos = wTmpProjectSettings.EmojiInfos;

                    // 歌詞情報詳細を更新
                    int wIndex = -1;
                    foreach (KaraokeStyle wTmpStyle in wTmpProjectSettings.KaraokeStyles) {
                        // Existing entries whose Kind is neither Lyrics nor Empty are stepped
                        // over and left in place. For example, with existing kinds [Lyrics,
                        // other, Lyrics] and two loaded lines, the lines are written to indexes 0
                        // and 2.
                        wIndex = LoadLyricsIfNeededNextIndex(wIndex + 1);
                        KaraokeStyle wKaraokeStyle = MainForm.mCurrentProjectSettings.KaraokeStyles[wIndex];
                        wKaraokeStyle.Kind = wTmpStyle.Kind;
                        wKaraokeStyle.LyricsParts = wTmpStyle.LyricsParts;
                        wKaraokeStyle.ApplyRubies = wTmpStyle.ApplyRubies;
                        wKaraokeStyle.PlainText = wTmpStyle.PlainText;
                        wKaraokeStyle.LineIndexInFile = wTmpStyle.LineIndexInFile;
                    }
                    // Entries after the last written one are removed, including other kinds; if
                    // nothing was loaded, wIndex stays -1 and every entry is removed.
                    if (wIndex < MainForm.mCurrentProjectSettings.KaraokeStyles.Count - 1) {
                        MainForm.mCurrentProjectSettings.KaraokeStyles.RemoveRange(wIndex + 1,
                                MainForm.mCurrentProjectSettings.KaraokeStyles.Count - wIndex - 1);
                    }
                    // Cleared only after the merge finishes; an exception skips this line, so the
                    // next call tries again.
                    MainForm.mCurrentProjectSettings.IsLyricsInStylesUpdateNeeded = false;
                }

            } catch (Exception oException) {
                // Errors are logged rather than rethrown, leaving the settings as far as the load
                // got.
                MainForm.mLogWriter.ShowLogMessage(TraceEventType.Error, "歌詞読み込み時エラー：\n" + oException.Message);
                MainForm.mLogWriter.ShowLogMessage(TraceEventType.Verbose, "　スタックトレース：\n" + oException.StackTrace);
            }
        }
        /// <summary>
        /// 歌詞情報詳細追加用
        /// </summary>
        private int LoadLyricsIfNeededNextIndex(int oIndex) {
            // Returns the first index at or after oIndex whose Kind is Lyrics or Empty; past the
            // end it appends a new KaraokeStyle and returns that index.
            while (true) {
                if (oIndex >= MainForm.mCurrentProjectSettings.KaraokeStyles.Count) {
                    MainForm.mCurrentProjectSettings.KaraokeStyles.Add(new KaraokeStyle());
                    break;
                }
                if (MainForm.mCurrentProjectSettings.KaraokeStyles[oIndex].Kind == LyricsLineKind.Lyrics ||
                        MainForm.mCurrentProjectSettings.KaraokeStyles[oIndex].Kind == LyricsLineKind.Empty) {
                    break;
                }
                ++oIndex;
            }
            return oIndex;
        }
        /// <summary>
        /// 必要に応じて有効な歌詞をスクロールで表示
        /// </summary>
        private void ScrollToActiveLyricsIfNeeded(int oRowIndex, int oColIndex) {
            // No scrolling happens when the target cell is already on screen.
            if (MainForm.DataGridViewLyrics.Rows[oRowIndex].Cells[oColIndex].Displayed) {
                return;
            }
            // Puts the reading row above the target at the top, so both rows show; target row 5
            // puts row 4 first.
            MainForm.DataGridViewLyrics.FirstDisplayedScrollingRowIndex = oRowIndex - 1;
        }
        /// <summary>
        /// DataGridViewLyricsを更新
        /// </summary>
        private void UpdateDataGridViewLyrics() {
            // Rows are rebuilt from scratch, while columns are only ever added here, so the
            // longest line decides the column count.
            MainForm.DataGridViewLyrics.Rows.Clear();
            for (int iStyle = 0; iStyle < MainForm.mCurrentProjectSettings.KaraokeStyles.Count; iStyle++) {
                KaraokeStyle wKaraokeStyle = MainForm.mCurrentProjectSettings.KaraokeStyles[iStyle];
                if (wKaraokeStyle.Kind != LyricsLineKind.Lyrics) {
                    continue;
                }
                List<string> wCombiningCharacters = NkmCommon.StringToCombiningCharacters(wKaraokeStyle.PlainText,  MainForm.mCurrentProjectSettings.EmojiInfos);
                // Lines with no characters get no rows.
                if (wCombiningCharacters.Count == 0) {
                    continue;
                }
                while (MainForm.DataGridViewLyrics.Columns.Count < wCombiningCharacters.Count) {
                    DataGridViewColumn wColumn = new DataGridViewTextBoxColumn();
                    wColumn.Width = mRowHeight;
                    MainForm.DataGridViewLyrics.Columns.Add(wColumn);
                }
                // Adds the reading row (even index) and then the lyrics row (odd index) for this
                // line.
                MainForm.DataGridViewLyrics.Rows.Add(2);
                int wRubyIndex = MainForm.DataGridViewLyrics.Rows.Count - 2;
                MainForm.DataGridViewLyrics.Rows[wRubyIndex].Height = mRowHeight;
                MainForm.DataGridViewLyrics.Rows[wRubyIndex].DefaultCellStyle = mRubyStyle;
                // The header text holds the style index that KaraokeStyleByRow parses back.
                MainForm.DataGridViewLyrics.Rows[wRubyIndex].HeaderCell.Value = iStyle.ToString();
                int wLyricsIndex = MainForm.DataGridViewLyrics.Rows.Count - 1;
                MainForm.DataGridViewLyrics.Rows[wLyricsIndex].Height = mRowHeight;
                MainForm.DataGridViewLyrics.Rows[wLyricsIndex].DefaultCellStyle = mLyricsStyle;
                MainForm.DataGridViewLyrics.Rows[wLyricsIndex].HeaderCell.Value = iStyle.ToString();
                for (int iCol = 0; iCol < wCombiningCharacters.Count; iCol++) {
                    // An emoji entry (EMOJI_SPECIFIER + kanji) is shown without the specifier.
                    if (!String.IsNullOrEmpty(wCombiningCharacters[iCol]) && wCombiningCharacters[iCol][0] == NkmCommon.EMOJI_SPECIFIER) {
                        MainForm.DataGridViewLyrics.Rows[wLyricsIndex].Cells[iCol].Value = wCombiningCharacters[iCol].Substring(1);
                    } else {
                        MainForm.DataGridViewLyrics.Rows[wLyricsIndex].Cells[iCol].Value = wCombiningCharacters[iCol];
                    }
                }
            }

            // ルビを更新
            UpdateDataGridViewLyricsRuby();
        }
        /// <summary>
        /// DataGridViewLyricsのルビを更新
        /// </summary>
        private void UpdateDataGridViewLyricsRuby() {
            // ルビ情報を更新
            for (int iRowIndex = 0; iRowIndex < MainForm.DataGridViewLyrics.Rows.Count; iRowIndex += 2) {
                // Reading cells are cleared first, so rubies that no longer apply disappear.
                for (int iColIndex = 0; iColIndex < MainForm.DataGridViewLyrics.Columns.Count; iColIndex++) {
                    MainForm.DataGridViewLyrics.Rows[iRowIndex].Cells[iColIndex].Value = null;
                }
                // ルビ情報から文字位置
                KaraokeStyle wKaraokeStyle = KaraokeStyleByRow(iRowIndex);
                List<string> wCombiningCharacters = NkmCommon.StringToCombiningCharacters(wKaraokeStyle.PlainText,  MainForm.mCurrentProjectSettings.EmojiInfos);
                List<int> wBeginTimes;
                List<int> wEndTimes;
                NkmCommon.GetBeginAndEndTimes(wKaraokeStyle.LyricsParts,  MainForm.mCurrentProjectSettings.EmojiInfos, out wBeginTimes, out wEndTimes);
                foreach (var wRubyCol in NkmCommon.ApplyRubiesWithPos(wKaraokeStyle, wCombiningCharacters, wBeginTimes, wEndTimes)) {
                    // Each reading is written only into its start column.
                    MainForm.DataGridViewLyrics.Rows[iRowIndex].Cells[wRubyCol.Key].Value = wRubyCol.Value.Ruby;
                }
            }
        }
        /// <summary>
        /// ルビ時間の入力可否をUpdate
        /// </summary>
        private void UpdateRubyTimesEnabled() {
            // The time boxes are editable only in manual mode, which is the only case in which
            // ButtonSetRuby_Click reads them.
            bool wEnabled = MainForm.CheckBoxManualTime.Checked;
            MainForm.TextBoxRubyBeginTime.Enabled = wEnabled;
            MainForm.TextBoxRubyEndTime.Enabled = wEnabled;
        }
    }
}

/*
 * Keeps the style tab's grid in step with the project's KaraokeStyles list, which holds lyric
 * lines, page breaks, paragraph breaks and empty lines. UpdateDataGridViewStyle rewrites every
 * grid row from that list, and edits flow back the other way: show-time cells through
 * CellValueChanged, and font and layout choices through the combo box editing controls, each
 * marking the project dirty. The Index cell of each row stores the 1-based position of its model
 * entry, so DisplayRowIndexToInternalRowIndex can map grid rows back to entries even after the
 * grid is sorted. The mAreComponentsUpdating flag is set around every grid rewrite so
 * CellValueChanged ignores the changes the code makes itself. CreateComponents must run before any
 * automatic action, because it fills the breaker and stylist lists that the selection helpers fall
 * back to by index 0.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using NicoKaraMaker.Properties;

namespace Elvelio.NkmShared
{
    /// <summary>
    /// 「スタイル」タブページのマネージャです。
    /// </summary>
    public class TabPageStyleManager : TabPageManager
    {
        /// <summary>
        /// 利用可能な列の種類を示す列挙型です。
        /// </summary>
        public enum StyleColumns
        {
            /// <summary>表示順序列。</summary>
            Index = 0,
            /// <summary>開始時刻列。</summary>
            ShowBeginTime,
            /// <summary>歌詞開始時刻列。</summary>
            LyricsBeginTime,
            /// <summary>歌詞終了時刻列。</summary>
            LyricsEndTime,
            /// <summary>終了時刻列。</summary>
            ShowEndTime,
            /// <summary>歌詞列。</summary>
            Lyrics,
            /// <summary>フォント列。</summary>
            Font,
            /// <summary>レイアウト列。</summary>
            Layout,
        };

        /// <summary>
        /// ページ区切りの文字列。
        /// </summary>
        private const string PAGE_BREAK_STRING = "----------";
        /// <summary>
        /// 段落区切りの文字列。
        /// </summary>
        private const string PARAGRAPH_BREAK_STRING = "==========";
        /// <summary>
        /// 空行の文字列。
        /// </summary>
        private const string EMPTY_LINE_STRING = "";

        /// <summary>
        /// コンポーネントを更新中かどうかを示すフラグです。
        /// </summary>
        private bool mAreComponentsUpdating;
        /// <summary>
        /// 選択中のフォント用コンボボックスのオブジェクトです。
        /// </summary>
        private DataGridViewComboBoxEditingControl mComboBoxFont;
        /// <summary>
        /// 選択中のレイアウト用コンボボックスのオブジェクトです。
        /// </summary>
        private DataGridViewComboBoxEditingControl mComboBoxLayout;
        /// <summary>
        /// 改行処理系のリストです。
        /// </summary>
        private List<LineBreaker> mLineBreakers = new List<LineBreaker>();
        /// <summary>
        /// スタイル処理系のリストです。
        /// </summary>
        private List<LineStylist> mLineStylists = new List<LineStylist>();

        /// <summary>
        /// 新インスタンスを初期化します。
        /// </summary>
        /// <param name="oMainForm">
        /// メインフォームのインスタンスです。
        /// </param>
        /// <param name="oTargetPageIndex">
        /// 管理対象のページの種類です。
        /// </param>
        public TabPageStyleManager(
            NicoKaraMaker.FormNicoKaraMaker oMainForm,
            NicoKaraMaker.TabPageManagerIndex oTargetPageIndex) : base(oMainForm, oTargetPageIndex) { }
        
        /// <summary>
        /// 自動改行ボタンのクリックイベントハンドラです。
        /// </summary>
        /// <param name="oSender">
        /// イベントの発生源。
        /// </param>
        /// <param name="oEventArgs">
        /// イベント引数。
        /// </param>
        public void ButtonAutoBreak_Click(object oSender, EventArgs oEventArgs)
        {
            // ShowFormAutoLine returns OK only when the dialog was confirmed; on cancel it has
            // already restored the shared settings, so returning here leaves the project
            // untouched.
            if (this.ShowFormAutoLine(NicoKaraMaker.AddOnType.LineBraker) != DialogResult.OK)
            {
                return;
            }
            string aErrMessage;
            // AdjustBreaks removes every existing page and paragraph break first and then lets the
            // chosen breaker insert new ones, so breaks placed by hand are replaced too.
            this.AdjustBreaks(out aErrMessage);

            // The flag makes CellValueChanged return at once, so the display strings written into
            // the grid are not parsed back into the model while the rows are rebuilt.
            this.mAreComponentsUpdating = true;
            this.UpdateDataGridViewStyle();
            this.mAreComponentsUpdating = false;

            // An empty or null message from the breaker means success; any text is shown as an
            // error, but the grid has already been refreshed with whatever the breaker left in the
            // model.
            if (string.IsNullOrEmpty(aErrMessage))
            {
                this.MainForm.mLogWriter.ShowLogMessage(
                    TraceEventType.Information,
                    "区切りを自動設定しました。\n" +
                    "引き続き、自動でスタイルを設定することをお薦めします。");
            }
            else
            {
                this.MainForm.mLogWriter.ShowLogMessage(TraceEventType.Error, aErrMessage);
            }
        }

        /// <summary>
        /// 自動スタイル設定ボタンのクリックイベントハンドラです。
        /// </summary>
        /// <param name="oSender">
        /// イベントの発生源。
        /// </param>
        /// <param name="oEventArgs">
        /// イベント引数。
        /// </param>
        public void ButtonAutoStyle_Click(object oSender, EventArgs oEventArgs)
        {
            if (this.ShowFormAutoLine(NicoKaraMaker.AddOnType.LineStylist) != DialogResult.OK)
            {
                return;
            }
            string aErrMessage;
            // Unlike the break button, this does not clear breaks first; the stylist works on the
            // list as it stands, breaks included.
            this.AdjustStyles(out aErrMessage);

            this.mAreComponentsUpdating = true;
            this.UpdateDataGridViewStyle();
            this.mAreComponentsUpdating = false;

            if (string.IsNullOrEmpty(aErrMessage))
            {
                this.MainForm.mLogWriter.ShowLogMessage(
                    TraceEventType.Information, "スタイルを自動設定しました。");
            }
            else
            {
                this.MainForm.mLogWriter.ShowLogMessage(TraceEventType.Error, aErrMessage);
            }
        }

        /// <summary>
        /// 区切り削除ボタンのクリックイベントハンドラです。
        /// </summary>
        /// <param name="oSender">
        /// イベントの発生源。
        /// </param>
        /// <param name="oEventArgs">
        /// イベント引数。
        /// </param>
        public void ButtonDeleteBreak_Click(object oSender, EventArgs oEventArgs)
        {
            try
            {
                // SelectedRow gives the smallest model index among the selected cells, or -1 when
                // nothing usable is selected.
                int aSelectedRow = this.SelectedRow();

                // Any kind other than Lyrics passes this check, including Empty. Empty rows are
                // hidden, so they are normally not selectable.
                if (aSelectedRow < 0 ||
                    this.MainForm.mCurrentProjectSettings.KaraokeStyles[aSelectedRow].Kind == LyricsLineKind.Lyrics)
                {
                    // Thrown only to reach the catch below, which shows the message as an error
                    // log; the model is not changed.
                    throw new Exception("削除したい区切りの行を選択して下さい。");
                }
                // Removing the entry shifts all later entries up by one; the refresh below drops
                // the surplus grid row and renumbers the Index cells so they match again.
                this.MainForm.mCurrentProjectSettings.KaraokeStyles.RemoveAt(aSelectedRow);

                this.mAreComponentsUpdating = true;
                this.UpdateDataGridViewStyle();
                this.mAreComponentsUpdating = false;
            }
            catch (Exception aException)
            {
                this.MainForm.mLogWriter.ShowLogMessage(TraceEventType.Error, aException.Message);
            }
        }

        /// <summary>
        /// ページ区切りボタンのクリックイベントハンドラです。
        /// </summary>
        /// <param name="oSender">
        /// イベントの発生源。
        /// </param>
        /// <param name="oEventArgs">
        /// イベント引数。
        /// </param>
        public void ButtonPageBreak_Click(object oSender, EventArgs oEventArgs)
        {
            // InsertBreak does the position checks and reports its own errors.
            this.InsertBreak(LyricsLineKind.PageBreak);
        }

        /// <summary>
        /// 段落区切りボタンのクリックイベントハンドラです。
        /// </summary>
        /// <param name="oSender">
        /// イベントの発生源。
        /// </param>
        /// <param name="oEventArgs">
        /// イベント引数。
        /// </param>
        public void ButtonParagraphBreak_Click(object oSender, EventArgs oEventArgs)
        {
            this.InsertBreak(LyricsLineKind.ParagraphBreak);
        }
         
        /// <summary>
        /// プロジェクト設定をチェックします。
        /// </summary>
        public override void CheckProjectSettings()
        {
            // For a project flagged as needing a default style, this applies automatic breaks and
            // styles once and clears the flag.
            this.SetDefaultStyleIfNeeded();
        }

        /// <summary>
        /// コンポーネントを作成します。
        /// </summary>
        public override void CreateComponents()
        {
            // Widths are in pixels. The gray background marks the columns whose edits are not
            // written back by CellValueChanged: the index, the derived lyric times and the lyric
            // text.
            this.MainForm.DataGridViewStyle.RowHeadersVisible = false;
            this.MainForm.ColumnIndex.Width = 30;
            this.MainForm.ColumnIndex.DefaultCellStyle.BackColor = Color.Gainsboro;
            this.MainForm.ColumnIndex.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            this.MainForm.ColumnShowBeginTime.Width = 80;

            this.MainForm.ColumnLyricsBeginTime.Width = 80;
            this.MainForm.ColumnLyricsBeginTime.DefaultCellStyle.BackColor = Color.Gainsboro;
            
            this.MainForm.ColumnLyricsEndTime.Width = 80;
            this.MainForm.ColumnLyricsEndTime.DefaultCellStyle.BackColor = Color.Gainsboro;
            
            this.MainForm.ColumnShowEndTime.Width = 80;
            
            this.MainForm.ColumnLyrics.Width = 120;
            this.MainForm.ColumnLyrics.DefaultCellStyle.BackColor = Color.Gainsboro;
            
            this.MainForm.ColumnFont.Width = 140;
            // ComboBox display style draws a drop-down button in each font and layout cell, not
            // only while editing.
            this.MainForm.ColumnFont.DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;
            
            this.MainForm.ColumnLayout.Width = 140;
            this.MainForm.ColumnLayout.DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;

            this.MainForm.ButtonPageBreak.BackgroundImage = Resources.ButtonPageBreak;
            this.MainForm.ButtonPageBreak.BackgroundImageLayout = ImageLayout.Zoom;
            this.MainForm.ToolTipMain.SetToolTip(this.MainForm.ButtonPageBreak, "ページ区切りを挿入");

            this.MainForm.ButtonParagraphBreak.BackgroundImage = Resources.ButtonParagraphBreak;
            this.MainForm.ButtonParagraphBreak.BackgroundImageLayout = ImageLayout.Zoom;
            this.MainForm.ToolTipMain.SetToolTip(this.MainForm.ButtonParagraphBreak, "段落区切りを挿入");

            this.MainForm.ButtonDeleteBreak.BackgroundImage = Resources.ButtonDeleteBreak;
            this.MainForm.ButtonDeleteBreak.BackgroundImageLayout = ImageLayout.Zoom;
            this.MainForm.ToolTipMain.SetToolTip(this.MainForm.ButtonDeleteBreak, "区切りを削除");

            this.MainForm.ButtonAutoBreak.BackgroundImage = Resources.ButtonAutoBreak;
            this.MainForm.ButtonAutoBreak.BackgroundImageLayout = ImageLayout.Zoom;
            this.MainForm.ToolTipMain.SetToolTip(this.MainForm.ButtonAutoBreak, "自動で区切りを挿入");

            this.MainForm.ButtonAutoStyle.BackgroundImage = Resources.ButtonAutoStyle;
            this.MainForm.ButtonAutoStyle.BackgroundImageLayout = ImageLayout.Zoom;
            this.MainForm.ToolTipMain.SetToolTip(this.MainForm.ButtonAutoStyle, "自動でスタイルを設定");

            // Order matters: index 0 is the breaker used when no remembered choice matches, so the
            // two-lines breaker is the fallback. Both share the same AutoStyleSettings dictionary
            // that the dialog edits.
            this.mLineBreakers.Add(new LineBreakerTwoLines(this.MainForm.mNicoKaraMakerSettings.AutoStyleSettings));
            this.mLineBreakers.Add(new LineBreakerEmptyLines(this.MainForm.mNicoKaraMakerSettings.AutoStyleSettings));
            
            // This is the only stylist added, so it is both the fallback and the only choice.
            this.mLineStylists.Add(new LineStylistPageBreak(this.MainForm.mNicoKaraMakerSettings.AutoStyleSettings));
        }

        /// <summary>
        /// 「スタイル」タブのグリッドビュー上でセル編集が終了した際のイベントハンドラです。
        /// </summary>
        /// <param name="oSender">
        /// イベントの発生源。
        /// </param>
        /// <param name="oDataGridViewCellEventArgs">
        /// イベント引数。
        /// </param>
        public void DataGridViewStyle_CellEndEdit(object oSender, DataGridViewCellEventArgs oDataGridViewCellEventArgs)
        {
            // Detaching here keeps handlers from piling up: if the grid hands back the same
            // editing control later, EditingControlShowing would add the handler again and a
            // single change would be applied several times.
            if (this.mComboBoxFont != null)
            {
                this.mComboBoxFont.SelectedIndexChanged -= this.ComboBoxFont_SelectedIndexChanged;
                this.mComboBoxFont = null;
            }
            if (this.mComboBoxLayout != null)
            {
                this.mComboBoxLayout.SelectedIndexChanged -= this.ComboBoxLayout_SelectedIndexChanged;
                this.mComboBoxLayout = null;
            }
        }

        /// <summary>
        /// グリッドビューにフォーカスが合った時のイベントハンドラです。
        /// </summary>
        /// <param name="oSender">
        /// イベントの発生源。
        /// </param>
        /// <param name="oDataGridViewCellEventArgs">
        /// イベント引数。
        /// </param>
        public void DataGridViewStyle_CellEnter(object oSender, DataGridViewCellEventArgs oDataGridViewCellEventArgs)
        {
            // F4 is the grid's key for starting an edit and opening the drop-down, so entering a
            // font or layout cell opens its list without an extra click.
            if (this.MainForm.DataGridViewStyle.Columns[oDataGridViewCellEventArgs.ColumnIndex] is DataGridViewComboBoxColumn)
            {
                SendKeys.Send("{F4}");
            }
        }

        /// <summary>
        /// 「スタイル」タブのグリッドビュー上でセルの値が変更された際のイベントハンドラです。
        /// </summary>
        /// <param name="oSender">
        /// イベントの発生源。
        /// </param>
        /// <param name="oDataGridViewCellEventArgs">
        /// イベント引数。
        /// </param>
        public void DataGridViewStyle_CellValueChanged(object oSender, DataGridViewCellEventArgs oDataGridViewCellEventArgs)
        {
            // Set while the code itself rewrites the grid; without this check every refreshed cell
            // would be parsed back and the project marked dirty.
            if (this.mAreComponentsUpdating)
            {
                return;
            }
            // The event's RowIndex is the grid position, which differs from the model position
            // once the grid has been sorted, so the row's Index cell is used to find the entry.
            int aRowIndex = this.DisplayRowIndexToInternalRowIndex(oDataGridViewCellEventArgs.RowIndex);

            // -1 comes back when the Index cell holds nothing parsable, in which case the edit has
            // no model entry to update.
            if (aRowIndex < 0)
            {
                return;
            }

            try
            {
                // The cast relies on the grid's columns being in the same order as the
                // StyleColumns values. Only the two show times are handled here; font and layout
                // are written from the combo box events instead.
                switch ((StyleColumns)oDataGridViewCellEventArgs.ColumnIndex)
                {
                    case StyleColumns.ShowBeginTime:
                        this.DataGridViewStyle_ShowBeginTimeChanged(
                            aRowIndex,
                            this.MainForm.DataGridViewStyle.Rows[oDataGridViewCellEventArgs.RowIndex].Cells[oDataGridViewCellEventArgs.ColumnIndex]);
                        break;
                    case StyleColumns.ShowEndTime:
                        this.DataGridViewStyle_ShowEndTimeChanged(
                            aRowIndex,
                            this.MainForm.DataGridViewStyle.Rows[oDataGridViewCellEventArgs.RowIndex].Cells[oDataGridViewCellEventArgs.ColumnIndex]);
                        break;
                }
            }
            catch (Exception aException)
            {
                // TimeFromCell throws for text that is not a time tag or is out of range; the
                // model keeps its old value, and the cell shows the typed text until the grid is
                // next refreshed.
                this.MainForm.mLogWriter.ShowLogMessage(TraceEventType.Error, "エラーです：\n" + aException.Message);
            }
        }

        /// <summary>
        /// 「スタイル」タブのグリッドビュー上でセル内容編集用コントロールが表示された際のイベントハンドラです。
        /// </summary>
        /// <param name="oSender">
        /// イベントの発生源。
        /// </param>
        /// <param name="oDataGridViewEditingControlShowingEventArgs">
        /// イベント引数。
        /// </param>
        public void DataGridViewStyle_EditingControlShowing(object oSender, DataGridViewEditingControlShowingEventArgs oDataGridViewEditingControlShowingEventArgs)
        {
            // Text box editors for the time cells are left alone; only combo box editors get a
            // change handler.
            if (!(oDataGridViewEditingControlShowingEventArgs.Control is DataGridViewComboBoxEditingControl))
            {
                return;
            }
            // The current cell's column decides which handler is attached, so font edits update
            // KaraokeFontIndex and layout edits update KaraokeLayoutIndex.
            switch ((StyleColumns)this.MainForm.DataGridViewStyle.CurrentCell.OwningColumn.Index)
            {
                case StyleColumns.Font:
                    // Kept in a field so DataGridViewStyle_CellEndEdit can detach the handler when
                    // the edit ends.
                    this.mComboBoxFont = (DataGridViewComboBoxEditingControl)oDataGridViewEditingControlShowingEventArgs.Control;
                    this.mComboBoxFont.SelectedIndexChanged += this.ComboBoxFont_SelectedIndexChanged;
                    break;
                case StyleColumns.Layout:
                    this.mComboBoxLayout = (DataGridViewComboBoxEditingControl)oDataGridViewEditingControlShowingEventArgs.Control;
                    this.mComboBoxLayout.SelectedIndexChanged += this.ComboBoxLayout_SelectedIndexChanged;
                    break;
            }
        }

        /// <summary>
        /// 「スタイル」タブのグリッドビュー上でソートが実行された際のイベントハンドラです。
        /// </summary>
        /// <param name="oSender">
        /// イベントの発生源。
        /// </param>
        /// <param name="oDataGridViewSortCompareEventArgs">
        /// イベント引数。
        /// </param>
        public void DataGridViewStyle_SortCompare(object oSender, DataGridViewSortCompareEventArgs oDataGridViewSortCompareEventArgs)
        {
            // The Index column holds strings, which would sort "10" before "2"; comparing as
            // integers fixes the order. Example: 10 and 2 give 10 - 2 = 8, a positive result, so
            // 10 sorts after 2. Other columns keep the grid's default comparison.
            if (oDataGridViewSortCompareEventArgs.Column == this.MainForm.ColumnIndex)
            {
                oDataGridViewSortCompareEventArgs.SortResult =
                    int.Parse(oDataGridViewSortCompareEventArgs.CellValue1.ToString())
                    -
                    int.Parse(oDataGridViewSortCompareEventArgs.CellValue2.ToString());
                oDataGridViewSortCompareEventArgs.Handled = true;
            }
        }
        
        /// <summary>
        /// コンポーネントを更新します。
        /// </summary>
        protected override void UpdateComponents()
        {
            // The flag stays set for the whole refresh, covering the column item updates as well
            // as the row rewrite.
            this.mAreComponentsUpdating = true;

            try
            {
                // Any exception from the main form's check is swallowed so the tab still refreshes
                // with whatever settings are present.
                this.MainForm.CheckProjectSettings(NicoKaraMaker.TabPageManagerIndex.Style);
            }
            catch
            {
            }
            // Item lists are filled before the rows are written, so the font and layout names put
            // into combo cells are already among each column's choices.
            this.UpdateFontColumnItems();
            this.UpdateLayoutColumnItems();

            // Defaults are applied before drawing so a new project shows its automatic breaks and
            // styles on first display.
            this.SetDefaultStyleIfNeeded();
            this.UpdateDataGridViewStyle();

            // Marks the page as up to date after the grid matches the model.
            this.Invalidated = false;

            this.mAreComponentsUpdating = false;
        }

        /// <summary>
        /// 非連続行を数えないで行数をカウントを進めます。
        /// </summary>
        /// <param name="oBegin">
        /// 開始行。
        /// </param>
        /// <param name="oNumLines">
        /// （非連続行を数えないで）進める行数。
        /// </param>
        /// <returns>
        /// 進んだ後の行。
        /// </returns>
        private int AddLineIndexWithoutContinuous(int oBegin, int oNumLines)
        {
            // Starting from the entry after oBegin, each entry whose layout is not Continuous adds
            // one to the count, and the index where the count reaches oNumLines is returned.
            // Example: oBegin 3, oNumLines 2, entry 4 non-continuous, 5 continuous, 6
            // non-continuous gives 6. The index is not checked against the list length.
            int aCount = 0;
            oBegin++;

            while (true)
            {
                // The entry's layout index picks the layout whose Continuous flag decides whether
                // the entry is counted; break entries are looked up the same way as lyric lines.
                if (!this.MainForm.mCurrentProjectSettings.KaraokeLayouts[this.MainForm.mCurrentProjectSettings.KaraokeStyles[oBegin].KaraokeLayoutIndex].Continuous)
                {
                    aCount++;
                    if (aCount >= oNumLines)
                    {
                        break;
                    }
                }
                oBegin++;
            }
            return oBegin;
        }

        /// <summary>
        /// 区切りを自動挿入します。
        /// </summary>
        /// <param name="oErrMessage">
        /// エラー情報を受け取る変数。
        /// </param>
        private void AdjustBreaks(out string oErrMessage)
        {
            // Clearing first means the breaker always starts from a list holding only lyric and
            // empty entries.
            this.ClearBreaks();
            // The breaker is the one last chosen in the dialog, or the first in the list when none
            // matches.
            this.SelectedLineBreaker().Adjust(this.MainForm.mCurrentProjectSettings, out oErrMessage);
        }

        /// <summary>
        /// スタイルを自動挿入します。
        /// </summary>
        /// <param name="oErrMessage">
        /// エラー情報を受け取る変数。
        /// </param>
        private void AdjustStyles(out string oErrMessage)
        {
            // The stylist chosen in the dialog, or the first one, edits the project settings in
            // place and reports any error through oErrMessage.
            this.SelectedLineStylist().Adjust(this.MainForm.mCurrentProjectSettings, out oErrMessage);
        }

        /// <summary>
        /// 区切りを自動消去します。
        /// </summary>
        private void ClearBreaks()
        {
            // Walking backwards keeps RemoveAt from shifting entries that have not been visited
            // yet. Example: breaks at 2 and 3; going down removes 3, then 2. Going up would remove
            // 2, move 3 into slot 2 and then skip it.
            for (int aRow = this.MainForm.mCurrentProjectSettings.KaraokeStyles.Count - 1; aRow >= 0 ; aRow--)
            {
                // Only the two break kinds are removed; lyric and empty entries stay in their
                // order.
                if (this.MainForm.mCurrentProjectSettings.KaraokeStyles[aRow].Kind == LyricsLineKind.PageBreak ||
                    this.MainForm.mCurrentProjectSettings.KaraokeStyles[aRow].Kind == LyricsLineKind.ParagraphBreak)
                {
                    this.MainForm.mCurrentProjectSettings.KaraokeStyles.RemoveAt(aRow);
                }
            }
        }

        /// <summary>
        /// 「スタイル」タブのフォント用コンボボックスの変更を検出後に実行されるイベントハンドラです。
        /// </summary>
        /// <param name="oSender">
        /// イベントの発生源。
        /// </param>
        /// <param name="oEventArgs">
        /// イベント引数。
        /// </param>
        private void ComboBoxFont_SelectedIndexChanged(object oSender, EventArgs oEventArgs)
        {
            // The row comes from the grid's current cell, since the combo control itself does not
            // carry a row index.
            int aRowIndex = this.DisplayRowIndexToInternalRowIndex(
                this.MainForm.DataGridViewStyle.CurrentCell.OwningRow.Index);

            if (aRowIndex < 0)
            {
                return;
            }
            // The sender is the editing control attached in EditingControlShowing; its selected
            // index is the chosen font's position in KaraokeFonts.
            this.DataGridViewStyle_FontChanged(aRowIndex, ((DataGridViewComboBoxEditingControl)oSender));
        }

        /// <summary>
        /// 「スタイル」タブのレイアウト用コンボボックスの変更を検出後に実行されるイベントハンドラです。
        /// </summary>
        /// <param name="oSender">
        /// イベントの発生源。
        /// </param>
        /// <param name="oEventArgs">
        /// イベント引数。
        /// </param>
        private void ComboBoxLayout_SelectedIndexChanged(object oSender, EventArgs oEventArgs)
        {
            int aRowIndex = this.DisplayRowIndexToInternalRowIndex(
                this.MainForm.DataGridViewStyle.CurrentCell.OwningRow.Index);

            if (aRowIndex < 0)
            {
                return;
            }
            this.DataGridViewStyle_LayoutChanged(aRowIndex, ((DataGridViewComboBoxEditingControl)oSender));
        }

        /// <summary>
        /// 非連続行を数えた場合の行数を数えます。
        /// </summary>
        /// <param name="oBegin">
        /// 開始行。
        /// </param>
        /// <param name="oEnd">
        /// 終了行。
        /// </param>
        /// <returns>
        /// 数えた行数。
        /// </returns>
        private int CountLinesWithoutContinuous(int oBegin, int oEnd)
        {
            // Both ends are included, and only entries whose layout is not Continuous are counted.
            // Example: oBegin 2, oEnd 4, with entry 3 continuous, gives 2. When oBegin is greater
            // than oEnd the loop does not run and 0 is returned.
            int aCount = 0;
            for (int aIndex = oBegin; aIndex <= oEnd; aIndex++)
            {
                if (!this.MainForm.mCurrentProjectSettings.KaraokeLayouts[this.MainForm.mCurrentProjectSettings.KaraokeStyles[aIndex].KaraokeLayoutIndex].Continuous)
                {
                    aCount++;
                }
            }
            return aCount;
        }

        /// <summary>
        /// 「スタイル」タブの「フォント」列の内容が変更された際に実行されるイベントハンドラです。
        /// </summary>
        /// <param name="oRowIndex">
        /// 操作対象の行番号。
        /// </param>
        /// <param name="oControl">
        /// 操作対象のコンボボックスのオブジェクトです。
        /// </param>
        private void DataGridViewStyle_FontChanged(int oRowIndex, DataGridViewComboBoxEditingControl oControl)
        {
            // SelectedIndex is -1 when the combo has no selection; that falls back to the first
            // font, index 0.
            int aFontIndex = oControl.SelectedIndex;
            if (aFontIndex < 0)
            {
                aFontIndex = 0;
            }
            // Written on every selection change, so the model updates while the drop-down is still
            // open, before the edit ends.
            this.MainForm.mCurrentProjectSettings.KaraokeStyles[oRowIndex].KaraokeFontIndex = aFontIndex;
            this.SetDirty(true);
        }

        /// <summary>
        /// 「スタイル」タブの「レイアウト」列の内容が変更された際に実行されるイベントハンドラです。
        /// </summary>
        /// <param name="oRowIndex">
        /// 操作対象の行番号。
        /// </param>
        /// <param name="oControl">
        /// 操作対象のコンボボックスのオブジェクトです。
        /// </param>
        private void DataGridViewStyle_LayoutChanged(int oRowIndex, DataGridViewComboBoxEditingControl oControl)
        {
            // As with fonts, -1 for no selection becomes the first layout, index 0.
            int aLayoutIndex = oControl.SelectedIndex;
            if (aLayoutIndex < 0)
            {
                aLayoutIndex = 0;
            }
            // The new layout index also changes how the Continuous counting helpers treat this
            // entry.
            this.MainForm.mCurrentProjectSettings.KaraokeStyles[oRowIndex].KaraokeLayoutIndex = aLayoutIndex;
            this.SetDirty(true);
        }

        /// <summary>
        /// 「スタイル」タブの「開始」列の内容が変更された際に実行されるイベントハンドラです。
        /// </summary>
        /// <param name="oRowIndex">
        /// 操作対象の行番号。
        /// </param>
        /// <param name="oCell">
        /// 操作対象のセル。
        /// </param>
        private void DataGridViewStyle_ShowBeginTimeChanged(int oRowIndex, DataGridViewCell oCell)
        {
            // TimeFromCell throws before anything is stored; CellValueChanged catches that and
            // logs it.
            int aShowBeginTime = this.TimeFromCell(oCell);

            // Only the show begin time is stored; the grid is not refreshed here, so the cell
            // keeps the text as typed.
            this.MainForm.mCurrentProjectSettings.KaraokeStyles[oRowIndex].ShowBeginTime = aShowBeginTime;
            this.SetDirty(true);
        }

        /// <summary>
        /// 「スタイル」タブの「終了」列の内容が変更された際に実行されるイベントハンドラです。
        /// </summary>
        /// <param name="oRowIndex">
        /// 操作対象の行番号。
        /// </param>
        /// <param name="oCell">
        /// 操作対象のセル。
        /// </param>
        private void DataGridViewStyle_ShowEndTimeChanged(int oRowIndex, DataGridViewCell oCell)
        {
            int aShowEndTime = this.TimeFromCell(oCell);

            // The end time is stored alone, without being compared with the begin time.
            this.MainForm.mCurrentProjectSettings.KaraokeStyles[oRowIndex].ShowEndTime = aShowEndTime;
            this.SetDirty(true);
        }

        /// <summary>
        /// 指定したグリッドビュー上での行インデックスを内部的な行インデックスに変換します。
        /// </summary>
        /// <param name="oDisplayRowIndex">
        /// 変更対象のグリッドビュー上での行インデックス。
        /// </param>
        /// <returns>
        /// 対応する内部的な行インデックス。
        /// </returns>
        private int DisplayRowIndexToInternalRowIndex(int oDisplayRowIndex)
        {
            int aRowIndex;

            // The Index cell holds the 1-based string written by UpdateDataGridViewStyle. Example:
            // a cell showing "5" maps to model index 4. A null or non-numeric value fails TryParse
            // and gives -1.
            if (!int.TryParse((string)this.MainForm.DataGridViewStyle.Rows[oDisplayRowIndex].Cells[(int)StyleColumns.Index].Value,
                 out aRowIndex))
            {
                return -1;
            }
            return aRowIndex - 1;
        }

        /// <summary>
        /// 指定したページ区切りを挿入します。
        /// </summary>
        /// <param name="oLyricsLineKind">
        /// ページ区切りを挿入したい場合は「LyricsLineKind.PageBreak」、
        /// 段落区切りを挿入したい場合は「LyricsLineKind.ParagraphBreak」。
        /// </param>
        private void InsertBreak(LyricsLineKind oLyricsLineKind)
        {
            try
            {
                // With several cells selected, the break goes at the earliest selected model
                // entry.
                int aSelectedRow = this.SelectedRow();
                if (aSelectedRow < 0)
                {
                    throw new Exception("区切りを挿入したい位置の行を選択してください。");
                }
                if (aSelectedRow == 0)
                {
                    // Index 0 has no earlier entry to check, and the breaks may not come before
                    // the first line.
                    throw new Exception("先頭には区切りを挿入できません。");
                }
                // Rejected when the selected entry is already this break kind, or when the entry
                // just before it is any break. Example: inserting at 5 while entry 4 is a page
                // break throws.
                if (this.MainForm.mCurrentProjectSettings.KaraokeStyles[aSelectedRow].Kind == oLyricsLineKind ||
                    this.MainForm.mCurrentProjectSettings.KaraokeStyles[aSelectedRow - 1].Kind == LyricsLineKind.PageBreak ||
                    this.MainForm.mCurrentProjectSettings.KaraokeStyles[aSelectedRow - 1].Kind == LyricsLineKind.ParagraphBreak)
                {
                    throw new Exception("区切りは連続して配置できません。");
                }

                if (this.MainForm.mCurrentProjectSettings.KaraokeStyles[aSelectedRow].Kind == LyricsLineKind.Lyrics)
                {
                    KaraokeStyle aKaraokeStyle = new KaraokeStyle();
                    aKaraokeStyle.Kind = oLyricsLineKind;
                    // Inserting at the selected index puts the break before the selected lyric
                    // line, which moves down by one.
                    this.MainForm.mCurrentProjectSettings.KaraokeStyles.Insert(aSelectedRow, aKaraokeStyle);
                }
                else
                {
                    // A selected line that is not Lyrics, whether the other break kind or an empty
                    // line, is changed in place, so no row is added.
                    this.MainForm.mCurrentProjectSettings.KaraokeStyles[aSelectedRow].Kind = oLyricsLineKind;
                }

                // The refresh adds the extra grid row and renumbers the Index cells so the
                // display-to-model mapping holds again.
                this.mAreComponentsUpdating = true;
                this.UpdateDataGridViewStyle();
                this.mAreComponentsUpdating = false;
            }
            catch (Exception aException)
            {
                this.MainForm.mLogWriter.ShowLogMessage(TraceEventType.Error, aException.Message);
            }
        }

        /// <summary>
        /// 最後に選択された改行処理系を取得します。
        /// </summary>
        /// <returns>
        /// 選択された改行処理系。見つからない場合は先頭の改行処理系。
        /// </returns>
        private LineBreaker SelectedLineBreaker()
        {
            // Each breaker's ID is compared with the ID stored as last selected; any exception
            // raised during the lookup is swallowed and leaves the result null.
            LineBreaker aLineBreaker = null;
            try
            {
                foreach (LineBreaker aCandidate in this.mLineBreakers)
                {
                    if (aCandidate.ID == this.MainForm.mNicoKaraMakerSettings.AutoStyleSettings[NkmCommon.AUTO_STYLE_SETTINGS_LAST_SELECTED_LINE_BREAKER])
                    {
                        aLineBreaker = aCandidate;
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            if (aLineBreaker == null)
            {
                // Falls back to the first breaker; this needs CreateComponents to have filled the
                // list.
                aLineBreaker = this.mLineBreakers[0];
            }
            return aLineBreaker;
        }

        /// <summary>
        /// 最後に選択されたスタイル処理系を取得します。
        /// </summary>
        /// <returns>
        /// 選択されたスタイル処理系。見つからない場合は先頭のスタイル処理系。
        /// </returns>
        private LineStylist SelectedLineStylist()
        {
            LineStylist aLineStylist = null;
            try
            {
                foreach (LineStylist aCandidate in this.mLineStylists)
                {
                    if (aCandidate.ID == this.MainForm.mNicoKaraMakerSettings.AutoStyleSettings[NkmCommon.AUTO_STYLE_SETTINGS_LAST_SELECTED_LINE_STYLIST])
                    {
                        aLineStylist = aCandidate;
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            if (aLineStylist == null)
            {
                // Falls back to the first stylist; this needs CreateComponents to have filled the
                // list.
                aLineStylist = this.mLineStylists[0];
            }
            return aLineStylist;
        }
        
        /// <summary>
        /// 現在の行番号を取得します。
        /// </summary>
        /// <returns>
        /// 現在の行番号。
        /// </returns>
        private int SelectedRow()
        {
            // int.MaxValue marks that no cell was seen. Example: selected cells mapping to entries
            // 7 and 3 give 3. A cell whose Index is unparsable gives -1, which then wins the
            // minimum.
            int aMinRow = int.MaxValue;
            foreach (DataGridViewCell aCell in this.MainForm.DataGridViewStyle.SelectedCells)
            {
                aMinRow = Math.Min(this.DisplayRowIndexToInternalRowIndex(aCell.RowIndex), aMinRow);
            }
            if (aMinRow == int.MaxValue)
            {
                return -1;
            }
            return aMinRow;
        }

        /// <summary>
        /// 必要であればデフォルトの設定を反映します。
        /// </summary>
        private void SetDefaultStyleIfNeeded()
        {
            // Set for projects that still need their first automatic layout; clearing it
            // afterwards means this runs once per project.
            if (this.MainForm.mCurrentProjectSettings.IsDefaultStyleNeeded)
            {
                string aErrMessage;
                // Both messages go into the same variable and are discarded; this path reports
                // nothing to the user.
                this.AdjustBreaks(out aErrMessage);
                this.AdjustStyles(out aErrMessage);

                this.MainForm.mCurrentProjectSettings.IsDefaultStyleNeeded = false;
            }
        }

        /// <summary>
        /// 自動調整用ウィンドウを表示します。
        /// </summary>
        /// <param name="oAddOnType">
        /// 表示したい自動調整用ウィンドウ。
        /// </param>
        /// <returns>
        /// ダイアログの実行結果が「DialogResult.OK」であれば「DialogResult.OK」を、
        /// その他であれば「DialogResult.Cancel」を返します。
        /// </returns>
        private DialogResult ShowFormAutoLine(NicoKaraMaker.AddOnType oAddOnType)
        {
            // The using block disposes the dialog on both the OK and the cancel paths.
            using (NicoKaraMaker.FormAutoLine aFormAutoLine = new NicoKaraMaker.FormAutoLine())
            {
                // A copy is taken before the dialog opens, because the dialog is handed the live
                // dictionary and may change it.
                SortedDictionary<string, string> aOldAutoStyleSettings =
                    new SortedDictionary<string,string>(this.MainForm.mNicoKaraMakerSettings.AutoStyleSettings);

                aFormAutoLine.AddOnType = oAddOnType;
                switch (oAddOnType)
                {
                    case NicoKaraMaker.AddOnType.LineBraker:
                        // The dialog gets a new list of the same breaker objects, so it can show
                        // and pick among them without changing mLineBreakers itself.
                        aFormAutoLine.LineAddOns = new List<LineAddOn>(this.mLineBreakers);
                        break;
                    case NicoKaraMaker.AddOnType.LineStylist:
                        aFormAutoLine.LineAddOns = new List<LineAddOn>(this.mLineStylists);
                        break;
                }
                // The dialog edits the shared settings directly, so confirmed changes need no
                // copying back.
                aFormAutoLine.AutoStyleSettings = this.MainForm.mNicoKaraMakerSettings.AutoStyleSettings;

                if (aFormAutoLine.ShowDialog() != DialogResult.OK)
                {
                    // Clearing first and then copying from the snapshot also removes keys the
                    // dialog added, so the dictionary ends up as it was.
                    this.MainForm.mNicoKaraMakerSettings.AutoStyleSettings.Clear();
                    foreach (var aDictionaryElement in aOldAutoStyleSettings)
                    {
                        this.MainForm.mNicoKaraMakerSettings.AutoStyleSettings[aDictionaryElement.Key] = aDictionaryElement.Value;
                    }
                    return DialogResult.Cancel;
                }
            }
            return DialogResult.OK;
        }

        /// <summary>
        /// セルからタイムタグ（ミリ秒）を取得します。
        /// </summary>
        /// <param name="oCell">
        /// セルのオブジェクト。
        /// </param>
        /// <returns>
        /// タイムタグ（ミリ秒）。
        /// </returns>
        private int TimeFromCell(DataGridViewCell oCell)
        {
            int aTime;
            // A negative result means no time tag was found in the trimmed cell text.
            if (NkmCommon.FindTimeTag(oCell.Value.ToString().Trim(), 0, out aTime) < 0)
            {
                throw new Exception("タイムタグ形式で入力して下さい。");
            }
            // Only TIME_TAG_TIME_MIN to TIME_TAG_TIME_MAX ms, both ends included, is accepted.
            // Anything outside throws before the model is touched.
            if (aTime < NkmCommon.TIME_TAG_TIME_MIN || aTime > NkmCommon.TIME_TAG_TIME_MAX)
            {
                throw new Exception("タイムタグは " + NkmCommon.TIME_TAG_TIME_MIN + "～" + NkmCommon.TIME_TAG_TIME_MAX + " ミリ秒の範囲にして下さい。");
            }
            return aTime;
        }

        /// <summary>
        /// データグリッドビュー上のスタイルタブのコンテンツを更新します。
        /// </summary>
        private void UpdateDataGridViewStyle()
        {
            // 必要に応じて行数を増減する。
            if (this.MainForm.DataGridViewStyle.Rows.Count < this.MainForm.mCurrentProjectSettings.KaraokeStyles.Count)
            {
                // Grid rows are appended or removed at the end only, and every row's contents are
                // then rewritten below, so only the row count has to match the model.
                for (int i = this.MainForm.DataGridViewStyle.Rows.Count; i < this.MainForm.mCurrentProjectSettings.KaraokeStyles.Count; i++)
                {
                    this.MainForm.DataGridViewStyle.Rows.Add();
                }
            }
            else if (this.MainForm.DataGridViewStyle.Rows.Count > this.MainForm.mCurrentProjectSettings.KaraokeStyles.Count)
            {
                for (int i = this.MainForm.DataGridViewStyle.Rows.Count - 1; i >= this.MainForm.mCurrentProjectSettings.KaraokeStyles.Count; i--)
                {
                    this.MainForm.DataGridViewStyle.Rows.RemoveAt(i);
                }
            }

            // データグリッドビューのコンテンツを更新。
            for (int aRow = 0; aRow < this.MainForm.mCurrentProjectSettings.KaraokeStyles.Count; aRow++)
            {
                // 番号。
                this.MainForm.DataGridViewStyle.Rows[aRow].Cells[((int)StyleColumns.Index)].Value = (aRow + 1).ToString();

                // 表示かどうか。
                this.MainForm.DataGridViewStyle.Rows[aRow].Visible =
                    (this.MainForm.mCurrentProjectSettings.KaraokeStyles[aRow].Kind != LyricsLineKind.Empty);

                // 区切りかどうか。
                if (this.MainForm.mCurrentProjectSettings.KaraokeStyles[aRow].Kind == LyricsLineKind.Lyrics)
                {
                    // 通常行の表示。

                    // 開始時間。
                    this.MainForm.DataGridViewStyle.Rows[aRow].Cells[((int)StyleColumns.ShowBeginTime)].Value =
                        NkmCommon.TimeToTimeTag(this.MainForm.mCurrentProjectSettings.KaraokeStyles[aRow].ShowBeginTime);
                    // ReadOnly is reset because a grid row that showed a break before a removal or
                    // insertion may now show a lyric line.
                    this.MainForm.DataGridViewStyle.Rows[aRow].Cells[((int)StyleColumns.ShowBeginTime)].ReadOnly = false;
                    // 歌詞開始時間。
                    this.MainForm.DataGridViewStyle.Rows[aRow].Cells[((int)StyleColumns.LyricsBeginTime)].Value =
                        NkmCommon.TimeToTimeTag(this.MainForm.mCurrentProjectSettings.KaraokeStyles[aRow].LyricsBeginTime());
                    // 歌詞終了時間。
                    this.MainForm.DataGridViewStyle.Rows[aRow].Cells[((int)StyleColumns.LyricsEndTime)].Value =
                        NkmCommon.TimeToTimeTag(this.MainForm.mCurrentProjectSettings.KaraokeStyles[aRow].LyricsEndTime());
                    // 終了時間。
                    this.MainForm.DataGridViewStyle.Rows[aRow].Cells[((int)StyleColumns.ShowEndTime)].Value =
                        NkmCommon.TimeToTimeTag(this.MainForm.mCurrentProjectSettings.KaraokeStyles[aRow].ShowEndTime);
                    this.MainForm.DataGridViewStyle.Rows[aRow].Cells[((int)StyleColumns.ShowEndTime)].ReadOnly = false;
                    // 歌詞。
                    this.MainForm.DataGridViewStyle.Rows[aRow].Cells[((int)StyleColumns.Lyrics)].Value =
                        this.MainForm.mCurrentProjectSettings.KaraokeStyles[aRow].PlainText;

                    // フォント。
                    this.MainForm.DataGridViewStyle.Rows[aRow].Cells[((int)StyleColumns.Font)].Value =
                        this.MainForm.mCurrentProjectSettings.KaraokeFonts[this.MainForm.mCurrentProjectSettings.KaraokeStyles[aRow].KaraokeFontIndex].Name;
                    // The stored font index must be within KaraokeFonts, or this lookup throws.
                    this.MainForm.DataGridViewStyle.Rows[aRow].Cells[((int)StyleColumns.Font)].ReadOnly = false;
                    // レイアウト。
                    this.MainForm.DataGridViewStyle.Rows[aRow].Cells[((int)StyleColumns.Layout)].Value =
                        this.MainForm.mCurrentProjectSettings.KaraokeLayouts[this.MainForm.mCurrentProjectSettings.KaraokeStyles[aRow].KaraokeLayoutIndex].Name;
                    // Font and layout cells are editable only on lyric lines; break rows lock them
                    // below.
                    this.MainForm.DataGridViewStyle.Rows[aRow].Cells[((int)StyleColumns.Layout)].ReadOnly = false;
                }
                else
                {
                    // 区切りの場合の表示。
                    string aTimeString, aLyricsString;
                    // Break and empty rows show a marker string in all four time columns and a
                    // label in the lyrics column.
                    if (this.MainForm.mCurrentProjectSettings.KaraokeStyles[aRow].Kind == LyricsLineKind.PageBreak)
                    {
                        aTimeString = PAGE_BREAK_STRING;
                        aLyricsString = "（ページ区切り）";
                    }
                    else if (this.MainForm.mCurrentProjectSettings.KaraokeStyles[aRow].Kind == LyricsLineKind.ParagraphBreak)
                    {
                        aTimeString = PARAGRAPH_BREAK_STRING;
                        aLyricsString = "（段落区切り）";
                    }
                    else // 空行の場合。
                    {
                        // Empty entries get an empty time string, but their rows are hidden by the
                        // Visible setting above.
                        aTimeString = EMPTY_LINE_STRING;
                        aLyricsString = "（空行）";
                    }

                    // 開始時間。
                    this.MainForm.DataGridViewStyle.Rows[aRow].Cells[((int)StyleColumns.ShowBeginTime)].Value = aTimeString;
                    // Only the cells the change handlers act on are locked: the two show times,
                    // font and layout.
                    this.MainForm.DataGridViewStyle.Rows[aRow].Cells[((int)StyleColumns.ShowBeginTime)].ReadOnly = true;
                    // 歌詞開始時間。
                    this.MainForm.DataGridViewStyle.Rows[aRow].Cells[((int)StyleColumns.LyricsBeginTime)].Value = aTimeString;
                    // 歌詞終了時間。
                    this.MainForm.DataGridViewStyle.Rows[aRow].Cells[((int)StyleColumns.LyricsEndTime)].Value = aTimeString;
                    // 終了時間。
                    this.MainForm.DataGridViewStyle.Rows[aRow].Cells[((int)StyleColumns.ShowEndTime)].Value = aTimeString;
                    this.MainForm.DataGridViewStyle.Rows[aRow].Cells[((int)StyleColumns.ShowEndTime)].ReadOnly = true;
                    // 歌詞。
                    this.MainForm.DataGridViewStyle.Rows[aRow].Cells[((int)StyleColumns.Lyrics)].Value = aLyricsString;

                    // フォント。
                    this.MainForm.DataGridViewStyle.Rows[aRow].Cells[((int)StyleColumns.Font)].Value = this.MainForm.mCurrentProjectSettings.KaraokeFonts[0].Name;
                    // Break rows show the first font and layout names only to fill the cells;
                    // their own indexes are not read, and at least one font and one layout must
                    // exist.
                    this.MainForm.DataGridViewStyle.Rows[aRow].Cells[((int)StyleColumns.Font)].ReadOnly = true;
                    // レイアウト。
                    this.MainForm.DataGridViewStyle.Rows[aRow].Cells[((int)StyleColumns.Layout)].Value = this.MainForm.mCurrentProjectSettings.KaraokeLayouts[0].Name;
                    this.MainForm.DataGridViewStyle.Rows[aRow].Cells[((int)StyleColumns.Layout)].ReadOnly = true;
                }
            }
        }

        /// <summary>
        /// データグリッドビュー上の「フォント」列の内容を更新します。
        /// </summary>
        private void UpdateFontColumnItems()
        {
            // The item list is rebuilt only when the counts differ; otherwise the existing items
            // are renamed in place, keeping each item's position equal to its font index.
            if (this.MainForm.ColumnFont.Items.Count != this.MainForm.mCurrentProjectSettings.KaraokeFonts.Count)
            {
                // 更に必要であれば数合わせ。
                this.MainForm.ColumnFont.Items.Clear();
                for (int aItem = 0; aItem < this.MainForm.mCurrentProjectSettings.KaraokeFonts.Count; aItem++)
                {
                    this.MainForm.ColumnFont.Items.Add(string.Empty);
                }
            }
            for (int aItem = 0; aItem < this.MainForm.mCurrentProjectSettings.KaraokeFonts.Count; aItem++)
            {
                // フォントの名前。
                string aTitle = this.MainForm.mCurrentProjectSettings.KaraokeFonts[aItem].Name;

                // それを登録。
                this.MainForm.ColumnFont.Items[aItem] = aTitle;
            }
        }

        /// <summary>
        /// データグリッドビュー上の「レイアウト」列の内容を更新します。
        /// </summary>
        private void UpdateLayoutColumnItems()
        {
            // Same approach as the font column: positions in the item list equal layout indexes,
            // which is what the layout combo's SelectedIndex relies on.
            if (this.MainForm.ColumnLayout.Items.Count != this.MainForm.mCurrentProjectSettings.KaraokeLayouts.Count)
            {
                // 更に必要であれば数合わせ。
                this.MainForm.ColumnLayout.Items.Clear();
                for (int aItem = 0; aItem < this.MainForm.mCurrentProjectSettings.KaraokeLayouts.Count; aItem++)
                {
                    this.MainForm.ColumnLayout.Items.Add(string.Empty);
                }
            }
            for (int aItem = 0; aItem < this.MainForm.mCurrentProjectSettings.KaraokeLayouts.Count; aItem++)
            {
                // レイアウトの名前。
                string aTitle = this.MainForm.mCurrentProjectSettings.KaraokeLayouts[aItem].Name;

                // それを登録。
                this.MainForm.ColumnLayout.Items[aItem] = aTitle;
            }
        }
    }
}

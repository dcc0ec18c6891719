/*
 * Keeps the layout tab in step with MainForm.mCurrentProjectSettings.KaraokeLayouts by giving each
 * layout entry its own sub-tab inside MainForm.TabControlLayout. CreateComponents sets up fifteen
 * parallel control lists. UpdateComponents then grows or shrinks the sub-tabs to match the layout
 * count and copies every layout's values into its controls. Each event handler calls FindSubPage
 * on its sender to get a tab index and uses it directly as the layout index. It writes the
 * control's value into that layout only when the value differs, then calls SetDirty(true). The add
 * and remove buttons change the layout list and call Invalidate, so the tab set is rebuilt on the
 * next UpdateComponents.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using NicoKaraMaker;

namespace Elvelio.NkmShared {

    /// <summary>
    /// 「字幕位置」タブページの処理を管理するクラスです。
    /// </summary>
    public class TabPageLayoutManager : TabPageManager {

        #region 固有メソッド

        // 固有メソッド

        #region 公開メソッド

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="oMainForm">メインフォーム。</param>
        /// <param name="oTargetPageIndex">対象タブページインデックス。</param>
        public TabPageLayoutManager(FormNicoKaraMaker oMainForm, TabPageManagerIndex oTargetPageIndex) : base(oMainForm, oTargetPageIndex) {

        }

        #endregion  // 公開メソッド

        #endregion  // 固有メソッド

        /// <summary>
        /// フォーム コンポーネントを作成します。
        /// </summary>
        public override void CreateComponents() {
            // The hint text puts ProjectSettings.NUM_DEFAULT_KARAOKE_LAYOUTS in front of the
            // sentence, so the count shown always matches the minimum enforced by the remove
            // handler.
            MainForm.LabelLayout.Text =
                ProjectSettings.NUM_DEFAULT_KARAOKE_LAYOUTS.ToString() +
                " 個の設定を作成できますが、1 種類しか位置を指定しないのであれば" +
                "（常に同じ位置に字幕を表示するのであれば）、1 個だけ設定すれば事足ります。";
            // All fifteen lists start empty and are filled together by CreateSubPageComponents, so
            // each list holds exactly one entry per sub-page. UpdateComponents and the handlers
            // index these lists, so this method must run before either of them.
            mSubPages = new List<TabPage>();
            mTextBoxLayoutSettingsNames = new List<TextBox>();
            mButtonOpens = new List<Button>();
            mButtonSaves = new List<Button>();
            mButtonAddKaraokeLayouts = new List<Button>();
            mButtonRemoveKaraokeLayouts = new List<Button>();
            mRadioButtonLayouts = new List<List<RadioButton>>();
            mTextBoxHorizontalMargins = new List<TextBox>();
            mComboBoxSmartHorizons = new List<ComboBox>();
            mTextBoxVerticalMargins = new List<TextBox>();
            mCheckBoxContinuouses = new List<CheckBox>();
            mTextBoxLyricsIntervals = new List<TextBox>();
            mTextBoxRubyIntervals = new List<TextBox>();
            mComboBoxRubyAlignments = new List<ComboBox>();
            mTextBoxRubyMargins = new List<TextBox>();
        }

        /// <summary>
        /// コンポーネントを更新します。
        /// </summary>
        protected override void UpdateComponents() {

            // サブページコンポーネント数を調整します。
            if (MainForm.mCurrentProjectSettings.KaraokeLayouts.Count > mSubPages.Count) {
                // Creation starts at the current mSubPages.Count and counts upward.
                // CreateSubPageComponents needs this, because it appends a slot and then writes
                // into slot oIndex. For example, with 3 pages and 5 layouts it is called with 3
                // and then 4.
                for (var i = mSubPages.Count; i < MainForm.mCurrentProjectSettings.KaraokeLayouts.Count; i++) {
                    CreateSubPageComponents(i);
                }
            } else if (MainForm.mCurrentProjectSettings.KaraokeLayouts.Count < mSubPages.Count) {
                // DestroySubPageComponents always removes the last page, so pages are dropped from
                // the end until the counts match. For example, with 4 pages and 2 layouts it
                // removes index 3 and then index 2.
                while (MainForm.mCurrentProjectSettings.KaraokeLayouts.Count < mSubPages.Count) {
                    DestroySubPageComponents();
                }
            }

            // サブページを更新します。
            for (var i = 0; i < MainForm.mCurrentProjectSettings.KaraokeLayouts.Count; i++) {
                // Every sub-page is refreshed, not only the new ones. After an entry is removed,
                // the remaining layouts have shifted down one index, so pages that were kept may
                // now show a different layout.
                UpdateSubPage(i);
            }

            // Clearing the flag here, after the refresh, records that the controls now match the
            // project settings.
            Invalidated = false;
        }

        /// <summary>
        /// 「字幕位置追加」ボタンがクリックされた時の処理を行います。
        /// </summary>
        /// <param name="oSender">イベント送信元オブジェクト。</param>
        /// <param name="oEvent">イベント データ。</param>
        private void ButtonAddKaraokeLayout_Click(object oSender, EventArgs oEvent) {
            // The sender's sub-page index is also its layout index. The entry at that index is the
            // one copied.
            var aSrcButton = (Button)oSender;
            var aPageIndex = FindSubPage(aSrcButton);
            if (MessageBox.Show(
                "「" + MainForm.mCurrentProjectSettings.KaraokeLayouts[aPageIndex].Name + "」" +
                "をコピーして字幕位置設定を追加します。\n" +
                "よろしいですか？",
                "確認",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Exclamation) != DialogResult.Yes) {
                return;
            }

            // The copy is a deep clone, so editing the new entry later does not change the source
            // layout.
            var aNewKaraokeLayout = Common.DeepClone(MainForm.mCurrentProjectSettings.KaraokeLayouts[aPageIndex]);
            // The suffix is added only when it is missing from the name. For example, "A" becomes
            // "A コピー", while copying "A コピー" keeps that same name rather than producing "A コピー
            // コピー".
            if (aNewKaraokeLayout.Name.IndexOf(COPIED_KARAOKE_LAYOUT_SUFFIX) < 0) {
                aNewKaraokeLayout.Name += COPIED_KARAOKE_LAYOUT_SUFFIX;
            }

            // The copy is appended at the end of the list. No tab is created here;
            // UpdateComponents creates it later, when it sees more layouts than sub-pages.
            MainForm.mCurrentProjectSettings.KaraokeLayouts.Add(aNewKaraokeLayout);
            Invalidate();
            SetDirty(true);
        }

        /// <summary>
        /// 「開く」ボタンがクリックされた時の処理を行います。
        /// </summary>
        /// <param name="oSender">イベント送信元オブジェクト。</param>
        /// <param name="oEvent">イベント データ。</param>
        private void ButtonOpen_Click(object oSender, EventArgs oEvent) {
            // Errors from the dialog, the index lookup or deserialization are all caught below and
            // reported through the log writer, so a bad file leaves the layout list unchanged.
            try {
                if (MainForm.OpenKaraokeLayoutDialog.ShowDialog() != DialogResult.OK) {
                    return;
                }

                var aSrcButton = (Button)oSender;
                var aPageIndex = FindSubPage(aSrcButton);

                // The loaded layout replaces the entry in place. The number of layouts stays the
                // same, so no tabs need to be added or removed.
                MainForm.mCurrentProjectSettings.KaraokeLayouts[aPageIndex] =
                    NkmCommon.Deserialize<KaraokeLayout>(MainForm.OpenKaraokeLayoutDialog.FileName);
                SetDirty(true);
                // Only this one page's controls are refreshed. Handlers fired by the refresh find
                // values equal to the new layout and return without changing it again.
                UpdateSubPage(aPageIndex);
            } catch (Exception x) {
                MainForm.mLogWriter.ShowLogMessage(TraceEventType.Error,
                    "字幕位置設定を開く時エラー：\n" +
                    x.Message);
            }
        }

        /// <summary>
        /// 「字幕位置削除」ボタンがクリックされた時の処理を行います。
        /// </summary>
        /// <param name="oSender">イベント送信元オブジェクト。</param>
        /// <param name="oEvent">イベント データ。</param>
        private void ButtonRemoveKaraokeLayout_Click(object oSender, EventArgs oEvent) {
            // The preset count never drops below NUM_DEFAULT_KARAOKE_LAYOUTS, because removal is
            // refused while that many or fewer presets exist.
            if (MainForm.mCurrentProjectSettings.KaraokeLayouts.Count <= ProjectSettings.NUM_DEFAULT_KARAOKE_LAYOUTS) {
                MainForm.mLogWriter.ShowLogMessage(
                    TraceEventType.Warning,
                    "字幕位置設定を " + ProjectSettings.NUM_DEFAULT_KARAOKE_LAYOUTS + " 個以下に減らすことはできません。");
                return;
            }

            // The index is looked up only after the minimum-count check passes, so a refused
            // removal needs no lookup.
            var aSrcButton = (Button)oSender;
            var aPageIndex = FindSubPage(aSrcButton);

            if (MessageBox.Show(
                "「" + MainForm.mCurrentProjectSettings.KaraokeLayouts[aPageIndex].Name + "」" +
                "を削除します。\nよろしいですか？",
                "確認",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Exclamation) != DialogResult.Yes) {
                return;
            }
            // ※ここからのコードで MessageBox を使用する時は、プログラムの全処理が 2 回走るのを避けるため、
            //   MessageBoxDefaultButton.Button2 等を指定します。

            MainForm.mCurrentProjectSettings.KaraokeLayouts.RemoveAt(aPageIndex);
            // Removing an entry shifts every later layout down by one, so each style's stored
            // layout index is moved down with it. For example, removing index 3 when styles point
            // to 2, 3 and 5 leaves 2 unchanged and changes 3 to 2 and 5 to 4. A stored index of 0
            // is never decremented.
            foreach (var aKaraokeStyle in MainForm.mCurrentProjectSettings.KaraokeStyles) {
                if (aKaraokeStyle.KaraokeLayoutIndex > 0 && aKaraokeStyle.KaraokeLayoutIndex >= aPageIndex) {
                    aKaraokeStyle.KaraokeLayoutIndex--;
                }
            }
            // The sub-pages are not removed directly. UpdateComponents drops the last page later
            // and refreshes the rest, so each page again matches the layout at its new index.
            Invalidate();
            SetDirty(true);
        }

        /// <summary>
        /// 「保存」ボタンがクリックされた時の処理を行います。
        /// </summary>
        /// <param name="oSender">イベント送信元オブジェクト。</param>
        /// <param name="oEvent">イベント データ。</param>
        private void ButtonSave_Click(object oSender, EventArgs oEvent) {
            try {
                // Clearing FileName makes the save dialog open without the name chosen for the
                // previous save.
                MainForm.SaveKaraokeLayoutDialog.FileName = null;
                if (MainForm.SaveKaraokeLayoutDialog.ShowDialog() != DialogResult.OK) {
                    return;
                }

                var aSrcButton = (Button)oSender;
                var aPageIndex = FindSubPage(aSrcButton);

                // AppVer is stamped onto the in-memory layout before it is serialized. The
                // project's copy therefore carries the version as well, and SetDirty is not called
                // for this change.
                MainForm.mCurrentProjectSettings.KaraokeLayouts[aPageIndex].AppVer = NkmCommon.APP_VER;
                NkmCommon.Serialize(
                    MainForm.SaveKaraokeLayoutDialog.FileName,
                    MainForm.mCurrentProjectSettings.KaraokeLayouts[aPageIndex]);
            } catch (Exception x) {
                MainForm.mLogWriter.ShowLogMessage(TraceEventType.Error,
                    "字幕位置設定を保存時エラー：\n" +
                    x.Message);
            }
        }

        /// <summary>
        /// 「前行追随」チェック ボックスの CheckedChanged イベントを処理します。
        /// </summary>
        /// <param name="oSender">イベント送信元オブジェクト。</param>
        /// <param name="oEvent">イベント データ。</param>
        private void CheckBoxContinuous_CheckedChanged(object oSender, EventArgs oEvent) {
            // This handler also fires when UpdateSubPage sets Checked from the stored layout. In
            // that case the values are already equal, the next check returns early, and no
            // confirmation is shown.
            var aSrcCheckBox = (CheckBox)oSender;
            var aPageIndex = FindSubPage(aSrcCheckBox);

            if (MainForm.mCurrentProjectSettings.KaraokeLayouts[aPageIndex].Continuous == aSrcCheckBox.Checked) {
                return;
            }
            // Only the continuous preset (LAYOUT_INDEX_CONTINUOUS) asks for confirmation, and only
            // when the option is being turned off. The message states that automatic style
            // application depends on it staying on.
            if (aPageIndex == NkmCommon.LAYOUT_INDEX_CONTINUOUS && !aSrcCheckBox.Checked && MessageBox.Show(
                "この前行追随を OFF にすると、自動スタイル適用が正常に動作しなくなります。OFF にしてよろしいですか？",
                "警告",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Exclamation) != DialogResult.Yes) {
                // Setting Checked back to true raises CheckedChanged again. In that nested call
                // the stored value is still true and now equals the box, so it returns at the
                // equality check without asking a second time.
                aSrcCheckBox.Checked = true;
                return;
            }

            // A new value is stored only when it differs from the old one or the user confirmed
            // turning it off.
            MainForm.mCurrentProjectSettings.KaraokeLayouts[aPageIndex].Continuous = aSrcCheckBox.Checked;
            SetDirty(true);
            // The enabled state of the position controls is recalculated immediately, because the
            // new Continuous value decides whether they can be edited.
            UpdatePositionComponentsEnabled(aPageIndex);
        }

        /// <summary>
        /// 「ルビ配置」コンボ ボックスの SelectedIndexChanged イベントを処理します。
        /// </summary>
        /// <param name="oSender">イベント送信元オブジェクト。</param>
        /// <param name="oEvent">イベント データ。</param>
        private void ComboBoxRubyAlignment_SelectedIndexChanged(object oSender, EventArgs oEvent) {
            var aSrcComboBox = (ComboBox)oSender;
            var aPageIndex = FindSubPage(aSrcComboBox);

            // The combo items are added in the same order as the RubyAlignment enum's numeric
            // values, so SelectedIndex and the enum value compare directly.
            if ((int)MainForm.mCurrentProjectSettings.KaraokeLayouts[aPageIndex].RubyAlignment == aSrcComboBox.SelectedIndex) {
                return;
            }

            // The cast relies on the order of items added in CreateSubPageComponents: 0 自動配置, 1
            // センタリング, 2 均等割り付け.
            MainForm.mCurrentProjectSettings.KaraokeLayouts[aPageIndex].RubyAlignment = (RubyAlignment)aSrcComboBox.SelectedIndex;
            SetDirty(true);
        }

        /// <summary>
        /// 「スマート水平配置」コンボ ボックスの SelectedIndexChanged イベントを処理します。
        /// </summary>
        /// <param name="oSender">イベント送信元オブジェクト。</param>
        /// <param name="oEvent">イベント データ。</param>
        private void ComboBoxSmartHorizon_SelectedIndexChanged(object oSender, EventArgs oEvent) {
            var aSrcComboBox = (ComboBox)oSender;
            var aPageIndex = FindSubPage(aSrcComboBox);

            if ((int)MainForm.mCurrentProjectSettings.KaraokeLayouts[aPageIndex].SmartHorizon == aSrcComboBox.SelectedIndex) {
                return;
            }

            // As with ruby alignment, the item order 調整しない, 中心位置揃え, 左右余白揃え is what maps
            // SelectedIndex 0 to 2 onto SmartHorizon values.
            MainForm.mCurrentProjectSettings.KaraokeLayouts[aPageIndex].SmartHorizon = (SmartHorizon)aSrcComboBox.SelectedIndex;
            SetDirty(true);
        }

        /// <summary>
        /// 新しいサブページを作成して追加します。
        /// </summary>
        /// <param name="oIndex">サブページ インデックス。</param>
        private void CreateSubPageComponents(int oIndex) {
            // Adding null and then assigning slot oIndex only works when oIndex equals the list's
            // old Count. UpdateComponents guarantees that for this list and every other list
            // filled in this method.
            mSubPages.Add(null);
            mSubPages[oIndex] = new TabPage();
            mSubPages[oIndex].BackColor = SystemColors.Control;
            // The page is added at the end of TabControlLayout.TabPages. FindSubPage returns
            // positions in that collection, so tab order must stay the same as layout order.
            MainForm.TabControlLayout.TabPages.Add(mSubPages[oIndex]);

            var aLabel = new Label();
            aLabel.Location = new Point(16, 16);
            aLabel.Size = new Size(96, 20);
            // The caption number starts at one. For example, sub-page index 0 shows "設定 1 の名称：".
            aLabel.Text = "設定 " + (oIndex + 1) + " の名称：";
            aLabel.TextAlign = ContentAlignment.MiddleRight;
            mSubPages[oIndex].Controls.Add(aLabel);

            mTextBoxLayoutSettingsNames.Add(null);
            mTextBoxLayoutSettingsNames[oIndex] = new TextBox();
            mTextBoxLayoutSettingsNames[oIndex].Location = new Point(112, 16);
            mTextBoxLayoutSettingsNames[oIndex].Size = new Size(528, 19);
            mTextBoxLayoutSettingsNames[oIndex].TextChanged += new EventHandler(TextBoxLayoutSettingsName_TextChanged);
            mSubPages[oIndex].Controls.Add(mTextBoxLayoutSettingsNames[oIndex]);

            mButtonOpens.Add(null);
            mButtonOpens[oIndex] = new Button();
            mButtonOpens[oIndex].BackgroundImage = NicoKaraMaker.Properties.Resources.ButtonOpenKaraokeFont;
            mButtonOpens[oIndex].BackgroundImageLayout = ImageLayout.Zoom;
            mButtonOpens[oIndex].Location = new Point(648, 12);
            mButtonOpens[oIndex].Size = new Size(32, 28);
            mButtonOpens[oIndex].UseVisualStyleBackColor = true;
            mButtonOpens[oIndex].Click += new EventHandler(ButtonOpen_Click);
            mSubPages[oIndex].Controls.Add(mButtonOpens[oIndex]);
            MainForm.ToolTipMain.SetToolTip(mButtonOpens[oIndex], "字幕位置設定を開く");

            mButtonSaves.Add(null);
            mButtonSaves[oIndex] = new Button();
            mButtonSaves[oIndex].BackgroundImage = NicoKaraMaker.Properties.Resources.ButtonSaveKaraokeFont;
            mButtonSaves[oIndex].BackgroundImageLayout = ImageLayout.Zoom;
            mButtonSaves[oIndex].Location = new Point(688, 12);
            mButtonSaves[oIndex].Size = new Size(32, 28);
            mButtonSaves[oIndex].UseVisualStyleBackColor = true;
            mButtonSaves[oIndex].Click += new EventHandler(ButtonSave_Click);
            mSubPages[oIndex].Controls.Add(mButtonSaves[oIndex]);
            MainForm.ToolTipMain.SetToolTip(mButtonSaves[oIndex], "字幕位置設定に名前を付けて保存");

            mButtonAddKaraokeLayouts.Add(null);
            mButtonAddKaraokeLayouts[oIndex] = new Button();
            mButtonAddKaraokeLayouts[oIndex].BackgroundImage = NicoKaraMaker.Properties.Resources.ButtonAddKaraokeFont;
            mButtonAddKaraokeLayouts[oIndex].BackgroundImageLayout = ImageLayout.Zoom;
            mButtonAddKaraokeLayouts[oIndex].Location = new Point(729, 13);
            mButtonAddKaraokeLayouts[oIndex].Size = new Size(32, 28);
            mButtonAddKaraokeLayouts[oIndex].UseVisualStyleBackColor = true;
            mButtonAddKaraokeLayouts[oIndex].Click += new EventHandler(ButtonAddKaraokeLayout_Click);
            mSubPages[oIndex].Controls.Add(mButtonAddKaraokeLayouts[oIndex]);
            MainForm.ToolTipMain.SetToolTip(mButtonAddKaraokeLayouts[oIndex], "字幕位置設定追加");

            mButtonRemoveKaraokeLayouts.Add(null);
            mButtonRemoveKaraokeLayouts[oIndex] = new Button();
            mButtonRemoveKaraokeLayouts[oIndex].BackgroundImage = NicoKaraMaker.Properties.Resources.ButtonRemoveKaraokeFont;
            mButtonRemoveKaraokeLayouts[oIndex].BackgroundImageLayout = ImageLayout.Zoom;
            mButtonRemoveKaraokeLayouts[oIndex].Location = new Point(769, 13);
            mButtonRemoveKaraokeLayouts[oIndex].Size = new Size(32, 28);
            mButtonRemoveKaraokeLayouts[oIndex].UseVisualStyleBackColor = true;
            mButtonRemoveKaraokeLayouts[oIndex].Click += new EventHandler(ButtonRemoveKaraokeLayout_Click);
            mSubPages[oIndex].Controls.Add(mButtonRemoveKaraokeLayouts[oIndex]);
            MainForm.ToolTipMain.SetToolTip(mButtonRemoveKaraokeLayouts[oIndex], "字幕位置設定削除");


            aLabel = new Label();
            aLabel.Location = new Point(32, 44);
            aLabel.Size = new Size(96, 20);
            aLabel.Text = "歌詞位置";
            aLabel.TextAlign = ContentAlignment.MiddleCenter;
            mSubPages[oIndex].Controls.Add(aLabel);

            var aPanel = new Panel();
            aPanel.BorderStyle = BorderStyle.FixedSingle;
            aPanel.Location = new Point(16, 52);
            aPanel.Size = new Size(784, 104);
            mSubPages[oIndex].Controls.Add(aPanel);

            aLabel = new Label();
            aLabel.Location = new Point(16, 16);
            aLabel.Size = new Size(96, 20);
            aLabel.Text = "歌詞位置：";
            aLabel.TextAlign = ContentAlignment.MiddleRight;
            aPanel.Controls.Add(aLabel);

            // All nine radio buttons go into the same panel. Windows Forms makes radio buttons in
            // one container mutually exclusive, so exactly one position can be checked per page.
            mRadioButtonLayouts.Add(null);
            mRadioButtonLayouts[oIndex] = new List<RadioButton>();
            TextBox aTextBox;
            // The outer loop i is the row, meaning the vertical position (top, middle, bottom).
            // The inner loop j is the column, meaning the horizontal position (left, centre,
            // right). Each button's list index is i * 3 + j.
            for (var i = 0; i < NUM_LAYOUT_OPTIONS_PER_ROW; i++) {
                for (var j = 0; j < NUM_LAYOUT_OPTIONS_PER_ROW; j++) {
                    mRadioButtonLayouts[oIndex].Add(null);
                    mRadioButtonLayouts[oIndex][i * NUM_LAYOUT_OPTIONS_PER_ROW + j] = new RadioButton();
                    // Columns are 64 px apart and rows 28 px apart. For example, index 5 has i = 1
                    // and j = 2, so it sits at (240, 44) and is labelled 右中.
                    mRadioButtonLayouts[oIndex][i * NUM_LAYOUT_OPTIONS_PER_ROW + j].Location = new Point(112 + j * 64, 16 + i * 28);
                    mRadioButtonLayouts[oIndex][i * NUM_LAYOUT_OPTIONS_PER_ROW + j].Size = new Size(64, 20);
                    mRadioButtonLayouts[oIndex][i * NUM_LAYOUT_OPTIONS_PER_ROW + j].TabStop = true;
                    // Labels are taken in the same row-major order as the buttons, so
                    // LAYOUT_OPTION_LABELS must list its nine entries in top, middle, bottom row
                    // order.
                    mRadioButtonLayouts[oIndex][i * NUM_LAYOUT_OPTIONS_PER_ROW + j].Text = LAYOUT_OPTION_LABELS[i * NUM_LAYOUT_OPTIONS_PER_ROW + j];
                    mRadioButtonLayouts[oIndex][i * NUM_LAYOUT_OPTIONS_PER_ROW + j].UseVisualStyleBackColor = true;
                    // All nine buttons share one handler. That handler works out the position from
                    // whichever button is checked, not from the sender.
                    mRadioButtonLayouts[oIndex][i * NUM_LAYOUT_OPTIONS_PER_ROW + j].CheckedChanged += new EventHandler(RadioButtonLayout_CheckedChanged);
                    aPanel.Controls.Add(mRadioButtonLayouts[oIndex][i * NUM_LAYOUT_OPTIONS_PER_ROW + j]);
                }
            }

            // CreateLabelTextComponents returns the new text box through aTextBox. It is appended
            // next, so its list index again equals oIndex.
            MainForm.CreateLabelTextComponents(
                HORIZONTAL_MARGIN_SPECIFIER,
                aPanel,
                352,
                16,
                96,
                "水平余白 [px]",
                out aLabel,
                out aTextBox);
            // The text box is appended directly instead of through Add(null) and then assignment.
            // This has the same effect, because oIndex equals the list's old Count.
            mTextBoxHorizontalMargins.Add(aTextBox);
            mTextBoxHorizontalMargins[oIndex].TextChanged += new EventHandler(TextBoxHorizontalMargin_TextChanged);

            aLabel = new Label();
            aLabel.Location = new Point(488, 16);
            aLabel.Size = new Size(104, 20);
            aLabel.Text = "スマート水平配置：";
            aLabel.TextAlign = ContentAlignment.MiddleRight;
            aPanel.Controls.Add(aLabel);

            mComboBoxSmartHorizons.Add(null);
            mComboBoxSmartHorizons[oIndex] = new ComboBox();
            mComboBoxSmartHorizons[oIndex].DropDownStyle = ComboBoxStyle.DropDownList;
            mComboBoxSmartHorizons[oIndex].FormattingEnabled = true;
            // The order of these items defines the SmartHorizon value each index stands for.
            // Reordering them without changing the enum would store the wrong value.
            mComboBoxSmartHorizons[oIndex].Items.AddRange(new object[] {
                "調整しない",
                "中心位置揃え",
                "左右余白揃え"});
            mComboBoxSmartHorizons[oIndex].Location = new Point(592, 16);
            mComboBoxSmartHorizons[oIndex].Size = new Size(176, 20);
            mComboBoxSmartHorizons[oIndex].SelectedIndexChanged += new EventHandler(ComboBoxSmartHorizon_SelectedIndexChanged);
            aPanel.Controls.Add(mComboBoxSmartHorizons[oIndex]);

            MainForm.CreateLabelTextComponents(
                VERTICAL_MARGIN_SPECIFIER,
                aPanel,
                352,
                44,
                96,
                "垂直余白 [px]",
                out aLabel,
                out aTextBox);
            mTextBoxVerticalMargins.Add(aTextBox);
            mTextBoxVerticalMargins[oIndex].TextChanged += new EventHandler(TextBoxVerticalMargin_TextChanged);

            // The Continuous check box sits in the position panel. When it is checked,
            // UpdatePositionComponentsEnabled disables the radio buttons and margin controls
            // beside it.
            mCheckBoxContinuouses.Add(null);
            mCheckBoxContinuouses[oIndex] = new CheckBox();
            mCheckBoxContinuouses[oIndex].Location = new Point(352, 72);
            mCheckBoxContinuouses[oIndex].Size = new Size(264, 20);
            mCheckBoxContinuouses[oIndex].Text = "直前行のすぐ右側に配置する（前行追随）";
            mCheckBoxContinuouses[oIndex].UseVisualStyleBackColor = true;
            mCheckBoxContinuouses[oIndex].CheckedChanged += new EventHandler(CheckBoxContinuous_CheckedChanged);
            aPanel.Controls.Add(mCheckBoxContinuouses[oIndex]);

            aLabel = new Label();
            aLabel.Location = new Point(32, 172);
            aLabel.Size = new Size(96, 20);
            aLabel.Text = "文字間隔";
            aLabel.TextAlign = ContentAlignment.MiddleCenter;
            mSubPages[oIndex].Controls.Add(aLabel);

            aPanel = new Panel();
            aPanel.BorderStyle = BorderStyle.FixedSingle;
            aPanel.Location = new Point(16, 180);
            aPanel.Size = new Size(784, 108);
            mSubPages[oIndex].Controls.Add(aPanel);

            MainForm.CreateLabelTextComponents(
                LYRICS_INTERVAL_SPECIFIER,
                aPanel,
                16,
                16,
                136,
                "歌詞間隔 [px]",
                out aLabel,
                out aTextBox);
            mTextBoxLyricsIntervals.Add(aTextBox);
            mTextBoxLyricsIntervals[oIndex].TextChanged += new EventHandler(TextBoxLyricsInterval_TextChanged);

            MainForm.CreateLabelTextComponents(
                RUBY_INTERVAL_SPECIFIER,
                aPanel,
                16,
                44,
                136,
                "ルビ間隔 [px]",
                out aLabel,
                out aTextBox);
            mTextBoxRubyIntervals.Add(aTextBox);
            mTextBoxRubyIntervals[oIndex].TextChanged += new EventHandler(TextBoxRubyInterval_TextChanged);

            aLabel = new Label();
            aLabel.Location = new Point(200, 44);
            aLabel.Size = new Size(72, 20);
            aLabel.Text = "ルビ配置：";
            aLabel.TextAlign = ContentAlignment.MiddleRight;
            aPanel.Controls.Add(aLabel);

            mComboBoxRubyAlignments.Add(null);
            mComboBoxRubyAlignments[oIndex] = new ComboBox();
            mComboBoxRubyAlignments[oIndex].DropDownStyle = ComboBoxStyle.DropDownList;
            mComboBoxRubyAlignments[oIndex].FormattingEnabled = true;
            // The order of these items must match the RubyAlignment enum values, because both
            // handler and refresh convert between SelectedIndex and the enum with a plain cast.
            mComboBoxRubyAlignments[oIndex].Items.AddRange(new object[] {
                "自動配置",
                "センタリング",
                "均等割り付け"});
            mComboBoxRubyAlignments[oIndex].Location = new Point(272, 44);
            mComboBoxRubyAlignments[oIndex].Size = new Size(152, 20);
            mComboBoxRubyAlignments[oIndex].SelectedIndexChanged += new EventHandler(ComboBoxRubyAlignment_SelectedIndexChanged);
            aPanel.Controls.Add(mComboBoxRubyAlignments[oIndex]);

            MainForm.CreateLabelTextComponents(
                RUBY_MARGIN_SPECIFIER,
                aPanel,
                16,
                72,
                136,
                "歌詞とルビの間隔 [px]",
                out aLabel,
                out aTextBox);
            mTextBoxRubyMargins.Add(aTextBox);
            mTextBoxRubyMargins[oIndex].TextChanged += new EventHandler(TextBoxRubyMargin_TextChanged);
        }

        /// <summary>
        /// サブページを削除して破棄します。
        /// </summary>
        private void DestroySubPageComponents() {
            // Only the last sub-page is ever removed. UpdateComponents later refreshes the
            // remaining pages from their shifted layouts, so removing from the end is enough even
            // when a middle entry was deleted.
            var aIndex = mSubPages.Count - 1;
            // Disposing the tab page also disposes the child controls placed on it in
            // CreateSubPageComponents. The list entries below point to those disposed controls and
            // are removed next.
            mSubPages[aIndex].Dispose();
            mSubPages.RemoveAt(aIndex);
            // The same index is removed from every one of the fifteen lists, so they all stay the
            // same length as mSubPages.
            mTextBoxLayoutSettingsNames.RemoveAt(aIndex);
            mButtonOpens.RemoveAt(aIndex);
            mButtonSaves.RemoveAt(aIndex);
            mButtonAddKaraokeLayouts.RemoveAt(aIndex);
            mButtonRemoveKaraokeLayouts.RemoveAt(aIndex);
            mRadioButtonLayouts.RemoveAt(aIndex);
            mTextBoxHorizontalMargins.RemoveAt(aIndex);
            mTextBoxVerticalMargins.RemoveAt(aIndex);
            mComboBoxSmartHorizons.RemoveAt(aIndex);
            mCheckBoxContinuouses.RemoveAt(aIndex);
            mTextBoxLyricsIntervals.RemoveAt(aIndex);
            mTextBoxRubyIntervals.RemoveAt(aIndex);
            mComboBoxRubyAlignments.RemoveAt(aIndex);
            mTextBoxRubyMargins.RemoveAt(aIndex);
        }

        /// <summary>
        /// コントロールが存在するページのインデックスを返します。
        /// </summary>
        /// <param name="oControl">含まれるかどうかを調べるコントロール。</param>
        /// <returns>コントロールが存在するページのインデックス。存在しない場合は -1。</returns>
        private int FindSubPage(Control oControl) {
            // This is a linear search over the pages in tab order, asking Common.ContainsControl
            // whether each page holds the control. The result is the tab position, and callers use
            // it as the layout index.
            for (var i = 0; i < MainForm.TabControlLayout.TabPages.Count; i++) {
                if (Common.ContainsControl(MainForm.TabControlLayout.TabPages[i], oControl)) {
                    return i;
                }
            }
            // -1 means the control was not found on any page of TabControlLayout.
            return -1;
        }

        /// <summary>
        /// サブページにある何らかのラジオ ボタンの CheckedChanged イベントを処理します。
        /// </summary>
        /// <param name="oSender">イベント送信元オブジェクト。</param>
        /// <param name="oEvent">イベント データ。</param>
        private void RadioButtonLayout_CheckedChanged(object oSender, EventArgs oEvent) {
            var aSrcRadioButton = (RadioButton)oSender;
            var aPageIndex = FindSubPage(aSrcRadioButton);

            HorizontalLayoutAlignment aHorizontalAlignment;
            VerticalLayoutAlignment aVerticalAlignment;
            // The position is worked out from whichever button is checked, not from the sender.
            // The button losing its check and the one gaining it therefore give the same result,
            // and the second call returns at the equality check.
            if (mRadioButtonLayouts[aPageIndex][0].Checked) {
                aHorizontalAlignment = HorizontalLayoutAlignment.Left; aVerticalAlignment = VerticalLayoutAlignment.Top;
            } else if (mRadioButtonLayouts[aPageIndex][1].Checked) {
                aHorizontalAlignment = HorizontalLayoutAlignment.Center; aVerticalAlignment = VerticalLayoutAlignment.Top;
            } else if (mRadioButtonLayouts[aPageIndex][2].Checked) {
                aHorizontalAlignment = HorizontalLayoutAlignment.Right; aVerticalAlignment = VerticalLayoutAlignment.Top;
            } else if (mRadioButtonLayouts[aPageIndex][3].Checked) {
                aHorizontalAlignment = HorizontalLayoutAlignment.Left; aVerticalAlignment = VerticalLayoutAlignment.Middle;
            } else if (mRadioButtonLayouts[aPageIndex][4].Checked) {
                aHorizontalAlignment = HorizontalLayoutAlignment.Center; aVerticalAlignment = VerticalLayoutAlignment.Middle;
            } else if (mRadioButtonLayouts[aPageIndex][5].Checked) {
                aHorizontalAlignment = HorizontalLayoutAlignment.Right; aVerticalAlignment = VerticalLayoutAlignment.Middle;
            } else if (mRadioButtonLayouts[aPageIndex][6].Checked) {
                aHorizontalAlignment = HorizontalLayoutAlignment.Left; aVerticalAlignment = VerticalLayoutAlignment.Bottom;
            } else if (mRadioButtonLayouts[aPageIndex][7].Checked) {
                aHorizontalAlignment = HorizontalLayoutAlignment.Center; aVerticalAlignment = VerticalLayoutAlignment.Bottom;
            } else {
                // This branch is taken when button 8 is checked, and also whenever none of buttons
                // 0 to 7 is checked.
                aHorizontalAlignment = HorizontalLayoutAlignment.Right; aVerticalAlignment = VerticalLayoutAlignment.Bottom;
            }

            // Both axes must match for the early return, so changing only one axis still counts as
            // a change.
            if (MainForm.mCurrentProjectSettings.KaraokeLayouts[aPageIndex].HorizontalAlignment == aHorizontalAlignment
                && MainForm.mCurrentProjectSettings.KaraokeLayouts[aPageIndex].VerticalAlignment == aVerticalAlignment) {
                return;
            }

            // Both alignments are written together, so one click on the grid always stores a
            // consistent vertical and horizontal pair.
            MainForm.mCurrentProjectSettings.KaraokeLayouts[aPageIndex].HorizontalAlignment = aHorizontalAlignment;
            MainForm.mCurrentProjectSettings.KaraokeLayouts[aPageIndex].VerticalAlignment = aVerticalAlignment;
            SetDirty(true);
        }

        /// <summary>
        /// 「水平余白」テキスト ボックスの TextChanged イベントを処理します。
        /// </summary>
        /// <param name="oSender">イベント送信元オブジェクト。</param>
        /// <param name="oEvent">イベント データ。</param>
        private void TextBoxHorizontalMargin_TextChanged(object oSender, EventArgs oEvent) {
            UpdateProjectSettingsFromTextBoxIfNeeded(HORIZONTAL_MARGIN_SPECIFIER, oSender);
        }

        /// <summary>
        /// 「字幕位置設定の名称」テキスト ボックスの TextChanged イベントを処理します。
        /// </summary>
        /// <param name="oSender">イベント送信元オブジェクト。</param>
        /// <param name="oEvent">イベント データ。</param>
        private void TextBoxLayoutSettingsName_TextChanged(object oSender, EventArgs oEvent) {
            // This handler also fires when UpdateSubPage writes the stored name into the box. The
            // equality check makes that a no-op.
            var aSrcTextBox = (TextBox)oSender;
            var aPageIndex = FindSubPage(aSrcTextBox);

            // The text is read from the list entry at the found index rather than from the sender.
            // These are the same control when the tab order matches the list order.
            if (MainForm.mCurrentProjectSettings.KaraokeLayouts[aPageIndex].Name == mTextBoxLayoutSettingsNames[aPageIndex].Text) {
                return;
            }

            MainForm.mCurrentProjectSettings.KaraokeLayouts[aPageIndex].Name = mTextBoxLayoutSettingsNames[aPageIndex].Text;
            SetDirty(true);
            // The tab caption is refreshed at once, so renaming a layout shows on its tab as the
            // user types.
            UpdateSubPageText(aPageIndex);
        }

        /// <summary>
        /// 「歌詞間隔」テキスト ボックスの TextChanged イベントを処理します。
        /// </summary>
        /// <param name="oSender">イベント送信元オブジェクト。</param>
        /// <param name="oEvent">イベント データ。</param>
        private void TextBoxLyricsInterval_TextChanged(object oSender, EventArgs oEvent) {
            UpdateProjectSettingsFromTextBoxIfNeeded(LYRICS_INTERVAL_SPECIFIER, oSender);
        }

        /// <summary>
        /// 「ルビ行間隔」テキスト ボックスの TextChanged イベントを処理します。
        /// </summary>
        /// <param name="oSender">イベント送信元オブジェクト。</param>
        /// <param name="oEvent">イベント データ。</param>
        private void TextBoxRubyInterval_TextChanged(object oSender, EventArgs oEvent) {
            UpdateProjectSettingsFromTextBoxIfNeeded(RUBY_INTERVAL_SPECIFIER, oSender);
        }

        /// <summary>
        /// 「歌詞とルビの間隔」テキスト ボックスの TextChanged イベントを処理します。
        /// </summary>
        /// <param name="oSender">イベント送信元オブジェクト。</param>
        /// <param name="oEvent">イベント データ。</param>
        private void TextBoxRubyMargin_TextChanged(object oSender, EventArgs oEvent) {
            UpdateProjectSettingsFromTextBoxIfNeeded(RUBY_MARGIN_SPECIFIER, oSender);
        }

        /// <summary>
        /// 「垂直余白」テキスト ボックスの TextChanged イベントを処理します。
        /// </summary>
        /// <param name="oSender">イベント送信元オブジェクト。</param>
        /// <param name="oEvent">イベント データ。</param>
        private void TextBoxVerticalMargin_TextChanged(object oSender, EventArgs oEvent) {
            UpdateProjectSettingsFromTextBoxIfNeeded(VERTICAL_MARGIN_SPECIFIER, oSender);
        }

        /// <summary>
        /// 指定したサブページの各コンポーネントの有効／無効を更新します。
        /// </summary>
        /// <param name="oKaraokeLayoutIndex">サブページのインデックス。</param>
        private void UpdatePositionComponentsEnabled(int oKaraokeLayoutIndex) {
            // Continuous turns the position controls off: when it is true, aEnabled is false.
            var aEnabled = !MainForm.mCurrentProjectSettings.KaraokeLayouts[oKaraokeLayoutIndex].Continuous;
            foreach (var aRadioButton in mRadioButtonLayouts[oKaraokeLayoutIndex]) {
                aRadioButton.Enabled = aEnabled;
            }
            // Only the position controls are switched. The lyrics interval, ruby interval, ruby
            // alignment and ruby margin controls stay enabled whatever Continuous is set to.
            mTextBoxHorizontalMargins[oKaraokeLayoutIndex].Enabled = aEnabled;
            mComboBoxSmartHorizons[oKaraokeLayoutIndex].Enabled = aEnabled;
            mTextBoxVerticalMargins[oKaraokeLayoutIndex].Enabled = aEnabled;
        }

        /// <summary>
        /// テキスト ボックスに入力した値が現在のプロジェクト設定と異なる場合、現在のプロジェクト設定を更新します。
        /// </summary>
        /// <param name="oPropertyName">プロパティ名。</param>
        /// <param name="oTextBox">数値が入力されているテキスト ボックス。</param>
        /// <returns>現在のプロジェクト設定を更新した場合は true。</returns>
        private bool UpdateProjectSettingsFromTextBoxIfNeeded(string oPropertyName, object oTextBox) {
            // Shared by the four numeric text boxes. oPropertyName names the KaraokeLayout
            // property to read and write, which keeps the per-box handlers to a single call.
            var aSrcTextBox = (TextBox)oTextBox;
            var aPageIndex = FindSubPage(aSrcTextBox);

            int aNewValue;
            // The TryParse result is ignored. A failed parse leaves aNewValue at 0, so empty or
            // non-numeric text such as "12a" is stored as 0, unless the property is already 0.
            int.TryParse(aSrcTextBox.Text, out aNewValue);

            // The property is looked up by name at run time. The *_SPECIFIER constants must
            // therefore match real property names; GetProperty returns null for an unknown name.
            var aPropertyInfo = MainForm.mCurrentProjectSettings.KaraokeLayouts[aPageIndex].GetType().GetProperty(oPropertyName);
            // The cast unboxes the value, so the named property must be of type int.
            if ((int)aPropertyInfo.GetValue(MainForm.mCurrentProjectSettings.KaraokeLayouts[aPageIndex]) == aNewValue) {
                return false;
            }

            // The value is written and the project marked dirty only when the number actually
            // changed. Editing "10" to "010", for example, changes nothing.
            aPropertyInfo.SetValue(MainForm.mCurrentProjectSettings.KaraokeLayouts[aPageIndex], aNewValue);
            SetDirty(true);
            return true;
        }

        /// <summary>
        /// 指定したサブページのコンポーネントの値をプロジェクト設定を元に更新します。
        /// </summary>
        /// <param name="oIndex">サブページ インデックス。</param>
        private void UpdateSubPage(int oIndex) {
            // The tab caption is set first. Writing the name box below then fires its handler,
            // which finds the name already equal and returns.
            UpdateSubPageText(oIndex);

            mTextBoxLayoutSettingsNames[oIndex].Text = MainForm.mCurrentProjectSettings.KaraokeLayouts[oIndex].Name;

            // 歌詞位置の水平垂直に応じてラジオ ボタンのチェックを更新します。
            var aVerticalAlignment = MainForm.mCurrentProjectSettings.KaraokeLayouts[oIndex].VerticalAlignment;
            // The vertical alignment picks the row and the horizontal alignment picks the column,
            // which gives the same index i * 3 + j used when the buttons were created.
            switch (aVerticalAlignment) {
                case VerticalLayoutAlignment.Top:
                    switch (MainForm.mCurrentProjectSettings.KaraokeLayouts[oIndex].HorizontalAlignment) {
                        case HorizontalLayoutAlignment.Left: mRadioButtonLayouts[oIndex][0].Checked = true; break;
                        case HorizontalLayoutAlignment.Center: mRadioButtonLayouts[oIndex][1].Checked = true; break;
                        // Any horizontal value other than Left or Center falls to the right
                        // column. Likewise, any vertical value other than Top or Middle falls to
                        // the bottom row.
                        default: mRadioButtonLayouts[oIndex][2].Checked = true; break;
                    }
                    break;
                case VerticalLayoutAlignment.Middle:
                    switch (MainForm.mCurrentProjectSettings.KaraokeLayouts[oIndex].HorizontalAlignment) {
                        case HorizontalLayoutAlignment.Left: mRadioButtonLayouts[oIndex][3].Checked = true; break;
                        case HorizontalLayoutAlignment.Center: mRadioButtonLayouts[oIndex][4].Checked = true; break;
                        default: mRadioButtonLayouts[oIndex][5].Checked = true; break;
                    }
                    break;
                default:
                    switch (MainForm.mCurrentProjectSettings.KaraokeLayouts[oIndex].HorizontalAlignment) {
                        case HorizontalLayoutAlignment.Left: mRadioButtonLayouts[oIndex][6].Checked = true; break;
                        case HorizontalLayoutAlignment.Center: mRadioButtonLayouts[oIndex][7].Checked = true; break;
                        default: mRadioButtonLayouts[oIndex][8].Checked = true; break;
                    }
                    break;
            }

            // Each control write below fires its handler. The stored value and the control now
            // match, so those handlers return without calling SetDirty.
            mTextBoxHorizontalMargins[oIndex].Text = MainForm.mCurrentProjectSettings.KaraokeLayouts[oIndex].HorizontalMargin.ToString();
            // The enum is cast straight to an index, so only values within the three items added
            // in CreateSubPageComponents can be shown.
            mComboBoxSmartHorizons[oIndex].SelectedIndex = (int)MainForm.mCurrentProjectSettings.KaraokeLayouts[oIndex].SmartHorizon;
            mTextBoxVerticalMargins[oIndex].Text = MainForm.mCurrentProjectSettings.KaraokeLayouts[oIndex].VerticalMargin.ToString();
            // The check box is set before UpdatePositionComponentsEnabled runs. That method reads
            // Continuous from the layout, which is the value just shown.
            mCheckBoxContinuouses[oIndex].Checked = MainForm.mCurrentProjectSettings.KaraokeLayouts[oIndex].Continuous;
            // Called here, and not only from the check box handler, so that a loaded or refreshed
            // layout gets the right enabled state even when the check box does not change.
            UpdatePositionComponentsEnabled(oIndex);
            mTextBoxLyricsIntervals[oIndex].Text = MainForm.mCurrentProjectSettings.KaraokeLayouts[oIndex].LyricsInterval.ToString();
            mTextBoxRubyIntervals[oIndex].Text = MainForm.mCurrentProjectSettings.KaraokeLayouts[oIndex].RubyInterval.ToString();
            // As with SmartHorizon, the RubyAlignment value is used directly as the combo index.
            mComboBoxRubyAlignments[oIndex].SelectedIndex = (int)MainForm.mCurrentProjectSettings.KaraokeLayouts[oIndex].RubyAlignment;
            mTextBoxRubyMargins[oIndex].Text = MainForm.mCurrentProjectSettings.KaraokeLayouts[oIndex].RubyMargin.ToString();
        }

        /// <summary>
        /// 指定したサブページのサブページ名を更新します。
        /// </summary>
        /// <param name="oIndex">サブページ インデックス。</param>
        private void UpdateSubPageText(int oIndex) {
            // The tab caption is the layout's name. An empty name leaves the tab with no caption.
            mSubPages[oIndex].Text = MainForm.mCurrentProjectSettings.KaraokeLayouts[oIndex].Name;
        }

        #region プライベート変数

        /// <summary>
        /// The labels run in row-major order: top row left to right, then middle, then bottom. This
        /// matches the i * 3 + j index used by the radio buttons, the handler and the refresh.
        /// </summary>
        private readonly string[] LAYOUT_OPTION_LABELS = new string[] {
            "左上",
            "中上",
            "右上",
            "左中",
            "中心",
            "右中",
            "左下",
            "中下",
            "右下"
        };                                                          // 字幕位置オプションのラベル名

        /// <summary>
        /// Equals NUM_LAYOUT_OPTIONS_PER_ROW squared and the length of LAYOUT_OPTION_LABELS, that
        /// is, three rows of three.
        /// </summary>
        private const int NUM_LAYOUT_OPTIONS = 9;
        private const int NUM_LAYOUT_OPTIONS_PER_ROW = 3;           // 歌詞位置 1 行あたりのオプション設定数

        /// <summary>
        /// The add handler checks for this suffix with IndexOf, so a name that already contains it
        /// anywhere is not given it again.
        /// </summary>
        private const String COPIED_KARAOKE_LAYOUT_SUFFIX = " コピー"; // 追加した字幕位置設定に付加するサフィックス

        /// <summary>
        /// Position in this list equals the tab's position in TabControlLayout and the index of its
        /// layout in KaraokeLayouts.
        /// </summary>
        private List<TabPage> mSubPages;                            // 作成されているサブページのリスト

        private List<TextBox> mTextBoxLayoutSettingsNames;           // 字幕位置設定の名称を格納するテキスト ボックス

        private List<Button> mButtonOpens;                          // 「開く」ボタン
        private List<Button> mButtonSaves;                          // 「保存」ボタン
        private List<Button> mButtonAddKaraokeLayouts;              // 「字幕位置追加」ボタン
        private List<Button> mButtonRemoveKaraokeLayouts;           // 「字幕位置削除」ボタン

        /// <summary>
        /// One inner list of nine radio buttons per sub-page, indexed row-major from top-left to
        /// bottom-right.
        /// </summary>
        private List<List<RadioButton>> mRadioButtonLayouts;        // 歌詞位置を選択するラジオ ボタン
        private List<TextBox> mTextBoxHorizontalMargins;            // 水平余白
        private List<TextBox> mTextBoxVerticalMargins;              // 垂直余白
        private List<ComboBox> mComboBoxSmartHorizons;              // スマート水平配置

        private List<CheckBox> mCheckBoxContinuouses;               // 歌詞の前行追随

        private List<TextBox> mTextBoxLyricsIntervals;              // 歌詞間隔を設定するテキスト ボックス
        private List<TextBox> mTextBoxRubyIntervals;                // ルビ間隔を設定するテキスト ボックス
        private List<ComboBox> mComboBoxRubyAlignments;             // ルビ配置を設定するコンボ ボックス
        private List<TextBox> mTextBoxRubyMargins;                  // 歌詞とルビの間隔を設定するテキスト ボックス

        #endregion  // プライベート変数

        #region 固定値

        /// <summary>
        /// These strings are passed to reflection as KaraokeLayout property names. Renaming one of
        /// those properties without updating the matching string breaks the lookup only at run
        /// time.
        /// </summary>
        private const String HORIZONTAL_MARGIN_SPECIFIER = "HorizontalMargin";  // 水平余白プロパティの識別子
        private const String LYRICS_INTERVAL_SPECIFIER = "LyricsInterval";      // 歌詞間隔プロパティの識別子
        private const String RUBY_INTERVAL_SPECIFIER = "RubyInterval";          // ルビ間隔プロパティの識別子
        private const String RUBY_MARGIN_SPECIFIER = "RubyMargin";              // 歌詞とルビの間隔プロパティの識別子
        private const String VERTICAL_MARGIN_SPECIFIER = "VerticalMargin";      // 垂直余白プロパティの識別子
        #endregion  // 固定値
    }

}   // namespace Elvelio.NkmShared

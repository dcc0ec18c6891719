/*
 * Builds the WinForms controls that edit the project's karaoke font settings and keeps them in
 * step with them, one sub page per entry in MainForm.mCurrentProjectSettings.KaraokeFonts.
 * CreateComponents only allocates empty control lists. UpdateComponents later grows or shrinks the
 * sub pages to match the settings count and copies each setting into its controls through
 * UpdateSubPage. Every control list is indexed by setting, and the nested lists also by color tab
 * or font face tab, so pages are appended in ascending order and only the last is removed. Event
 * handlers find the sender's setting by page lookup, write the edited value into the model, call
 * SetDirty and redraw the previews.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using NicoKaraMaker;
using NicoKaraMaker.Properties;

namespace Elvelio.NkmShared
{
    /// <summary>
    /// 「字幕」エリアの「フォント」タブで使用するコンポーネント類を管理します。
    /// </summary>
    public class TabPageFontManager : TabPageManager
    {
        /// <summary>
        /// 色のサンプル画像のマージン [px] を取得します。
        /// </summary>
        private const int COLOR_SAMPLE_MARGIN = 16;

        /// <summary>
        /// 歌詞用の文字色 (片仮名・ひらがな以外)、単一色で色を指定する場合：「MainCharAfterColor」
        /// ワイプ後を取得します。
        /// </summary>
        private const string COLOR_SPECIFIER_MAIN_CHAR_AFTER_COLOR = "MainCharAfterColor";

        /// <summary>
        /// 歌詞用の縁取り色、単一色で色を指定する場合：「MainEdgeAfterColor」
        /// ワイプ後を取得します。
        /// </summary>
        private const string COLOR_SPECIFIER_MAIN_EDGE_AFTER_COLOR = "MainEdgeAfterColor";

        /// <summary>
        /// 歌詞用の文字色 (片仮名・ひらがな以外)、単一色で色を指定する場合：「MainCharBeforeColor」
        /// ワイプ前を取得します。
        /// </summary>
        private const string COLOR_SPECIFIER_MAIN_CHAR_BEFORE_COLOR = "MainCharBeforeColor";

        /// <summary>
        /// 歌詞用の縁取り色、単一色で色を指定する場合：「MainEdgeBeforeColor」
        /// ワイプ前を取得します。
        /// </summary>
        private const string COLOR_SPECIFIER_MAIN_EDGE_BEFORE_COLOR = "MainEdgeBeforeColor";

        /// <summary>
        /// 字幕の影の文字色 (片仮名・ひらがな以外)、単一色で色を指定する場合：「ShadowCharAfterColor」
        /// ワイプ後を取得します。
        /// </summary>
        private const string COLOR_SPECIFIER_SHADOW_CHAR_AFTER_COLOR = "ShadowCharAfterColor";

        /// <summary>
        /// 字幕の影の文字色 (片仮名・ひらがな以外)、単一色で色を指定する場合：「ShadowCharBeforeColor」
        /// ワイプ前を取得します。
        /// </summary>
        private const string COLOR_SPECIFIER_SHADOW_CHAR_BEFORE_COLOR = "ShadowCharBeforeColor";
        
        /// <summary>
        /// コピーして追加した字幕フォント設定の名前に付ける文字列を取得します。
        /// </summary>
        private const string COPIED_KARAOKE_FONT_SUFFIX = " コピー";

        /// <summary>
        /// フォントのサイズ：「FontEdge」
        /// 縁の太さを取得します。
        /// </summary>
        private const string FONT_EDGE_SPECIFIER = "FontEdge";

        /// <summary>
        /// フォントのサイズ：「FontSize」
        /// 文字の大きさを取得します。
        /// </summary>
        private const string FONT_SIZE_SPECIFIER = "FontSize";

        /// <summary>
        /// グラデーション用の色の Blue：「GradColorB」
        /// </summary>
        private const string GRADIENT_B_SPECIFIER = "GradColorB";

        /// <summary>
        /// グラデーション用の色の Green：「GradColorG」
        /// </summary>
        private const string GRADIENT_G_SPECIFIER = "GradColorG";

        /// <summary>
        /// グラデーション用の色の Red：「GradColorR」
        /// </summary>
        private const string GRADIENT_R_SPECIFIER = "GradColorR";

        /// <summary>
        /// グラデーション用の位置：「GradColorPos」
        /// </summary>
        private const string GRADIENT_POS_SPECIFIER = "GradColorPos";

        /// <summary>
        /// グラデーション用の色の Web コード：「GradColorWeb」
        /// </summary>
        private const string GRADIENT_WEB_SPECIFIER = "GradColorWeb";

        /// <summary>
        /// フォントの影のシフト量：「ShadowSlide」
        /// </summary>
        private const string SHADOW_SLIDE_SPECIFIER = "ShadowSlide";

        /// <summary>
        /// 単一色の Blue：「UniColorB」
        /// </summary>
        private const string UNI_COLOR_B_SPECIFIER = "UniColorB";

        /// <summary>
        /// 単一色の Green：「UniColorG」
        /// </summary>
        private const string UNI_COLOR_G_SPECIFIER = "UniColorG";

        /// <summary>
        /// 単一色の Red：「UniColorR」
        /// </summary>
        private const string UNI_COLOR_R_SPECIFIER = "UniColorR";

        /// <summary>
        /// 単一色の Web コード：「UniColorWeb」
        /// </summary>
        private const string UNI_COLOR_WEB_SPECIFIER = "UniColorWeb";

        /// <summary>
        /// コンポーネント群を更新中かどうかを取得または設定します。
        /// true：更新中（テキストボックス等のイベントを無視する）、false：更新中ではない
        /// </summary>
        bool mAreComponentsUpdating;

        /// <summary>
        /// 色の名前を取得します。
        /// </summary>
        readonly string[] COLOR_TAB_CAPTIONS = new string[]
        {
            "ワイプ後／文字色",
            "縁取り色",
            "影色",
            "ワイプ前／文字色",
            "縁取り色",
            "影色",
        };

        /// <summary>
        /// 字体の名前を取得します。
        /// </summary>
        readonly string[] FONT_FACE_TAB_CAPTIONS = new string[]
        {
            "歌詞／漢字",
            "かな",
            "英数",
            "ルビ／漢字",
            "かな",
            "英数",
        };

        /// <summary>
        /// 主に字幕フォント設定のサブページのコンポーネントを格納するリストを取得します。
        /// </summary>
        List<TabPage> mSubPages;

        /// <summary>
        /// 名称を指定するテキストボックスを格納するリストを取得します。
        /// </summary>
        List<TextBox> mTextBoxFontSettingsNames;

        /// <summary>
        /// 「開く」ボタンを格納するリストを取得します。
        /// </summary>
        List<Button> mButtonOpens;

        /// <summary>
        /// 「保存」ボタンを格納するリストを取得します。
        /// </summary>
        List<Button> mButtonSaves;

        /// <summary>
        /// 「追加」ボタンを格納するリストを取得します。
        /// </summary>
        List<Button> mButtonAddKaraokeFonts;

        /// <summary>
        /// 「削除」ボタンを格納するリストを取得します。
        /// </summary>
        List<Button> mButtonRemoveKaraokeFonts;

        /// <summary>
        /// 色のサンプルを表示するパネルを格納するリストを取得します。
        /// </summary>
        List<Panel> mPanelColorSamples;

        /// <summary>
        /// 色のタブを格納するリストを取得します。
        /// </summary>
        List<TabControl> mTabControlColors;

        /// <summary>
        /// 色のページを格納するリストのリストを取得します。
        /// </summary>
        List<List<TabPage>> mColorPages;

        /// <summary>
        /// 単一色のラジオボタンを格納するリストのリストを取得します。
        /// </summary>
        List<List<RadioButton>> mRadioButtonUniColors;

        /// <summary>
        /// 単一色のサンプルを表示するパネルを格納するリストを取得します。
        /// </summary>
        List<List<Panel>> mPanelUniColorSamples;

        /// <summary>
        /// 単一色の red 成分のラベルを格納するリストのリストを取得します。
        /// </summary>
        List<List<Label>> mLabelUniColorRs;

        /// <summary>
        /// 単一色の green 成分のラベルを格納するリストのリストを取得します。
        /// </summary>
        List<List<Label>> mLabelUniColorGs;

        /// <summary>
        /// 単一色の blue 成分のラベルを格納するリストのリストを取得します。
        /// </summary>
        List<List<Label>> mLabelUniColorBs;

        /// <summary>
        /// 単一色の web コードのラベルを格納するリストのリストを取得します。
        /// </summary>
        List<List<Label>> mLabelUniColorWebs;

        /// <summary>
        /// 単一色の red 成分のテキストボックスを格納するリストのリストを取得します。
        /// </summary>
        List<List<TextBox>> mTextBoxUniColorRs;

        /// <summary>
        /// 単一色の green 成分のテキストボックスを格納するリストのリストを取得します。
        /// </summary>
        List<List<TextBox>> mTextBoxUniColorGs;

        /// <summary>
        /// 単一色の blue 成分のテキストボックスを格納するリストのリストを取得します。
        /// </summary>
        List<List<TextBox>> mTextBoxUniColorBs;

        /// <summary>
        /// 単一色の web コードのテキストボックスを格納するリストのリストを取得します。
        /// </summary>
        List<List<TextBox>> mTextBoxUniColorWebs;

        /// <summary>
        /// グラデーションのラジオボタンを格納するリストのリストを取得します。
        /// </summary>
        List<List<RadioButton>> mRadioButtonGradients;

        /// <summary>
        /// グラデーションのサンプルを表示するパネルを格納するリストのリストを取得します。
        /// </summary>
        List<List<Panel>> mPanelGradientSamples;

        /// <summary>
        /// グラデーションを編集するコンポーネントを格納するリストのリストを取得します。
        /// </summary>
        List<List<MultiMarker>> mMultiMarkerGradients;

        /// <summary>
        /// グラデーションの red 成分のラベルを格納するリストのリストを取得します。
        /// </summary>
        List<List<Label>> mLabelGradientRs;

        /// <summary>
        /// グラデーションの green 成分のラベルを格納するリストのリストを取得します。
        /// </summary>
        List<List<Label>> mLabelGradientGs;

        /// <summary>
        /// グラデーションの blue 成分のラベルを格納するリストのリストを取得します。
        /// </summary>
        List<List<Label>> mLabelGradientBs;

        /// <summary>
        /// グラデーションの web コードのラベルを格納するリストのリストを取得します。
        /// </summary>
        List<List<Label>> mLabelGradientWebs;

        /// <summary>
        /// グラデーションの red 成分のテキストボックスを格納するリストのリストを取得します。
        /// </summary>
        List<List<TextBox>> mTextBoxGradientRs;

        /// <summary>
        /// グラデーションの green 成分のテキストボックスを格納するリストのリストを取得します。
        /// </summary>
        List<List<TextBox>> mTextBoxGradientGs;

        /// <summary>
        /// グラデーションの blue 成分のテキストボックスを格納するリストのリストを取得します。
        /// </summary>
        List<List<TextBox>> mTextBoxGradientBs;

        /// <summary>
        /// グラデーションの web コードのテキストボックスを格納するリストのリストを取得します。
        /// </summary>
        List<List<TextBox>> mTextBoxGradientWebs;

        /// <summary>
        /// グラデーションの位置のテキストボックスを格納するリストのリストを取得します。
        /// </summary>
        List<List<TextBox>> mTextBoxGradientPoses;

        /// <summary>
        /// グラデーションの「＋」ボタンを格納するリストのリストを取得します。
        /// </summary>
        List<List<Button>> mButtonAddGradients;

        /// <summary>
        /// グラデーションの「－」ボタンを格納するリストのリストを取得します。
        /// </summary>
        List<List<Button>> mButtonRemoveGradients;

        /// <summary>
        /// ミルフィーユのラジオボタンを格納するリストのリストを取得します。
        /// </summary>
        List<List<RadioButton>> mRadioButtonTiles;

        /// <summary>
        /// フォントの各種情報のページを格納するリストを取得します。
        /// </summary>
        List<TabControl> mTabControlFontFaces;

        /// <summary>
        /// 各フォント設定のフォントの各種情報のページを格納するリストのリストを取得します。
        /// </summary>
        List<List<TabPage>> mFontFacePages;

        /// <summary>
        /// フォント名のコンボボックスを格納するリストのリストを取得します。
        /// </summary>
        List<List<ComboBox>> mComboBoxFonts;

        /// <summary>
        /// 太字のチェックボックスを格納するリストのリストを取得します。
        /// </summary>
        List<List<CheckBox>> mCheckBoxBolds;

        /// <summary>
        /// 文字の大きさのテキストボックスを格納するリストのリストを取得します。
        /// </summary>
        List<List<TextBox>> mTextBoxCharSizes;

        /// <summary>
        /// 縁の大きさのテキストボックスを格納するリストのリストを取得します。
        /// </summary>
        List<List<TextBox>> mTextBoxEdgeSizes;

        /// <summary>
        /// 影を付けるチェックボックスを格納するリストを取得します。
        /// </summary>
        List<CheckBox> mCheckBoxUseShadows;

        /// <summary>
        /// 影のシフト量 X のテキストボックスを格納するリストを取得します。
        /// </summary>
        List<TextBox> mTextBoxShadowSlideXs;

        /// <summary>
        /// 影のシフト量 Y のテキストボックスを格納するリストを取得します。
        /// </summary>
        List<TextBox> mTextBoxShadowSlideYs;

        /// <summary>
        /// 親となる設定画面を指定して、「字幕」エリアの「フォント」タブで使用するコンポーネント類を管理するオブジェクトを生成します。
        /// </summary>
        /// <param name="oMainForm">親となる設定画面</param>
        /// <param name="oTargetPageIndex">色やフォントに関わる TabPage のインデックス</param>
        public TabPageFontManager(FormNicoKaraMaker oMainForm, TabPageManagerIndex oTargetPageIndex) : base(oMainForm, oTargetPageIndex)
        {
            // 特に何も無し。
        }

        /// <summary>
        /// メインフォームと TabPage 類の紐付けを行います。
        /// </summary>
        public override void CreateComponents()
        {
            // Only the hint label and the empty lists are set up here. No sub page exists until
            // UpdateComponents finds more settings than pages, so every list starts with a count
            // of zero. CreateSubPageComponents relies on that starting count when it appends a
            // placeholder and then assigns it by index.
            this.MainForm.LabelFont.Text = string.Concat(
                ProjectSettings.NUM_DEFAULT_KARAOKE_FONTS.ToString(),
                " 個の設定を作成できますが、1 種類しかフォントを使わないのであれば、1 個だけ設定すれば事足ります。");
            // Each list below gets one entry per sub page, at the same index as the setting in
            // KaraokeFonts. The List<List<...>> fields hold an inner list per sub page whose
            // entries follow the color tabs or the font face tabs, so one control is reached as
            // list[settingIndex][tabIndex]. Any code that adds or removes pages has to touch every
            // one of these lists to keep them the same length.
            this.mSubPages = new List<TabPage>();
            this.mTextBoxFontSettingsNames = new List<TextBox>();
            this.mButtonOpens = new List<Button>();
            this.mButtonSaves = new List<Button>();
            this.mButtonAddKaraokeFonts = new List<Button>();
            this.mButtonRemoveKaraokeFonts = new List<Button>();
            this.mPanelColorSamples = new List<Panel>();
            this.mTabControlColors = new List<TabControl>();
            this.mColorPages = new List<List<TabPage>>();
            this.mRadioButtonUniColors = new List<List<RadioButton>>();
            this.mPanelUniColorSamples = new List<List<Panel>>();
            this.mLabelUniColorRs = new List<List<Label>>();
            this.mLabelUniColorGs = new List<List<Label>>();
            this.mLabelUniColorBs = new List<List<Label>>();
            this.mLabelUniColorWebs = new List<List<Label>>();
            this.mTextBoxUniColorRs = new List<List<TextBox>>();
            this.mTextBoxUniColorGs = new List<List<TextBox>>();
            this.mTextBoxUniColorBs = new List<List<TextBox>>();
            this.mTextBoxUniColorWebs = new List<List<TextBox>>();
            this.mRadioButtonGradients = new List<List<RadioButton>>();
            this.mPanelGradientSamples = new List<List<Panel>>();
            this.mMultiMarkerGradients = new List<List<MultiMarker>>();
            this.mLabelGradientRs = new List<List<Label>>();
            this.mLabelGradientGs = new List<List<Label>>();
            this.mLabelGradientBs = new List<List<Label>>();
            this.mLabelGradientWebs = new List<List<Label>>();
            this.mTextBoxGradientRs = new List<List<TextBox>>();
            this.mTextBoxGradientGs = new List<List<TextBox>>();
            this.mTextBoxGradientBs = new List<List<TextBox>>();
            this.mTextBoxGradientWebs = new List<List<TextBox>>();
            this.mTextBoxGradientPoses = new List<List<TextBox>>();
            this.mButtonAddGradients = new List<List<Button>>();
            this.mButtonRemoveGradients = new List<List<Button>>();
            this.mRadioButtonTiles = new List<List<RadioButton>>();
            this.mTabControlFontFaces = new List<TabControl>();
            this.mFontFacePages = new List<List<TabPage>>();
            this.mComboBoxFonts = new List<List<ComboBox>>();
            this.mCheckBoxBolds = new List<List<CheckBox>>();
            this.mTextBoxCharSizes = new List<List<TextBox>>();
            this.mTextBoxEdgeSizes = new List<List<TextBox>>();
            this.mCheckBoxUseShadows = new List<CheckBox>();
            this.mTextBoxShadowSlideXs = new List<TextBox>();
            this.mTextBoxShadowSlideYs = new List<TextBox>();
        }

        /// <summary>
        /// 色の指定方法に合わせて、各種コンポーネントの表示・非表示を設定します。
        /// </summary>
        /// <param name="oKaraokeFontIndex">字幕フォント設定のインデックス</param>
        public void SetColorComponentsVisibility(int oKaraokeFontIndex)
        {
            // Only visibility changes here. The R/G/B boxes and the hex box share one spot on each
            // color page: x 200, y 16 for the solid row and y 76 for the gradient row. With Rgb
            // the three boxes show, with WebCode the hex box shows, and with any other value both
            // sets are hidden.
            for (int i = 0; i < (int)ColorTabs.End; i++)
            {
                // CreateColorComponents must already have run for oKaraokeFontIndex, or the outer
                // index is out of range. UpdateComponents calls this for each new page right after
                // creating it. UpdateTextBoxColor reads the same ColorSpecifyType and fills only
                // the set made visible here.
                this.mLabelUniColorRs[oKaraokeFontIndex][i].Visible = this.MainForm.mNicoKaraMakerSettings.ColorSpecifyType == ColorSpecifyType.Rgb;
                this.mLabelUniColorGs[oKaraokeFontIndex][i].Visible = this.MainForm.mNicoKaraMakerSettings.ColorSpecifyType == ColorSpecifyType.Rgb;
                this.mLabelUniColorBs[oKaraokeFontIndex][i].Visible = this.MainForm.mNicoKaraMakerSettings.ColorSpecifyType == ColorSpecifyType.Rgb;
                this.mTextBoxUniColorRs[oKaraokeFontIndex][i].Visible = this.MainForm.mNicoKaraMakerSettings.ColorSpecifyType == ColorSpecifyType.Rgb;
                this.mTextBoxUniColorGs[oKaraokeFontIndex][i].Visible = this.MainForm.mNicoKaraMakerSettings.ColorSpecifyType == ColorSpecifyType.Rgb;
                this.mTextBoxUniColorBs[oKaraokeFontIndex][i].Visible = this.MainForm.mNicoKaraMakerSettings.ColorSpecifyType == ColorSpecifyType.Rgb;
                this.mLabelUniColorWebs[oKaraokeFontIndex][i].Visible = this.MainForm.mNicoKaraMakerSettings.ColorSpecifyType == ColorSpecifyType.WebCode;
                this.mTextBoxUniColorWebs[oKaraokeFontIndex][i].Visible = this.MainForm.mNicoKaraMakerSettings.ColorSpecifyType == ColorSpecifyType.WebCode;

                // The gradient row repeats the same switch for the labels and boxes that edit the
                // selected marker's color, so both rows on a page always show the same input
                // style.
                this.mLabelGradientRs[oKaraokeFontIndex][i].Visible = this.MainForm.mNicoKaraMakerSettings.ColorSpecifyType == ColorSpecifyType.Rgb;
                this.mLabelGradientGs[oKaraokeFontIndex][i].Visible = this.MainForm.mNicoKaraMakerSettings.ColorSpecifyType == ColorSpecifyType.Rgb;
                this.mLabelGradientBs[oKaraokeFontIndex][i].Visible = this.MainForm.mNicoKaraMakerSettings.ColorSpecifyType == ColorSpecifyType.Rgb;
                this.mTextBoxGradientRs[oKaraokeFontIndex][i].Visible = this.MainForm.mNicoKaraMakerSettings.ColorSpecifyType == ColorSpecifyType.Rgb;
                this.mTextBoxGradientGs[oKaraokeFontIndex][i].Visible = this.MainForm.mNicoKaraMakerSettings.ColorSpecifyType == ColorSpecifyType.Rgb;
                this.mTextBoxGradientBs[oKaraokeFontIndex][i].Visible = this.MainForm.mNicoKaraMakerSettings.ColorSpecifyType == ColorSpecifyType.Rgb;
                this.mLabelGradientWebs[oKaraokeFontIndex][i].Visible = this.MainForm.mNicoKaraMakerSettings.ColorSpecifyType == ColorSpecifyType.WebCode;
                this.mTextBoxGradientWebs[oKaraokeFontIndex][i].Visible = this.MainForm.mNicoKaraMakerSettings.ColorSpecifyType == ColorSpecifyType.WebCode;
            }
        }

        /// <summary>
        /// 「字幕」エリアの各種コンポーネントを現在の設定に基づいて更新します。
        /// </summary>
        protected override void UpdateComponents()
        {
            // Pages are only ever added or removed at the end of the lists. New pages are numbered
            // upward from the current page count, and removal drops the last page each time.
            // Example: with 2 pages and 4 settings, pages 2 and 3 are created; with 4 pages and 2
            // settings, DestroySubPageComponents runs twice.
            if (this.MainForm.mCurrentProjectSettings.KaraokeFonts.Count > this.mSubPages.Count)
            {
                // コンポーネントが足りないので、追加する。
                int tCurrentCount = this.mSubPages.Count;
                // All new pages are created before the visibility loop and the combo box loop run,
                // because both of those loops index lists that CreateSubPageComponents fills.
                for (int i = tCurrentCount; i < this.MainForm.mCurrentProjectSettings.KaraokeFonts.Count; i++)
                {
                    this.CreateSubPageComponents(i);
                }
                for (int i = tCurrentCount; i < this.MainForm.mCurrentProjectSettings.KaraokeFonts.Count; i++)
                {
                    // Visibility follows the application-wide ColorSpecifyType, so a new page
                    // matches the pages that already exist.
                    this.SetColorComponentsVisibility(i);
                }
                // The installed font list is read once and reused for every new combo box. Each
                // box gets a follow entry at index 0 and then the family names.
                // ComboBoxFont_SelectedIndexChanged stores index 0 as a null FontName, and
                // UpdateSubPage falls back to index 0 when it cannot find a stored name.
                using (InstalledFontCollection tInstalledFontCollection = new InstalledFontCollection())
                {
                    FontFamily[] tFontFamilies = tInstalledFontCollection.Families;
                    for (int i = tCurrentCount; i < this.MainForm.mCurrentProjectSettings.KaraokeFonts.Count; i++)
                    {
                        for (int j = 0; j < (int)FontFaceTabs.End; j++)
                        {
                            // The follow caption for face tab j comes from
                            // NkmCommon.FOLLOW_FONTS[j], which is indexed by the same face-tab
                            // counter used for the pages and captions.
                            this.mComboBoxFonts[i][j].Items.Add("（" + NkmCommon.FOLLOW_FONTS[j] + "に合わせる）");
                            foreach (FontFamily tFontFamily in tFontFamilies)
                            {
                                this.mComboBoxFonts[i][j].Items.Add(tFontFamily.Name);
                            }
                        }
                    }
                    // The families were only needed for their names, so each one is released after
                    // all new combo boxes are filled and before the collection itself is disposed
                    // by the using block.
                    foreach (FontFamily tFontFamily in tFontFamilies)
                    {
                        NkmCommon.DisposeResource(tFontFamily);
                    }
                }
            }
            else if (this.MainForm.mCurrentProjectSettings.KaraokeFonts.Count < this.mSubPages.Count)
            {
                // コンポーネントが多いので、減らす。
                while (this.MainForm.mCurrentProjectSettings.KaraokeFonts.Count < this.mSubPages.Count)
                {
                    // Each call removes the last page and its entries in every list, so the page
                    // count drops by one per pass until it equals the settings count.
                    this.DestroySubPageComponents();
                }
            }
            // Every setting, old and new, is copied into its page. Removing a middle setting
            // shifts the later settings onto pages that were built for others, so existing pages
            // need refreshing too. The combo boxes are already filled at this point, which the
            // FindStringExact lookup in UpdateSubPage needs.
            for (int i = 0; i < this.MainForm.mCurrentProjectSettings.KaraokeFonts.Count; i++)
            {
                // ページの内容をコンポーネントに反映する。
                this.UpdateSubPage(i);
            }
            // Clearing the flag records that the controls match the settings again. The add and
            // remove buttons call Invalidate after changing the settings count, and that leads to
            // the next rebuild.
            this.Invalidated = false;
        }

        /// <summary>
        /// <see cref="BrushInfo.GradientPositions"/> と <see cref="BrushInfo.GradientColors"/> の個数が違っているなら、色を足して個数を揃えます。
        /// </summary>
        /// <param name="oBrushInfo">色と位置を取得するブラシの情報</param>
        private void AddGradientColorIfNeeded(BrushInfo oBrushInfo)
        {
            // Only one color is added per call, so the two lists become even only when the
            // positions list is one entry longer. The color is appended rather than inserted, and
            // SortGradient later pairs colors with positions by index. Example: positions 0, 1,
            // 0.3 with colors A, B gives A, because 0.3 is below 0.5; sorting then yields 0, 0.3,
            // 1 with A, A, B.
            if (oBrushInfo.GradientColors.Count != oBrushInfo.GradientPositions.Count)
            {
                // 勾配用のマーカーのカラーコード数が、勾配用のマーカーの位置数と違っていたので、
                if (oBrushInfo.GradientPositions[oBrushInfo.GradientPositions.Count - 1] < 0.5f)
                {
                    // 現在最大の位置が 50 % 未満なら
                    oBrushInfo.GradientColors.Add(oBrushInfo.GradientColors[0]);
                }
                else
                {
                    // そうでなければ
                    oBrushInfo.GradientColors.Add(oBrushInfo.GradientColors[oBrushInfo.GradientColors.Count - 1]);
                }
            }
        }

        /// <summary>
        /// グラデーションの「＋」ボタンのクリックイベントの実装です。
        /// </summary>
        /// <param name="oSender">イベントの発生元のオブジェクト</param>
        /// <param name="oEvent">イベントのパラメーター</param>
        private void ButtonAddGradient_Click(object oSender, EventArgs oEvent)
        {
            // The sender is mapped back to its setting and color tab by searching the pages that
            // contain it. Both results are then used as indexes into the model and the control
            // lists, so the button must sit on one of this manager's color pages.
            Button sButton = (Button)oSender;
            int tIndex = this.FindSubPage(sButton);
            int tColorIndex = this.FindColorPage(sButton, tIndex);
            BrushInfo tBrushInfo = this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].BrushInfos[tColorIndex];
            // AdditionalPosition comes from the marker control. A negative value means no spot is
            // chosen for a new marker, and the method returns before the model is touched.
            float tPos = this.mMultiMarkerGradients[tIndex][tColorIndex].AdditionalPosition;
            if (tPos < 0)
            {
                // マーカーを追加できない位置であれば、
                return;
            }
            // Position and color are appended as a pair, so both lists stay the same length before
            // SortGradient matches them by index. The color comes from the R/G/B boxes only, and
            // TextBoxesToColor turns each unparsable box into 0.
            tBrushInfo.GradientPositions.Add(tPos);
            tBrushInfo.GradientColors.Add(this.TextBoxesToColor(
                this.mTextBoxGradientRs[tIndex][tColorIndex],
                this.mTextBoxGradientGs[tIndex][tColorIndex],
                this.mTextBoxGradientBs[tIndex][tColorIndex]));
            // Sorting can move the new marker, so it is selected again by looking up its position
            // value. Example: positions 0, 1 plus a new 0.4 become 0, 0.4, 1, and SelectedIndex
            // becomes 1.
            this.SortGradient(tBrushInfo);
            // SortGradient puts new lists into the BrushInfo, so the marker control is given the
            // current positions list again.
            this.mMultiMarkerGradients[tIndex][tColorIndex].Positions = tBrushInfo.GradientPositions;
            this.mMultiMarkerGradients[tIndex][tColorIndex].SelectedIndex = tBrushInfo.GradientPositions.IndexOf(tPos);
            // The marker list feeds both the gradient strip and the text sample, so both are
            // redrawn after the project is marked changed.
            this.SetDirty(true);
            this.UpdateGradientSample(tIndex, tColorIndex);
            this.UpdateColorSample(tIndex);
        }

        /// <summary>
        /// 「追加」ボタンのクリックイベントの実装です。
        /// </summary>
        /// <param name="oSender">イベントの発生元のオブジェクト</param>
        /// <param name="oEvent">イベントのパラメーター</param>
        private void ButtonAddKaraokeFont_Click(object oSender, EventArgs oEvent)
        {
            Button sButton = (Button)oSender;
            // The source is the setting whose sub page holds the clicked button. The copy is
            // always appended at the end of KaraokeFonts, whichever page the button was on.
            int tIndex = this.FindSubPage(sButton);
            if (MessageBox.Show(
                    "「" + this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].Name + "」をコピーして字幕フォント設定を追加します。\nよろしいですか？",
                    "確認",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Exclamation) != DialogResult.Yes)
            {
                // 「はい」ボタンが押されなかったなら、
                return;
            }
            KaraokeFont tFontSettingCopy = Common.DeepClone(this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex]);
            // The suffix is added only when the name does not already contain it anywhere. Copying
            // a name that already has the suffix keeps the name as it is rather than doubling the
            // suffix.
            if (tFontSettingCopy.Name.IndexOf(TabPageFontManager.COPIED_KARAOKE_FONT_SUFFIX) < 0)
            {
                tFontSettingCopy.Name = tFontSettingCopy.Name + TabPageFontManager.COPIED_KARAOKE_FONT_SUFFIX;
            }
            // Only the settings list changes here. The new sub page appears when UpdateComponents
            // next runs and finds one more setting than there are pages.
            this.MainForm.mCurrentProjectSettings.KaraokeFonts.Add(tFontSettingCopy);
            this.Invalidate();
            this.SetDirty(true);
        }

        /// <summary>
        /// 「開く」ボタンのクリックイベントの実装です。
        /// </summary>
        /// <param name="oSender">イベントの発生元のオブジェクト</param>
        /// <param name="oEvent">イベントのパラメーター</param>
        private void ButtonOpen_Click(object oSender, EventArgs oEvent)
        {
            // A failure in the dialog or while reading the file is logged as an error, with the
            // stack trace at verbose level. The current setting is left alone in that case,
            // because the read comes before the assignment.
            try
            {
                // Clearing FileName stops the dialog from offering the previously chosen path
                // again.
                this.MainForm.OpenKaraokeFontDialog.FileName = null;
                if (this.MainForm.OpenKaraokeFontDialog.ShowDialog() != DialogResult.OK)
                {
                    // 開く操作を取消されたなら、
                    return;
                }
                Button sButton = (Button)oSender;
                int tIndex = this.FindSubPage(sButton);
                KaraokeFont tFont = NkmCommon.Deserialize<KaraokeFont>(this.MainForm.OpenKaraokeFontDialog.FileName);
                // The loaded setting replaces the whole entry at this index. UpdateSubPage then
                // pushes each of its fields into this page's controls, and the change handlers see
                // matching values and return without writing back.
                this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex] = tFont;
                this.SetDirty(true);
                this.UpdateSubPage(tIndex);
            }
            catch (Exception tException)
            {
                this.MainForm.mLogWriter.ShowLogMessage(
                    TraceEventType.Error,
                    "字幕フォント設定を開く時エラー：\n" + tException.Message);
                this.MainForm.mLogWriter.ShowLogMessage(TraceEventType.Verbose, "\u3000スタックトレース：\n" + tException.StackTrace);
            }
        }

        /// <summary>
        /// グラデーションの「－」ボタンのクリックイベントの実装です。
        /// </summary>
        /// <param name="oSender">イベントの発生元のオブジェクト</param>
        /// <param name="oEvent">イベントのパラメーター</param>
        private void ButtonRemoveGradient_Click(object oSender, EventArgs oEvent)
        {
            Button sButton = (Button)oSender;
            int tIndex = this.FindSubPage(sButton);
            int tColorIndex = this.FindColorPage(sButton, tIndex);
            BrushInfo tBrushInfo = this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].BrushInfos[tColorIndex];
            // Removal needs a selected inner marker. An index of -1 (no selection) or 0 fails the
            // first test, and the last index fails the second, so this handler never removes
            // either end marker. Example: with 4 markers, only indexes 1 and 2 can be removed.
            int tSelectedIndex = this.mMultiMarkerGradients[tIndex][tColorIndex].SelectedIndex;
            if ((tSelectedIndex <= 0) || (tSelectedIndex == (tBrushInfo.GradientPositions.Count - 1)))
            {
                // 先頭か末尾のマーカーが選択されて居たら、
                return;
            }
            // The same index is removed from both lists, so positions and colors stay paired.
            tBrushInfo.GradientPositions.RemoveAt(tSelectedIndex);
            tBrushInfo.GradientColors.RemoveAt(tSelectedIndex);
            this.mMultiMarkerGradients[tIndex][tColorIndex].Positions = tBrushInfo.GradientPositions;
            // The selection is cleared because the removed index no longer names the same marker;
            // the list is handed back to the control first so the control and model agree.
            this.mMultiMarkerGradients[tIndex][tColorIndex].SelectedIndex = -1;
            this.SetDirty(true);
            this.UpdateGradientSample(tIndex, tColorIndex);
            this.UpdateColorSample(tIndex);
        }

        /// <summary>
        /// 「削除」ボタンのクリックイベントの実装です。
        /// </summary>
        /// <param name="oSender">イベントの発生元のオブジェクト</param>
        /// <param name="oEvent">イベントのパラメーター</param>
        private void ButtonRemoveKaraokeFont_Click(object oSender, EventArgs oEvent)
        {
            // Removal is refused while there are NUM_DEFAULT_KARAOKE_FONTS or fewer settings, so
            // the count never falls below that this way.
            if (this.MainForm.mCurrentProjectSettings.KaraokeFonts.Count <= ProjectSettings.NUM_DEFAULT_KARAOKE_FONTS)
            {
                // The refusal is reported through the log writer rather than a message box, and it
                // happens before any confirmation is shown.
                this.MainForm.mLogWriter.ShowLogMessage(
                    TraceEventType.Error,
                    "字幕フォント設定を " + ProjectSettings.NUM_DEFAULT_KARAOKE_FONTS.ToString() + " 個以下に減らすことはできません。");
                return;
            }
            Button sButton = (Button)oSender;
            // The confirmation names the setting whose page holds the clicked button. The same
            // index is used for the removal.
            int tIndex = this.FindSubPage(sButton);
            if (MessageBox.Show(
                    "「" + this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].Name + "」を削除します。\nよろしいですか？",
                    "確認",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Exclamation) != DialogResult.Yes)
            {
                // 「はい」ボタンが押されなかったなら、
                return;
            }
            // After RemoveAt, every later setting moves down one place. That is why each style's
            // stored setting index is adjusted next.
            this.MainForm.mCurrentProjectSettings.KaraokeFonts.RemoveAt(tIndex);
            // Styles at index 0 are never changed. Other styles at or above the removed index drop
            // by one. Example: removing index 2 turns 3 into 2 and 2 into 1, while 0 and 1 stay as
            // they are.
            foreach (KaraokeStyle tKaraokeStyle in this.MainForm.mCurrentProjectSettings.KaraokeStyles)
            {
                // 全ての配色指定について、
                if ((tKaraokeStyle.KaraokeFontIndex > 0) && (tKaraokeStyle.KaraokeFontIndex >= tIndex))
                {
                    // 字幕フォント設定の削除に伴ってインデックスを繰り上げる
                    tKaraokeStyle.KaraokeFontIndex--;
                }
            }
            // No page is removed here. UpdateComponents later drops the last page and refills each
            // remaining page from the shifted list.
            this.Invalidate();
            this.SetDirty(true);
        }

        /// <summary>
        /// 「保存」ボタンのクリックイベントの実装です。
        /// </summary>
        /// <param name="oSender">イベントの発生元のオブジェクト</param>
        /// <param name="oEvent">イベントのパラメーター</param>
        private void ButtonSave_Click(object oSender, EventArgs oEvent)
        {
            try
            {
                // FileName is cleared so the dialog does not start from the last path used.
                this.MainForm.SaveKaraokeFontDialog.FileName = null;
                if (this.MainForm.SaveKaraokeFontDialog.ShowDialog() != DialogResult.OK)
                {
                    // 保存操作が取消されたなら、
                    return;
                }
                Button sButton = (Button)oSender;
                int tIndex = this.FindSubPage(sButton);
                // The current application version is written into the setting itself before it is
                // serialized, so the in-memory setting keeps that stamp after saving. This
                // assignment does not mark the project changed.
                this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].AppVer = NkmCommon.APP_VER;
                NkmCommon.Serialize(
                    this.MainForm.SaveKaraokeFontDialog.FileName,
                    this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex]);
            }
            catch (Exception tException)
            {
                // Save errors are logged with the message only. The open handler also logs the
                // stack trace.
                this.MainForm.mLogWriter.ShowLogMessage(
                    TraceEventType.Error,
                    "字幕フォント設定を保存時エラー：\n" + tException.Message);
            }
        }

        /// <summary>
        /// 複数個の字幕フォント設定の「太字」チェックボックスのチェック状態変更イベントの実装です。
        /// </summary>
        /// <param name="oSender">イベントの発生元のオブジェクト</param>
        /// <param name="oEvent">イベントのパラメーター</param>
        private void CheckBoxBold_CheckedChanged(object oSender, EventArgs oEvent)
        {
            CheckBox sCheckBox = (CheckBox)oSender;
            int tIndex = this.FindSubPage(sCheckBox);
            int tFontIndex = this.FindFontFacePage(sCheckBox, tIndex);
            // Only Bold or Regular is produced. The first time this box changes, any other style
            // stored in FontInfos is replaced by one of these two.
            FontStyle tStyle = sCheckBox.Checked ? FontStyle.Bold : FontStyle.Regular;
            // The early return skips SetDirty when the box only shows the stored value, as when
            // UpdateSubPage sets Checked from the model.
            if (this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].FontInfos[tFontIndex].FontStyle == tStyle)
            {
                return;
            }
            this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].FontInfos[tFontIndex].FontStyle = tStyle;
            this.SetDirty(true);
            this.UpdateColorSample(tIndex);
        }

        /// <summary>
        /// 複数個の字幕フォント設定の「影を付ける」チェックボックスのチェック状態変更イベントの実装です。
        /// </summary>
        /// <param name="oSender">イベントの発生元のオブジェクト</param>
        /// <param name="oEvent">イベントのパラメーター</param>
        private void CheckBoxUseShadows_CheckedChanged(object oSender, EventArgs oEvent)
        {
            CheckBox sCheckBox = (CheckBox)oSender;
            int tIndex = this.FindSubPage(sCheckBox);
            // Same equality guard as the bold box: a Checked value written by UpdateSubPage
            // matches the model, so nothing is marked changed.
            if (this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].UseShadow == sCheckBox.Checked)
            {
                return;
            }
            this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].UseShadow = sCheckBox.Checked;
            this.SetDirty(true);
            this.UpdateColorSample(tIndex);
        }

        /// <summary>
        /// 複数個の字幕フォント設定の「フォント」コンボボックスのインデックス変更イベントの実装です。
        /// </summary>
        /// <param name="oSender">イベントの発生元のオブジェクト</param>
        /// <param name="oEvent">イベントのパラメーター</param>
        private void ComboBoxFont_SelectedIndexChanged(object oSender, EventArgs oEvent)
        {
            ComboBox sComboBox = (ComboBox)oSender;
            int tIndex = this.FindSubPage(sComboBox);
            int tFontIndex = this.FindFontFacePage(sComboBox, tIndex);
            // Index 0 is the follow entry added in UpdateComponents and is stored as a null name.
            // Any other index stores the displayed family name. DropDownList style limits Text to
            // listed entries.
            string tFontName = sComboBox.SelectedIndex == 0 ? null : sComboBox.Text;
            if (this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].FontInfos[tFontIndex].FontName == tFontName)
            {
                return;
            }
            this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].FontInfos[tFontIndex].FontName = tFontName;
            this.SetDirty(true);
            // The bold box is enabled only when a concrete font name is set, so it is refreshed
            // before the sample is redrawn with the new face.
            this.UpdateCheckBoxBoldEnabled(tIndex, tFontIndex);
            this.UpdateColorSample(tIndex);
        }

        /// <summary>
        /// フォントの色のタブを作成します。
        /// </summary>
        /// <param name="oKaraokeFontIndex">字幕フォント設定のインデックス</param>
        private void CreateColorComponents(int oKaraokeFontIndex)
        {
            // Each per-setting list gets a null placeholder and then a new inner list at
            // oKaraokeFontIndex. This works only when that index equals the list's count before
            // the call. CreateSubPageComponents calls this with indexes rising from the current
            // count.
            this.mColorPages.Add(null);
            this.mColorPages[oKaraokeFontIndex] = new List<TabPage>();
            this.mRadioButtonUniColors.Add(null);
            this.mRadioButtonUniColors[oKaraokeFontIndex] = new List<RadioButton>();
            this.mPanelUniColorSamples.Add(null);
            this.mPanelUniColorSamples[oKaraokeFontIndex] = new List<Panel>();
            this.mLabelUniColorRs.Add(null);
            this.mLabelUniColorRs[oKaraokeFontIndex] = new List<Label>();
            this.mTextBoxUniColorRs.Add(null);
            this.mTextBoxUniColorRs[oKaraokeFontIndex] = new List<TextBox>();
            this.mLabelUniColorGs.Add(null);
            this.mLabelUniColorGs[oKaraokeFontIndex] = new List<Label>();
            this.mTextBoxUniColorGs.Add(null);
            this.mTextBoxUniColorGs[oKaraokeFontIndex] = new List<TextBox>();
            this.mLabelUniColorBs.Add(null);
            this.mLabelUniColorBs[oKaraokeFontIndex] = new List<Label>();
            this.mTextBoxUniColorBs.Add(null);
            this.mTextBoxUniColorBs[oKaraokeFontIndex] = new List<TextBox>();
            this.mLabelUniColorWebs.Add(null);
            this.mLabelUniColorWebs[oKaraokeFontIndex] = new List<Label>();
            this.mTextBoxUniColorWebs.Add(null);
            this.mTextBoxUniColorWebs[oKaraokeFontIndex] = new List<TextBox>();
            this.mRadioButtonGradients.Add(null);
            this.mRadioButtonGradients[oKaraokeFontIndex] = new List<RadioButton>();
            this.mPanelGradientSamples.Add(null);
            this.mPanelGradientSamples[oKaraokeFontIndex] = new List<Panel>();
            this.mMultiMarkerGradients.Add(null);
            this.mMultiMarkerGradients[oKaraokeFontIndex] = new List<MultiMarker>();
            this.mLabelGradientRs.Add(null);
            this.mLabelGradientRs[oKaraokeFontIndex] = new List<Label>();
            this.mTextBoxGradientRs.Add(null);
            this.mTextBoxGradientRs[oKaraokeFontIndex] = new List<TextBox>();
            this.mLabelGradientGs.Add(null);
            this.mLabelGradientGs[oKaraokeFontIndex] = new List<Label>();
            this.mTextBoxGradientGs.Add(null);
            this.mTextBoxGradientGs[oKaraokeFontIndex] = new List<TextBox>();
            this.mLabelGradientBs.Add(null);
            this.mLabelGradientBs[oKaraokeFontIndex] = new List<Label>();
            this.mTextBoxGradientBs.Add(null);
            this.mTextBoxGradientBs[oKaraokeFontIndex] = new List<TextBox>();
            this.mLabelGradientWebs.Add(null);
            this.mLabelGradientWebs[oKaraokeFontIndex] = new List<Label>();
            this.mTextBoxGradientWebs.Add(null);
            this.mTextBoxGradientWebs[oKaraokeFontIndex] = new List<TextBox>();
            this.mTextBoxGradientPoses.Add(null);
            this.mTextBoxGradientPoses[oKaraokeFontIndex] = new List<TextBox>();
            this.mButtonAddGradients.Add(null);
            this.mButtonAddGradients[oKaraokeFontIndex] = new List<Button>();
            this.mButtonRemoveGradients.Add(null);
            this.mButtonRemoveGradients[oKaraokeFontIndex] = new List<Button>();
            this.mRadioButtonTiles.Add(null);
            this.mRadioButtonTiles[oKaraokeFontIndex] = new List<RadioButton>();
            // One color page is built per ColorTabs value, in three rows: solid color at y 16,
            // gradient at y 48 with the strip, marker control and boxes to its right, and the tile
            // option at y 80. All three radio buttons share one parent page, so WinForms groups
            // them and checking one unchecks the others.
            for (int i = 0; i < (int)ColorTabs.End; i++)
            {
                this.mColorPages[oKaraokeFontIndex].Add(null);
                this.mColorPages[oKaraokeFontIndex][i] = new TabPage();
                this.mColorPages[oKaraokeFontIndex][i].BackColor = SystemColors.Control;
                // COLOR_TAB_CAPTIONS is indexed by the same counter that runs up to ColorTabs.End,
                // so the caption array needs at least that many entries.
                this.mColorPages[oKaraokeFontIndex][i].Text = this.COLOR_TAB_CAPTIONS[i];
                // mTabControlColors must already hold a tab control at this index.
                // CreateSubPageComponents adds it just before calling here.
                this.mTabControlColors[oKaraokeFontIndex].TabPages.Add(this.mColorPages[oKaraokeFontIndex][i]);

                this.mRadioButtonUniColors[oKaraokeFontIndex].Add(null);
                this.mRadioButtonUniColors[oKaraokeFontIndex][i] = new RadioButton();
                this.mRadioButtonUniColors[oKaraokeFontIndex][i].Location = new Point(
                    TabPageFontManager.COLOR_SAMPLE_MARGIN,
                    TabPageFontManager.COLOR_SAMPLE_MARGIN);
                this.mRadioButtonUniColors[oKaraokeFontIndex][i].Size = new Size(88, 20);
                this.mRadioButtonUniColors[oKaraokeFontIndex][i].TabStop = true;
                this.mRadioButtonUniColors[oKaraokeFontIndex][i].Text = "単色";
                this.mRadioButtonUniColors[oKaraokeFontIndex][i].UseVisualStyleBackColor = true;
                // All three brush-type buttons share one handler. That handler reads all three
                // buttons on the page to work out the type, not just the sender.
                this.mRadioButtonUniColors[oKaraokeFontIndex][i].CheckedChanged += this.RadioButtonBrushType_CheckedChanged;
                this.mColorPages[oKaraokeFontIndex][i].Controls.Add(this.mRadioButtonUniColors[oKaraokeFontIndex][i]);

                this.mPanelUniColorSamples[oKaraokeFontIndex].Add(null);
                this.mPanelUniColorSamples[oKaraokeFontIndex][i] = new Panel();
                this.mPanelUniColorSamples[oKaraokeFontIndex][i].Location = new Point(120, TabPageFontManager.COLOR_SAMPLE_MARGIN);
                this.mPanelUniColorSamples[oKaraokeFontIndex][i].Size = new Size(72, 20);
                this.mColorPages[oKaraokeFontIndex][i].Controls.Add(this.mPanelUniColorSamples[oKaraokeFontIndex][i]);

                Label tLabel;
                TextBox tTextBox;

                // CreateLabelTextComponents hands back the new label and box through out
                // parameters. They are appended at once, so inner index i keeps matching color
                // page i.
                MainForm.CreateLabelTextComponents(
                    TabPageFontManager.UNI_COLOR_R_SPECIFIER,
                    this.mColorPages[oKaraokeFontIndex][i],
                    200,
                    TabPageFontManager.COLOR_SAMPLE_MARGIN,
                    24,
                    "R",
                    out tLabel,
                    out tTextBox);
                this.mLabelUniColorRs[oKaraokeFontIndex].Add(tLabel);
                this.mTextBoxUniColorRs[oKaraokeFontIndex].Add(tTextBox);
                // The R, G and B boxes share TextBoxUniColor_TextChanged, which rebuilds the color
                // from all three boxes whichever one changed.
                this.mTextBoxUniColorRs[oKaraokeFontIndex][i].TextChanged += this.TextBoxUniColor_TextChanged;

                MainForm.CreateLabelTextComponents(
                    TabPageFontManager.UNI_COLOR_G_SPECIFIER,
                    this.mColorPages[oKaraokeFontIndex][i],
                    264,
                    TabPageFontManager.COLOR_SAMPLE_MARGIN,
                    24,
                    "G",
                    out tLabel,
                    out tTextBox);
                this.mLabelUniColorGs[oKaraokeFontIndex].Add(tLabel);
                this.mTextBoxUniColorGs[oKaraokeFontIndex].Add(tTextBox);
                this.mTextBoxUniColorGs[oKaraokeFontIndex][i].TextChanged += this.TextBoxUniColor_TextChanged;

                MainForm.CreateLabelTextComponents(
                    TabPageFontManager.UNI_COLOR_B_SPECIFIER,
                    this.mColorPages[oKaraokeFontIndex][i],
                    328,
                    TabPageFontManager.COLOR_SAMPLE_MARGIN,
                    24,
                    "B",
                    out tLabel,
                    out tTextBox);
                this.mLabelUniColorBs[oKaraokeFontIndex].Add(tLabel);
                this.mTextBoxUniColorBs[oKaraokeFontIndex].Add(tTextBox);
                this.mTextBoxUniColorBs[oKaraokeFontIndex][i].TextChanged += this.TextBoxUniColor_TextChanged;

                // The hex box is placed at the same x and y as the R box.
                // SetColorComponentsVisibility decides which of the two sets is shown.
                this.CreateWebCodeComponents(
                    TabPageFontManager.UNI_COLOR_WEB_SPECIFIER,
                    this.mColorPages[oKaraokeFontIndex][i],
                    200,
                    TabPageFontManager.COLOR_SAMPLE_MARGIN,
                    out tLabel,
                    out tTextBox);
                this.mLabelUniColorWebs[oKaraokeFontIndex].Add(tLabel);
                this.mTextBoxUniColorWebs[oKaraokeFontIndex].Add(tTextBox);
                this.mTextBoxUniColorWebs[oKaraokeFontIndex][i].TextChanged += this.TextBoxUniColorWeb_TextChanged;

                this.mRadioButtonGradients[oKaraokeFontIndex].Add(null);
                this.mRadioButtonGradients[oKaraokeFontIndex][i] = new RadioButton();
                this.mRadioButtonGradients[oKaraokeFontIndex][i].Location = new Point(TabPageFontManager.COLOR_SAMPLE_MARGIN, 48);
                this.mRadioButtonGradients[oKaraokeFontIndex][i].Size = new Size(88, 20);
                this.mRadioButtonGradients[oKaraokeFontIndex][i].TabStop = true;
                this.mRadioButtonGradients[oKaraokeFontIndex][i].Text = "グラデーション";
                this.mRadioButtonGradients[oKaraokeFontIndex][i].UseVisualStyleBackColor = true;
                this.mRadioButtonGradients[oKaraokeFontIndex][i].CheckedChanged += this.RadioButtonBrushType_CheckedChanged;
                this.mColorPages[oKaraokeFontIndex][i].Controls.Add(this.mRadioButtonGradients[oKaraokeFontIndex][i]);

                this.mPanelGradientSamples[oKaraokeFontIndex].Add(null);
                this.mPanelGradientSamples[oKaraokeFontIndex][i] = new Panel();
                this.mPanelGradientSamples[oKaraokeFontIndex][i].Location = new Point(120, 48);
                // The gradient sample is a tall strip of 56 by 172. UpdateGradientSample replaces
                // its background with a bitmap of that size, and the marker control sits beside it
                // at x 176 with the same height.
                this.mPanelGradientSamples[oKaraokeFontIndex][i].Size = new Size(56, 172);
                this.mColorPages[oKaraokeFontIndex][i].Controls.Add(this.mPanelGradientSamples[oKaraokeFontIndex][i]);

                this.mMultiMarkerGradients[oKaraokeFontIndex].Add(null);
                this.mMultiMarkerGradients[oKaraokeFontIndex][i] = new MultiMarker();
                this.mMultiMarkerGradients[oKaraokeFontIndex][i].Location = new Point(176, 48);
                this.mMultiMarkerGradients[oKaraokeFontIndex][i].Size = new Size(TabPageFontManager.COLOR_SAMPLE_MARGIN, 172);
                // PositionsChanged passes marker moves and additions into the model.
                // SelectedIndexChanged refills the color and position boxes for the chosen marker.
                this.mMultiMarkerGradients[oKaraokeFontIndex][i].PositionsChanged += this.MultiMarkerGradient_PositionsChanged;
                this.mMultiMarkerGradients[oKaraokeFontIndex][i].SelectedIndexChanged += this.MultiMarkerGradient_SelectedIndexChanged;
                this.mColorPages[oKaraokeFontIndex][i].Controls.Add(this.mMultiMarkerGradients[oKaraokeFontIndex][i]);

                tLabel = new Label();
                tLabel.Location = new Point(200, 48);
                tLabel.Size = new Size(208, 20);
                tLabel.Text = "マーカーを選択し、色を指定できます";
                tLabel.TextAlign = ContentAlignment.MiddleLeft;
                this.mColorPages[oKaraokeFontIndex][i].Controls.Add(tLabel);

                MainForm.CreateLabelTextComponents(
                    TabPageFontManager.GRADIENT_R_SPECIFIER,
                    this.mColorPages[oKaraokeFontIndex][i],
                    200,
                    76,
                    24,
                    "R",
                    out tLabel,
                    out tTextBox);
                this.mLabelGradientRs[oKaraokeFontIndex].Add(tLabel);
                this.mTextBoxGradientRs[oKaraokeFontIndex].Add(tTextBox);
                this.mTextBoxGradientRs[oKaraokeFontIndex][i].TextChanged += this.TextBoxGradient_TextChanged;

                MainForm.CreateLabelTextComponents(
                    TabPageFontManager.GRADIENT_G_SPECIFIER,
                    this.mColorPages[oKaraokeFontIndex][i],
                    264,
                    76,
                    24,
                    "G",
                    out tLabel,
                    out tTextBox);
                this.mLabelGradientGs[oKaraokeFontIndex].Add(tLabel);
                this.mTextBoxGradientGs[oKaraokeFontIndex].Add(tTextBox);
                this.mTextBoxGradientGs[oKaraokeFontIndex][i].TextChanged += this.TextBoxGradient_TextChanged;

                MainForm.CreateLabelTextComponents(
                    TabPageFontManager.GRADIENT_B_SPECIFIER,
                    this.mColorPages[oKaraokeFontIndex][i],
                    328,
                    76,
                    24,
                    "B",
                    out tLabel,
                    out tTextBox);
                this.mLabelGradientBs[oKaraokeFontIndex].Add(tLabel);
                this.mTextBoxGradientBs[oKaraokeFontIndex].Add(tTextBox);
                this.mTextBoxGradientBs[oKaraokeFontIndex][i].TextChanged += this.TextBoxGradient_TextChanged;

                this.CreateWebCodeComponents(
                    TabPageFontManager.GRADIENT_WEB_SPECIFIER,
                    this.mColorPages[oKaraokeFontIndex][i],
                    200,
                    76,
                    out tLabel,
                    out tTextBox);
                this.mLabelGradientWebs[oKaraokeFontIndex].Add(tLabel);
                this.mTextBoxGradientWebs[oKaraokeFontIndex].Add(tTextBox);
                this.mTextBoxGradientWebs[oKaraokeFontIndex][i].TextChanged += this.TextBoxGradientWeb_TextChanged;

                tLabel = new Label();
                tLabel.Location = new Point(200, 104);
                tLabel.Size = new Size(208, 48);
                tLabel.Text = "マーカーを追加したい位置をクリックしてから「＋」ボタンで、マーカーを追加できます（両端のマーカーをドラッグしても追加できます）";
                tLabel.TextAlign = ContentAlignment.MiddleLeft;
                this.mColorPages[oKaraokeFontIndex][i].Controls.Add(tLabel);

                // The position box takes percent, so 25 means 0.25 in GradientPositions. Only the
                // text box is kept in a list.
                MainForm.CreateLabelTextComponents(
                    TabPageFontManager.GRADIENT_POS_SPECIFIER,
                    this.mColorPages[oKaraokeFontIndex][i],
                    200,
                    160,
                    104,
                    "マーカー位置 [%]",
                    out tLabel,
                    out tTextBox);
                this.mTextBoxGradientPoses[oKaraokeFontIndex].Add(tTextBox);
                // This handler only acts when a marker is selected and is neither end marker.
                this.mTextBoxGradientPoses[oKaraokeFontIndex][i].TextChanged += this.TextBoxGradientPos_TextChanged;

                this.mButtonAddGradients[oKaraokeFontIndex].Add(null);
                this.mButtonAddGradients[oKaraokeFontIndex][i] = new Button();
                this.mButtonAddGradients[oKaraokeFontIndex][i].BackgroundImage = Resources.ButtonAddGradient;
                this.mButtonAddGradients[oKaraokeFontIndex][i].BackgroundImageLayout = ImageLayout.Zoom;
                this.mButtonAddGradients[oKaraokeFontIndex][i].Location = new Point(200, 192);
                this.mButtonAddGradients[oKaraokeFontIndex][i].Size = new Size(32, 28);
                this.mButtonAddGradients[oKaraokeFontIndex][i].UseVisualStyleBackColor = true;
                this.mButtonAddGradients[oKaraokeFontIndex][i].Click += this.ButtonAddGradient_Click;
                this.mColorPages[oKaraokeFontIndex][i].Controls.Add(this.mButtonAddGradients[oKaraokeFontIndex][i]);
                // The add and remove marker buttons show icons only, so the tool tips are their
                // only text.
                this.MainForm.ToolTipMain.SetToolTip(this.mButtonAddGradients[oKaraokeFontIndex][i], "マーカーを追加");

                this.mButtonRemoveGradients[oKaraokeFontIndex].Add(null);
                this.mButtonRemoveGradients[oKaraokeFontIndex][i] = new Button();
                this.mButtonRemoveGradients[oKaraokeFontIndex][i].BackgroundImage = Resources.ButtonRemoveGradient;
                this.mButtonRemoveGradients[oKaraokeFontIndex][i].BackgroundImageLayout = ImageLayout.Zoom;
                this.mButtonRemoveGradients[oKaraokeFontIndex][i].Location = new Point(240, 192);
                this.mButtonRemoveGradients[oKaraokeFontIndex][i].Size = new Size(32, 28);
                this.mButtonRemoveGradients[oKaraokeFontIndex][i].UseVisualStyleBackColor = true;
                this.mButtonRemoveGradients[oKaraokeFontIndex][i].Click += this.ButtonRemoveGradient_Click;
                this.mColorPages[oKaraokeFontIndex][i].Controls.Add(this.mButtonRemoveGradients[oKaraokeFontIndex][i]);
                this.MainForm.ToolTipMain.SetToolTip(this.mButtonRemoveGradients[oKaraokeFontIndex][i], "マーカーを削除");

                this.mRadioButtonTiles[oKaraokeFontIndex].Add(null);
                this.mRadioButtonTiles[oKaraokeFontIndex][i] = new RadioButton();
                this.mRadioButtonTiles[oKaraokeFontIndex][i].Location = new Point(TabPageFontManager.COLOR_SAMPLE_MARGIN, 80);
                this.mRadioButtonTiles[oKaraokeFontIndex][i].Size = new Size(88, 20);
                this.mRadioButtonTiles[oKaraokeFontIndex][i].TabStop = true;
                this.mRadioButtonTiles[oKaraokeFontIndex][i].Text = "ミルフィーユ";
                this.mRadioButtonTiles[oKaraokeFontIndex][i].UseVisualStyleBackColor = true;
                this.mRadioButtonTiles[oKaraokeFontIndex][i].CheckedChanged += this.RadioButtonBrushType_CheckedChanged;
                this.mColorPages[oKaraokeFontIndex][i].Controls.Add(this.mRadioButtonTiles[oKaraokeFontIndex][i]);
            }
        }

        /// <summary>
        /// フォントの各種情報を持つタブを作成します。
        /// </summary>
        /// <param name="oKaraokeFontIndex">各フォント設定のフォントの各種情報のページを格納するリストのリストへのインデックス</param>
        public void CreateFontFaceComponents(int oKaraokeFontIndex)
        {
            // Same placeholder-then-assign pattern as the color lists, so oKaraokeFontIndex must
            // equal each list's count before the call. mTabControlFontFaces must already hold this
            // index's tab control.
            this.mFontFacePages.Add(null);
            this.mFontFacePages[oKaraokeFontIndex] = new List<TabPage>();
            this.mComboBoxFonts.Add(null);
            this.mComboBoxFonts[oKaraokeFontIndex] = new List<ComboBox>();
            this.mCheckBoxBolds.Add(null);
            this.mCheckBoxBolds[oKaraokeFontIndex] = new List<CheckBox>();
            this.mTextBoxCharSizes.Add(null);
            this.mTextBoxCharSizes[oKaraokeFontIndex] = new List<TextBox>();
            this.mTextBoxEdgeSizes.Add(null);
            this.mTextBoxEdgeSizes[oKaraokeFontIndex] = new List<TextBox>();
            // One page is built per FontFaceTabs value. FONT_FACE_TAB_CAPTIONS and
            // NkmCommon.FOLLOW_FONTS are both indexed by this counter, so each page's caption and
            // follow hints come from the same position.
            for (int i = 0; i < (int)FontFaceTabs.End; i++)
            {
                this.mFontFacePages[oKaraokeFontIndex].Add(null);
                this.mFontFacePages[oKaraokeFontIndex][i] = new TabPage();
                this.mFontFacePages[oKaraokeFontIndex][i].BackColor = SystemColors.Control;
                this.mFontFacePages[oKaraokeFontIndex][i].Text = this.FONT_FACE_TAB_CAPTIONS[i];
                this.mTabControlFontFaces[oKaraokeFontIndex].TabPages.Add(this.mFontFacePages[oKaraokeFontIndex][i]);
                Label tLabel = new Label();
                tLabel.Location = new Point(8, 14);
                tLabel.Size = new Size(64, 20);
                tLabel.Text = "フォント：";
                tLabel.TextAlign = ContentAlignment.MiddleRight;
                this.mFontFacePages[oKaraokeFontIndex][i].Controls.Add(tLabel);

                this.mComboBoxFonts[oKaraokeFontIndex].Add(null);
                this.mComboBoxFonts[oKaraokeFontIndex][i] = new ComboBox();
                // DropDownList lets the user pick only listed entries. Text in
                // ComboBoxFont_SelectedIndexChanged is therefore always the follow caption or an
                // installed family name.
                this.mComboBoxFonts[oKaraokeFontIndex][i].DropDownStyle = ComboBoxStyle.DropDownList;
                this.mComboBoxFonts[oKaraokeFontIndex][i].FormattingEnabled = true;
                this.mComboBoxFonts[oKaraokeFontIndex][i].Location = new Point(72, TabPageFontManager.COLOR_SAMPLE_MARGIN);
                this.mComboBoxFonts[oKaraokeFontIndex][i].Size = new Size(248, 20);
                this.mComboBoxFonts[oKaraokeFontIndex][i].SelectedIndexChanged += this.ComboBoxFont_SelectedIndexChanged;
                this.mFontFacePages[oKaraokeFontIndex][i].Controls.Add(this.mComboBoxFonts[oKaraokeFontIndex][i]);

                this.mCheckBoxBolds[oKaraokeFontIndex].Add(null);
                this.mCheckBoxBolds[oKaraokeFontIndex][i] = new CheckBox();
                this.mCheckBoxBolds[oKaraokeFontIndex][i].Location = new Point(72, 48);
                this.mCheckBoxBolds[oKaraokeFontIndex][i].Size = new Size(56, 20);
                this.mCheckBoxBolds[oKaraokeFontIndex][i].Text = "太字";
                this.mCheckBoxBolds[oKaraokeFontIndex][i].UseVisualStyleBackColor = true;
                this.mCheckBoxBolds[oKaraokeFontIndex][i].CheckedChanged += this.CheckBoxBold_CheckedChanged;
                this.mFontFacePages[oKaraokeFontIndex][i].Controls.Add(this.mCheckBoxBolds[oKaraokeFontIndex][i]);

                Label tLabelLine;
                TextBox tTextBox;

                // The char size and edge size rows differ only in name, y, caption and handler.
                // Both go through CreateFontSizeComponents, which fixes the label width.
                this.CreateFontSizeComponents(
                    TabPageFontManager.FONT_SIZE_SPECIFIER,
                    this.mFontFacePages[oKaraokeFontIndex][i],
                    8,
                    76,
                    "フォントサイズ [px]",
                    out tLabelLine,
                    out tTextBox);
                this.mTextBoxCharSizes[oKaraokeFontIndex].Add(tTextBox);
                this.mTextBoxCharSizes[oKaraokeFontIndex][i].TextChanged += this.TextBoxCharSize_TextChanged;
                tLabel = new Label();
                tLabel.Location = new Point(152, 76);
                tLabel.Size = new Size(184, 20);
                // The hint says a blank box follows another face. UpdateSizeFromTextBoxIfNeeded
                // stores a blank box as -1, and UpdateSubPage shows any negative size as blank
                // again.
                tLabel.Text = "空欄なら" + NkmCommon.FOLLOW_FONTS[i] + "に合わせます";
                tLabel.TextAlign = ContentAlignment.MiddleLeft;
                this.mFontFacePages[oKaraokeFontIndex][i].Controls.Add(tLabel);

                this.CreateFontSizeComponents(
                    TabPageFontManager.FONT_EDGE_SPECIFIER,
                    this.mFontFacePages[oKaraokeFontIndex][i],
                    8,
                    106,
                    "縁の幅 [px]",
                    out tLabelLine,
                    out tTextBox);
                this.mTextBoxEdgeSizes[oKaraokeFontIndex].Add(tTextBox);
                this.mTextBoxEdgeSizes[oKaraokeFontIndex][i].TextChanged += this.TextBoxEdgeSize_TextChanged;
                tLabel = new Label();
                tLabel.Location = new Point(152, 108);
                tLabel.Size = new Size(184, 20);
                tLabel.Text = "空欄なら" + NkmCommon.FOLLOW_FONTS[i] + "に合わせます";
                tLabel.TextAlign = ContentAlignment.MiddleLeft;
                this.mFontFacePages[oKaraokeFontIndex][i].Controls.Add(tLabel);
            }
        }

        /// <summary>
        /// フォントサイズか縁の太さのフォント情報コンポーネント群を作成します。
        /// </summary>
        /// <param name="oName">名称</param>
        /// <param name="oParent">親コンポーネント</param>
        /// <param name="oX">左エッジの位置</param>
        /// <param name="oY">上エッジの位置</param>
        /// <param name="oCaption">キャプションテキスト</param>
        /// <param name="oLabel">生成したラベル</param>
        /// <param name="oTextBox">生成したテキストボックス</param>
        private void CreateFontSizeComponents(
            string oName,
            Control oParent,
            int oX,
            int oY,
            string oCaption,
            out Label oLabel,
            out TextBox oTextBox)
        {
            // Only the label width of 104 is fixed here. The name, parent, position and caption
            // are passed through to the form's helper.
            MainForm.CreateLabelTextComponents(oName, oParent, oX, oY, 104, oCaption, out oLabel, out oTextBox);
        }

        /// <summary>
        /// 複数の字幕フォント設定のサブページのコンポーネント群を作成します。
        /// </summary>
        /// <param name="oIndex">作成先のインデックス</param>
        private void CreateSubPageComponents(int oIndex)
        {
            // Appending a placeholder and then assigning at oIndex needs oIndex to equal the
            // current count; UpdateComponents calls this upward from the page count. The page is
            // also appended to the form's TabControlFont, whose page order FindSubPage uses as the
            // setting index.
            this.mSubPages.Add(null);
            this.mSubPages[oIndex] = new TabPage();
            this.mSubPages[oIndex].BackColor = SystemColors.Control;
            this.MainForm.TabControlFont.TabPages.Add(this.mSubPages[oIndex]);
            Label tLabel;
            tLabel = new Label();
            tLabel.Location = new Point(TabPageFontManager.COLOR_SAMPLE_MARGIN, TabPageFontManager.COLOR_SAMPLE_MARGIN);
            tLabel.Size = new Size(96, 20);
            // Captions count from 1, so page index 0 shows 設定 1 and index 3 shows 設定 4.
            tLabel.Text = "設定 " + (oIndex + 1).ToString() + " の名称：";
            tLabel.TextAlign = ContentAlignment.MiddleRight;
            this.mSubPages[oIndex].Controls.Add(tLabel);

            this.mTextBoxFontSettingsNames.Add(null);
            this.mTextBoxFontSettingsNames[oIndex] = new TextBox();
            this.mTextBoxFontSettingsNames[oIndex].Location = new Point(112, TabPageFontManager.COLOR_SAMPLE_MARGIN);
            this.mTextBoxFontSettingsNames[oIndex].Size = new Size(336, 19);
            this.mTextBoxFontSettingsNames[oIndex].TextChanged += this.TextBoxFontSettingsName_TextChanged;
            this.mSubPages[oIndex].Controls.Add(this.mTextBoxFontSettingsNames[oIndex]);

            this.mButtonOpens.Add(null);
            this.mButtonOpens[oIndex] = new Button();
            this.mButtonOpens[oIndex].BackgroundImage = Resources.ButtonOpenKaraokeFont;
            this.mButtonOpens[oIndex].BackgroundImageLayout = ImageLayout.Zoom;
            // The four file and setting buttons sit on one row at x 456, 496, 536 and 576, 40
            // pixels apart and 32 wide.
            this.mButtonOpens[oIndex].Location = new Point(456, 12);
            this.mButtonOpens[oIndex].Size = new Size(32, 28);
            this.mButtonOpens[oIndex].UseVisualStyleBackColor = true;
            this.mButtonOpens[oIndex].Click += this.ButtonOpen_Click;
            this.mSubPages[oIndex].Controls.Add(this.mButtonOpens[oIndex]);
            this.MainForm.ToolTipMain.SetToolTip(this.mButtonOpens[oIndex], "字幕フォント設定を開く");

            this.mButtonSaves.Add(null);
            this.mButtonSaves[oIndex] = new Button();
            this.mButtonSaves[oIndex].BackgroundImage = Resources.ButtonSaveKaraokeFont;
            this.mButtonSaves[oIndex].BackgroundImageLayout = ImageLayout.Zoom;
            this.mButtonSaves[oIndex].Location = new Point(496, 12);
            this.mButtonSaves[oIndex].Size = new Size(32, 28);
            this.mButtonSaves[oIndex].UseVisualStyleBackColor = true;
            this.mButtonSaves[oIndex].Click += this.ButtonSave_Click;
            this.mSubPages[oIndex].Controls.Add(this.mButtonSaves[oIndex]);
            this.MainForm.ToolTipMain.SetToolTip(this.mButtonSaves[oIndex], "字幕フォント設定に名前を付けて保存");

            this.mButtonAddKaraokeFonts.Add(null);
            this.mButtonAddKaraokeFonts[oIndex] = new Button();
            this.mButtonAddKaraokeFonts[oIndex].BackgroundImage = Resources.ButtonAddKaraokeFont;
            this.mButtonAddKaraokeFonts[oIndex].BackgroundImageLayout = ImageLayout.Zoom;
            this.mButtonAddKaraokeFonts[oIndex].Location = new Point(536, 12);
            this.mButtonAddKaraokeFonts[oIndex].Size = new Size(32, 28);
            this.mButtonAddKaraokeFonts[oIndex].UseVisualStyleBackColor = true;
            this.mButtonAddKaraokeFonts[oIndex].Click += this.ButtonAddKaraokeFont_Click;
            this.mSubPages[oIndex].Controls.Add(this.mButtonAddKaraokeFonts[oIndex]);
            this.MainForm.ToolTipMain.SetToolTip(this.mButtonAddKaraokeFonts[oIndex], "字幕フォント設定追加");

            this.mButtonRemoveKaraokeFonts.Add(null);
            this.mButtonRemoveKaraokeFonts[oIndex] = new Button();
            this.mButtonRemoveKaraokeFonts[oIndex].BackgroundImage = Resources.ButtonRemoveKaraokeFont;
            this.mButtonRemoveKaraokeFonts[oIndex].BackgroundImageLayout = ImageLayout.Zoom;
            this.mButtonRemoveKaraokeFonts[oIndex].Location = new Point(576, 12);
            this.mButtonRemoveKaraokeFonts[oIndex].Size = new Size(32, 28);
            this.mButtonRemoveKaraokeFonts[oIndex].UseVisualStyleBackColor = true;
            this.mButtonRemoveKaraokeFonts[oIndex].Click += this.ButtonRemoveKaraokeFont_Click;
            this.mSubPages[oIndex].Controls.Add(this.mButtonRemoveKaraokeFonts[oIndex]);
            this.MainForm.ToolTipMain.SetToolTip(this.mButtonRemoveKaraokeFonts[oIndex], "字幕フォント設定削除");

            tLabel = new Label();
            tLabel.Location = new Point(608, TabPageFontManager.COLOR_SAMPLE_MARGIN);
            tLabel.Size = new Size(88, 20);
            tLabel.Text = "色のサンプル：";
            tLabel.TextAlign = ContentAlignment.MiddleRight;
            this.mSubPages[oIndex].Controls.Add(tLabel);

            this.mPanelColorSamples.Add(null);
            this.mPanelColorSamples[oIndex] = new Panel();
            this.mPanelColorSamples[oIndex].BorderStyle = BorderStyle.FixedSingle;
            this.mPanelColorSamples[oIndex].Location = new Point(704, TabPageFontManager.COLOR_SAMPLE_MARGIN);
            // The 96 by 96 bitmap is drawn on in place by UpdateColorSample. Its height sets the
            // sample glyph size to 96 - 2 × 16 = 64 pixels.
            Size tSampleSize = new Size(96, 96);
            this.mPanelColorSamples[oIndex].Size = tSampleSize;
            this.mPanelColorSamples[oIndex].BackgroundImage = new Bitmap(tSampleSize.Width, tSampleSize.Height, PixelFormat.Format24bppRgb);
            this.mSubPages[oIndex].Controls.Add(this.mPanelColorSamples[oIndex]);

            tLabel = new Label();
            tLabel.Location = new Point(TabPageFontManager.COLOR_SAMPLE_MARGIN, 96);
            tLabel.Size = new Size(72, 20);
            tLabel.Text = "配色：";
            tLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.mSubPages[oIndex].Controls.Add(tLabel);

            this.mTabControlColors.Add(null);
            this.mTabControlColors[oIndex] = new TabControl();
            this.mTabControlColors[oIndex].Location = new Point(TabPageFontManager.COLOR_SAMPLE_MARGIN, 124);
            this.mTabControlColors[oIndex].SelectedIndex = 0;
            this.mTabControlColors[oIndex].Size = new Size(432, 260);
            this.mSubPages[oIndex].Controls.Add(this.mTabControlColors[oIndex]);

            // Color pages are built only after the color tab control is stored in
            // mTabControlColors, because CreateColorComponents reaches it by index.
            this.CreateColorComponents(oIndex);

            tLabel = new Label();
            tLabel.Location = new Point(456, 96);
            tLabel.Size = new Size(72, 20);
            tLabel.Text = "フォント：";
            tLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.mSubPages[oIndex].Controls.Add(tLabel);

            this.mTabControlFontFaces.Add(null);
            this.mTabControlFontFaces[oIndex] = new TabControl();
            this.mTabControlFontFaces[oIndex].Location = new Point(456, 124);
            this.mTabControlFontFaces[oIndex].SelectedIndex = 0;
            this.mTabControlFontFaces[oIndex].Size = new Size(344, 164);
            // Switching face tabs changes which character and which edge width UpdateColorSample
            // uses, so the handler redraws the sample.
            this.mTabControlFontFaces[oIndex].SelectedIndexChanged += this.TabControlFontFace_SelectedIndexChanged;
            this.mSubPages[oIndex].Controls.Add(this.mTabControlFontFaces[oIndex]);

            // Like the color pages, the face pages need this index's face tab control to be stored
            // already.
            this.CreateFontFaceComponents(oIndex);

            this.mCheckBoxUseShadows.Add(null);
            this.mCheckBoxUseShadows[oIndex] = new CheckBox();
            this.mCheckBoxUseShadows[oIndex].Location = new Point(472, 304);
            this.mCheckBoxUseShadows[oIndex].Size = new Size(88, 20);
            this.mCheckBoxUseShadows[oIndex].Text = "影を付ける";
            this.mCheckBoxUseShadows[oIndex].UseVisualStyleBackColor = true;
            this.mCheckBoxUseShadows[oIndex].CheckedChanged += this.CheckBoxUseShadows_CheckedChanged;
            this.mSubPages[oIndex].Controls.Add(this.mCheckBoxUseShadows[oIndex]);

            tLabel = new Label();
            tLabel.Location = new Point(584, 304);
            tLabel.Size = new Size(72, 20);
            tLabel.Text = "シフト量 [px]";
            tLabel.TextAlign = ContentAlignment.MiddleRight;
            this.mSubPages[oIndex].Controls.Add(tLabel);

            TextBox tTextBox;

            // The X and Y boxes both use SHADOW_SLIDE_SPECIFIER as their name. They are kept apart
            // by their separate lists and separate handlers.
            MainForm.CreateLabelTextComponents(
                TabPageFontManager.SHADOW_SLIDE_SPECIFIER,
                this.mSubPages[oIndex],
                672,
                304,
                24,
                "X",
                out tLabel,
                out tTextBox);
            this.mTextBoxShadowSlideXs.Add(tTextBox);
            this.mTextBoxShadowSlideXs[oIndex].TextChanged += this.TextBoxShadowSlideX_TextChanged;

            MainForm.CreateLabelTextComponents(
                TabPageFontManager.SHADOW_SLIDE_SPECIFIER,
                this.mSubPages[oIndex],
                736,
                304,
                24,
                "Y",
                out tLabel,
                out tTextBox);
            this.mTextBoxShadowSlideYs.Add(tTextBox);
            this.mTextBoxShadowSlideYs[oIndex].TextChanged += this.TextBoxShadowSlideY_TextChanged;
        }

        /// <summary>
        /// Web コード入力用のコンポーネント群を作成します。
        /// </summary>
        /// <param name="oName">名前（テキストボックスの Name に使う）</param>
        /// <param name="oParent">親コンポーネント</param>
        /// <param name="oX">左エッジの位置</param>
        /// <param name="oY">上エッジの位置</param>
        /// <param name="oLabel">生成したラベル</param>
        /// <param name="oTextBox">生成したテキストボックス</param>
        private void CreateWebCodeComponents(string oName, Control oParent, int oX, int oY, out Label oLabel, out TextBox oTextBox)
        {
            // The label is 112 wide and the box starts right after it at oX + 112, so the caption
            // ending in '#' runs into the typed hex digits.
            oLabel = new Label();
            oLabel.Location = new Point(oX, oY);
            oLabel.Size = new Size(112, 20);
            oLabel.Text = "16 進カラーコード： #";
            oLabel.TextAlign = ContentAlignment.MiddleRight;
            oParent.Controls.Add(oLabel);

            oTextBox = new TextBox();
            // The box's Name is 'TextBox' followed by oName.
            oTextBox.Name = "TextBox" + oName;
            oTextBox.Location = new Point(oX + 112, oY);
            oTextBox.Size = new Size(72, 20);
            oParent.Controls.Add(oTextBox);
        }

        /// <summary>
        /// 複数の字幕フォント設定のサブページのコンポーネント群を削除します。
        /// </summary>
        private void DestroySubPageComponents()
        {
            // Only the last page is removed, so every list's indexes keep matching setting
            // indexes. Disposing the TabPage disposes the controls it holds and takes it off its
            // parent tab control, as WinForms does for any disposed control.
            int tLastIndex = this.mSubPages.Count - 1;
            this.mSubPages[tLastIndex].Dispose();
            // One entry is then removed from each outer list. Inner lists need no separate work,
            // as they belong to the removed page.
            this.mSubPages.RemoveAt(tLastIndex);
            this.mTextBoxFontSettingsNames.RemoveAt(tLastIndex);
            this.mButtonOpens.RemoveAt(tLastIndex);
            this.mButtonSaves.RemoveAt(tLastIndex);
            this.mButtonAddKaraokeFonts.RemoveAt(tLastIndex);
            this.mButtonRemoveKaraokeFonts.RemoveAt(tLastIndex);
            this.mPanelColorSamples.RemoveAt(tLastIndex);
            this.mTabControlColors.RemoveAt(tLastIndex);
            this.mColorPages.RemoveAt(tLastIndex);
            this.mRadioButtonUniColors.RemoveAt(tLastIndex);
            this.mPanelUniColorSamples.RemoveAt(tLastIndex);
            this.mLabelUniColorRs.RemoveAt(tLastIndex);
            this.mLabelUniColorGs.RemoveAt(tLastIndex);
            this.mLabelUniColorBs.RemoveAt(tLastIndex);
            this.mLabelUniColorWebs.RemoveAt(tLastIndex);
            this.mTextBoxUniColorRs.RemoveAt(tLastIndex);
            this.mTextBoxUniColorGs.RemoveAt(tLastIndex);
            this.mTextBoxUniColorBs.RemoveAt(tLastIndex);
            this.mTextBoxUniColorWebs.RemoveAt(tLastIndex);
            this.mRadioButtonGradients.RemoveAt(tLastIndex);
            this.mPanelGradientSamples.RemoveAt(tLastIndex);
            this.mMultiMarkerGradients.RemoveAt(tLastIndex);
            this.mLabelGradientRs.RemoveAt(tLastIndex);
            this.mLabelGradientGs.RemoveAt(tLastIndex);
            this.mLabelGradientBs.RemoveAt(tLastIndex);
            this.mLabelGradientWebs.RemoveAt(tLastIndex);
            this.mTextBoxGradientRs.RemoveAt(tLastIndex);
            this.mTextBoxGradientGs.RemoveAt(tLastIndex);
            this.mTextBoxGradientBs.RemoveAt(tLastIndex);
            this.mTextBoxGradientWebs.RemoveAt(tLastIndex);
            this.mTextBoxGradientPoses.RemoveAt(tLastIndex);
            this.mButtonAddGradients.RemoveAt(tLastIndex);
            this.mButtonRemoveGradients.RemoveAt(tLastIndex);
            this.mRadioButtonTiles.RemoveAt(tLastIndex);
            this.mTabControlFontFaces.RemoveAt(tLastIndex);
            this.mFontFacePages.RemoveAt(tLastIndex);
            this.mComboBoxFonts.RemoveAt(tLastIndex);
            this.mCheckBoxBolds.RemoveAt(tLastIndex);
            this.mTextBoxCharSizes.RemoveAt(tLastIndex);
            this.mTextBoxEdgeSizes.RemoveAt(tLastIndex);
            this.mCheckBoxUseShadows.RemoveAt(tLastIndex);
            this.mTextBoxShadowSlideXs.RemoveAt(tLastIndex);
            this.mTextBoxShadowSlideYs.RemoveAt(tLastIndex);
        }

        /// <summary>
        /// 指定したオブジェクトを含む色の TabPage のインデックスを取得します。
        /// </summary>
        /// <param name="oControl">調べるオブジェクト</param>
        /// <param name="oSubPageIndex">色のタブを含む TabPage のインデックス</param>
        private int FindColorPage(Control oControl, int oSubPageIndex)
        {
            // Returns the first color page for which Common.ContainsControl reports oControl, or
            // -1 if there is none. Callers use the result directly as a list index, so the control
            // must sit on a color page.
            for (int i = 0; i < this.mTabControlColors[oSubPageIndex].TabPages.Count; i++)
            {
                if (Common.ContainsControl(this.mTabControlColors[oSubPageIndex].TabPages[i], oControl))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// 指定したオブジェクトを含むフォントの TabPage のインデックスを取得します。
        /// </summary>
        /// <param name="oControl">調べるオブジェクト</param>
        /// <param name="oSubPageIndex">フォント面のタブを含む TabPage のインデックス</param>
        private int FindFontFacePage(Control oControl, int oSubPageIndex)
        {
            // Same search over the face tabs, returning -1 when no face page reports the control.
            for (int i = 0; i < this.mTabControlFontFaces[oSubPageIndex].TabPages.Count; i++)
            {
                if (Common.ContainsControl(this.mTabControlFontFaces[oSubPageIndex].TabPages[i], oControl))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// 字幕フォント設定のコンポーネント群のリストから、
        /// 指定したオブジェクトを含む TabPage のインデックスを取得します。
        /// </summary>
        /// <param name="oControl">調べるオブジェクト</param>
        private int FindSubPage(Control oControl)
        {
            // The page index in the form's TabControlFont is used as the KaraokeFonts index. This
            // lines up because CreateSubPageComponents appends each sub page there in the same
            // order as to mSubPages.
            for (int i = 0; i < this.MainForm.TabControlFont.TabPages.Count; i++)
            {
                if (Common.ContainsControl(this.MainForm.TabControlFont.TabPages[i], oControl))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// 色のグラデーションのマーカーの位置が変更された時の処理を行います。
        /// </summary>
        /// <param name="oSender">イベントの発生元のオブジェクト</param>
        /// <param name="oEvent">イベントのパラメーター</param>
        private void MultiMarkerGradient_PositionsChanged(object oSender, EventArgs oEvent)
        {
            MultiMarker sMultiMarker = (MultiMarker)oSender;
            int tIndex = this.FindSubPage(sMultiMarker);
            int tColorIndex = this.FindColorPage(sMultiMarker, tIndex);
            BrushInfo tBrushInfo = this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].BrushInfos[tColorIndex];
            // The marker control's list becomes the model's list. AddGradientColorIfNeeded then
            // gives any new marker a color before the lists are sorted together.
            tBrushInfo.GradientPositions = sMultiMarker.Positions;
            this.AddGradientColorIfNeeded(tBrushInfo);
            // The selected marker's position value is saved before sorting so that marker can be
            // found again. Example: positions 0, 0.3, 0.6, 1 with index 1 dragged to 0.8 sort to
            // 0, 0.6, 0.8, 1, and IndexOf(0.8) moves the selection to index 2.
            float tSelectedPos = sMultiMarker.Positions[sMultiMarker.SelectedIndex];
            this.SortGradient(tBrushInfo);
            sMultiMarker.Positions = tBrushInfo.GradientPositions;
            int tSelectedIndex = tBrushInfo.GradientPositions.IndexOf(tSelectedPos);
            sMultiMarker.SelectedIndex = tSelectedIndex;
            this.SetDirty(true);
            this.UpdateGradientSample(tIndex, tColorIndex);
            // UpdateGradientPos rewrites the position box while mAreComponentsUpdating is set, so
            // that text change does not loop back into TextBoxGradientPos_TextChanged.
            this.UpdateGradientPos(tIndex, tColorIndex);
            this.UpdateColorSample(tIndex);
        }

        /// <summary>
        /// 色のグラデーションのマーカーの選択が変更された時の処理を行います。
        /// </summary>
        /// <param name="oSender">イベントの発生元のオブジェクト</param>
        /// <param name="oEvent">イベントのパラメーター</param>
        private void MultiMarkerGradient_SelectedIndexChanged(object oSender, EventArgs oEvent)
        {
            MultiMarker sMultiMarker = (MultiMarker)oSender;
            int tIndex = this.FindSubPage(sMultiMarker);
            int tColorIndex = this.FindColorPage(sMultiMarker, tIndex);
            // Both refreshes run with mAreComponentsUpdating set, so the box handlers leave the
            // model alone while showing the newly selected marker.
            this.UpdateGradientRgb(tIndex, tColorIndex);
            this.UpdateGradientPos(tIndex, tColorIndex);
        }

        /// <summary>
        /// 色の指定方法を表すラジオボタンが変更された時の処理を行います。
        /// </summary>
        /// <param name="oSender">イベントの発生元のオブジェクト</param>
        /// <param name="oEvent">イベントのパラメーター</param>
        private void RadioButtonBrushType_CheckedChanged(object oSender, EventArgs oEvent)
        {
            RadioButton sRadioButton = (RadioButton)oSender;
            int tIndex = this.FindSubPage(sRadioButton);
            int tColorIndex = this.FindColorPage(sRadioButton, tIndex);
            BrushType tBrushType;
            // The type is read from the three buttons on the sender's page, not from the sender.
            // So the handler gives the same answer whether it fires for the button being unchecked
            // or the one being checked. The second call finds Type already equal and returns.
            if (this.mRadioButtonUniColors[tIndex][tColorIndex].Checked)
            {
                // uni color なら
                tBrushType = BrushType.Solid;
            }
            else if (this.mRadioButtonGradients[tIndex][tColorIndex].Checked)
            {
                // gradient なら
                tBrushType = BrushType.Gradient;
            }
            else
            {
                // mille feuille なら
                tBrushType = BrushType.MilleFeuille;
            }
            BrushInfo tBrushInfo = this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].BrushInfos[tColorIndex];
            if (tBrushInfo.Type == tBrushType)
            {
                // 指定方法に変化がなければ、
                return;
            }
            tBrushInfo.Type = tBrushType;
            this.SetDirty(true);
            // Changing the type enables or disables the solid and gradient inputs, and the strip
            // switches between gradient and tile drawing.
            this.UpdateColorComponentsEnabled(tIndex, tColorIndex);
            this.UpdateGradientSample(tIndex, tColorIndex);
            this.UpdateColorSample(tIndex);
        }

        /// <summary>
        /// 色のグラデーション用のマーカーを位置の順に並べ替えます。
        /// </summary>
        /// <param name="oBrushInfo">色を指定するブラシの情報</param>
        private void SortGradient(BrushInfo oBrushInfo)
        {
            // A SortedDictionary keyed by position puts the pairs in position order. Duplicate
            // positions collapse into one entry holding the last color written, so both lists can
            // get shorter. Example: positions 0, 1, 0.5 with colors A, B, C become 0, 0.5, 1 with
            // A, C, B.
            SortedDictionary<float, Color> tSortedDictionary = new SortedDictionary<float, Color>();
            for (int i = 0; i < oBrushInfo.GradientPositions.Count; i++)
            {
                tSortedDictionary[oBrushInfo.GradientPositions[i]] = oBrushInfo.GradientColors[i];
            }
            // New lists are placed in the BrushInfo. Each caller here then gives GradientPositions
            // to the marker control again.
            oBrushInfo.GradientPositions = new List<float>(tSortedDictionary.Keys);
            oBrushInfo.GradientColors = new List<Color>(tSortedDictionary.Values);
        }

        /// <summary>
        /// フォントのタブの選択が変更された時の処理を行います。
        /// </summary>
        /// <param name="oSender">イベントの発生元のオブジェクト</param>
        /// <param name="oEventArgs">イベントのパラメーター</param>
        private void TabControlFontFace_SelectedIndexChanged(object oSender, EventArgs oEventArgs)
        {
            TabControl sTabControl = (TabControl)oSender;
            int tIndex = this.FindSubPage(sTabControl);
            this.UpdateColorSample(tIndex);
        }

        /// <summary>
        /// 色のテキストボックスから色情報を取得します。
        /// </summary>
        /// <param name="oTextBoxR">赤成分のテキストボックス</param>
        /// <param name="oTextBoxG">緑成分のテキストボックス</param>
        /// <param name="oTextBoxB">青成分のテキストボックス</param>
        private Color TextBoxesToColor(TextBox oTextBoxR, TextBox oTextBoxG, TextBox oTextBoxB)
        {
            byte tR;
            // byte.TryParse leaves 0 on failure, so a blank box, letters or a value above 255 give
            // 0 for that channel. Example: R '300', G '128', B '' gives (0, 128, 0).
            byte.TryParse(oTextBoxR.Text, out tR);
            byte tG;
            byte.TryParse(oTextBoxG.Text, out tG);
            byte tB;
            byte.TryParse(oTextBoxB.Text, out tB);
            // The three-argument Color.FromArgb sets full alpha, so the result is always opaque.
            return Color.FromArgb(tR, tG, tB);
        }

        /// <summary>
        /// 複数個の字幕フォント設定の名前のテキストボックス文字列変更イベントの実装です。
        /// </summary>
        /// <param name="oSender">イベントの発生元のオブジェクト</param>
        /// <param name="oEvent">イベントのパラメーター</param>
        private void TextBoxFontSettingsName_TextChanged(object oSender, EventArgs oEvent)
        {
            TextBox sTextbox = (TextBox)oSender;
            int tIndex = this.FindSubPage(sTextbox);
            // Typing updates the model on each keystroke, and UpdateSubPageText then renames the
            // tab to match. The equality guard keeps UpdateSubPage's own write from marking the
            // project changed.
            if (this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].Name == this.mTextBoxFontSettingsNames[tIndex].Text)
            {
                return;
            }
            this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].Name = this.mTextBoxFontSettingsNames[tIndex].Text;
            this.SetDirty(true);
            this.UpdateSubPageText(tIndex);
        }

        /// <summary>
        /// 色のグラデーションの色を入力する３個のテキストボックスの文字列変更イベントの実装です。
        /// </summary>
        /// <param name="oSender">イベントの発生元のオブジェクト</param>
        /// <param name="oEvent">イベントのパラメーター</param>
        private void TextBoxGradient_TextChanged(object oSender, EventArgs oEvent)
        {
            // The flag keeps writes made by UpdateGradientRgb and UpdateSubPage to the R/G/B boxes
            // from being copied back into the model.
            if (this.mAreComponentsUpdating)
            {
                return;
            }
            TextBox sTextBox = (TextBox)oSender;
            int tIndex = this.FindSubPage(sTextBox);
            int tColorIndex = this.FindColorPage(sTextBox, tIndex);
            // The color is built before the selection check. With no marker selected, nothing is
            // written.
            Color tRgb = this.TextBoxesToColor(
                this.mTextBoxGradientRs[tIndex][tColorIndex],
                this.mTextBoxGradientGs[tIndex][tColorIndex],
                this.mTextBoxGradientBs[tIndex][tColorIndex]);
            BrushInfo tBrushInfo = this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].BrushInfos[tColorIndex];
            int tPosIndex = this.mMultiMarkerGradients[tIndex][tColorIndex].SelectedIndex;
            if (tPosIndex < 0)
            {
                // 選択されてなければ、
                return;
            }
            // Colors are compared through ToArgb because Color equality also compares how a color
            // was created, such as by name, which can make equal channel values compare unequal.
            if (tBrushInfo.GradientColors[tPosIndex].ToArgb() == tRgb.ToArgb())
            {
                return;
            }
            tBrushInfo.GradientColors[tPosIndex] = tRgb;
            this.SetDirty(true);
            this.UpdateGradientSample(tIndex, tColorIndex);
            this.UpdateColorSample(tIndex);
        }

        /// <summary>
        /// 色のグラデーションのマーカー位置のテキストボックスの文字列が変更された時の処理を行います。
        /// </summary>
        /// <param name="oSender">イベントの発生元のオブジェクト</param>
        /// <param name="oEvent">イベントのパラメーター</param>
        private void TextBoxGradientPos_TextChanged(object oSender, EventArgs oEvent)
        {
            if (this.mAreComponentsUpdating)
            {
                return;
            }
            TextBox sTextBox = (TextBox)oSender;
            int tIndex = this.FindSubPage(sTextBox);
            int tColorIndex = this.FindColorPage(sTextBox, tIndex);
            MultiMarker tMultiMarker = this.mMultiMarkerGradients[tIndex][tColorIndex];
            int tSelectedIndex = tMultiMarker.SelectedIndex;
            if (tSelectedIndex < 0)
            {
                // 選択されてなければ、
                return;
            }
            BrushInfo tBrushInfo = this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].BrushInfos[tColorIndex];
            // End markers keep their positions: index 0 and the last index are rejected here, as
            // is no selection just above.
            if ((tSelectedIndex == 0) || (tSelectedIndex == (tBrushInfo.GradientPositions.Count - 1)))
            {
                // 先頭か末尾のマーカーが選択されていれば、
                return;
            }
            float tPos;
            // float.TryParse uses the current culture's number format, so the decimal separator
            // follows the system settings. Text that does not parse is ignored and the model keeps
            // its value.
            if (!float.TryParse(sTextBox.Text, out tPos))
            {
                return;
            }
            // Percent becomes a fraction, and values outside 0 to 100 percent are dropped.
            // Example: '40' gives 0.4 and is kept, while '120' gives 1.2 and is ignored.
            tPos /= 100;
            if ((tPos < 0) || (tPos > 1))
            {
                return;
            }
            if (tBrushInfo.GradientPositions[tSelectedIndex] == tPos)
            {
                return;
            }
            tBrushInfo.GradientPositions[tSelectedIndex] = tPos;
            // Sorting may move the edited marker, so it is selected again by its new position
            // after the control gets the sorted list and the previews are redrawn. Example: 0,
            // 0.3, 0.6, 1 with index 1 set to 80 become 0, 0.6, 0.8, 1, and the selection moves to
            // index 2.
            this.SortGradient(tBrushInfo);
            this.SetDirty(true);
            tMultiMarker.Positions = tBrushInfo.GradientPositions;
            this.UpdateGradientSample(tIndex, tColorIndex);
            this.UpdateColorSample(tIndex);
            tMultiMarker.SelectedIndex = tBrushInfo.GradientPositions.IndexOf(tPos);
        }

        /// <summary>
        /// 色のグラデーションの色を指定するテキストボックスの文字列が変更された時の処理を行います。
        /// </summary>
        /// <param name="oSender">イベントの発生元のオブジェクト</param>
        /// <param name="oEvent">イベントのパラメーター</param>
        private void TextBoxGradientWeb_TextChanged(object oSender, EventArgs oEvent)
        {
            TextBox sTextBox = (TextBox)oSender;
            int tIndex = this.FindSubPage(sTextBox);
            int tColorIndex = this.FindColorPage(sTextBox, tIndex);
            // TextBoxWebToColor gives black for an empty or non-hex box. A short code is read as a
            // number, so 'FF' gives 0x0000FF. Either result is what gets stored here.
            Color tWeb = this.TextBoxWebToColor(this.mTextBoxGradientWebs[tIndex][tColorIndex]);
            BrushInfo tBrushInfo = this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].BrushInfos[tColorIndex];
            int tSelectedIndex = this.mMultiMarkerGradients[tIndex][tColorIndex].SelectedIndex;
            if (tSelectedIndex < 0)
            {
                // 選択されてなければ、
                return;
            }
            if (tBrushInfo.GradientColors[tSelectedIndex].ToArgb() == tWeb.ToArgb())
            {
                return;
            }
            tBrushInfo.GradientColors[tSelectedIndex] = tWeb;
            this.SetDirty(true);
            this.UpdateGradientSample(tIndex, tColorIndex);
            this.UpdateColorSample(tIndex);
        }

        /// <summary>
        /// 複数の字幕フォント設定の「文字の大きさ」テキストボックスの文字列変更イベントの実装です。
        /// </summary>
        /// <param name="oSender">イベントの発生元のオブジェクト</param>
        /// <param name="oEvent">イベントのパラメーター</param>
        private void TextBoxCharSize_TextChanged(object oSender, EventArgs oEvent)
        {
            // The property name must match an int property on the FontInfos element type, because
            // UpdateSizeFromTextBoxIfNeeded finds it by reflection.
            this.UpdateSizeFromTextBoxIfNeeded("CharSize", oSender);
        }

        /// <summary>
        /// 複数個の字幕フォント設定の「縁の太さ」テキストボックスの文字列変更イベントの実装です。
        /// </summary>
        /// <param name="oSender">イベントの発生元のオブジェクト</param>
        /// <param name="oEvent">イベントのパラメーター</param>
        private void TextBoxEdgeSize_TextChanged(object oSender, EventArgs oEvent)
        {
            // Same path as the char size box, aimed at the EdgeSize property.
            this.UpdateSizeFromTextBoxIfNeeded("EdgeSize", oSender);
        }

        /// <summary>
        /// 複数個の字幕フォント設定の「影のシフト量 X」テキストボックスの文字列変更イベントの実装です。
        /// </summary>
        /// <param name="oSender">イベントの発生元のオブジェクト</param>
        /// <param name="oEvent">イベントのパラメーター</param>
        private void TextBoxShadowSlideX_TextChanged(object oSender, EventArgs oEvent)
        {
            TextBox tTextBox = (TextBox)oSender;
            int tIndex = this.FindSubPage(tTextBox);
            int tX;
            // int.TryParse leaves 0 on failure, so a blank or invalid box sets the X offset to 0.
            int.TryParse(this.mTextBoxShadowSlideXs[tIndex].Text, out tX);
            if (this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].ShadowSlide.X == tX)
            {
                return;
            }
            // ShadowSlide is a Point, a value type read through a property. A whole new Point is
            // therefore built, keeping the old Y.
            this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].ShadowSlide = new Point(
                tX,
                this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].ShadowSlide.Y);
            this.SetDirty(true);
            this.UpdateColorSample(tIndex);
        }

        /// <summary>
        /// 複数個の字幕フォント設定の「影のシフト量 Y」テキストボックスの文字列変更イベントの実装です。
        /// </summary>
        /// <param name="oSender">イベントの発生元のオブジェクト</param>
        /// <param name="oEvent">イベントのパラメーター</param>
        private void TextBoxShadowSlideY_TextChanged(object oSender, EventArgs oEvent)
        {
            TextBox tTextBox = (TextBox)oSender;
            int tIndex = this.FindSubPage(tTextBox);
            int tY;
            // As with X, a blank or invalid box gives 0.
            int.TryParse(this.mTextBoxShadowSlideYs[tIndex].Text, out tY);
            if (this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].ShadowSlide.Y == tY)
            {
                return;
            }
            // A new Point keeps the old X for the same value-type reason.
            this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].ShadowSlide = new Point(
                this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].ShadowSlide.X,
                tY);
            this.SetDirty(true);
            this.UpdateColorSample(tIndex);
        }

        /// <summary>
        /// 単一色の色を入力する３個のテキストボックスの文字列変更イベントの実装です。
        /// </summary>
        /// <param name="oSender">イベントの発生元のオブジェクト</param>
        /// <param name="oEvent">イベントのパラメーター</param>
        private void TextBoxUniColor_TextChanged(object oSender, EventArgs oEvent)
        {
            // The flag keeps UpdateSubPage's writes to the solid R/G/B boxes from being copied
            // back.
            if (this.mAreComponentsUpdating)
            {
                return;
            }
            TextBox sTextBox = (TextBox)oSender;
            int tIndex = this.FindSubPage(sTextBox);
            int tColorIndex = this.FindColorPage(sTextBox, tIndex);
            Color tRgb = this.TextBoxesToColor(
                this.mTextBoxUniColorRs[tIndex][tColorIndex],
                this.mTextBoxUniColorGs[tIndex][tColorIndex],
                this.mTextBoxUniColorBs[tIndex][tColorIndex]);
            BrushInfo tBrushInfo = this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].BrushInfos[tColorIndex];
            // The ToArgb comparison avoids the name-sensitive Color equality, so an unchanged
            // color is not marked as an edit.
            if (tBrushInfo.SolidColor.ToArgb() == tRgb.ToArgb())
            {
                return;
            }
            tBrushInfo.SolidColor = tRgb;
            this.SetDirty(true);
            this.UpdateUniColorSample(tIndex, tColorIndex);
            this.UpdateColorSample(tIndex);
        }

        /// <summary>
        /// 単一色の Web コードのテキストボックスの文字列が変更された時の処理を行います。
        /// </summary>
        /// <param name="oSender">イベントの発生元のオブジェクト</param>
        /// <param name="oEvent">イベントのパラメーター</param>
        private void TextBoxUniColorWeb_TextChanged(object oSender, EventArgs oEvent)
        {
            TextBox sTextBox = (TextBox)oSender;
            int tIndex = this.FindSubPage(sTextBox);
            int tColorIndex = this.FindColorPage(sTextBox, tIndex);
            // The solid hex box shares the black fallback of TextBoxWebToColor.
            Color tWeb = this.TextBoxWebToColor(this.mTextBoxUniColorWebs[tIndex][tColorIndex]);
            BrushInfo tBrushInfo = this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].BrushInfos[tColorIndex];
            if (tBrushInfo.SolidColor.ToArgb() == tWeb.ToArgb())
            {
                return;
            }
            tBrushInfo.SolidColor = tWeb;
            this.SetDirty(true);
            this.UpdateUniColorSample(tIndex, tColorIndex);
            this.UpdateColorSample(tIndex);
        }

        /// <summary>
        /// Web コード入力用のテキストボックスの内容を色に変換します。変換できない場合は黒を返します。
        /// </summary>
        /// <param name="oTextBoxWeb">色を表す Web コードを入力したテキストボックス</param>
        private Color TextBoxWebToColor(TextBox oTextBoxWeb)
        {
            try
            {
                // An empty box is turned into an exception so it ends up in the same black
                // fallback as a bad code.
                if (string.IsNullOrEmpty(oTextBoxWeb.Text))
                {
                    throw new Exception();
                }
                // The text is read as hex and OR-ed with 0xff000000 to force full alpha. Example:
                // 'FF8000' gives 0xFFFF8000, an opaque color. Text that int.Parse rejects,
                // including more than eight hex digits, ends in the catch and returns black.
                return Color.FromArgb(unchecked((int)0xff000000) | int.Parse(oTextBoxWeb.Text, NumberStyles.HexNumber));
            }
            catch (Exception)
            {
                return Color.Black;
            }
        }

        /// <summary>
        /// 指定したページの「太字」チェックボックスの有効・非有効状態を更新します。
        /// </summary>
        /// <param name="oKaraokeFontIndex">字幕フォント設定のインデックス</param>
        /// <param name="oFontIndex">フォントのインデックス</param>
        private void UpdateCheckBoxBoldEnabled(int oKaraokeFontIndex, int oFontIndex)
        {
            // Bold is offered only for a concrete font. A null or empty FontName, which the follow
            // entry stores, disables the box.
            this.mCheckBoxBolds[oKaraokeFontIndex][oFontIndex].Enabled =
                !string.IsNullOrEmpty(this.MainForm.mCurrentProjectSettings.KaraokeFonts[oKaraokeFontIndex].FontInfos[oFontIndex].FontName);
        }

        /// <summary>
        /// 色のサンプルを現在の設定に基づいて更新します。
        /// </summary>
        /// <param name="oKaraokeFontIndex">字幕フォント設定のインデックス</param>
        private void UpdateColorSample(int oKaraokeFontIndex)
        {
            try
            {
                // Drawing goes into the panel's existing background bitmap made in
                // CreateSubPageComponents. The image object is not replaced, so the panel is
                // invalidated at the end to show the change.
                using (Graphics tGraphics = Graphics.FromImage(this.mPanelColorSamples[oKaraokeFontIndex].BackgroundImage))
                {
                    tGraphics.SmoothingMode = SmoothingMode.HighQuality;
                    tGraphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    // The gray fill clears the previous sample before the new glyph is drawn.
                    tGraphics.FillRectangle(Brushes.Gray, 0, 0, this.mPanelColorSamples[oKaraokeFontIndex].Width, this.mPanelColorSamples[oKaraokeFontIndex].Height);
                    KaraokeFont tKaraokeFont = this.MainForm.mCurrentProjectSettings.KaraokeFonts[oKaraokeFontIndex];
                    FontFamily[] tFontFamilies = NkmCommon.CreateFontFamilies(tKaraokeFont);
                    FontStyle[] tFontStyles = NkmCommon.CreateFontStyles(tKaraokeFont);
                    int[] tCharSizes = new int[(int)FontFaceTabs.End];
                    for (int i = 0; i < (int)FontFaceTabs.End; i++)
                    {
                        // Every face gets the same glyph size: the panel height minus both
                        // margins, 96 - 32 = 64 pixels, whatever char sizes are set. Edge sizes,
                        // faces and styles do come from the setting.
                        tCharSizes[i] = this.mPanelColorSamples[oKaraokeFontIndex].Height - 2 * TabPageFontManager.COLOR_SAMPLE_MARGIN;
                    }
                    int[] tEdgeSizes = NkmCommon.CreateFontEdgeSizes(tKaraokeFont);
                    int tFontFaceIndexByTab = this.mTabControlFontFaces[oKaraokeFontIndex].SelectedIndex;
                    // The selected face tab decides both the sample character and the ruby flag.
                    // Tabs from RubyKanji onward count as ruby faces.
                    bool tIsRuby = tFontFaceIndexByTab >= (int)FontFaceTabs.RubyKanji;

                    FontFaceTabs tFontFaceTabsIndex = (FontFaceTabs)tFontFaceIndexByTab;
                    string tSampleChar;
                    // Kanji tabs draw 永, kana tabs あ and alphanumeric tabs A. An index outside
                    // those cases draws '-'.
                    switch (tFontFaceTabsIndex)
                    {
                        case FontFaceTabs.LyricKanji:
                        case FontFaceTabs.RubyKanji:
                            {
                                // 歌詞／漢字
                                // ルビ／漢字
                                tSampleChar = "永";
                            }
                            break;

                        case FontFaceTabs.LyricKana:
                        case FontFaceTabs.RubyKana:
                            {
                                // 歌詞／かな
                                // ルビ／かな
                                tSampleChar = "あ";
                            }
                            break;

                        case FontFaceTabs.LyricAlnum:
                        case FontFaceTabs.RubyAlnum:
                            {
                                // 歌詞／英数
                                // ルビ／英数
                                tSampleChar = "A";
                            }
                            break;

                        default:
                            {
                                tSampleChar = "-";
                            }
                            break;
                    }
                    List<DrawGraphicsPath> tGraphicsPaths = new List<DrawGraphicsPath>();
                    // The sample character is turned into glyph paths with the setting's faces and
                    // styles, the fixed 64-pixel size and its edge sizes. The paths are then laid
                    // out from the margin at (16, 16).
                    NkmCommon.AddStringToGraphicsPaths(tGraphics, tGraphicsPaths, tSampleChar, tFontFamilies, tFontStyles, tCharSizes, tEdgeSizes, tIsRuby, this.MainForm.mCurrentProjectSettings.EmojiInfos);
                    NkmCommon.LayoutString(tGraphicsPaths, 0, tGraphicsPaths.Count, tKaraokeFont, TabPageFontManager.COLOR_SAMPLE_MARGIN,
                        TabPageFontManager.COLOR_SAMPLE_MARGIN, tEdgeSizes, 0);
                    int tEdgeSize = tEdgeSizes[tFontFaceIndexByTab];
                    // The position is moved out by half the edge width so that the outline stays
                    // inside the margin. Example: an edge of 6 gives a half of 3, so tTop = 16 -
                    // 3 = 13 and tBottom = 96 - 16 + 3 = 83.
                    int tEdgeHalf = tEdgeSize / 2;
                    int tTop = TabPageFontManager.COLOR_SAMPLE_MARGIN - tEdgeHalf;
                    int tBottom = this.mPanelColorSamples[oKaraokeFontIndex].Height - TabPageFontManager.COLOR_SAMPLE_MARGIN + tEdgeHalf;
                    int tTopForShadow = tTop + tKaraokeFont.ShadowSlide.X;
                    int tBottomForShadow = tBottom + tKaraokeFont.ShadowSlide.Y;
                    // Only the first path gets wipe times. The sample time 1 passed to DrawLyrics
                    // below lies between this BeginTime of 0 and EndTime of 2.
                    tGraphicsPaths[0].BeginTime = 0;
                    tGraphicsPaths[0].EndTime = 2;
                    // The array holds the before-wipe brush at 0 and the after-wipe brush at 1. It
                    // is filled once for the shadow pass and again for the main pass.
                    Brush[] tBrushes = new Brush[2];
                    List<DrawGraphicsPath> tShadowPaths = null;
                    // The shadow is drawn first from shifted copies of the paths, so the main text
                    // is painted over it.
                    if (this.MainForm.mCurrentProjectSettings.KaraokeFonts[oKaraokeFontIndex].UseShadow)
                    {
                        Pen[] tShadowPens = NkmCommon.CreatePens(tKaraokeFont, tEdgeSizes, 1,
                            tTopForShadow, tBottomForShadow, ColorTabs.ShadowCharBefore, ColorTabs.ShadowCharAfter);
                        tBrushes[0] = tKaraokeFont.BrushInfos[(int)ColorTabs.ShadowCharBefore].CreateBrush(tTopForShadow, tBottomForShadow);
                        tBrushes[1] = tKaraokeFont.BrushInfos[(int)ColorTabs.ShadowCharAfter].CreateBrush(tTopForShadow, tBottomForShadow);
                        tShadowPaths = NkmCommon.CreateShadowGraphicsPath(tGraphicsPaths, tKaraokeFont.ShadowSlide);
                        NkmCommon.DrawLyrics(tGraphics, tShadowPaths, this.mPanelColorSamples[oKaraokeFontIndex].Width, this.mPanelColorSamples[oKaraokeFontIndex].Height,
                            tShadowPens, tBrushes, 1, false, tIsRuby);
                        // Pens and brushes for each pass are released right after use, before the
                        // array is refilled.
                        NkmCommon.DisposePensAndBrushes(tShadowPens, tBrushes);
                    }
                    // The main pass takes its pens from the edge color tabs and its brushes from
                    // the char color tabs, both spanning tTop to tBottom.
                    Pen[] tMainPens = NkmCommon.CreatePens(tKaraokeFont, tEdgeSizes, 1, tTop, tBottom, ColorTabs.MainEdgeBefore, ColorTabs.MainEdgeAfter);
                    tBrushes[0] = tKaraokeFont.BrushInfos[(int)ColorTabs.MainCharBefore].CreateBrush(tTop, tBottom);
                    tBrushes[1] = tKaraokeFont.BrushInfos[(int)ColorTabs.MainCharAfter].CreateBrush(tTop, tBottom);
                    NkmCommon.DrawLyrics(tGraphics, tGraphicsPaths, this.mPanelColorSamples[oKaraokeFontIndex].Width, this.mPanelColorSamples[oKaraokeFontIndex].Height,
                        tMainPens, tBrushes, 1, false, tIsRuby);
                    NkmCommon.DisposePensAndBrushes(tMainPens, tBrushes);
                    // The glyph paths, any shadow paths and the families made for this sample are
                    // all released before the using block ends.
                    foreach (DrawGraphicsPath tGraphicsPath in tGraphicsPaths)
                    {
                        NkmCommon.DisposeResource(tGraphicsPath.GraphicsPath);
                    }
                    if (tShadowPaths != null)
                    {
                        foreach (DrawGraphicsPath tGraphicsPath in tShadowPaths)
                        {
                            NkmCommon.DisposeResource(tGraphicsPath.GraphicsPath);
                        }
                    }
                    foreach (FontFamily tFontFamily in tFontFamilies)
                    {
                        NkmCommon.DisposeResource(tFontFamily);
                    }
                }
                this.mPanelColorSamples[oKaraokeFontIndex].Invalidate();
            }
            catch (Exception tException)
            {
                // A drawing failure is only logged, and the sample keeps whatever was drawn before
                // the error.
                this.MainForm.mLogWriter.ShowLogMessage(TraceEventType.Error, "色のサンプル更新時エラー：\n" + tException.Message);
            }
        }

        /// <summary>
        /// 色の指定方法に合わせて、色を指定するコンポーネントの有効・無効を設定します。
        /// </summary>
        /// <param name="oKaraokeFontIndex">字幕フォント設定のインデックス</param>
        /// <param name="oColorIndex">色の TabPage へのインデックス</param>
        private void UpdateColorComponentsEnabled(int oKaraokeFontIndex, int oColorIndex)
        {
            // Solid enables only the solid row's R/G/B boxes. Gradient and mille-feuille enable
            // the gradient boxes, the position box and both marker buttons.
            bool tEnabled = this.MainForm.mCurrentProjectSettings.KaraokeFonts[oKaraokeFontIndex].BrushInfos[oColorIndex].Type == BrushType.Solid;
            this.mTextBoxUniColorRs[oKaraokeFontIndex][oColorIndex].Enabled = tEnabled;
            this.mTextBoxUniColorGs[oKaraokeFontIndex][oColorIndex].Enabled = tEnabled;
            this.mTextBoxUniColorBs[oKaraokeFontIndex][oColorIndex].Enabled = tEnabled;
            bool tNotEnabled = !tEnabled;
            this.mTextBoxGradientRs[oKaraokeFontIndex][oColorIndex].Enabled = tNotEnabled;
            this.mTextBoxGradientGs[oKaraokeFontIndex][oColorIndex].Enabled = tNotEnabled;
            this.mTextBoxGradientBs[oKaraokeFontIndex][oColorIndex].Enabled = tNotEnabled;
            this.mTextBoxGradientPoses[oKaraokeFontIndex][oColorIndex].Enabled = tNotEnabled;
            this.mButtonAddGradients[oKaraokeFontIndex][oColorIndex].Enabled = tNotEnabled;
            this.mButtonRemoveGradients[oKaraokeFontIndex][oColorIndex].Enabled = tNotEnabled;
        }

        /// <summary>
        /// 色のグラデーション用のマーカーの位置を指すテキストボックスを位置情報に基づいて更新します。
        /// </summary>
        /// <param name="oKaraokeFontIndex">字幕フォント設定のインデックス</param>
        /// <param name="oColorIndex">色の TabPage へのインデックス</param>
        private void UpdateGradientPos(int oKaraokeFontIndex, int oColorIndex)
        {
            // The flag is cleared at the end without condition. A caller that needs it to stay
            // set, such as UpdateSubPage, must set it again afterwards.
            this.mAreComponentsUpdating = true;
            BrushInfo tBrushInfo = this.MainForm.mCurrentProjectSettings.KaraokeFonts[oKaraokeFontIndex].BrushInfos[oColorIndex];
            int tIndex = this.mMultiMarkerGradients[oKaraokeFontIndex][oColorIndex].SelectedIndex;
            if (tIndex >= 0)
            {
                // Positions are stored as fractions and shown as percent with one decimal.
                // Example: 0.25 shows as 25.0, and with no selection the box is emptied.
                this.mTextBoxGradientPoses[oKaraokeFontIndex][oColorIndex].Text =
                    (tBrushInfo.GradientPositions[tIndex] * 100).ToString("F1");
            }
            else
            {
                this.mTextBoxGradientPoses[oKaraokeFontIndex][oColorIndex].Text = null;
            }
            this.mAreComponentsUpdating = false;
        }

        /// <summary>
        /// 色のグラデーション用の色を入力するテキストボックスを色情報に基づいて更新します。
        /// </summary>
        /// <param name="oKaraokeFontIndex">字幕フォント設定のインデックス</param>
        /// <param name="oColorIndex">色の TabPage へのインデックス</param>
        private void UpdateGradientRgb(int oKaraokeFontIndex, int oColorIndex)
        {
            this.mAreComponentsUpdating = true;
            BrushInfo tBrushInfo = this.MainForm.mCurrentProjectSettings.KaraokeFonts[oKaraokeFontIndex].BrushInfos[oColorIndex];
            int tIndex = this.mMultiMarkerGradients[oKaraokeFontIndex][oColorIndex].SelectedIndex;
            if (tIndex >= 0)
            {
                // The selected marker's color goes only into the box set UpdateTextBoxColor picks
                // for the current specify type. With no selection, all four boxes are emptied.
                Color sRgb = tBrushInfo.GradientColors[tIndex];
                this.UpdateTextBoxColor(
                    this.mTextBoxGradientRs[oKaraokeFontIndex][oColorIndex],
                    this.mTextBoxGradientGs[oKaraokeFontIndex][oColorIndex],
                    this.mTextBoxGradientBs[oKaraokeFontIndex][oColorIndex],
                    this.mTextBoxGradientWebs[oKaraokeFontIndex][oColorIndex],
                    sRgb);
            }
            else
            {
                this.mTextBoxGradientRs[oKaraokeFontIndex][oColorIndex].Text = null;
                this.mTextBoxGradientGs[oKaraokeFontIndex][oColorIndex].Text = null;
                this.mTextBoxGradientBs[oKaraokeFontIndex][oColorIndex].Text = null;
                this.mTextBoxGradientWebs[oKaraokeFontIndex][oColorIndex].Text = null;
            }
            this.mAreComponentsUpdating = false;
        }

        /// <summary>
        /// 色のグラデーションのサンプルを現在の設定に基づいて更新します。
        /// </summary>
        /// <param name="oKaraokeFontIndex">字幕フォント設定のインデックス</param>
        /// <param name="oColorIndex">色の TabPage へのインデックス</param>
        private void UpdateGradientSample(int oKaraokeFontIndex, int oColorIndex)
        {
            Panel tPanel = this.mPanelGradientSamples[oKaraokeFontIndex][oColorIndex];
            // The bitmap is sized from the panel, and the brush spans 0 to the panel height, so
            // the full color range fits the strip.
            Bitmap tBitmap = new Bitmap(tPanel.Width, tPanel.Height, PixelFormat.Format24bppRgb);
            using (Graphics tGraphics = Graphics.FromImage(tBitmap))
            {
                BrushInfo tBrushInfo = this.MainForm.mCurrentProjectSettings.KaraokeFonts[oKaraokeFontIndex].BrushInfos[oColorIndex];
                // Mille-feuille uses the tile brush. Every other type, Solid included, draws the
                // gradient from the marker colors.
                using (Brush tBrush = (tBrushInfo.Type == BrushType.MilleFeuille)
                    ? tBrushInfo.CreateTileBrush(0, tPanel.Height)
                    : tBrushInfo.CreateGradientBrush(0, tPanel.Height))
                {
                    tGraphics.FillRectangle(tBrush, 0, 0, tPanel.Width, tPanel.Height);
                }
            }
            // Each call makes a new bitmap and assigns it, which repaints the panel. The bitmap it
            // replaces is disposed.
            Image tOldImage = tPanel.BackgroundImage;
            tPanel.BackgroundImage = tBitmap;
            if (tOldImage != null)
            {
                tOldImage.Dispose();
            }
        }

        /// <summary>
        /// 「フォントサイズ」「縁の幅」テキストボックスの内容を、必要ならフォント情報の指定したプロパティに反映します。
        /// </summary>
        /// <param name="oPropertyName">プロパティの名前</param>
        /// <param name="oTextBox">文字列を取り出すテキストボックス</param>
        private bool UpdateSizeFromTextBoxIfNeeded(string oPropertyName, object oTextBox)
        {
            TextBox tTextBox = (TextBox)oTextBox;
            int tIndex = this.FindSubPage(tTextBox);
            int tFontIndex = this.FindFontFacePage(tTextBox, tIndex);
            int tValue;
            // A blank box is stored as -1, which UpdateSubPage shows as blank again. Unparsable
            // text becomes 0 through int.TryParse. Example: '' gives -1, '40' gives 40 and 'x'
            // gives 0.
            if (string.IsNullOrEmpty(tTextBox.Text))
            {
                tValue = -1;
            }
            else
            {
                int.TryParse(tTextBox.Text, out tValue);
            }
            // The property is found by name on the FontInfos element at run time and its value
            // cast to int, so oPropertyName must name an int property on that type.
            PropertyInfo tPropertyInfo = this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].FontInfos[tFontIndex].GetType().GetProperty(oPropertyName);
            if ((int)tPropertyInfo.GetValue(this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].FontInfos[tFontIndex]) == tValue)
            {
                // The return value reports whether the model changed; the two callers here do not
                // use it.
                return false;
            }
            tPropertyInfo.SetValue(this.MainForm.mCurrentProjectSettings.KaraokeFonts[tIndex].FontInfos[tFontIndex], tValue);
            this.SetDirty(true);
            this.UpdateColorSample(tIndex);
            return true;
        }

        /// <summary>
        /// 指定した字幕フォント設定のコンポーネント群を現在の設定に基づいて更新します。
        /// </summary>
        /// <param name="oIndex">字幕フォント設定のインデックス</param>
        private void UpdateSubPage(int oIndex)
        {
            // mAreComponentsUpdating stops the R/G/B and position box handlers. The other handlers
            // return early because each value written into a control equals the model value it
            // came from.
            this.mAreComponentsUpdating = true;
            KaraokeFont tKaraokeFont = this.MainForm.mCurrentProjectSettings.KaraokeFonts[oIndex];
            this.UpdateSubPageText(oIndex);
            this.mTextBoxFontSettingsNames[oIndex].Text = tKaraokeFont.Name;
            this.mCheckBoxUseShadows[oIndex].Checked = tKaraokeFont.UseShadow;
            this.mTextBoxShadowSlideXs[oIndex].Text = tKaraokeFont.ShadowSlide.X.ToString();
            this.mTextBoxShadowSlideYs[oIndex].Text = tKaraokeFont.ShadowSlide.Y.ToString();

            // 配色のコンポーネントを更新する
            for (int j = 0; j < (int)ColorTabs.End; j++)
            {
                BrushInfo tBrushInfo = this.MainForm.mCurrentProjectSettings.KaraokeFonts[oIndex].BrushInfos[j];
                this.mRadioButtonUniColors[oIndex][j].Checked = tBrushInfo.Type == BrushType.Solid;
                this.UpdateUniColorSample(oIndex, j);
                this.UpdateTextBoxColor(
                    this.mTextBoxUniColorRs[oIndex][j],
                    this.mTextBoxUniColorGs[oIndex][j],
                    this.mTextBoxUniColorBs[oIndex][j],
                    this.mTextBoxUniColorWebs[oIndex][j],
                    tBrushInfo.SolidColor);

                this.mRadioButtonGradients[oIndex][j].Checked = tBrushInfo.Type == BrushType.Gradient;
                this.UpdateGradientSample(oIndex, j);
                // Marker positions are given to the control before UpdateGradientRgb, which reads
                // the control's SelectedIndex to choose the color it shows.
                this.mMultiMarkerGradients[oIndex][j].Positions = tBrushInfo.GradientPositions;
                this.UpdateGradientRgb(oIndex, j);

                this.mRadioButtonTiles[oIndex][j].Checked = tBrushInfo.Type == BrushType.MilleFeuille;
                this.UpdateColorComponentsEnabled(oIndex, j);
                this.mAreComponentsUpdating = true; // UpdateGradientRgb() で解除されるため、再設定する
            }

            // Set fonts.
            for (int i = 0; i < (int)FontFaceTabs.End; i++)
            {
                // A name not found in the list selects index 0, the follow entry.
                int tIndex = this.mComboBoxFonts[oIndex][i].FindStringExact(tKaraokeFont.FontInfos[i].FontName);
                if (tIndex < 0)
                {
                    tIndex = 0;
                }
                this.mComboBoxFonts[oIndex][i].SelectedIndex = tIndex;
                this.mCheckBoxBolds[oIndex][i].Checked = tKaraokeFont.FontInfos[i].FontStyle == FontStyle.Bold;
                // A negative size is shown as a blank box, matching the -1 that a blank box
                // stores.
                if (tKaraokeFont.FontInfos[i].CharSize < 0)
                {
                    this.mTextBoxCharSizes[oIndex][i].Text = null;
                }
                else
                {
                    this.mTextBoxCharSizes[oIndex][i].Text = tKaraokeFont.FontInfos[i].CharSize.ToString();
                }
                if (tKaraokeFont.FontInfos[i].EdgeSize < 0)
                {
                    this.mTextBoxEdgeSizes[oIndex][i].Text = null;
                }
                else
                {
                    this.mTextBoxEdgeSizes[oIndex][i].Text = tKaraokeFont.FontInfos[i].EdgeSize.ToString();
                }
                this.UpdateCheckBoxBoldEnabled(oIndex, i);
            }
            // The sample is drawn once after all controls are set, and the flag is cleared last.
            this.UpdateColorSample(oIndex);
            this.mAreComponentsUpdating = false;
        }

        /// <summary>
        /// サブページのタブの文字列を現在の設定に基づいて更新します。
        /// </summary>
        /// <param name="oIndex">字幕フォント設定のインデックス</param>
        private void UpdateSubPageText(int oIndex)
        {
            // The tab caption is the setting's name, so editing the name box renames the tab.
            this.mSubPages[oIndex].Text = this.MainForm.mCurrentProjectSettings.KaraokeFonts[oIndex].Name;
        }

        /// <summary>
        /// 指定した色で TextBox の中身を書き換えます。
        /// </summary>
        /// <param name="oTextBoxR">赤成分のテキストボックス</param>
        /// <param name="oTextBoxG">緑成分のテキストボックス</param>
        /// <param name="oTextBoxB">青成分のテキストボックス</param>
        /// <param name="oTextBoxWeb">色を表す Web コードを入力したテキストボックス</param>
        /// <param name="oColor">色</param>
        private void UpdateTextBoxColor(TextBox oTextBoxR, TextBox oTextBoxG, TextBox oTextBoxB, TextBox oTextBoxWeb, Color oColor)
        {
            // Only the box set for the current ColorSpecifyType is written; the other set keeps
            // its old text. The hex form writes each channel as two uppercase digits without
            // alpha: R 255, G 128, B 0 gives FF8000.
            if (this.MainForm.mNicoKaraMakerSettings.ColorSpecifyType == ColorSpecifyType.Rgb)
            {
                oTextBoxR.Text = oColor.R.ToString();
                oTextBoxG.Text = oColor.G.ToString();
                oTextBoxB.Text = oColor.B.ToString();
            }
            else
            {
                oTextBoxWeb.Text =
                    oColor.R.ToString("X2") +
                    oColor.G.ToString("X2") +
                    oColor.B.ToString("X2");
            }
        }

        /// <summary>
        /// 色の単色のサンプルを現在の設定に基づいて更新します。
        /// </summary>
        /// <param name="oKaraokeFontIndex">字幕フォント設定のインデックス</param>
        /// <param name="oColorIndex">色の TabPage へのインデックス</param>
        private void UpdateUniColorSample(int oKaraokeFontIndex, int oColorIndex)
        {
            BrushInfo tBrushInfo = this.MainForm.mCurrentProjectSettings.KaraokeFonts[oKaraokeFontIndex].BrushInfos[oColorIndex];
            // The solid sample panel simply takes the solid color as its background.
            this.mPanelUniColorSamples[oKaraokeFontIndex][oColorIndex].BackColor = tBrushInfo.SolidColor;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Elvelio.NkmShared;

namespace NicoKaraMaker
{
    /// <summary>
    /// 自動調整（区切り・スタイル）の方式を選んで設定するウィンドウです。
    /// </summary>
    public partial class FormAutoLine : Form
    {
        /// <summary>
        /// 自動調整の種類。
        /// </summary>
        public AddOnType AddOnType { get; set; }
        /// <summary>
        /// 選択肢となる自動調整処理系のリスト。
        /// </summary>
        public List<LineAddOn> LineAddOns { get; set; }
        /// <summary>
        /// 自動調整の設定（呼び出し元の設定そのもの）。
        /// </summary>
        public SortedDictionary<string, string> AutoStyleSettings { get; set; }

        /// <summary>
        /// 新インスタンスを初期化します。
        /// </summary>
        public FormAutoLine()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 最後に選択された処理系の ID を記録する設定のキーを取得します。
        /// </summary>
        /// <returns>
        /// 設定のキー。
        /// </returns>
        private string LastSelectedKey()
        {
            if (this.AddOnType == AddOnType.LineStylist)
            {
                return NkmCommon.AUTO_STYLE_SETTINGS_LAST_SELECTED_LINE_STYLIST;
            }
            return NkmCommon.AUTO_STYLE_SETTINGS_LAST_SELECTED_LINE_BREAKER;
        }

        /// <summary>
        /// OK ボタンのクリックイベントハンドラです。
        /// </summary>
        /// <param name="oSender">
        /// イベントの発生源。
        /// </param>
        /// <param name="oEventArgs">
        /// イベント引数。
        /// </param>
        private void ButtonOK_Click(object oSender, EventArgs oEventArgs)
        {
            LineAddOn aLineAddOn = this.LineAddOns[this.ListBoxAddOns.SelectedIndex];

            // The dialog stays open until the add-on accepts its settings.
            if (aLineAddOn.CheckInput() != DialogResult.OK)
            {
                return;
            }

            this.AutoStyleSettings[this.LastSelectedKey()] = aLineAddOn.ID;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// フォームのロードイベントハンドラです。
        /// </summary>
        /// <param name="oSender">
        /// イベントの発生源。
        /// </param>
        /// <param name="oEventArgs">
        /// イベント引数。
        /// </param>
        private void FormAutoLine_Load(object oSender, EventArgs oEventArgs)
        {
            if (this.AddOnType == AddOnType.LineStylist)
            {
                this.Text = "自動でスタイルを設定";
            }
            else
            {
                this.Text = "自動で区切りを挿入";
            }

            // The last chosen add-on is selected again; with none, or an ID no longer listed, the
            // first one is.
            int aSelectedIndex = 0;
            string aLastSelectedID;
            this.AutoStyleSettings.TryGetValue(this.LastSelectedKey(), out aLastSelectedID);
            for (int i = 0; i < this.LineAddOns.Count; i++)
            {
                this.ListBoxAddOns.Items.Add(this.LineAddOns[i].Name);
                if (this.LineAddOns[i].ID == aLastSelectedID)
                {
                    aSelectedIndex = i;
                }
            }
            this.ListBoxAddOns.SelectedIndex = aSelectedIndex;
        }

        /// <summary>
        /// 処理系リストの選択が変更された際のイベントハンドラです。
        /// </summary>
        /// <param name="oSender">
        /// イベントの発生源。
        /// </param>
        /// <param name="oEventArgs">
        /// イベント引数。
        /// </param>
        private void ListBoxAddOns_SelectedIndexChanged(object oSender, EventArgs oEventArgs)
        {
            if (this.ListBoxAddOns.SelectedIndex < 0)
            {
                return;
            }
            LineAddOn aLineAddOn = this.LineAddOns[this.ListBoxAddOns.SelectedIndex];

            this.LabelDescription.Text = aLineAddOn.Description;

            // The previous add-on's panel is dropped; a new one is made each time, since the
            // add-on keeps its controls in fields that UpdateComponents fills.
            Control[] aOldControls = new Control[this.PanelSettings.Controls.Count];
            this.PanelSettings.Controls.CopyTo(aOldControls, 0);
            this.PanelSettings.Controls.Clear();
            foreach (Control aControl in aOldControls)
            {
                aControl.Dispose();
            }

            Panel aPanel = aLineAddOn.CreateSettingsPanel();
            if (aPanel != null)
            {
                this.PanelSettings.Controls.Add(aPanel);
                aLineAddOn.UpdateComponents();
            }
        }
    }
}

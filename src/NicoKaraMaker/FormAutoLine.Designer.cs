namespace NicoKaraMaker
{
    partial class FormAutoLine
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.LabelAddOns = new System.Windows.Forms.Label();
            this.ListBoxAddOns = new System.Windows.Forms.ListBox();
            this.LabelDescription = new System.Windows.Forms.Label();
            this.PanelSettings = new System.Windows.Forms.Panel();
            this.ButtonOK = new System.Windows.Forms.Button();
            this.ButtonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // LabelAddOns
            // 
            this.LabelAddOns.Location = new System.Drawing.Point(16, 16);
            this.LabelAddOns.Name = "LabelAddOns";
            this.LabelAddOns.Size = new System.Drawing.Size(200, 20);
            this.LabelAddOns.TabIndex = 0;
            this.LabelAddOns.Text = "方式：";
            this.LabelAddOns.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ListBoxAddOns
            // 
            this.ListBoxAddOns.FormattingEnabled = true;
            this.ListBoxAddOns.Location = new System.Drawing.Point(16, 40);
            this.ListBoxAddOns.Name = "ListBoxAddOns";
            this.ListBoxAddOns.Size = new System.Drawing.Size(200, 232);
            this.ListBoxAddOns.TabIndex = 1;
            this.ListBoxAddOns.SelectedIndexChanged += new System.EventHandler(this.ListBoxAddOns_SelectedIndexChanged);
            // 
            // LabelDescription
            // 
            this.LabelDescription.Location = new System.Drawing.Point(232, 16);
            this.LabelDescription.Name = "LabelDescription";
            this.LabelDescription.Size = new System.Drawing.Size(336, 64);
            this.LabelDescription.TabIndex = 2;
            // 
            // PanelSettings
            // 
            this.PanelSettings.Location = new System.Drawing.Point(232, 88);
            this.PanelSettings.Name = "PanelSettings";
            this.PanelSettings.Size = new System.Drawing.Size(336, 184);
            this.PanelSettings.TabIndex = 3;
            // 
            // ButtonOK
            // 
            this.ButtonOK.Location = new System.Drawing.Point(384, 288);
            this.ButtonOK.Name = "ButtonOK";
            this.ButtonOK.Size = new System.Drawing.Size(88, 28);
            this.ButtonOK.TabIndex = 4;
            this.ButtonOK.Text = "OK";
            this.ButtonOK.UseVisualStyleBackColor = true;
            this.ButtonOK.Click += new System.EventHandler(this.ButtonOK_Click);
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.Location = new System.Drawing.Point(480, 288);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(88, 28);
            this.ButtonCancel.TabIndex = 5;
            this.ButtonCancel.Text = "キャンセル";
            this.ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // FormAutoLine
            // 
            this.AcceptButton = this.ButtonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.ButtonCancel;
            this.ClientSize = new System.Drawing.Size(584, 332);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.ButtonOK);
            this.Controls.Add(this.PanelSettings);
            this.Controls.Add(this.LabelDescription);
            this.Controls.Add(this.ListBoxAddOns);
            this.Controls.Add(this.LabelAddOns);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAutoLine";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FormAutoLine";
            this.Load += new System.EventHandler(this.FormAutoLine_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label LabelAddOns;
        private System.Windows.Forms.ListBox ListBoxAddOns;
        private System.Windows.Forms.Label LabelDescription;
        private System.Windows.Forms.Panel PanelSettings;
        private System.Windows.Forms.Button ButtonOK;
        private System.Windows.Forms.Button ButtonCancel;
    }
}

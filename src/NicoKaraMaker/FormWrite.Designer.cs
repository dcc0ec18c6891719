namespace NicoKaraMaker
{
    partial class FormWrite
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
            this.components = new System.ComponentModel.Container();
            this.PanelScreen = new System.Windows.Forms.Panel();
            this.LabelSourceMovie = new System.Windows.Forms.Label();
            this.LabelLyrics = new System.Windows.Forms.Label();
            this.LabelDestMovie = new System.Windows.Forms.Label();
            this.LabelDestFormat = new System.Windows.Forms.Label();
            this.ProgressBarWrite = new System.Windows.Forms.ProgressBar();
            this.LabelFrames = new System.Windows.Forms.Label();
            this.ButtonCancel = new System.Windows.Forms.Button();
            this.TimerProgress = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // PanelScreen
            // 
            this.PanelScreen.BackColor = System.Drawing.Color.Black;
            this.PanelScreen.Location = new System.Drawing.Point(16, 16);
            this.PanelScreen.Name = "PanelScreen";
            this.PanelScreen.Size = new System.Drawing.Size(320, 180);
            this.PanelScreen.TabIndex = 0;
            // 
            // LabelSourceMovie
            // 
            this.LabelSourceMovie.AutoEllipsis = true;
            this.LabelSourceMovie.Location = new System.Drawing.Point(352, 16);
            this.LabelSourceMovie.Name = "LabelSourceMovie";
            this.LabelSourceMovie.Size = new System.Drawing.Size(336, 20);
            this.LabelSourceMovie.TabIndex = 1;
            this.LabelSourceMovie.Text = "元動画：";
            this.LabelSourceMovie.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // LabelLyrics
            // 
            this.LabelLyrics.AutoEllipsis = true;
            this.LabelLyrics.Location = new System.Drawing.Point(352, 44);
            this.LabelLyrics.Name = "LabelLyrics";
            this.LabelLyrics.Size = new System.Drawing.Size(336, 20);
            this.LabelLyrics.TabIndex = 2;
            this.LabelLyrics.Text = "歌詞ファイル：";
            this.LabelLyrics.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // LabelDestMovie
            // 
            this.LabelDestMovie.AutoEllipsis = true;
            this.LabelDestMovie.Location = new System.Drawing.Point(352, 72);
            this.LabelDestMovie.Name = "LabelDestMovie";
            this.LabelDestMovie.Size = new System.Drawing.Size(336, 20);
            this.LabelDestMovie.TabIndex = 3;
            this.LabelDestMovie.Text = "出力先：";
            this.LabelDestMovie.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // LabelDestFormat
            // 
            this.LabelDestFormat.AutoEllipsis = true;
            this.LabelDestFormat.Location = new System.Drawing.Point(352, 100);
            this.LabelDestFormat.Name = "LabelDestFormat";
            this.LabelDestFormat.Size = new System.Drawing.Size(336, 20);
            this.LabelDestFormat.TabIndex = 4;
            this.LabelDestFormat.Text = "出力形式：";
            this.LabelDestFormat.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ProgressBarWrite
            // 
            this.ProgressBarWrite.Location = new System.Drawing.Point(16, 212);
            this.ProgressBarWrite.Name = "ProgressBarWrite";
            this.ProgressBarWrite.Size = new System.Drawing.Size(520, 24);
            this.ProgressBarWrite.TabIndex = 5;
            // 
            // LabelFrames
            // 
            this.LabelFrames.Location = new System.Drawing.Point(544, 212);
            this.LabelFrames.Name = "LabelFrames";
            this.LabelFrames.Size = new System.Drawing.Size(144, 24);
            this.LabelFrames.TabIndex = 6;
            this.LabelFrames.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.Location = new System.Drawing.Point(600, 252);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(88, 28);
            this.ButtonCancel.TabIndex = 7;
            this.ButtonCancel.Text = "中止";
            this.ButtonCancel.UseVisualStyleBackColor = true;
            this.ButtonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
            // 
            // TimerProgress
            // 
            this.TimerProgress.Tick += new System.EventHandler(this.TimerProgress_Tick);
            // 
            // FormWrite
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.ButtonCancel;
            this.ClientSize = new System.Drawing.Size(704, 296);
            this.ControlBox = false;
            this.Controls.Add(this.PanelScreen);
            this.Controls.Add(this.LabelSourceMovie);
            this.Controls.Add(this.LabelLyrics);
            this.Controls.Add(this.LabelDestMovie);
            this.Controls.Add(this.LabelDestFormat);
            this.Controls.Add(this.ProgressBarWrite);
            this.Controls.Add(this.LabelFrames);
            this.Controls.Add(this.ButtonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormWrite";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "動画出力";
            this.Shown += new System.EventHandler(this.FormWrite_Shown);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel PanelScreen;
        private System.Windows.Forms.Label LabelSourceMovie;
        private System.Windows.Forms.Label LabelLyrics;
        private System.Windows.Forms.Label LabelDestMovie;
        private System.Windows.Forms.Label LabelDestFormat;
        private System.Windows.Forms.ProgressBar ProgressBarWrite;
        private System.Windows.Forms.Label LabelFrames;
        private System.Windows.Forms.Button ButtonCancel;
        private System.Windows.Forms.Timer TimerProgress;
    }
}

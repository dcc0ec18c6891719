namespace NicoKaraMaker
{
    partial class FormNicoKaraMaker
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
            this.MenuStripMain = new System.Windows.Forms.MenuStrip();
            this.ToolStripMenuItemFile = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemNewProject = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemOpenProject = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemSaveProject = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemSaveProjectAs = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripSeparatorFile = new System.Windows.Forms.ToolStripSeparator();
            this.ToolStripMenuItemExit = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemUseBooster = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemColorSpecifyType = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemColorSpecifyTypeRgb = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemColorSpecifyTypeWebCode = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemCheckUpdate = new System.Windows.Forms.ToolStripMenuItem();
            this.TabControlMain = new System.Windows.Forms.TabControl();
            this.TabPageWelcome = new System.Windows.Forms.TabPage();
            this.LabelWelcome1 = new System.Windows.Forms.Label();
            this.LabelWelcome2 = new System.Windows.Forms.Label();
            this.ButtonNewProject = new System.Windows.Forms.Button();
            this.ButtonOpenProject = new System.Windows.Forms.Button();
            this.LabelProjectInfo = new System.Windows.Forms.Label();
            this.LabelProjectPath = new System.Windows.Forms.Label();
            this.TabPageSource = new System.Windows.Forms.TabPage();
            this.LabelSourceMoviePath = new System.Windows.Forms.Label();
            this.TextBoxSourceMoviePath = new System.Windows.Forms.TextBox();
            this.ButtonBrowseSourceMovie = new System.Windows.Forms.Button();
            this.LabelLyricsPath = new System.Windows.Forms.Label();
            this.TextBoxLyricsPath = new System.Windows.Forms.TextBox();
            this.ButtonBrowseLyrics = new System.Windows.Forms.Button();
            this.LabelSource = new System.Windows.Forms.Label();
            this.TabPageRuby = new System.Windows.Forms.TabPage();
            this.DataGridViewLyrics = new System.Windows.Forms.DataGridView();
            this.ButtonPrevKanji = new System.Windows.Forms.Button();
            this.ButtonNextKanji = new System.Windows.Forms.Button();
            this.ButtonEnlargeLeft = new System.Windows.Forms.Button();
            this.ButtonEnlargeRight = new System.Windows.Forms.Button();
            this.LabelRuby = new System.Windows.Forms.Label();
            this.TextBoxRuby = new System.Windows.Forms.TextBox();
            this.ButtonSetRuby = new System.Windows.Forms.Button();
            this.CheckBoxManualTime = new System.Windows.Forms.CheckBox();
            this.LabelRubyBeginTime = new System.Windows.Forms.Label();
            this.TextBoxRubyBeginTime = new System.Windows.Forms.TextBox();
            this.LabelRubyEndTime = new System.Windows.Forms.Label();
            this.TextBoxRubyEndTime = new System.Windows.Forms.TextBox();
            this.TabPageFont = new System.Windows.Forms.TabPage();
            this.LabelFont = new System.Windows.Forms.Label();
            this.TabControlFont = new System.Windows.Forms.TabControl();
            this.TabPageLayout = new System.Windows.Forms.TabPage();
            this.LabelLayout = new System.Windows.Forms.Label();
            this.TabControlLayout = new System.Windows.Forms.TabControl();
            this.TabPageStyle = new System.Windows.Forms.TabPage();
            this.DataGridViewStyle = new System.Windows.Forms.DataGridView();
            this.ColumnIndex = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnShowBeginTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnLyricsBeginTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnLyricsEndTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnShowEndTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnLyrics = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnFont = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.ColumnLayout = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.ButtonPageBreak = new System.Windows.Forms.Button();
            this.ButtonParagraphBreak = new System.Windows.Forms.Button();
            this.ButtonDeleteBreak = new System.Windows.Forms.Button();
            this.ButtonAutoBreak = new System.Windows.Forms.Button();
            this.ButtonAutoStyle = new System.Windows.Forms.Button();
            this.TabPagePreview = new System.Windows.Forms.TabPage();
            this.TabPageWrite = new System.Windows.Forms.TabPage();
            this.LabelDestMoviePath = new System.Windows.Forms.Label();
            this.TextBoxDestMoviePath = new System.Windows.Forms.TextBox();
            this.ButtonBrowseDestMovie = new System.Windows.Forms.Button();
            this.LabelDestFormat = new System.Windows.Forms.Label();
            this.ComboBoxDestFormat = new System.Windows.Forms.ComboBox();
            this.LabelDestInfo = new System.Windows.Forms.Label();
            this.CheckBoxDoubleFrame = new System.Windows.Forms.CheckBox();
            this.ButtonSaveProject = new System.Windows.Forms.Button();
            this.ButtonWrite = new System.Windows.Forms.Button();
            this.LabelUploadInfo1 = new System.Windows.Forms.Label();
            this.LinkLabelUploadInfo2 = new System.Windows.Forms.LinkLabel();
            this.LabelUploadInfo3 = new System.Windows.Forms.Label();
            this.ButtonNext = new System.Windows.Forms.Button();
            this.StatusStripMain = new System.Windows.Forms.StatusStrip();
            this.ToolStripStatusLabelMain = new System.Windows.Forms.ToolStripStatusLabel();
            this.ToolTipMain = new System.Windows.Forms.ToolTip(this.components);
            this.TimerFlashLabel = new System.Windows.Forms.Timer(this.components);
            this.FileSystemWatcherLyrics = new System.IO.FileSystemWatcher();
            this.OpenProjectDialog = new System.Windows.Forms.OpenFileDialog();
            this.SaveProjectDialog = new System.Windows.Forms.SaveFileDialog();
            this.OpenSourceMovieDialog = new System.Windows.Forms.OpenFileDialog();
            this.OpenLyricsDialog = new System.Windows.Forms.OpenFileDialog();
            this.OpenKaraokeFontDialog = new System.Windows.Forms.OpenFileDialog();
            this.SaveKaraokeFontDialog = new System.Windows.Forms.SaveFileDialog();
            this.OpenKaraokeLayoutDialog = new System.Windows.Forms.OpenFileDialog();
            this.SaveKaraokeLayoutDialog = new System.Windows.Forms.SaveFileDialog();
            this.SaveDestMovieDialog = new System.Windows.Forms.SaveFileDialog();
            this.MenuStripMain.SuspendLayout();
            this.TabControlMain.SuspendLayout();
            this.TabPageWelcome.SuspendLayout();
            this.TabPageSource.SuspendLayout();
            this.TabPageRuby.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewLyrics)).BeginInit();
            this.TabPageFont.SuspendLayout();
            this.TabPageLayout.SuspendLayout();
            this.TabPageStyle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewStyle)).BeginInit();
            this.TabPageWrite.SuspendLayout();
            this.StatusStripMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.FileSystemWatcherLyrics)).BeginInit();
            this.SuspendLayout();
            // 
            // MenuStripMain
            // 
            this.MenuStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItemFile,
            this.ToolStripMenuItemSettings,
            this.ToolStripMenuItemHelp});
            this.MenuStripMain.Location = new System.Drawing.Point(0, 0);
            this.MenuStripMain.Name = "MenuStripMain";
            this.MenuStripMain.Size = new System.Drawing.Size(896, 24);
            this.MenuStripMain.TabIndex = 0;
            // 
            // ToolStripMenuItemFile
            // 
            this.ToolStripMenuItemFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItemNewProject,
            this.ToolStripMenuItemOpenProject,
            this.ToolStripMenuItemSaveProject,
            this.ToolStripMenuItemSaveProjectAs,
            this.ToolStripSeparatorFile,
            this.ToolStripMenuItemExit});
            this.ToolStripMenuItemFile.Name = "ToolStripMenuItemFile";
            this.ToolStripMenuItemFile.Size = new System.Drawing.Size(68, 20);
            this.ToolStripMenuItemFile.Text = "ファイル(&F)";
            // 
            // ToolStripMenuItemNewProject
            // 
            this.ToolStripMenuItemNewProject.Name = "ToolStripMenuItemNewProject";
            this.ToolStripMenuItemNewProject.Size = new System.Drawing.Size(240, 22);
            this.ToolStripMenuItemNewProject.Text = "新規プロジェクト(&N)";
            this.ToolStripMenuItemNewProject.Click += new System.EventHandler(this.ButtonNewProject_Click);
            // 
            // ToolStripMenuItemOpenProject
            // 
            this.ToolStripMenuItemOpenProject.Name = "ToolStripMenuItemOpenProject";
            this.ToolStripMenuItemOpenProject.Size = new System.Drawing.Size(240, 22);
            this.ToolStripMenuItemOpenProject.Text = "プロジェクトを開く(&O)...";
            this.ToolStripMenuItemOpenProject.Click += new System.EventHandler(this.ButtonOpenProject_Click);
            // 
            // ToolStripMenuItemSaveProject
            // 
            this.ToolStripMenuItemSaveProject.Name = "ToolStripMenuItemSaveProject";
            this.ToolStripMenuItemSaveProject.Size = new System.Drawing.Size(240, 22);
            this.ToolStripMenuItemSaveProject.Text = "プロジェクトを保存(&S)";
            this.ToolStripMenuItemSaveProject.Click += new System.EventHandler(this.ToolStripMenuItemSaveProject_Click);
            // 
            // ToolStripMenuItemSaveProjectAs
            // 
            this.ToolStripMenuItemSaveProjectAs.Name = "ToolStripMenuItemSaveProjectAs";
            this.ToolStripMenuItemSaveProjectAs.Size = new System.Drawing.Size(240, 22);
            this.ToolStripMenuItemSaveProjectAs.Text = "名前を付けてプロジェクトを保存(&A)...";
            this.ToolStripMenuItemSaveProjectAs.Click += new System.EventHandler(this.ToolStripMenuItemSaveProjectAs_Click);
            // 
            // ToolStripSeparatorFile
            // 
            this.ToolStripSeparatorFile.Name = "ToolStripSeparatorFile";
            this.ToolStripSeparatorFile.Size = new System.Drawing.Size(237, 6);
            // 
            // ToolStripMenuItemExit
            // 
            this.ToolStripMenuItemExit.Name = "ToolStripMenuItemExit";
            this.ToolStripMenuItemExit.Size = new System.Drawing.Size(240, 22);
            this.ToolStripMenuItemExit.Text = "終了(&X)";
            this.ToolStripMenuItemExit.Click += new System.EventHandler(this.ToolStripMenuItemExit_Click);
            // 
            // ToolStripMenuItemSettings
            // 
            this.ToolStripMenuItemSettings.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItemUseBooster,
            this.ToolStripMenuItemColorSpecifyType});
            this.ToolStripMenuItemSettings.Name = "ToolStripMenuItemSettings";
            this.ToolStripMenuItemSettings.Size = new System.Drawing.Size(57, 20);
            this.ToolStripMenuItemSettings.Text = "設定(&S)";
            // 
            // ToolStripMenuItemUseBooster
            // 
            this.ToolStripMenuItemUseBooster.CheckOnClick = true;
            this.ToolStripMenuItemUseBooster.Name = "ToolStripMenuItemUseBooster";
            this.ToolStripMenuItemUseBooster.Size = new System.Drawing.Size(240, 22);
            this.ToolStripMenuItemUseBooster.Text = "ブースターを使用する(&B)";
            this.ToolStripMenuItemUseBooster.Click += new System.EventHandler(this.ToolStripMenuItemUseBooster_Click);
            // 
            // ToolStripMenuItemColorSpecifyType
            // 
            this.ToolStripMenuItemColorSpecifyType.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItemColorSpecifyTypeRgb,
            this.ToolStripMenuItemColorSpecifyTypeWebCode});
            this.ToolStripMenuItemColorSpecifyType.Name = "ToolStripMenuItemColorSpecifyType";
            this.ToolStripMenuItemColorSpecifyType.Size = new System.Drawing.Size(240, 22);
            this.ToolStripMenuItemColorSpecifyType.Text = "色の指定方法(&C)";
            // 
            // ToolStripMenuItemColorSpecifyTypeRgb
            // 
            this.ToolStripMenuItemColorSpecifyTypeRgb.Name = "ToolStripMenuItemColorSpecifyTypeRgb";
            this.ToolStripMenuItemColorSpecifyTypeRgb.Size = new System.Drawing.Size(240, 22);
            this.ToolStripMenuItemColorSpecifyTypeRgb.Text = "RGB（10 進数）(&R)";
            this.ToolStripMenuItemColorSpecifyTypeRgb.Click += new System.EventHandler(this.ToolStripMenuItemColorSpecifyTypeRgb_Click);
            // 
            // ToolStripMenuItemColorSpecifyTypeWebCode
            // 
            this.ToolStripMenuItemColorSpecifyTypeWebCode.Name = "ToolStripMenuItemColorSpecifyTypeWebCode";
            this.ToolStripMenuItemColorSpecifyTypeWebCode.Size = new System.Drawing.Size(240, 22);
            this.ToolStripMenuItemColorSpecifyTypeWebCode.Text = "16 進カラーコード(&W)";
            this.ToolStripMenuItemColorSpecifyTypeWebCode.Click += new System.EventHandler(this.ToolStripMenuItemColorSpecifyTypeWebCode_Click);
            // 
            // ToolStripMenuItemHelp
            // 
            this.ToolStripMenuItemHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItemCheckUpdate});
            this.ToolStripMenuItemHelp.Name = "ToolStripMenuItemHelp";
            this.ToolStripMenuItemHelp.Size = new System.Drawing.Size(65, 20);
            this.ToolStripMenuItemHelp.Text = "ヘルプ(&H)";
            // 
            // ToolStripMenuItemCheckUpdate
            // 
            this.ToolStripMenuItemCheckUpdate.Name = "ToolStripMenuItemCheckUpdate";
            this.ToolStripMenuItemCheckUpdate.Size = new System.Drawing.Size(240, 22);
            this.ToolStripMenuItemCheckUpdate.Text = "最新版の確認(&U)";
            this.ToolStripMenuItemCheckUpdate.Click += new System.EventHandler(this.ToolStripMenuItemCheckUpdate_Click);
            // 
            // TabControlMain
            // 
            this.TabControlMain.Controls.Add(this.TabPageWelcome);
            this.TabControlMain.Controls.Add(this.TabPageSource);
            this.TabControlMain.Controls.Add(this.TabPageRuby);
            this.TabControlMain.Controls.Add(this.TabPageFont);
            this.TabControlMain.Controls.Add(this.TabPageLayout);
            this.TabControlMain.Controls.Add(this.TabPageStyle);
            this.TabControlMain.Controls.Add(this.TabPagePreview);
            this.TabControlMain.Controls.Add(this.TabPageWrite);
            this.TabControlMain.Location = new System.Drawing.Point(8, 32);
            this.TabControlMain.Name = "TabControlMain";
            this.TabControlMain.SelectedIndex = 0;
            this.TabControlMain.Size = new System.Drawing.Size(880, 512);
            this.TabControlMain.TabIndex = 1;
            this.TabControlMain.SelectedIndexChanged += new System.EventHandler(this.TabControlMain_SelectedIndexChanged);
            // 
            // TabPageWelcome
            // 
            this.TabPageWelcome.BackColor = System.Drawing.SystemColors.Control;
            this.TabPageWelcome.Controls.Add(this.LabelWelcome1);
            this.TabPageWelcome.Controls.Add(this.LabelWelcome2);
            this.TabPageWelcome.Controls.Add(this.ButtonNewProject);
            this.TabPageWelcome.Controls.Add(this.ButtonOpenProject);
            this.TabPageWelcome.Controls.Add(this.LabelProjectInfo);
            this.TabPageWelcome.Controls.Add(this.LabelProjectPath);
            this.TabPageWelcome.Location = new System.Drawing.Point(4, 22);
            this.TabPageWelcome.Name = "TabPageWelcome";
            this.TabPageWelcome.Size = new System.Drawing.Size(872, 486);
            this.TabPageWelcome.TabIndex = 0;
            this.TabPageWelcome.Text = "ようこそ";
            // 
            // LabelWelcome1
            // 
            this.LabelWelcome1.Location = new System.Drawing.Point(16, 16);
            this.LabelWelcome1.Name = "LabelWelcome1";
            this.LabelWelcome1.Size = new System.Drawing.Size(840, 20);
            this.LabelWelcome1.TabIndex = 0;
            this.LabelWelcome1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // LabelWelcome2
            // 
            this.LabelWelcome2.Location = new System.Drawing.Point(16, 44);
            this.LabelWelcome2.Name = "LabelWelcome2";
            this.LabelWelcome2.Size = new System.Drawing.Size(840, 40);
            this.LabelWelcome2.TabIndex = 1;
            // 
            // ButtonNewProject
            // 
            this.ButtonNewProject.Location = new System.Drawing.Point(16, 96);
            this.ButtonNewProject.Name = "ButtonNewProject";
            this.ButtonNewProject.Size = new System.Drawing.Size(160, 32);
            this.ButtonNewProject.TabIndex = 2;
            this.ButtonNewProject.Text = "新規プロジェクト";
            this.ButtonNewProject.UseVisualStyleBackColor = true;
            this.ButtonNewProject.Click += new System.EventHandler(this.ButtonNewProject_Click);
            // 
            // ButtonOpenProject
            // 
            this.ButtonOpenProject.Location = new System.Drawing.Point(192, 96);
            this.ButtonOpenProject.Name = "ButtonOpenProject";
            this.ButtonOpenProject.Size = new System.Drawing.Size(160, 32);
            this.ButtonOpenProject.TabIndex = 3;
            this.ButtonOpenProject.Text = "プロジェクトを開く";
            this.ButtonOpenProject.UseVisualStyleBackColor = true;
            this.ButtonOpenProject.Click += new System.EventHandler(this.ButtonOpenProject_Click);
            // 
            // LabelProjectInfo
            // 
            this.LabelProjectInfo.Location = new System.Drawing.Point(16, 144);
            this.LabelProjectInfo.Name = "LabelProjectInfo";
            this.LabelProjectInfo.Size = new System.Drawing.Size(840, 20);
            this.LabelProjectInfo.TabIndex = 4;
            this.LabelProjectInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // LabelProjectPath
            // 
            this.LabelProjectPath.Location = new System.Drawing.Point(16, 168);
            this.LabelProjectPath.Name = "LabelProjectPath";
            this.LabelProjectPath.Size = new System.Drawing.Size(840, 20);
            this.LabelProjectPath.TabIndex = 5;
            this.LabelProjectPath.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // TabPageSource
            // 
            this.TabPageSource.BackColor = System.Drawing.SystemColors.Control;
            this.TabPageSource.Controls.Add(this.LabelSourceMoviePath);
            this.TabPageSource.Controls.Add(this.TextBoxSourceMoviePath);
            this.TabPageSource.Controls.Add(this.ButtonBrowseSourceMovie);
            this.TabPageSource.Controls.Add(this.LabelLyricsPath);
            this.TabPageSource.Controls.Add(this.TextBoxLyricsPath);
            this.TabPageSource.Controls.Add(this.ButtonBrowseLyrics);
            this.TabPageSource.Controls.Add(this.LabelSource);
            this.TabPageSource.Location = new System.Drawing.Point(4, 22);
            this.TabPageSource.Name = "TabPageSource";
            this.TabPageSource.Size = new System.Drawing.Size(872, 486);
            this.TabPageSource.TabIndex = 1;
            this.TabPageSource.Text = "素材";
            // 
            // LabelSourceMoviePath
            // 
            this.LabelSourceMoviePath.Location = new System.Drawing.Point(16, 20);
            this.LabelSourceMoviePath.Name = "LabelSourceMoviePath";
            this.LabelSourceMoviePath.Size = new System.Drawing.Size(96, 20);
            this.LabelSourceMoviePath.TabIndex = 0;
            this.LabelSourceMoviePath.Text = "元動画：";
            this.LabelSourceMoviePath.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TextBoxSourceMoviePath
            // 
            this.TextBoxSourceMoviePath.Location = new System.Drawing.Point(112, 20);
            this.TextBoxSourceMoviePath.Name = "TextBoxSourceMoviePath";
            this.TextBoxSourceMoviePath.Size = new System.Drawing.Size(640, 19);
            this.TextBoxSourceMoviePath.TabIndex = 1;
            // 
            // ButtonBrowseSourceMovie
            // 
            this.ButtonBrowseSourceMovie.Location = new System.Drawing.Point(760, 18);
            this.ButtonBrowseSourceMovie.Name = "ButtonBrowseSourceMovie";
            this.ButtonBrowseSourceMovie.Size = new System.Drawing.Size(80, 24);
            this.ButtonBrowseSourceMovie.TabIndex = 2;
            this.ButtonBrowseSourceMovie.Text = "参照...";
            this.ButtonBrowseSourceMovie.UseVisualStyleBackColor = true;
            // 
            // LabelLyricsPath
            // 
            this.LabelLyricsPath.Location = new System.Drawing.Point(16, 56);
            this.LabelLyricsPath.Name = "LabelLyricsPath";
            this.LabelLyricsPath.Size = new System.Drawing.Size(96, 20);
            this.LabelLyricsPath.TabIndex = 3;
            this.LabelLyricsPath.Text = "歌詞ファイル：";
            this.LabelLyricsPath.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TextBoxLyricsPath
            // 
            this.TextBoxLyricsPath.Location = new System.Drawing.Point(112, 56);
            this.TextBoxLyricsPath.Name = "TextBoxLyricsPath";
            this.TextBoxLyricsPath.Size = new System.Drawing.Size(640, 19);
            this.TextBoxLyricsPath.TabIndex = 4;
            // 
            // ButtonBrowseLyrics
            // 
            this.ButtonBrowseLyrics.Location = new System.Drawing.Point(760, 54);
            this.ButtonBrowseLyrics.Name = "ButtonBrowseLyrics";
            this.ButtonBrowseLyrics.Size = new System.Drawing.Size(80, 24);
            this.ButtonBrowseLyrics.TabIndex = 5;
            this.ButtonBrowseLyrics.Text = "参照...";
            this.ButtonBrowseLyrics.UseVisualStyleBackColor = true;
            // 
            // LabelSource
            // 
            this.LabelSource.Location = new System.Drawing.Point(112, 88);
            this.LabelSource.Name = "LabelSource";
            this.LabelSource.Size = new System.Drawing.Size(728, 40);
            this.LabelSource.TabIndex = 6;
            // 
            // TabPageRuby
            // 
            this.TabPageRuby.BackColor = System.Drawing.SystemColors.Control;
            this.TabPageRuby.Controls.Add(this.DataGridViewLyrics);
            this.TabPageRuby.Controls.Add(this.ButtonPrevKanji);
            this.TabPageRuby.Controls.Add(this.ButtonNextKanji);
            this.TabPageRuby.Controls.Add(this.ButtonEnlargeLeft);
            this.TabPageRuby.Controls.Add(this.ButtonEnlargeRight);
            this.TabPageRuby.Controls.Add(this.LabelRuby);
            this.TabPageRuby.Controls.Add(this.TextBoxRuby);
            this.TabPageRuby.Controls.Add(this.ButtonSetRuby);
            this.TabPageRuby.Controls.Add(this.CheckBoxManualTime);
            this.TabPageRuby.Controls.Add(this.LabelRubyBeginTime);
            this.TabPageRuby.Controls.Add(this.TextBoxRubyBeginTime);
            this.TabPageRuby.Controls.Add(this.LabelRubyEndTime);
            this.TabPageRuby.Controls.Add(this.TextBoxRubyEndTime);
            this.TabPageRuby.Location = new System.Drawing.Point(4, 22);
            this.TabPageRuby.Name = "TabPageRuby";
            this.TabPageRuby.Size = new System.Drawing.Size(872, 486);
            this.TabPageRuby.TabIndex = 2;
            this.TabPageRuby.Text = "ルビ";
            // 
            // DataGridViewLyrics
            // 
            this.DataGridViewLyrics.AllowUserToAddRows = false;
            this.DataGridViewLyrics.AllowUserToDeleteRows = false;
            this.DataGridViewLyrics.AllowUserToResizeColumns = false;
            this.DataGridViewLyrics.AllowUserToResizeRows = false;
            this.DataGridViewLyrics.ColumnHeadersVisible = false;
            this.DataGridViewLyrics.Location = new System.Drawing.Point(16, 16);
            this.DataGridViewLyrics.Name = "DataGridViewLyrics";
            this.DataGridViewLyrics.ReadOnly = true;
            this.DataGridViewLyrics.RowHeadersVisible = false;
            this.DataGridViewLyrics.Size = new System.Drawing.Size(840, 376);
            this.DataGridViewLyrics.TabIndex = 0;
            // 
            // ButtonPrevKanji
            // 
            this.ButtonPrevKanji.Location = new System.Drawing.Point(16, 404);
            this.ButtonPrevKanji.Name = "ButtonPrevKanji";
            this.ButtonPrevKanji.Size = new System.Drawing.Size(96, 28);
            this.ButtonPrevKanji.TabIndex = 1;
            this.ButtonPrevKanji.Text = "← 前の漢字";
            this.ButtonPrevKanji.UseVisualStyleBackColor = true;
            // 
            // ButtonNextKanji
            // 
            this.ButtonNextKanji.Location = new System.Drawing.Point(120, 404);
            this.ButtonNextKanji.Name = "ButtonNextKanji";
            this.ButtonNextKanji.Size = new System.Drawing.Size(96, 28);
            this.ButtonNextKanji.TabIndex = 2;
            this.ButtonNextKanji.Text = "次の漢字 →";
            this.ButtonNextKanji.UseVisualStyleBackColor = true;
            // 
            // ButtonEnlargeLeft
            // 
            this.ButtonEnlargeLeft.Location = new System.Drawing.Point(232, 404);
            this.ButtonEnlargeLeft.Name = "ButtonEnlargeLeft";
            this.ButtonEnlargeLeft.Size = new System.Drawing.Size(32, 28);
            this.ButtonEnlargeLeft.TabIndex = 3;
            this.ButtonEnlargeLeft.UseVisualStyleBackColor = true;
            // 
            // ButtonEnlargeRight
            // 
            this.ButtonEnlargeRight.Location = new System.Drawing.Point(272, 404);
            this.ButtonEnlargeRight.Name = "ButtonEnlargeRight";
            this.ButtonEnlargeRight.Size = new System.Drawing.Size(32, 28);
            this.ButtonEnlargeRight.TabIndex = 4;
            this.ButtonEnlargeRight.UseVisualStyleBackColor = true;
            // 
            // LabelRuby
            // 
            this.LabelRuby.Location = new System.Drawing.Point(320, 408);
            this.LabelRuby.Name = "LabelRuby";
            this.LabelRuby.Size = new System.Drawing.Size(120, 20);
            this.LabelRuby.TabIndex = 5;
            this.LabelRuby.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TextBoxRuby
            // 
            this.TextBoxRuby.Location = new System.Drawing.Point(448, 408);
            this.TextBoxRuby.Name = "TextBoxRuby";
            this.TextBoxRuby.Size = new System.Drawing.Size(240, 19);
            this.TextBoxRuby.TabIndex = 6;
            // 
            // ButtonSetRuby
            // 
            this.ButtonSetRuby.Location = new System.Drawing.Point(696, 404);
            this.ButtonSetRuby.Name = "ButtonSetRuby";
            this.ButtonSetRuby.Size = new System.Drawing.Size(80, 28);
            this.ButtonSetRuby.TabIndex = 7;
            this.ButtonSetRuby.Text = "適用";
            this.ButtonSetRuby.UseVisualStyleBackColor = true;
            // 
            // CheckBoxManualTime
            // 
            this.CheckBoxManualTime.Location = new System.Drawing.Point(16, 444);
            this.CheckBoxManualTime.Name = "CheckBoxManualTime";
            this.CheckBoxManualTime.Size = new System.Drawing.Size(200, 20);
            this.CheckBoxManualTime.TabIndex = 8;
            this.CheckBoxManualTime.Text = "ルビの表示時間を手動で指定する";
            this.CheckBoxManualTime.UseVisualStyleBackColor = true;
            // 
            // LabelRubyBeginTime
            // 
            this.LabelRubyBeginTime.Location = new System.Drawing.Point(224, 444);
            this.LabelRubyBeginTime.Name = "LabelRubyBeginTime";
            this.LabelRubyBeginTime.Size = new System.Drawing.Size(72, 20);
            this.LabelRubyBeginTime.TabIndex = 9;
            this.LabelRubyBeginTime.Text = "表示開始：";
            this.LabelRubyBeginTime.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TextBoxRubyBeginTime
            // 
            this.TextBoxRubyBeginTime.Location = new System.Drawing.Point(296, 444);
            this.TextBoxRubyBeginTime.Name = "TextBoxRubyBeginTime";
            this.TextBoxRubyBeginTime.Size = new System.Drawing.Size(88, 19);
            this.TextBoxRubyBeginTime.TabIndex = 10;
            // 
            // LabelRubyEndTime
            // 
            this.LabelRubyEndTime.Location = new System.Drawing.Point(392, 444);
            this.LabelRubyEndTime.Name = "LabelRubyEndTime";
            this.LabelRubyEndTime.Size = new System.Drawing.Size(72, 20);
            this.LabelRubyEndTime.TabIndex = 11;
            this.LabelRubyEndTime.Text = "表示終了：";
            this.LabelRubyEndTime.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TextBoxRubyEndTime
            // 
            this.TextBoxRubyEndTime.Location = new System.Drawing.Point(464, 444);
            this.TextBoxRubyEndTime.Name = "TextBoxRubyEndTime";
            this.TextBoxRubyEndTime.Size = new System.Drawing.Size(88, 19);
            this.TextBoxRubyEndTime.TabIndex = 12;
            // 
            // TabPageFont
            // 
            this.TabPageFont.BackColor = System.Drawing.SystemColors.Control;
            this.TabPageFont.Controls.Add(this.LabelFont);
            this.TabPageFont.Controls.Add(this.TabControlFont);
            this.TabPageFont.Location = new System.Drawing.Point(4, 22);
            this.TabPageFont.Name = "TabPageFont";
            this.TabPageFont.Size = new System.Drawing.Size(872, 486);
            this.TabPageFont.TabIndex = 3;
            this.TabPageFont.Text = "字幕フォント";
            // 
            // LabelFont
            // 
            this.LabelFont.Location = new System.Drawing.Point(16, 12);
            this.LabelFont.Name = "LabelFont";
            this.LabelFont.Size = new System.Drawing.Size(840, 20);
            this.LabelFont.TabIndex = 0;
            this.LabelFont.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // TabControlFont
            // 
            this.TabControlFont.Location = new System.Drawing.Point(16, 40);
            this.TabControlFont.Multiline = true;
            this.TabControlFont.Name = "TabControlFont";
            this.TabControlFont.SelectedIndex = 0;
            this.TabControlFont.Size = new System.Drawing.Size(840, 436);
            this.TabControlFont.TabIndex = 1;
            // 
            // TabPageLayout
            // 
            this.TabPageLayout.BackColor = System.Drawing.SystemColors.Control;
            this.TabPageLayout.Controls.Add(this.LabelLayout);
            this.TabPageLayout.Controls.Add(this.TabControlLayout);
            this.TabPageLayout.Location = new System.Drawing.Point(4, 22);
            this.TabPageLayout.Name = "TabPageLayout";
            this.TabPageLayout.Size = new System.Drawing.Size(872, 486);
            this.TabPageLayout.TabIndex = 4;
            this.TabPageLayout.Text = "字幕位置";
            // 
            // LabelLayout
            // 
            this.LabelLayout.Location = new System.Drawing.Point(16, 12);
            this.LabelLayout.Name = "LabelLayout";
            this.LabelLayout.Size = new System.Drawing.Size(840, 20);
            this.LabelLayout.TabIndex = 0;
            this.LabelLayout.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // TabControlLayout
            // 
            this.TabControlLayout.Location = new System.Drawing.Point(16, 40);
            this.TabControlLayout.Multiline = true;
            this.TabControlLayout.Name = "TabControlLayout";
            this.TabControlLayout.SelectedIndex = 0;
            this.TabControlLayout.Size = new System.Drawing.Size(840, 436);
            this.TabControlLayout.TabIndex = 1;
            // 
            // TabPageStyle
            // 
            this.TabPageStyle.BackColor = System.Drawing.SystemColors.Control;
            this.TabPageStyle.Controls.Add(this.DataGridViewStyle);
            this.TabPageStyle.Controls.Add(this.ButtonPageBreak);
            this.TabPageStyle.Controls.Add(this.ButtonParagraphBreak);
            this.TabPageStyle.Controls.Add(this.ButtonDeleteBreak);
            this.TabPageStyle.Controls.Add(this.ButtonAutoBreak);
            this.TabPageStyle.Controls.Add(this.ButtonAutoStyle);
            this.TabPageStyle.Location = new System.Drawing.Point(4, 22);
            this.TabPageStyle.Name = "TabPageStyle";
            this.TabPageStyle.Size = new System.Drawing.Size(872, 486);
            this.TabPageStyle.TabIndex = 5;
            this.TabPageStyle.Text = "字幕スタイル";
            // 
            // DataGridViewStyle
            // 
            this.DataGridViewStyle.AllowUserToAddRows = false;
            this.DataGridViewStyle.AllowUserToDeleteRows = false;
            this.DataGridViewStyle.AllowUserToResizeRows = false;
            this.DataGridViewStyle.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnIndex,
            this.ColumnShowBeginTime,
            this.ColumnLyricsBeginTime,
            this.ColumnLyricsEndTime,
            this.ColumnShowEndTime,
            this.ColumnLyrics,
            this.ColumnFont,
            this.ColumnLayout});
            this.DataGridViewStyle.Location = new System.Drawing.Point(16, 16);
            this.DataGridViewStyle.Name = "DataGridViewStyle";
            this.DataGridViewStyle.Size = new System.Drawing.Size(840, 416);
            this.DataGridViewStyle.TabIndex = 0;
            // 
            // ColumnIndex
            // 
            this.ColumnIndex.HeaderText = "No.";
            this.ColumnIndex.Name = "ColumnIndex";
            this.ColumnIndex.ReadOnly = true;
            // 
            // ColumnShowBeginTime
            // 
            this.ColumnShowBeginTime.HeaderText = "表示開始";
            this.ColumnShowBeginTime.Name = "ColumnShowBeginTime";
            // 
            // ColumnLyricsBeginTime
            // 
            this.ColumnLyricsBeginTime.HeaderText = "歌詞開始";
            this.ColumnLyricsBeginTime.Name = "ColumnLyricsBeginTime";
            this.ColumnLyricsBeginTime.ReadOnly = true;
            // 
            // ColumnLyricsEndTime
            // 
            this.ColumnLyricsEndTime.HeaderText = "歌詞終了";
            this.ColumnLyricsEndTime.Name = "ColumnLyricsEndTime";
            this.ColumnLyricsEndTime.ReadOnly = true;
            // 
            // ColumnShowEndTime
            // 
            this.ColumnShowEndTime.HeaderText = "表示終了";
            this.ColumnShowEndTime.Name = "ColumnShowEndTime";
            // 
            // ColumnLyrics
            // 
            this.ColumnLyrics.HeaderText = "歌詞";
            this.ColumnLyrics.Name = "ColumnLyrics";
            this.ColumnLyrics.ReadOnly = true;
            // 
            // ColumnFont
            // 
            this.ColumnFont.HeaderText = "字幕フォント";
            this.ColumnFont.Name = "ColumnFont";
            // 
            // ColumnLayout
            // 
            this.ColumnLayout.HeaderText = "字幕位置";
            this.ColumnLayout.Name = "ColumnLayout";
            // 
            // ButtonPageBreak
            // 
            this.ButtonPageBreak.Location = new System.Drawing.Point(16, 444);
            this.ButtonPageBreak.Name = "ButtonPageBreak";
            this.ButtonPageBreak.Size = new System.Drawing.Size(32, 28);
            this.ButtonPageBreak.TabIndex = 1;
            this.ButtonPageBreak.UseVisualStyleBackColor = true;
            // 
            // ButtonParagraphBreak
            // 
            this.ButtonParagraphBreak.Location = new System.Drawing.Point(56, 444);
            this.ButtonParagraphBreak.Name = "ButtonParagraphBreak";
            this.ButtonParagraphBreak.Size = new System.Drawing.Size(32, 28);
            this.ButtonParagraphBreak.TabIndex = 2;
            this.ButtonParagraphBreak.UseVisualStyleBackColor = true;
            // 
            // ButtonDeleteBreak
            // 
            this.ButtonDeleteBreak.Location = new System.Drawing.Point(96, 444);
            this.ButtonDeleteBreak.Name = "ButtonDeleteBreak";
            this.ButtonDeleteBreak.Size = new System.Drawing.Size(32, 28);
            this.ButtonDeleteBreak.TabIndex = 3;
            this.ButtonDeleteBreak.UseVisualStyleBackColor = true;
            // 
            // ButtonAutoBreak
            // 
            this.ButtonAutoBreak.Location = new System.Drawing.Point(152, 444);
            this.ButtonAutoBreak.Name = "ButtonAutoBreak";
            this.ButtonAutoBreak.Size = new System.Drawing.Size(32, 28);
            this.ButtonAutoBreak.TabIndex = 4;
            this.ButtonAutoBreak.UseVisualStyleBackColor = true;
            // 
            // ButtonAutoStyle
            // 
            this.ButtonAutoStyle.Location = new System.Drawing.Point(192, 444);
            this.ButtonAutoStyle.Name = "ButtonAutoStyle";
            this.ButtonAutoStyle.Size = new System.Drawing.Size(32, 28);
            this.ButtonAutoStyle.TabIndex = 5;
            this.ButtonAutoStyle.UseVisualStyleBackColor = true;
            // 
            // TabPagePreview
            // 
            this.TabPagePreview.BackColor = System.Drawing.SystemColors.Control;
            this.TabPagePreview.Location = new System.Drawing.Point(4, 22);
            this.TabPagePreview.Name = "TabPagePreview";
            this.TabPagePreview.Size = new System.Drawing.Size(872, 486);
            this.TabPagePreview.TabIndex = 6;
            this.TabPagePreview.Text = "プレビュー";
            // 
            // TabPageWrite
            // 
            this.TabPageWrite.BackColor = System.Drawing.SystemColors.Control;
            this.TabPageWrite.Controls.Add(this.LabelDestMoviePath);
            this.TabPageWrite.Controls.Add(this.TextBoxDestMoviePath);
            this.TabPageWrite.Controls.Add(this.ButtonBrowseDestMovie);
            this.TabPageWrite.Controls.Add(this.LabelDestFormat);
            this.TabPageWrite.Controls.Add(this.ComboBoxDestFormat);
            this.TabPageWrite.Controls.Add(this.LabelDestInfo);
            this.TabPageWrite.Controls.Add(this.CheckBoxDoubleFrame);
            this.TabPageWrite.Controls.Add(this.ButtonSaveProject);
            this.TabPageWrite.Controls.Add(this.ButtonWrite);
            this.TabPageWrite.Controls.Add(this.LabelUploadInfo1);
            this.TabPageWrite.Controls.Add(this.LinkLabelUploadInfo2);
            this.TabPageWrite.Controls.Add(this.LabelUploadInfo3);
            this.TabPageWrite.Location = new System.Drawing.Point(4, 22);
            this.TabPageWrite.Name = "TabPageWrite";
            this.TabPageWrite.Size = new System.Drawing.Size(872, 486);
            this.TabPageWrite.TabIndex = 7;
            this.TabPageWrite.Text = "出力";
            // 
            // LabelDestMoviePath
            // 
            this.LabelDestMoviePath.Location = new System.Drawing.Point(16, 20);
            this.LabelDestMoviePath.Name = "LabelDestMoviePath";
            this.LabelDestMoviePath.Size = new System.Drawing.Size(96, 20);
            this.LabelDestMoviePath.TabIndex = 0;
            this.LabelDestMoviePath.Text = "出力先：";
            this.LabelDestMoviePath.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TextBoxDestMoviePath
            // 
            this.TextBoxDestMoviePath.Location = new System.Drawing.Point(112, 20);
            this.TextBoxDestMoviePath.Name = "TextBoxDestMoviePath";
            this.TextBoxDestMoviePath.Size = new System.Drawing.Size(640, 19);
            this.TextBoxDestMoviePath.TabIndex = 1;
            // 
            // ButtonBrowseDestMovie
            // 
            this.ButtonBrowseDestMovie.Location = new System.Drawing.Point(760, 18);
            this.ButtonBrowseDestMovie.Name = "ButtonBrowseDestMovie";
            this.ButtonBrowseDestMovie.Size = new System.Drawing.Size(80, 24);
            this.ButtonBrowseDestMovie.TabIndex = 2;
            this.ButtonBrowseDestMovie.Text = "参照...";
            this.ButtonBrowseDestMovie.UseVisualStyleBackColor = true;
            // 
            // LabelDestFormat
            // 
            this.LabelDestFormat.Location = new System.Drawing.Point(16, 56);
            this.LabelDestFormat.Name = "LabelDestFormat";
            this.LabelDestFormat.Size = new System.Drawing.Size(96, 20);
            this.LabelDestFormat.TabIndex = 3;
            this.LabelDestFormat.Text = "出力形式：";
            this.LabelDestFormat.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ComboBoxDestFormat
            // 
            this.ComboBoxDestFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxDestFormat.FormattingEnabled = true;
            this.ComboBoxDestFormat.Location = new System.Drawing.Point(112, 56);
            this.ComboBoxDestFormat.Name = "ComboBoxDestFormat";
            this.ComboBoxDestFormat.Size = new System.Drawing.Size(360, 20);
            this.ComboBoxDestFormat.TabIndex = 4;
            // 
            // LabelDestInfo
            // 
            this.LabelDestInfo.Location = new System.Drawing.Point(112, 84);
            this.LabelDestInfo.Name = "LabelDestInfo";
            this.LabelDestInfo.Size = new System.Drawing.Size(640, 20);
            this.LabelDestInfo.TabIndex = 5;
            this.LabelDestInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // CheckBoxDoubleFrame
            // 
            this.CheckBoxDoubleFrame.Location = new System.Drawing.Point(112, 112);
            this.CheckBoxDoubleFrame.Name = "CheckBoxDoubleFrame";
            this.CheckBoxDoubleFrame.Size = new System.Drawing.Size(480, 20);
            this.CheckBoxDoubleFrame.TabIndex = 6;
            this.CheckBoxDoubleFrame.Text = "字幕ワイプを 2 倍滑らかにする（ブースター使用時のみ）";
            this.CheckBoxDoubleFrame.UseVisualStyleBackColor = true;
            // 
            // ButtonSaveProject
            // 
            this.ButtonSaveProject.Location = new System.Drawing.Point(112, 152);
            this.ButtonSaveProject.Name = "ButtonSaveProject";
            this.ButtonSaveProject.Size = new System.Drawing.Size(160, 32);
            this.ButtonSaveProject.TabIndex = 7;
            this.ButtonSaveProject.Text = "プロジェクトを保存";
            this.ButtonSaveProject.UseVisualStyleBackColor = true;
            // 
            // ButtonWrite
            // 
            this.ButtonWrite.Location = new System.Drawing.Point(288, 152);
            this.ButtonWrite.Name = "ButtonWrite";
            this.ButtonWrite.Size = new System.Drawing.Size(160, 32);
            this.ButtonWrite.TabIndex = 8;
            this.ButtonWrite.Text = "動画を出力";
            this.ButtonWrite.UseVisualStyleBackColor = true;
            // 
            // LabelUploadInfo1
            // 
            this.LabelUploadInfo1.Location = new System.Drawing.Point(16, 216);
            this.LabelUploadInfo1.Name = "LabelUploadInfo1";
            this.LabelUploadInfo1.Size = new System.Drawing.Size(840, 20);
            this.LabelUploadInfo1.TabIndex = 9;
            this.LabelUploadInfo1.Text = "出力した動画の扱い方は、説明書動画をご覧下さい。";
            this.LabelUploadInfo1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // LinkLabelUploadInfo2
            // 
            this.LinkLabelUploadInfo2.Location = new System.Drawing.Point(16, 240);
            this.LinkLabelUploadInfo2.Name = "LinkLabelUploadInfo2";
            this.LinkLabelUploadInfo2.Size = new System.Drawing.Size(840, 20);
            this.LinkLabelUploadInfo2.TabIndex = 10;
            this.LinkLabelUploadInfo2.TabStop = true;
            this.LinkLabelUploadInfo2.Text = "説明書動画を見る";
            this.LinkLabelUploadInfo2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // LabelUploadInfo3
            // 
            this.LabelUploadInfo3.Location = new System.Drawing.Point(16, 264);
            this.LabelUploadInfo3.Name = "LabelUploadInfo3";
            this.LabelUploadInfo3.Size = new System.Drawing.Size(840, 20);
            this.LabelUploadInfo3.TabIndex = 11;
            this.LabelUploadInfo3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ButtonNext
            // 
            this.ButtonNext.Location = new System.Drawing.Point(784, 552);
            this.ButtonNext.Name = "ButtonNext";
            this.ButtonNext.Size = new System.Drawing.Size(104, 32);
            this.ButtonNext.TabIndex = 2;
            this.ButtonNext.Text = "次へ ＞";
            this.ButtonNext.UseVisualStyleBackColor = true;
            this.ButtonNext.Click += new System.EventHandler(this.ButtonNext_Click);
            // 
            // StatusStripMain
            // 
            this.StatusStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripStatusLabelMain});
            this.StatusStripMain.Location = new System.Drawing.Point(0, 594);
            this.StatusStripMain.Name = "StatusStripMain";
            this.StatusStripMain.Size = new System.Drawing.Size(896, 22);
            this.StatusStripMain.TabIndex = 3;
            // 
            // ToolStripStatusLabelMain
            // 
            this.ToolStripStatusLabelMain.Name = "ToolStripStatusLabelMain";
            this.ToolStripStatusLabelMain.Size = new System.Drawing.Size(881, 17);
            this.ToolStripStatusLabelMain.Spring = true;
            this.ToolStripStatusLabelMain.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // TimerFlashLabel
            // 
            this.TimerFlashLabel.Interval = 150;
            this.TimerFlashLabel.Tick += new System.EventHandler(this.TimerFlashLabel_Tick);
            // 
            // FileSystemWatcherLyrics
            // 
            this.FileSystemWatcherLyrics.NotifyFilter = ((System.IO.NotifyFilters)((System.IO.NotifyFilters.FileName | System.IO.NotifyFilters.LastWrite)));
            this.FileSystemWatcherLyrics.SynchronizingObject = this;
            this.FileSystemWatcherLyrics.Changed += new System.IO.FileSystemEventHandler(this.FileSystemWatcherLyrics_Changed);
            this.FileSystemWatcherLyrics.Created += new System.IO.FileSystemEventHandler(this.FileSystemWatcherLyrics_Changed);
            this.FileSystemWatcherLyrics.Renamed += new System.IO.RenamedEventHandler(this.FileSystemWatcherLyrics_Changed);
            // 
            // OpenProjectDialog
            // 
            this.OpenProjectDialog.Filter = "ニコカラメーカー プロジェクト|*.nkmp|すべてのファイル|*.*";
            this.OpenProjectDialog.Title = "プロジェクトを開く";
            // 
            // SaveProjectDialog
            // 
            this.SaveProjectDialog.DefaultExt = "nkmp";
            this.SaveProjectDialog.Filter = "ニコカラメーカー プロジェクト|*.nkmp|すべてのファイル|*.*";
            this.SaveProjectDialog.Title = "プロジェクトに名前を付けて保存";
            // 
            // OpenSourceMovieDialog
            // 
            this.OpenSourceMovieDialog.Filter = "動画ファイル|*.avi;*.mp4;*.flv;*.mkv;*.wmv;*.mpg;*.mpeg;*.mov|すべてのファイル|*.*";
            this.OpenSourceMovieDialog.Title = "元動画を開く";
            // 
            // OpenLyricsDialog
            // 
            this.OpenLyricsDialog.Title = "歌詞ファイルを開く";
            // 
            // OpenKaraokeFontDialog
            // 
            this.OpenKaraokeFontDialog.Filter = "字幕フォント設定|*.nkmf|すべてのファイル|*.*";
            this.OpenKaraokeFontDialog.Title = "字幕フォント設定を開く";
            // 
            // SaveKaraokeFontDialog
            // 
            this.SaveKaraokeFontDialog.DefaultExt = "nkmf";
            this.SaveKaraokeFontDialog.Filter = "字幕フォント設定|*.nkmf|すべてのファイル|*.*";
            this.SaveKaraokeFontDialog.Title = "字幕フォント設定に名前を付けて保存";
            // 
            // OpenKaraokeLayoutDialog
            // 
            this.OpenKaraokeLayoutDialog.Filter = "字幕位置設定|*.nkml|すべてのファイル|*.*";
            this.OpenKaraokeLayoutDialog.Title = "字幕位置設定を開く";
            // 
            // SaveKaraokeLayoutDialog
            // 
            this.SaveKaraokeLayoutDialog.DefaultExt = "nkml";
            this.SaveKaraokeLayoutDialog.Filter = "字幕位置設定|*.nkml|すべてのファイル|*.*";
            this.SaveKaraokeLayoutDialog.Title = "字幕位置設定に名前を付けて保存";
            // 
            // SaveDestMovieDialog
            // 
            this.SaveDestMovieDialog.Title = "出力先を指定";
            // 
            // FormNicoKaraMaker
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(896, 616);
            this.Controls.Add(this.MenuStripMain);
            this.Controls.Add(this.TabControlMain);
            this.Controls.Add(this.ButtonNext);
            this.Controls.Add(this.StatusStripMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MainMenuStrip = this.MenuStripMain;
            this.MaximizeBox = false;
            this.Name = "FormNicoKaraMaker";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ニコカラメーカー";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormNicoKaraMaker_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormNicoKaraMaker_FormClosed);
            this.Load += new System.EventHandler(this.FormNicoKaraMaker_Load);
            this.MenuStripMain.ResumeLayout(false);
            this.MenuStripMain.PerformLayout();
            this.TabControlMain.ResumeLayout(false);
            this.TabPageWelcome.ResumeLayout(false);
            this.TabPageSource.ResumeLayout(false);
            this.TabPageSource.PerformLayout();
            this.TabPageRuby.ResumeLayout(false);
            this.TabPageRuby.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewLyrics)).EndInit();
            this.TabPageFont.ResumeLayout(false);
            this.TabPageLayout.ResumeLayout(false);
            this.TabPageStyle.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewStyle)).EndInit();
            this.TabPageWrite.ResumeLayout(false);
            this.TabPageWrite.PerformLayout();
            this.StatusStripMain.ResumeLayout(false);
            this.StatusStripMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.FileSystemWatcherLyrics)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip MenuStripMain;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemFile;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemNewProject;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemOpenProject;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemSaveProject;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemSaveProjectAs;
        private System.Windows.Forms.ToolStripSeparator ToolStripSeparatorFile;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemExit;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemSettings;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemUseBooster;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemColorSpecifyType;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemColorSpecifyTypeRgb;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemColorSpecifyTypeWebCode;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemHelp;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemCheckUpdate;
        public System.Windows.Forms.TabControl TabControlMain;
        public System.Windows.Forms.TabPage TabPageWelcome;
        public System.Windows.Forms.Label LabelWelcome1;
        public System.Windows.Forms.Label LabelWelcome2;
        public System.Windows.Forms.Button ButtonNewProject;
        public System.Windows.Forms.Button ButtonOpenProject;
        public System.Windows.Forms.Label LabelProjectInfo;
        public System.Windows.Forms.Label LabelProjectPath;
        public System.Windows.Forms.TabPage TabPageSource;
        public System.Windows.Forms.Label LabelSourceMoviePath;
        public System.Windows.Forms.TextBox TextBoxSourceMoviePath;
        public System.Windows.Forms.Button ButtonBrowseSourceMovie;
        public System.Windows.Forms.Label LabelLyricsPath;
        public System.Windows.Forms.TextBox TextBoxLyricsPath;
        public System.Windows.Forms.Button ButtonBrowseLyrics;
        public System.Windows.Forms.Label LabelSource;
        public System.Windows.Forms.TabPage TabPageRuby;
        public System.Windows.Forms.DataGridView DataGridViewLyrics;
        public System.Windows.Forms.Button ButtonPrevKanji;
        public System.Windows.Forms.Button ButtonNextKanji;
        public System.Windows.Forms.Button ButtonEnlargeLeft;
        public System.Windows.Forms.Button ButtonEnlargeRight;
        public System.Windows.Forms.Label LabelRuby;
        public System.Windows.Forms.TextBox TextBoxRuby;
        public System.Windows.Forms.Button ButtonSetRuby;
        public System.Windows.Forms.CheckBox CheckBoxManualTime;
        public System.Windows.Forms.Label LabelRubyBeginTime;
        public System.Windows.Forms.TextBox TextBoxRubyBeginTime;
        public System.Windows.Forms.Label LabelRubyEndTime;
        public System.Windows.Forms.TextBox TextBoxRubyEndTime;
        public System.Windows.Forms.TabPage TabPageFont;
        public System.Windows.Forms.Label LabelFont;
        public System.Windows.Forms.TabControl TabControlFont;
        public System.Windows.Forms.TabPage TabPageLayout;
        public System.Windows.Forms.Label LabelLayout;
        public System.Windows.Forms.TabControl TabControlLayout;
        public System.Windows.Forms.TabPage TabPageStyle;
        public System.Windows.Forms.DataGridView DataGridViewStyle;
        public System.Windows.Forms.DataGridViewTextBoxColumn ColumnIndex;
        public System.Windows.Forms.DataGridViewTextBoxColumn ColumnShowBeginTime;
        public System.Windows.Forms.DataGridViewTextBoxColumn ColumnLyricsBeginTime;
        public System.Windows.Forms.DataGridViewTextBoxColumn ColumnLyricsEndTime;
        public System.Windows.Forms.DataGridViewTextBoxColumn ColumnShowEndTime;
        public System.Windows.Forms.DataGridViewTextBoxColumn ColumnLyrics;
        public System.Windows.Forms.DataGridViewComboBoxColumn ColumnFont;
        public System.Windows.Forms.DataGridViewComboBoxColumn ColumnLayout;
        public System.Windows.Forms.Button ButtonPageBreak;
        public System.Windows.Forms.Button ButtonParagraphBreak;
        public System.Windows.Forms.Button ButtonDeleteBreak;
        public System.Windows.Forms.Button ButtonAutoBreak;
        public System.Windows.Forms.Button ButtonAutoStyle;
        public System.Windows.Forms.TabPage TabPagePreview;
        public System.Windows.Forms.TabPage TabPageWrite;
        public System.Windows.Forms.Label LabelDestMoviePath;
        public System.Windows.Forms.TextBox TextBoxDestMoviePath;
        public System.Windows.Forms.Button ButtonBrowseDestMovie;
        public System.Windows.Forms.Label LabelDestFormat;
        public System.Windows.Forms.ComboBox ComboBoxDestFormat;
        public System.Windows.Forms.Label LabelDestInfo;
        public System.Windows.Forms.CheckBox CheckBoxDoubleFrame;
        public System.Windows.Forms.Button ButtonSaveProject;
        public System.Windows.Forms.Button ButtonWrite;
        public System.Windows.Forms.Label LabelUploadInfo1;
        public System.Windows.Forms.LinkLabel LinkLabelUploadInfo2;
        public System.Windows.Forms.Label LabelUploadInfo3;
        public System.Windows.Forms.Button ButtonNext;
        private System.Windows.Forms.StatusStrip StatusStripMain;
        public System.Windows.Forms.ToolStripStatusLabel ToolStripStatusLabelMain;
        public System.Windows.Forms.ToolTip ToolTipMain;
        private System.Windows.Forms.Timer TimerFlashLabel;
        public System.IO.FileSystemWatcher FileSystemWatcherLyrics;
        public System.Windows.Forms.OpenFileDialog OpenProjectDialog;
        public System.Windows.Forms.SaveFileDialog SaveProjectDialog;
        public System.Windows.Forms.OpenFileDialog OpenSourceMovieDialog;
        public System.Windows.Forms.OpenFileDialog OpenLyricsDialog;
        public System.Windows.Forms.OpenFileDialog OpenKaraokeFontDialog;
        public System.Windows.Forms.SaveFileDialog SaveKaraokeFontDialog;
        public System.Windows.Forms.OpenFileDialog OpenKaraokeLayoutDialog;
        public System.Windows.Forms.SaveFileDialog SaveKaraokeLayoutDialog;
        public System.Windows.Forms.SaveFileDialog SaveDestMovieDialog;
    }
}

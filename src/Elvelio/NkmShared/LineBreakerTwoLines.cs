/*
 * Inserts page and paragraph breaks into a project's karaoke styles, and provides a panel for the
 * three times that choose between them. Adjust puts a page break after every two counted lyrics
 * lines, or a paragraph break where the gap from the previous lyrics reaches the sum of the three
 * times. CreateSettingsPanel creates every control the other members use, so it must run before
 * UpdateComponents or any handler. The handlers write edits into the shared auto-style settings
 * that Adjust reads.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Elvelio.NkmShared
{
	public class LineBreakerTwoLines : LineBreaker
	{
		public const string LINE_BREAKER_TWO_LINES_ID = "ELVELIO.TwoLines";
		public const string LINE_BREAKER_TWO_LINES_NAME = "2 行ごとにページ区切りを挿入";
		/// <summary>
		/// These controls stay null until CreateSettingsPanel runs, and UpdateComponents and the
		/// handlers dereference them.
		/// </summary>
		private TextBox mTextBoxPreTime;
		private Label mLabelPreTimeTag;
		private TextBox mTextBoxPostTime;
		private Label mLabelPostTimeTag;
		private TextBox mTextBoxIntervalTime;
		private Label mLabelIntervalTimeTag;
		private Label mLabelTotalTime;
		private Label mLabelTotalTimeTag;

		public LineBreakerTwoLines(SortedDictionary<string, string> oAutoStyleSettings) : base(oAutoStyleSettings)
		{
			ID = LINE_BREAKER_TWO_LINES_ID;
			Name = LINE_BREAKER_TWO_LINES_NAME;
			Description = "原則として 2 行ごとにページ区切りを挿入します。\nワイプタイミングに差があるところで段落区切りを挿入します。";
		}

		public override void Adjust(ProjectSettings oProjectSettings, out string oErrMessage)
		{
			// The times are read from the shared settings on each call, so panel edits apply to
			// the next Adjust; their sum is the paragraph threshold.
			int aPreTime = AutoStyleSetting(NkmCommon.AUTO_STYLE_SETTINGS_PRE_TIME, NkmCommon.AUTO_STYLE_SETTINGS_PRE_TIME_DEFAULT);
			int aPostTime = AutoStyleSetting(NkmCommon.AUTO_STYLE_SETTINGS_POST_TIME, NkmCommon.AUTO_STYLE_SETTINGS_POST_TIME_DEFAULT);
			int aIntervalTime = AutoStyleSetting(NkmCommon.AUTO_STYLE_SETTINGS_INTERVAL_TIME, NkmCommon.AUTO_STYLE_SETTINGS_INTERVAL_TIME_DEFAULT);
			// aConsecutiveCount counts lines on the current page; aPrevLineIndexInFile stops one
			// file line that spans several styles from being counted twice, and is set to -1 to
			// force a recount.
			int aConsecutiveCount = 0;
			int aPrevLineIndexInFile = -1;

			for (int i = 0; i < oProjectSettings.KaraokeStyles.Count; i++)
			{
				if (oProjectSettings.KaraokeStyles[i].Kind == LyricsLineKind.Lyrics)
				{
					// Lines in a continuous layout are skipped entirely: they neither count toward
					// a page nor get a break.
					if (!oProjectSettings.KaraokeLayouts[oProjectSettings.KaraokeStyles[i].KaraokeLayoutIndex].Continuous)
					{
						// Only the first of consecutive styles sharing a LineIndexInFile is
						// judged; the rest fall through.
						if (oProjectSettings.KaraokeStyles[i].LineIndexInFile != aPrevLineIndexInFile)
						{
							aPrevLineIndexInFile = oProjectSettings.KaraokeStyles[i].LineIndexInFile;
							// The gap runs from the end time of the style ContinuousLineIndex
							// gives for aPrev to this line's begin time. Example: pre 1000, post
							// 1000 and interval 500 make 2500, and an end at 10000 with a begin at
							// 13000 gives 3000, so a paragraph break goes in.
							int aPrev = oProjectSettings.PrevLineIndexWithoutEmpty(i);
							if ((aPrev >= 0) &&
								(oProjectSettings.KaraokeStyles[aPrev].Kind == LyricsLineKind.Lyrics) &&
								((oProjectSettings.KaraokeStyles[i].LyricsBeginTime() - oProjectSettings.KaraokeStyles[oProjectSettings.ContinuousLineIndex(aPrev)].LyricsEndTime()) >= (aPreTime + aPostTime + aIntervalTime)))
							{
								// The insert pushes the current line to i + 1, where the loop
								// lands next; resetting both trackers makes that visit judge it
								// afresh with the count at zero.
								oProjectSettings.KaraokeStyles.Insert(i, ParagraphBreakKaraokeStyle());
								aConsecutiveCount = 0;
								aPrevLineIndexInFile = -1;
							}
							else
							{
								// For lyrics lines A, B and C with no long gaps, A and B raise the
								// count to 2, so C gets a page break in front and its revisit
								// starts the next page's count.
								if (aConsecutiveCount >= 2)
								{
									oProjectSettings.KaraokeStyles.Insert(i, PageBreakKaraokeStyle());
									aConsecutiveCount = 0;
									aPrevLineIndexInFile = -1;
								}
								else
								{
									aConsecutiveCount++;
								}
							}
						}
					}
				}
			}

			oErrMessage = string.Empty;
		}

		/// <summary>
		/// Builds a 272 by 168 panel with three input rows at y 0, 28 and 56 (caption, text box,
		/// time-tag label), a separator, a total row at 96 and a note at 124. It assigns every
		/// control field and hooks the TextChanged handlers; the boxes stay empty until
		/// UpdateComponents fills them.
		/// </summary>
		public override Panel CreateSettingsPanel()
		{
			Panel aPanel = new Panel()
			{
				BackColor = System.Drawing.SystemColors.Control,
				Location = new System.Drawing.Point(0, 0),
				Size = new System.Drawing.Size(272, 168)
			};

			Label aLabel;

			aLabel = new Label();
			aLabel.Location = new System.Drawing.Point(0, 0);
			aLabel.Size = new System.Drawing.Size(152, 20);
			aLabel.Text = "ワイプ前の表示時間 [ms]：";
			aLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			aPanel.Controls.Add(aLabel);

			mTextBoxPreTime = new TextBox();
			mTextBoxPreTime.Location = new System.Drawing.Point(152, 0);
			mTextBoxPreTime.Size = new System.Drawing.Size(48, 19);
			mTextBoxPreTime.TextAlign = HorizontalAlignment.Right;
			mTextBoxPreTime.TextChanged += new System.EventHandler(this.TextBoxPreTime_TextChanged);
			aPanel.Controls.Add(mTextBoxPreTime);

			mLabelPreTimeTag = new Label();
			mLabelPreTimeTag.Location = new System.Drawing.Point(208, 0);
			mLabelPreTimeTag.Size = new System.Drawing.Size(64, 20);
			mLabelPreTimeTag.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			aPanel.Controls.Add(mLabelPreTimeTag);

			aLabel = new Label();
			aLabel.Location = new System.Drawing.Point(0, 28);
			aLabel.Size = new System.Drawing.Size(152, 20);
			aLabel.Text = "ワイプ後の表示時間 [ms]：";
			aLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			aPanel.Controls.Add(aLabel);

			mTextBoxPostTime = new TextBox();
			mTextBoxPostTime.Location = new System.Drawing.Point(152, 28);
			mTextBoxPostTime.Size = new System.Drawing.Size(48, 19);
			mTextBoxPostTime.TextAlign = HorizontalAlignment.Right;
			mTextBoxPostTime.TextChanged += new System.EventHandler(this.TextBoxPostTime_TextChanged);
			aPanel.Controls.Add(mTextBoxPostTime);

			mLabelPostTimeTag = new Label();
			mLabelPostTimeTag.Location = new System.Drawing.Point(208, 28);
			mLabelPostTimeTag.Size = new System.Drawing.Size(64, 20);
			mLabelPostTimeTag.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			aPanel.Controls.Add(mLabelPostTimeTag);

			aLabel = new Label();
			aLabel.Location = new System.Drawing.Point(0, 56);
			aLabel.Size = new System.Drawing.Size(152, 20);
			aLabel.Text = "歌詞の表示間隔 [ms]：";
			aLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			aPanel.Controls.Add(aLabel);

			mTextBoxIntervalTime = new TextBox();
			mTextBoxIntervalTime.Location = new System.Drawing.Point(152, 56);
			mTextBoxIntervalTime.Size = new System.Drawing.Size(48, 19);
			mTextBoxIntervalTime.TextAlign = HorizontalAlignment.Right;
			mTextBoxIntervalTime.TextChanged += new System.EventHandler(this.TextBoxIntervalTime_TextChanged);
			aPanel.Controls.Add(mTextBoxIntervalTime);

			mLabelIntervalTimeTag = new Label();
			mLabelIntervalTimeTag.Location = new System.Drawing.Point(208, 56);
			mLabelIntervalTimeTag.Size = new System.Drawing.Size(64, 20);
			mLabelIntervalTimeTag.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			aPanel.Controls.Add(mLabelIntervalTimeTag);

			Panel aPanelLine = new Panel();
			aPanelLine.BorderStyle = BorderStyle.Fixed3D;
			aPanelLine.Location = new System.Drawing.Point(0, 84);
			aPanelLine.Size = new System.Drawing.Size(328, 4);
			aPanel.Controls.Add(aPanelLine);

			aLabel = new Label();
			aLabel.Location = new System.Drawing.Point(0, 96);
			aLabel.Size = new System.Drawing.Size(152, 20);
			aLabel.Text = "合計時間 [ms]：";
			aLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			aPanel.Controls.Add(aLabel);

			mLabelTotalTime = new Label();
			mLabelTotalTime.Location = new System.Drawing.Point(152, 96);
			mLabelTotalTime.Size = new System.Drawing.Size(48, 20);
			mLabelTotalTime.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			aPanel.Controls.Add(mLabelTotalTime);

			mLabelTotalTimeTag = new Label();
			mLabelTotalTimeTag.Location = new System.Drawing.Point(208, 96);
			mLabelTotalTimeTag.Size = new System.Drawing.Size(64, 20);
			mLabelTotalTimeTag.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			aPanel.Controls.Add(mLabelTotalTimeTag);

			aLabel = new Label();
			aLabel.Location = new System.Drawing.Point(0, 124);
			aLabel.Size = new System.Drawing.Size(272, 40);
			aLabel.Text = "前行のタイムタグとの間隔が合計時間以上になる箇所は、「ページ区切り」ではなく「段落区切り」を挿入します。";
			aPanel.Controls.Add(aLabel);

			return aPanel;
		}

		public override void UpdateComponents()
		{
			// Setting Text raises TextChanged, but the handler then finds the stored value equal
			// and does nothing, so the labels are refreshed explicitly here.
			mTextBoxPreTime.Text = AutoStyleSetting(NkmCommon.AUTO_STYLE_SETTINGS_PRE_TIME, NkmCommon.AUTO_STYLE_SETTINGS_PRE_TIME_DEFAULT).ToString();
			UpdateLabelPreTimeTag();

			mTextBoxPostTime.Text = AutoStyleSetting(NkmCommon.AUTO_STYLE_SETTINGS_POST_TIME, NkmCommon.AUTO_STYLE_SETTINGS_POST_TIME_DEFAULT).ToString();
			UpdateLabelPostTimeTag();

			mTextBoxIntervalTime.Text = AutoStyleSetting(NkmCommon.AUTO_STYLE_SETTINGS_INTERVAL_TIME, NkmCommon.AUTO_STYLE_SETTINGS_INTERVAL_TIME_DEFAULT).ToString();
			UpdateLabelIntervalTimeTag();

			UpdateLabelTotalTime();
		}

		/// <summary>
		/// Text that does not parse, including empty text, leaves aValue at 0, and 0 is what gets
		/// stored. Writing only on a change keeps UpdateComponents from rewriting the setting.
		/// </summary>
		private void TextBoxPreTime_TextChanged(object oSender, System.EventArgs oEventArgs)
		{
			int aValue;
			int.TryParse(mTextBoxPreTime.Text, out aValue);
			if (AutoStyleSetting(NkmCommon.AUTO_STYLE_SETTINGS_PRE_TIME, NkmCommon.AUTO_STYLE_SETTINGS_PRE_TIME_DEFAULT) != aValue)
			{
				AutoStyleSettings[NkmCommon.AUTO_STYLE_SETTINGS_PRE_TIME] = aValue.ToString();
				UpdateLabelPreTimeTag();
				UpdateLabelTotalTime();
			}
		}

		/// <summary>
		/// Same steps as the pre-time handler, applied to the post-time setting.
		/// </summary>
		private void TextBoxPostTime_TextChanged(object oSender, System.EventArgs oEventArgs)
		{
			int aValue;
			int.TryParse(mTextBoxPostTime.Text, out aValue);
			if (AutoStyleSetting(NkmCommon.AUTO_STYLE_SETTINGS_POST_TIME, NkmCommon.AUTO_STYLE_SETTINGS_POST_TIME_DEFAULT) != aValue)
			{
				AutoStyleSettings[NkmCommon.AUTO_STYLE_SETTINGS_POST_TIME] = aValue.ToString();
				UpdateLabelPostTimeTag();
				UpdateLabelTotalTime();
			}
		}

		private void TextBoxIntervalTime_TextChanged(object oSender, System.EventArgs oEventArgs)
		{
			int aValue;
			int.TryParse(mTextBoxIntervalTime.Text, out aValue);
			if (AutoStyleSetting(NkmCommon.AUTO_STYLE_SETTINGS_INTERVAL_TIME, NkmCommon.AUTO_STYLE_SETTINGS_INTERVAL_TIME_DEFAULT) != aValue)
			{
				AutoStyleSettings[NkmCommon.AUTO_STYLE_SETTINGS_INTERVAL_TIME] = aValue.ToString();
				UpdateLabelIntervalTimeTag();
				UpdateLabelTotalTime();
			}
		}

		/// <summary>
		/// Shows the box's parsed value as a time tag; text that does not parse is shown as the tag
		/// for 0.
		/// </summary>
		private void UpdateLabelIntervalTimeTag()
		{
			int aValue;
			int.TryParse(mTextBoxIntervalTime.Text, out aValue);
			mLabelIntervalTimeTag.Text = NkmCommon.TimeToTimeTag(aValue);
		}

		private void UpdateLabelPostTimeTag()
		{
			int aValue;
			int.TryParse(mTextBoxPostTime.Text, out aValue);
			mLabelPostTimeTag.Text = NkmCommon.TimeToTimeTag(aValue);
		}

		private void UpdateLabelPreTimeTag()
		{
			int aValue;
			int.TryParse(mTextBoxPreTime.Text, out aValue);
			mLabelPreTimeTag.Text = NkmCommon.TimeToTimeTag(aValue);
		}

		/// <summary>
		/// Sums the boxes' current text, not the stored settings: 1000, 1000 and 500 show 2500 and
		/// its time tag, the gap Adjust compares against.
		/// </summary>
		private void UpdateLabelTotalTime()
		{
			int aTotal = 0;
			int aValue;

			int.TryParse(mTextBoxPreTime.Text, out aValue);
			aTotal += aValue;
			int.TryParse(mTextBoxPostTime.Text, out aValue);
			aTotal += aValue;
			int.TryParse(mTextBoxIntervalTime.Text, out aValue);
			aTotal += aValue;

			mLabelTotalTime.Text = aTotal.ToString();
			mLabelTotalTimeTag.Text = NkmCommon.TimeToTimeTag(aTotal);
		}
	}
}

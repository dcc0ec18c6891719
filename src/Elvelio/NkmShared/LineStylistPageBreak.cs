/*
 * Assigns screen layouts and display times to lyric lines page by page, using the page-area and
 * pre/post time settings kept as strings in the auto-style dictionary passed to the base class.
 * Adjust makes a single forward pass over KaraokeStyles, carrying each layout's hide time from one
 * page to the next. CreateSettingsPanel builds the controls, UpdateComponents loads the stored
 * values into them, and the change handlers write edits straight back to the dictionary.
 * CreateSettingsPanel must run before UpdateComponents or any handler, because they use the
 * control fields it creates.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Elvelio.NkmShared
{
	public class LineStylistPageBreak : LineStylist
	{
		public const string LINE_STYLIST_PAGE_BREAK_ID = "ELVELIO.PageBreak";
		public const string LINE_STYLIST_PAGE_BREAK_NAME = "ページ区切りに合わせてスタイルを設定";
		/// <summary>
		/// 1 ページに並べる行の数の上限（下-1～下-4、上-1～上-4）。
		/// </summary>
		private const int NUM_AREA_LAYOUTS = 4;
		/// <summary>
		/// 上部の既定レイアウトの先頭（上-1）。
		/// </summary>
		private const int LAYOUT_INDEX_TOP_BASE = 4;
		/// <summary>
		/// These fields are null until CreateSettingsPanel runs.
		/// </summary>
		private RadioButton mRadioButtonTop;
		private RadioButton mRadioButtonBottom;
		private TextBox mTextBoxPreTime;
		private Label mLabelPreTimeTag;
		private TextBox mTextBoxPostTime;
		private Label mLabelPostTimeTag;

		/// <summary>
		/// The dictionary is kept by the base class, and every setting read or written here goes
		/// through it, so changes are shared with whoever owns the dictionary.
		/// </summary>
		public LineStylistPageBreak(SortedDictionary<string, string> oAutoStyleSettings) : base(oAutoStyleSettings)
		{
			ID = LINE_STYLIST_PAGE_BREAK_ID;
			Name = LINE_STYLIST_PAGE_BREAK_NAME;
			Description = "ページ区切りごとに、画面の上部または下部の既定のレイアウトを行の順に割り当てます。\n各行はページの歌い出しの少し前から、その行の歌い終わりの少し後まで表示します。";
		}

		/// <summary>
		/// Walks the pages (entries between page or paragraph breaks). An entry from the same file
		/// line as the lyric entry before it gets the continuous layout; the other n lines of a
		/// page, k = 0..n-1 from the top, get bottom layout min(n-1-k, 3) (the last line in 下-1)
		/// or top layout 4 + min(k, 3). Every line shows from the page's first lyric begin time
		/// less PreTime, but not below 0 and not before the line that held the same layout on
		/// the previous page has gone, until its own lyric end time (with its continuations) plus
		/// PostTime. Fonts are left as they are.
		/// </summary>
		public override void Adjust(ProjectSettings oProjectSettings, out string oErrMessage)
		{
			// The settings are read once, so a change made in the panel while Adjust is running
			// does not affect the current pass.
			KaraokeArea aKaraokeArea = KaraokeAreaSetting();
			int aPreTime = AutoStyleSetting(NkmCommon.AUTO_STYLE_SETTINGS_PRE_TIME, NkmCommon.AUTO_STYLE_SETTINGS_PRE_TIME_DEFAULT);
			int aPostTime = AutoStyleSetting(NkmCommon.AUTO_STYLE_SETTINGS_POST_TIME, NkmCommon.AUTO_STYLE_SETTINGS_POST_TIME_DEFAULT);

			// 前のページで各レイアウトの行が消える時刻。
			Dictionary<int, int> aPrevPageShowEndTimes = new Dictionary<int, int>();
			// Not reset per page, so the same-file-line test is made against the last lyric entry
			// seen, even if a break lies between them.
			int aPrevLineIndexInFile = -1;
			int aPageTop = 0;

			while (aPageTop < oProjectSettings.KaraokeStyles.Count)
			{
				// ページの終わり（次の区切りまたは末尾）を探し、前行追随の行を決める。
				int aPageEnd = aPageTop;
				List<int> aHeadLines = new List<int>();
				// The inner loop stops at the break entry itself, or at Count when no break
				// follows. Empty and other non-lyric entries stay in the page but get no layout.
				for (; aPageEnd < oProjectSettings.KaraokeStyles.Count; aPageEnd++)
				{
					KaraokeStyle aKaraokeStyle = oProjectSettings.KaraokeStyles[aPageEnd];
					if (aKaraokeStyle.Kind == LyricsLineKind.PageBreak ||
						aKaraokeStyle.Kind == LyricsLineKind.ParagraphBreak)
					{
						break;
					}
					if (aKaraokeStyle.Kind != LyricsLineKind.Lyrics)
					{
						continue;
					}

					if (aKaraokeStyle.LineIndexInFile == aPrevLineIndexInFile)
					{
						// Continuation entries are left out of aHeadLines, so they neither use up
						// a layout slot nor count toward n.
						aKaraokeStyle.KaraokeLayoutIndex = NkmCommon.LAYOUT_INDEX_CONTINUOUS;
					}
					else
					{
						aHeadLines.Add(aPageEnd);
					}
					aPrevLineIndexInFile = aKaraokeStyle.LineIndexInFile;
				}

				Dictionary<int, int> aPageShowEndTimes = new Dictionary<int, int>();
				// A page without lyric lines leaves aPageShowEndTimes empty, and because it then
				// replaces the previous map, nothing on the next page waits for earlier lines.
				if (aHeadLines.Count > 0)
				{
					// For example, a first lyric starting at 12000 with PreTime 1500 gives 10500,
					// while a first lyric at 800 gives 0 rather than -700.
					int aPageBeginTime = Math.Max(oProjectSettings.KaraokeStyles[aHeadLines[0]].LyricsBeginTime() - aPreTime, 0);

					// 全行のレイアウトを決めてから時間を決める（前行追随の範囲はレイアウトで決まるため）。
					List<int> aLayoutIndices = new List<int>();
					// With five head lines at the bottom, k = 0..4 gets 3, 3, 2, 1, 0. At the top
					// it gets 4, 5, 6, 7, 7. Lines beyond the fourth share the outermost layout.
					for (int k = 0; k < aHeadLines.Count; k++)
					{
						if (aKaraokeArea == KaraokeArea.Top)
						{
							aLayoutIndices.Add(LAYOUT_INDEX_TOP_BASE + Math.Min(k, NUM_AREA_LAYOUTS - 1));
						}
						else
						{
							aLayoutIndices.Add(Math.Min(aHeadLines.Count - 1 - k, NUM_AREA_LAYOUTS - 1));
						}
						oProjectSettings.KaraokeStyles[aHeadLines[k]].KaraokeLayoutIndex = aLayoutIndices[k];
					}

					for (int k = 0; k < aHeadLines.Count; k++)
					{
						int aLayoutIndex = aLayoutIndices[k];
						int aShowBeginTime = aPageBeginTime;
						// For example, if layout 0 on the previous page stays visible until 20000
						// and this page begins at 18500, the line placed in layout 0 starts at
						// 20000.
						if (aPrevPageShowEndTimes.ContainsKey(aLayoutIndex))
						{
							aShowBeginTime = Math.Max(aShowBeginTime, aPrevPageShowEndTimes[aLayoutIndex]);
						}

						// 前行追随の行は、追随先の行と同じ時間だけ表示する。
						int aHeadLine = aHeadLines[k];
						// The result is used as the last entry of the continuation group,
						// inclusive, so the head line and its continuations share one interval
						// that ends at the group's last lyric.
						int aLastLine = oProjectSettings.ContinuousLineIndex(aHeadLine);
						int aShowEndTime = oProjectSettings.KaraokeStyles[aLastLine].LyricsEndTime() + aPostTime;

						for (int aLine = aHeadLine; aLine <= aLastLine; aLine++)
						{
							// Non-lyric entries inside the group are skipped and keep their
							// previous times.
							if (oProjectSettings.KaraokeStyles[aLine].Kind == LyricsLineKind.Lyrics)
							{
								oProjectSettings.KaraokeStyles[aLine].ShowBeginTime = aShowBeginTime;
								oProjectSettings.KaraokeStyles[aLine].ShowEndTime = aShowEndTime;
							}
						}

						// Several lines can share the outermost layout, so the latest end time is
						// kept for each layout; the next page then waits for the last of them to
						// disappear.
						if (!aPageShowEndTimes.ContainsKey(aLayoutIndex) || aPageShowEndTimes[aLayoutIndex] < aShowEndTime)
						{
							aPageShowEndTimes[aLayoutIndex] = aShowEndTime;
						}
					}
				}
				// The map is replaced, not merged, so only the immediately preceding page can hold
				// back a layout.
				aPrevPageShowEndTimes = aPageShowEndTimes;

				// 区切りの次の行から次のページ。
				aPageTop = aPageEnd + 1;
			}

			// There is no failure path here: the message is always empty.
			oErrMessage = string.Empty;
		}

		/// <summary>
		/// The panel lays out fixed pixel positions in three rows: area radio buttons, PreTime, and
		/// PostTime. Each time box has a label to its right that shows the value as a time tag.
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
			aLabel.Text = "表示位置：";
			aLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			aPanel.Controls.Add(aLabel);

			mRadioButtonTop = new RadioButton();
			mRadioButtonTop.Location = new System.Drawing.Point(152, 0);
			mRadioButtonTop.Size = new System.Drawing.Size(56, 20);
			mRadioButtonTop.Text = "上部";
			mRadioButtonTop.UseVisualStyleBackColor = true;
			mRadioButtonTop.CheckedChanged += new System.EventHandler(this.RadioButtonKaraokeArea_CheckedChanged);
			aPanel.Controls.Add(mRadioButtonTop);

			mRadioButtonBottom = new RadioButton();
			mRadioButtonBottom.Location = new System.Drawing.Point(208, 0);
			mRadioButtonBottom.Size = new System.Drawing.Size(64, 20);
			mRadioButtonBottom.Text = "下部";
			mRadioButtonBottom.UseVisualStyleBackColor = true;
			mRadioButtonBottom.CheckedChanged += new System.EventHandler(this.RadioButtonKaraokeArea_CheckedChanged);
			aPanel.Controls.Add(mRadioButtonBottom);

			aLabel = new Label();
			aLabel.Location = new System.Drawing.Point(0, 28);
			aLabel.Size = new System.Drawing.Size(152, 20);
			aLabel.Text = "ワイプ前の表示時間 [ms]：";
			aLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			aPanel.Controls.Add(aLabel);

			mTextBoxPreTime = new TextBox();
			mTextBoxPreTime.Location = new System.Drawing.Point(152, 28);
			mTextBoxPreTime.Size = new System.Drawing.Size(48, 19);
			mTextBoxPreTime.TextAlign = HorizontalAlignment.Right;
			mTextBoxPreTime.TextChanged += new System.EventHandler(this.TextBoxPreTime_TextChanged);
			aPanel.Controls.Add(mTextBoxPreTime);

			mLabelPreTimeTag = new Label();
			mLabelPreTimeTag.Location = new System.Drawing.Point(208, 28);
			mLabelPreTimeTag.Size = new System.Drawing.Size(64, 20);
			mLabelPreTimeTag.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			aPanel.Controls.Add(mLabelPreTimeTag);

			aLabel = new Label();
			aLabel.Location = new System.Drawing.Point(0, 56);
			aLabel.Size = new System.Drawing.Size(152, 20);
			aLabel.Text = "ワイプ後の表示時間 [ms]：";
			aLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			aPanel.Controls.Add(aLabel);

			mTextBoxPostTime = new TextBox();
			mTextBoxPostTime.Location = new System.Drawing.Point(152, 56);
			mTextBoxPostTime.Size = new System.Drawing.Size(48, 19);
			mTextBoxPostTime.TextAlign = HorizontalAlignment.Right;
			mTextBoxPostTime.TextChanged += new System.EventHandler(this.TextBoxPostTime_TextChanged);
			aPanel.Controls.Add(mTextBoxPostTime);

			mLabelPostTimeTag = new Label();
			mLabelPostTimeTag.Location = new System.Drawing.Point(208, 56);
			mLabelPostTimeTag.Size = new System.Drawing.Size(64, 20);
			mLabelPostTimeTag.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			aPanel.Controls.Add(mLabelPostTimeTag);

			aLabel = new Label();
			aLabel.Location = new System.Drawing.Point(0, 96);
			aLabel.Size = new System.Drawing.Size(272, 40);
			aLabel.Text = "前のページで同じレイアウトの行が消えるまでは、次のページの行を表示しません。";
			aPanel.Controls.Add(aLabel);

			return aPanel;
		}

		/// <summary>
		/// Setting Checked and Text raises the change handlers, but the values equal the stored
		/// ones, so nothing is rewritten.
		/// </summary>
		public override void UpdateComponents()
		{
			if (KaraokeAreaSetting() == KaraokeArea.Top)
			{
				mRadioButtonTop.Checked = true;
			}
			else
			{
				mRadioButtonBottom.Checked = true;
			}

			mTextBoxPreTime.Text = AutoStyleSetting(NkmCommon.AUTO_STYLE_SETTINGS_PRE_TIME, NkmCommon.AUTO_STYLE_SETTINGS_PRE_TIME_DEFAULT).ToString();
			// The TextChanged handler refreshes the tag label only when the value differs from the
			// stored one, and here it never does, so the label is updated directly.
			UpdateLabelPreTimeTag();

			mTextBoxPostTime.Text = AutoStyleSetting(NkmCommon.AUTO_STYLE_SETTINGS_POST_TIME, NkmCommon.AUTO_STYLE_SETTINGS_POST_TIME_DEFAULT).ToString();
			UpdateLabelPostTimeTag();
		}

		/// <summary>
		/// The area is stored as the enum name; anything other than Top means the bottom.
		/// </summary>
		private KaraokeArea KaraokeAreaSetting()
		{
			if (AutoStyleSetting(NkmCommon.AUTO_STYLE_SETTINGS_KARAOKE_AREA, NkmCommon.AUTO_STYLE_SETTINGS_KARAOKE_AREA_DEFAULT.ToString()) == KaraokeArea.Top.ToString())
			{
				return KaraokeArea.Top;
			}
			return KaraokeArea.Bottom;
		}

		private void RadioButtonKaraokeArea_CheckedChanged(object oSender, System.EventArgs oEventArgs)
		{
			// Both buttons raise this; only the one being checked writes the setting.
			if (((RadioButton)oSender).Checked)
			{
				KaraokeArea aKaraokeArea = (oSender == mRadioButtonTop) ? KaraokeArea.Top : KaraokeArea.Bottom;
				AutoStyleSettings[NkmCommon.AUTO_STYLE_SETTINGS_KARAOKE_AREA] = aKaraokeArea.ToString();
			}
		}

		private void TextBoxPreTime_TextChanged(object oSender, System.EventArgs oEventArgs)
		{
			int aValue;
			// Empty or non-numeric text parses as 0, and that 0 is then stored as the setting.
			int.TryParse(mTextBoxPreTime.Text, out aValue);
			if (AutoStyleSetting(NkmCommon.AUTO_STYLE_SETTINGS_PRE_TIME, NkmCommon.AUTO_STYLE_SETTINGS_PRE_TIME_DEFAULT) != aValue)
			{
				AutoStyleSettings[NkmCommon.AUTO_STYLE_SETTINGS_PRE_TIME] = aValue.ToString();
				UpdateLabelPreTimeTag();
			}
		}

		private void TextBoxPostTime_TextChanged(object oSender, System.EventArgs oEventArgs)
		{
			int aValue;
			int.TryParse(mTextBoxPostTime.Text, out aValue);
			// Comparing with the stored value means only a real change writes the setting. The
			// value is stored as decimal text and the tag label is refreshed.
			if (AutoStyleSetting(NkmCommon.AUTO_STYLE_SETTINGS_POST_TIME, NkmCommon.AUTO_STYLE_SETTINGS_POST_TIME_DEFAULT) != aValue)
			{
				AutoStyleSettings[NkmCommon.AUTO_STYLE_SETTINGS_POST_TIME] = aValue.ToString();
				UpdateLabelPostTimeTag();
			}
		}

		private void UpdateLabelPreTimeTag()
		{
			int aValue;
			// The label follows the box text rather than the stored setting, so non-numeric text
			// shows the tag for 0.
			int.TryParse(mTextBoxPreTime.Text, out aValue);
			mLabelPreTimeTag.Text = NkmCommon.TimeToTimeTag(aValue);
		}

		private void UpdateLabelPostTimeTag()
		{
			int aValue;
			int.TryParse(mTextBoxPostTime.Text, out aValue);
			mLabelPostTimeTag.Text = NkmCommon.TimeToTimeTag(aValue);
		}
	}
}

/*
 * Walks the karaoke styles and, in front of each lyrics line that follows earlier lyrics and a run
 * of empty lines, inserts a page break for one empty line or a paragraph break for two or more.
 */
using System.Collections.Generic;

namespace Elvelio.NkmShared
{
	public class LineBreakerEmptyLines : LineBreaker
	{
		public LineBreakerEmptyLines(SortedDictionary<string, string> oAutoStyleSettings) : base(oAutoStyleSettings)
		{
			ID = "ELVELIO.EmptyLines";
			Name = "歌詞ファイルの空行に合わせて区切りを挿入";
			Description = "歌詞ファイルが 1 行空行になっている箇所にページ区切りを挿入します。\n歌詞ファイルが 2 行以上空行になっている箇所に段落区切りを挿入します。";
		}

		public override void Adjust(ProjectSettings oProjectSettings, out string oErrMessage)
		{
			bool aHasLyrics = false;
			int aEmptyLinesCount = 0;

			for (int i = 0; i < oProjectSettings.KaraokeStyles.Count; i++)
			{
				switch (oProjectSettings.KaraokeStyles[i].Kind)
				{
					case LyricsLineKind.Empty:
						aEmptyLinesCount++;
						break;
					case LyricsLineKind.Lyrics:
						// Empty lines before the first lyrics line never produce a break, and
						// kinds other than Empty and Lyrics neither count nor reset.
						if (aHasLyrics)
						{
							if (aEmptyLinesCount != 0)
							{
								if (aEmptyLinesCount == 1)
								{
									oProjectSettings.KaraokeStyles.Insert(i, PageBreakKaraokeStyle());
								}
								else
								{
									oProjectSettings.KaraokeStyles.Insert(i, ParagraphBreakKaraokeStyle());
								}
							}
						}
						// The insert pushes this line to i + 1, where the loop visits it again;
						// the count is already zero by then, so that visit adds nothing.
						aEmptyLinesCount = 0;
						aHasLyrics = true;
						break;
				}
			}

			oErrMessage = string.Empty;
		}
	}
}

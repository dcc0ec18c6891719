/*
 * Base for line-break add-ons; each call to either helper returns a new KaraokeStyle with only
 * Kind set, ready to be inserted into a style list.
 */
using System.Collections.Generic;

namespace Elvelio.NkmShared
{
	public class LineBreaker : LineAddOn
	{
		public LineBreaker(SortedDictionary<string, string> oAutoStyleSettings) : base(oAutoStyleSettings)
		{ }

		protected KaraokeStyle PageBreakKaraokeStyle()
		{
			return new KaraokeStyle()
			{
				Kind = LyricsLineKind.PageBreak
			};
		}

		protected KaraokeStyle ParagraphBreakKaraokeStyle()
		{
			return new KaraokeStyle()
			{
				Kind = LyricsLineKind.ParagraphBreak
			};
		}
	}
}

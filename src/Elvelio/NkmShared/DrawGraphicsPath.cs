/*
 * Holds one drawn character as settable properties with no behavior: its GraphicsPath and text,
 * character kind, emoji info, horizontal and vertical bounds and offsets, and begin and end times.
 */
using System.Drawing.Drawing2D;

namespace Elvelio.NkmShared
{
	public class DrawGraphicsPath
	{
		public GraphicsPath GraphicsPath { get; set; }
		public string Char { get; set; }
		public FontFaceTabs CharType { get; set; }
		public EmojiInfo EmojiInfo { get; set; }
		public int Left { get; set; }
		public int Right { get; set; }
		public int CharWidth { get; set; }
		public int TopOffset { get; set; }
		public int BottomOffset { get; set; }
		public int Top { get; set; }
		public int Bottom { get; set; }
		public int BeginTime { get; set; }
		public int EndTime { get; set; }

		public DrawGraphicsPath() { }
	}
}

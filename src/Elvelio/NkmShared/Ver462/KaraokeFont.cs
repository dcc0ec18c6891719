using System.Drawing;

namespace Elvelio.NkmShared.Ver462
{
    /// <summary>
    /// 歌詞用 フォント
    /// </summary>
    public class KaraokeFont
    {
        /// <summary>
        /// 名前
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// フォント名
        /// </summary>
        public string FontName { get; set; }

        /// <summary>
        /// フォントスタイル
        /// </summary>
        public FontStyle FontStyle { get; set; }

        /// <summary>
        /// 本体 文字色 (色替え前)
        /// </summary>
        public BrushInfo MainCharBeforeColor { get; set; }

        /// <summary>
        /// 本体 縁取り色 (色替え前)
        /// </summary>
        public BrushInfo MainEdgeBeforeColor { get; set; }

        /// <summary>
        /// 本体 文字色 (色替え後)
        /// </summary>
        public BrushInfo MainCharAfterColor { get; set; }

        /// <summary>
        /// 本体 縁取り色 (色替え後)
        /// </summary>
        public BrushInfo MainEdgeAfterColor { get; set; }

        /// <summary>
        /// 影を使用する
        /// </summary>
        public bool UseShadow { get; set; }

        /// <summary>
        /// 影 文字色 (色替え前)
        /// </summary>
        public BrushInfo ShadowCharBeforeColor { get; set; }

        /// <summary>
        /// 影 文字色 (色替え後)
        /// </summary>
        public BrushInfo ShadowCharAfterColor { get; set; }

        /// <summary>
        /// 影のずれ
        /// </summary>
        public Point ShadowSlide { get; set; }

        /// <summary>
        /// 文字サイズ
        /// </summary>
        public int LyricsCharSize { get; set; }

        /// <summary>
        /// 縁取りサイズ
        /// </summary>
        public int LyricsEdgeSize { get; set; }

        /// <summary>
        /// ふりがな用 文字サイズ
        /// </summary>
        public int RubyCharSize { get; set; }

        /// <summary>
        /// ふりがな用 縁取りサイズ
        /// </summary>
        public int RubyEdgeSize { get; set; }

        /// <summary>
        /// Nothing here sets it, and CreateKaraokeFont leaves it null. XmlSerializer writes no
        /// element for a null string, so fonts saved from the defaults carry no value here. Each
        /// font is serialized with its own AppVer, separate from the project-level one.
        /// </summary>
        public string AppVer { get; set; }
    }
}

/*
 * Holds one entry of the loaded lyrics, either a lyric line or a page/paragraph break marker,
 * along with its place in the file, its timed parts, the rubies matched to it, the font and layout
 * setting numbers, and its display interval. ApplyRubies is not serialized and is rebuilt after
 * loading.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Elvelio.NkmShared
{
    /// <summary>
    /// 字幕スタイル（歌詞ファイルの 1 行、またはページ・段落区切り）
    /// </summary>
    public class KaraokeStyle
    {
        /// <summary>行の種類 </summary>
        public LyricsLineKind Kind { get; set; }
        /// <summary>歌詞ファイル内の行番号（0 始まり） </summary>
        public int LineIndexInFile { get; set; }
        /// <summary>タイムタグを除いた歌詞 </summary>
        public string PlainText { get; set; }
        /// <summary>タイムタグで区切った歌詞 </summary>
        public List<LyricsPart> LyricsParts { get; set; }
        /// <summary>この行に適用するルビ（歌詞読み込み時に作られる） </summary>
        [XmlIgnore]
        public List<RubyInfo> ApplyRubies { get; set; }
        /// <summary>フォント設定の番号 </summary>
        public int KaraokeFontIndex { get; set; }
        /// <summary>字幕位置設定の番号 </summary>
        public int KaraokeLayoutIndex { get; set; }
        /// <summary>表示開始時刻 </summary>
        public int ShowBeginTime { get; set; }
        /// <summary>表示終了時刻 </summary>
        public int ShowEndTime { get; set; }

        public KaraokeStyle()
        {
            // XmlSerializer uses this constructor and skips ApplyRubies, so the list is non-null
            // after deserialization, even though it stays empty until rubies are applied.
            this.ApplyRubies = new List<RubyInfo>();
        }

        /// <summary>歌い出しの時刻（最初の歌詞の開始時刻） </summary>
        public int LyricsBeginTime()
        {
            // Only valid when LyricsParts holds at least one part; an empty list throws
            // ArgumentOutOfRangeException.
            return this.LyricsParts[0].BeginTime;
        }

        /// <summary>歌い終わりの時刻（最後の歌詞の終了時刻） </summary>
        public int LyricsEndTime()
        {
            // Same precondition as LyricsBeginTime: the last part's EndTime is used, so parts are
            // assumed to be in time order.
            return this.LyricsParts[this.LyricsParts.Count - 1].EndTime;
        }
    }
}

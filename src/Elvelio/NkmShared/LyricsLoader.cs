/*
 * Reads the lyrics file named by the project settings, detects its encoding with ReadJEnc, and
 * splits it into lines. Each "@Ruby" or "@Emoji" line becomes a RubyInfo or EmojiInfo, other "@"
 * lines are skipped, and every remaining line becomes a KaraokeStyle whose LineIndexInFile is its
 * zero-based line number. The three lists go into the project settings only after every line has
 * parsed, and UpdateApplyRubies then matches rubies to lyric lines. LyricsSaver relies on
 * RUBY_LINE_PATTERN and NEW_LINES to find and count the same lines.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Hnx8.ReadJEnc;

namespace Elvelio.NkmShared
{
    /// <summary>
    /// 歌詞ファイルを読み込み、字幕スタイル・ルビ・絵文字をプロジェクト設定に反映するクラス
    /// </summary>
    public class LyricsLoader
    {
        /// <summary>ルビ指定行（@RubyN=親文字,ルビ,開始,終了） </summary>
        internal const string RUBY_LINE_PATTERN = @"^@Ruby\d+=";
        /// <summary>絵文字指定行（@EmojiN=親文字,ワイプ前画像,ワイプ後画像[,Fix|Zoom]） </summary>
        internal const string EMOJI_LINE_PATTERN = @"^@Emoji\d+=";
        /// <summary>行の区切り（保存時も同じ区切りで行を数える） </summary>
        internal static readonly string[] NEW_LINES = { "\r\n", "\n" };

        private const char TAG_SPECIFIER = '@';
        private const char VALUE_SEPARATOR = ',';

        private ProjectSettings mProjectSettings;
        private LogWriter mLogWriter;

        /// <summary>
        /// 環境設定は読み込みには使わない（呼び出し側の引数をそろえるために受け取る）
        /// </summary>
        public LyricsLoader(NicoKaraMakerSettings oNicoKaraMakerSettings, ProjectSettings oProjectSettings, LogWriter oLogWriter)
        {
            mProjectSettings = oProjectSettings;
            mLogWriter = oLogWriter;
        }

        /// <summary>
        /// LyricsPath の歌詞ファイルを読み込み、KaraokeStyles・RubyInfos・EmojiInfos を作り直す。
        /// 読めない行があれば例外を投げ、そのときプロジェクト設定は変えない。
        /// </summary>
        public void Load()
        {
            string tLyricsPath = mProjectSettings.LyricsPath;
            if (!File.Exists(tLyricsPath))
            {
                throw new Exception("歌詞ファイルが見つかりません：" + tLyricsPath);
            }

            FileReader tFileReader = new FileReader(new FileInfo(tLyricsPath));
            // Read returns the detected encoding and fills Text with the decoded content.
            Encoding tEncoding = tFileReader.Read();
            mLogWriter.LogMessage(TraceEventType.Verbose, "歌詞ファイルの文字コード：" + tEncoding.WebName);

            List<KaraokeStyle> tKaraokeStyles = new List<KaraokeStyle>();
            List<RubyInfo> tRubyInfos = new List<RubyInfo>();
            List<EmojiInfo> tEmojiInfos = new List<EmojiInfo>();

            string[] tLines = tFileReader.Text.Split(NEW_LINES, StringSplitOptions.None);
            // 最後の改行の後ろは行として数えない
            int tLineCount = (tLines[tLines.Length - 1].Length == 0) ? tLines.Length - 1 : tLines.Length;
            for (int tLineIndex = 0; tLineIndex < tLineCount; tLineIndex++)
            {
                string tLine = tLines[tLineIndex];
                if (tLine.Length > 0 && tLine[0] == TAG_SPECIFIER)
                {
                    // タグ行は字幕スタイルを作らない（ルビと絵文字以外のタグは読み飛ばす）
                    if (Regex.IsMatch(tLine, RUBY_LINE_PATTERN))
                    {
                        tRubyInfos.Add(AnalyzeRubyLine(tLine, tLineIndex));
                    }
                    else if (Regex.IsMatch(tLine, EMOJI_LINE_PATTERN))
                    {
                        // Emoji image paths are resolved against the folder that holds the lyrics
                        // file.
                        tEmojiInfos.Add(AnalyzeEmojiLine(tLine, tLineIndex, Path.GetDirectoryName(tLyricsPath)));
                    }
                    continue;
                }

                // 歌詞の無い行（空行、タイムタグだけの行）は空行扱い
                KaraokeStyle tKaraokeStyle = NkmCommon.AnalyzeLyricsLine(tLine, tLineIndex);
                if (tKaraokeStyle == null)
                {
                    tKaraokeStyle = new KaraokeStyle();
                    tKaraokeStyle.Kind = LyricsLineKind.Empty;
                    tKaraokeStyle.LineIndexInFile = tLineIndex;
                }
                tKaraokeStyles.Add(tKaraokeStyle);
            }

            mProjectSettings.KaraokeStyles = tKaraokeStyles;
            mProjectSettings.RubyInfos = tRubyInfos;
            mProjectSettings.EmojiInfos = tEmojiInfos;
            // Clears the flag only after the new lists are in place.
            mProjectSettings.IsLyricsPathChanged = false;

            // This must come after the assignments above, because it reads the new RubyInfos and
            // KaraokeStyles.
            UpdateApplyRubies();
        }

        /// <summary>
        /// 各歌詞行の ApplyRubies を、PlainText に親文字が含まれるルビにする。
        /// 長い親文字を先に並べ（同じ長さならルビの登録順）、ApplyRubiesWithPos で長い方が優先されるようにする。
        /// </summary>
        public void UpdateApplyRubies()
        {
            // OrderByDescending is a stable sort, so rubies of equal length keep their
            // registration order. For example, 東京, 東, 京 stay in that order.
            List<RubyInfo> tRubyInfos = mProjectSettings.RubyInfos.OrderByDescending(tRubyInfo => tRubyInfo.Kanji.Length).ToList();

            foreach (KaraokeStyle tKaraokeStyle in mProjectSettings.KaraokeStyles)
            {
                if (tKaraokeStyle.Kind != LyricsLineKind.Lyrics)
                {
                    continue;
                }

                // A plain substring test, so one ruby can apply to many lines, and a line can get
                // both a long parent text and a shorter one contained in it.
                tKaraokeStyle.ApplyRubies = tRubyInfos.Where(tRubyInfo => tKaraokeStyle.PlainText.Contains(tRubyInfo.Kanji)).ToList();
            }
        }

        /// <summary>
        /// ルビはルビタブと同じく、タイムタグ付きの文字列を AnalyzeLyricsLine で分けて RubyParts にする
        /// （時刻は親文字の先頭からの相対時刻）。開始・終了が空なら -1。
        /// </summary>
        private RubyInfo AnalyzeRubyLine(string oLine, int oLineIndex)
        {
            // For "@Ruby2=明日,あした" the values are "明日" and "あした". The begin and end fields are
            // missing, so both become -1.
            string[] tValues = TagValues(oLine);
            if (tValues.Length < 2 || tValues[0].Length == 0)
            {
                throw new Exception(LinePosition(oLineIndex) + "のルビ指定を読み込めません：\n" + oLine);
            }

            RubyInfo tRubyInfo = new RubyInfo();
            tRubyInfo.Kanji = tValues[0];
            KaraokeStyle tRubyStyle = NkmCommon.AnalyzeLyricsLine(tValues[1], oLineIndex);
            // Empty ruby text leaves AnalyzeLyricsLine with nothing, so Ruby and RubyParts are
            // null.
            tRubyInfo.Ruby = (tRubyStyle != null) ? tRubyStyle.PlainText : null;
            tRubyInfo.RubyParts = (tRubyStyle != null) ? tRubyStyle.LyricsParts : null;
            tRubyInfo.BeginTime = TagValueToTime(tValues, 2, oLine, oLineIndex);
            tRubyInfo.EndTime = TagValueToTime(tValues, 3, oLine, oLineIndex);
            return tRubyInfo;
        }

        /// <summary>
        /// 画像のパスは歌詞ファイルのフォルダーからの相対パス（絶対パスも可）。レイアウトを省くと Fix。
        /// </summary>
        private EmojiInfo AnalyzeEmojiLine(string oLine, int oLineIndex, string oLyricsFolder)
        {
            string[] tValues = TagValues(oLine);
            if (tValues.Length < 3 || tValues[0].Length == 0)
            {
                throw new Exception(LinePosition(oLineIndex) + "の絵文字指定を読み込めません：\n" + oLine);
            }

            EmojiInfo tEmojiInfo = new EmojiInfo();
            tEmojiInfo.Kanji = tValues[0];
            // A missing or unreadable image makes Image.FromFile throw, and Load does not catch
            // that exception. An unknown layout name at index 3 makes Enum.Parse throw in the same
            // way.
            tEmojiInfo.BeforeImage = Image.FromFile(Common.MakeAbsolutePath(oLyricsFolder, tValues[1]));
            tEmojiInfo.AfterImage = Image.FromFile(Common.MakeAbsolutePath(oLyricsFolder, tValues[2]));
            if (tValues.Length > 3)
            {
                tEmojiInfo.Layout = (EmojiLayout)Enum.Parse(typeof(EmojiLayout), tValues[3]);
            }
            return tEmojiInfo;
        }

        private static string LinePosition(int oLineIndex)
        {
            // Converts the zero-based index to the one-based number shown to users, so 0 becomes
            // "1 行目".
            return (oLineIndex + 1).ToString() + " 行目";
        }

        /// <summary>
        /// "=" より後ろをカンマで分ける
        /// </summary>
        private static string[] TagValues(string oLine)
        {
            // Only the first '=' splits the line, so later '=' characters stay in the values.
            // Empty fields survive the split, so "a,,b" gives "a", "", "b".
            return oLine.Substring(oLine.IndexOf('=') + 1).Split(VALUE_SEPARATOR);
        }

        private static int TagValueToTime(string[] oValues, int oIndex, string oLine, int oLineIndex)
        {
            if (oValues.Length <= oIndex || oValues[oIndex].Length == 0)
            {
                return -1;
            }

            int tTime;
            // A negative result from FindTimeTag means no time tag was found in the field, which
            // makes the whole load fail.
            if (NkmCommon.FindTimeTag(oValues[oIndex], 0, out tTime) < 0)
            {
                throw new Exception(LinePosition(oLineIndex) + "のタイムタグを読み込めません：\n" + oLine);
            }
            return tTime;
        }
    }
}

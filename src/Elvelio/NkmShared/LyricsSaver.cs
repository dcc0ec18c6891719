/*
 * Rewrites the lyrics file in place so its ruby lines match the current RubyInfos, leaving all
 * other lines as they are. The file is read again with ReadJEnc to recover its encoding and
 * line-ending style. All existing "@Ruby" lines are removed, the new block is inserted where the
 * first one was, and the text is written back joined with the detected newline.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Hnx8.ReadJEnc;

namespace Elvelio.NkmShared
{
    /// <summary>
    /// 現在のルビ情報を歌詞ファイルに書き戻すクラス
    /// </summary>
    public class LyricsSaver
    {
        private ProjectSettings mProjectSettings;
        private LogWriter mLogWriter;

        /// <summary>
        /// 環境設定は保存には使わない（呼び出し側の引数をそろえるために受け取る）
        /// </summary>
        public LyricsSaver(NicoKaraMakerSettings oNicoKaraMakerSettings, ProjectSettings oProjectSettings, LogWriter oLogWriter)
        {
            mProjectSettings = oProjectSettings;
            mLogWriter = oLogWriter;
        }

        /// <summary>
        /// 歌詞ファイルを読み込んだときと同じ文字コード・改行コードで書き戻す。
        /// ルビ指定行以外の行はそのまま残し、ルビ指定行は最初のルビ指定行の位置（無ければ末尾）に
        /// 現在の RubyInfos を書き直す。
        /// </summary>
        public void Save()
        {
            string tLyricsPath = mProjectSettings.LyricsPath;

            // 読み込み時と同じ判定で、ファイルの文字コードを調べ直す
            FileReader tFileReader = new FileReader(new FileInfo(tLyricsPath));
            Encoding tEncoding = tFileReader.Read();
            string tText = tFileReader.Text;
            // If any CRLF appears, the whole file is written with CRLF.
            string tNewLine = tText.Contains("\r\n") ? "\r\n" : "\n";

            // The same separators as the loader, so lines are counted the same way on both sides.
            List<string> tLines = new List<string>(tText.Split(LyricsLoader.NEW_LINES, StringSplitOptions.None));
            int tRubyLineIndex = -1;
            // Walking backwards lets RemoveAt run without shifting lines that have not yet been
            // checked, and leaves tRubyLineIndex at the first ruby line's position. For example,
            // ruby lines at 5 and 8 are both removed and the new block goes in at 5.
            for (int tLineIndex = tLines.Count - 1; tLineIndex >= 0; tLineIndex--)
            {
                if (Regex.IsMatch(tLines[tLineIndex], LyricsLoader.RUBY_LINE_PATTERN))
                {
                    tLines.RemoveAt(tLineIndex);
                    tRubyLineIndex = tLineIndex;
                }
            }
            if (tRubyLineIndex < 0)
            {
                // 最後の改行の前に追加する
                tRubyLineIndex = (tLines[tLines.Count - 1].Length == 0) ? tLines.Count - 1 : tLines.Count;
            }

            List<string> tRubyLines = new List<string>();
            for (int tRubyIndex = 0; tRubyIndex < mProjectSettings.RubyInfos.Count; tRubyIndex++)
            {
                RubyInfo tRubyInfo = mProjectSettings.RubyInfos[tRubyIndex];
                // Lines are renumbered from 1 in list order, and times of -1 become empty fields,
                // which the loader reads back as -1.
                tRubyLines.Add("@Ruby" + (tRubyIndex + 1).ToString() + "=" + tRubyInfo.Kanji
                        + "," + NkmCommon.RubyPartsToString(tRubyInfo.RubyParts)
                        + "," + TimeToTagValue(tRubyInfo.BeginTime)
                        + "," + TimeToTagValue(tRubyInfo.EndTime));
            }
            tLines.InsertRange(tRubyLineIndex, tRubyLines);

            File.WriteAllText(tLyricsPath, string.Join(tNewLine, tLines), tEncoding);
            mLogWriter.LogMessage(TraceEventType.Verbose, "歌詞ファイルにルビを保存しました（文字コード：" + tEncoding.WebName + "）：" + tLyricsPath);
        }

        private static string TimeToTagValue(int oTime)
        {
            return (oTime < 0) ? string.Empty : NkmCommon.TimeToTimeTag(oTime);
        }
    }
}

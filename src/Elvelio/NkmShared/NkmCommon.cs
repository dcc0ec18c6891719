/*
 * Turns karaoke lyric lines into timed, drawable text. AnalyzeLyricsLine splits a line at its
 * "[mm:ss:xx]" tags into timed parts. GetBeginAndEndTimes spreads each part's time over its
 * display characters, which come from StringToCombiningCharacters. The Create* methods resolve
 * per-face-tab fonts, sizes, edges and pens; AddStringToGraphicsPaths builds one glyph path or
 * emoji entry per character at the origin, LayoutString places them on a line, and DrawLyrics
 * wipes each from its before colour to its after colour at a sample time. Every per-tab array is
 * indexed by face tab, and the pen array holds two pens per tab, before then after. Helpers for
 * XML settings, time-tag text, settings paths, DirectShow HRESULTs and the updater complete the
 * set.
 */
using DirectShowLib;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Elvelio.NkmShared
{
    /// <summary>
    /// Every member shown is static, so the class is used without an instance and holds no per-call
    /// state.
    /// </summary>
    public class NkmCommon
    {
        public const string APP_NAME_J = "ニコカラメーカー";
        public const string APP_VER = "Ver 7.21";
        public const string COPYRIGHT_J = "Copyright (C) 2016-2017 by ELVELIO";

        public static readonly string[] LYRICS_FILE_EXTS = { ".lrc", ".kra", ".txt" };
        /// <summary>
        /// Parallel with DEST_FORMAT_NAMES by index; both PNG formats write ".png" files.
        /// </summary>
        public static readonly string[] DEST_FORMAT_EXTS = { ".avi", ".png", ".png" };

        /// <summary>
        /// Parallel with FOLLOW_FONT_INDICES: the tab each face tab falls back to when its value
        /// is unset. -1 marks the tab that follows none.
        /// </summary>
        public static readonly string[] FOLLOW_FONTS = { "システムフォント", "歌詞／漢字", "歌詞／漢字", "歌詞／漢字", "ルビ／漢字", "ルビ／漢字" };
        /// <summary>
        /// Chains end at index 0: tabs 1 to 3 follow 0, and tabs 4 and 5 follow 3. An unset ruby
        /// tab can therefore fall through the ruby base tab to the lyrics base tab.
        /// </summary>
        public static readonly int[] FOLLOW_FONT_INDICES = { -1, 0, 0, 0, 3, 3 };

        public static readonly string[] PREFERRED_FONTS = { "HGP明朝E", "游明朝 Demibold", "あおぞら明朝 Medium", "ＭＳ Ｐ明朝" };

        public static readonly string[] DEST_FORMAT_NAMES = { "無圧縮 AVI", "連番 PNG", "連番 PNG（字幕のみを透過で）" };

        /// <summary>
        /// A tag is "[mm:ss:xx]", ten characters. FindTimeTag reads its digits at fixed offsets 1,
        /// 4 and 7 from the '['.
        /// </summary>
        public const int TIME_TAG_LENGTH = 10;
        public const int TIME_TAG_TIME_MIN = 0;
        public const int TIME_TAG_TIME_MAX = TIME_TAG_TIME_MIN + 100 * 60 * 1000 - 10;

        public const int LAYOUT_INDEX_CREDITS = 8;
        public const int LAYOUT_INDEX_CONTINUOUS = 9;

        /// <summary>
        /// Key names for stored auto-style settings, each paired where present with the default
        /// used when the key is absent.
        /// </summary>
        public const string AUTO_STYLE_SETTINGS_LAST_SELECTED_LINE_BREAKER = "LastSelectedLineBreaker";
        public const string AUTO_STYLE_SETTINGS_LAST_SELECTED_LINE_STYLIST = "LastSelectedLineStylist";
        public const string AUTO_STYLE_SETTINGS_KARAOKE_AREA = "KaraokeArea";
        public const KaraokeArea AUTO_STYLE_SETTINGS_KARAOKE_AREA_DEFAULT = KaraokeArea.Bottom;
        public const string AUTO_STYLE_SETTINGS_PRE_TIME = "PreTime";
        public const int AUTO_STYLE_SETTINGS_PRE_TIME_DEFAULT = 1000;
        public const string AUTO_STYLE_SETTINGS_POST_TIME = "PostTime";
        public const int AUTO_STYLE_SETTINGS_POST_TIME_DEFAULT = 250;
        public const string AUTO_STYLE_SETTINGS_INTERVAL_TIME = "IntervalTime";
        public const int AUTO_STYLE_SETTINGS_INTERVAL_TIME_DEFAULT = 250;

        /// <summary>
        /// Line indices from this value upward are reserved for non-lyric lines, and
        /// SPECIAL_LINE_INDEX_CREDITS lies inside that reserved range.
        /// </summary>
        public const int SPECIAL_LINE_INDEX_BASE = int.MaxValue - 100;
        public const int SPECIAL_LINE_INDEX_CREDITS = int.MaxValue - 1;

        private const string FILE_NAME_RSS_INI = "NicoKaraMaker_Latest.config";
        private const string FILE_NAME_NICOKARAMAKER_BOOSTER = "NicoKaraMakerBooster.dll";

        /// <summary>
        /// The trailing backslash lets RssIniPath append the file name directly.
        /// </summary>
        private const string FOLDER_NAME_CUPDATER = @"CUpdater\";

        private const string FOLDER_NAME_NICOKARAMAKER = @"NicoKaraMaker\";

        /// <summary>
        /// Marks a missing time. FindTimeTag returns it when no tag is found, and AnalyzeLyricsLine
        /// uses it as "no tag seen yet".
        /// </summary>
        private const int UNDEFINED_TIME = -1;

        /// <summary>
        /// AddStringToGraphicsPaths keeps 85% of the measured advance width, but never less than
        /// the glyph's right edge.
        /// </summary>
        private const float MEASURE_WIDTH_ADJUSTER = 0.85f;

        public const int COMPONENT_MARGIN = 16;

        /// <summary>
        /// A private-use character that StringToCombiningCharacters puts before an emoji's text.
        /// AddStringToGraphicsPaths looks for it to tell emoji entries from glyphs.
        /// </summary>
        public const char EMOJI_SPECIFIER = '\uE000';

        /// <summary>
        /// The native DLL is loaded on the first call. If it cannot be found, the call throws
        /// DllNotFoundException.
        /// </summary>
        [DllImport(FILE_NAME_NICOKARAMAKER_BOOSTER, EntryPoint = "CreateNicoKaraMakerBooster")]
        public extern static IBaseFilter CreateNicoKaraMakerBooster();

        /// <summary>
        /// Appends one DrawGraphicsPath per display character of oString. Each entry is built at
        /// the origin with its width and vertical offsets; LayoutString later moves it into place.
        /// The font arrays are indexed by face tab and come from the Create* methods.
        /// </summary>
        public static void AddStringToGraphicsPaths(Graphics oGraphics, List<DrawGraphicsPath> oGraphicsPaths, string oString, FontFamily[] oFontFamilies, FontStyle[] oFontStyles, int[] oCharSizes, int[] oEdgeSizes, bool oIsRuby, List<EmojiInfo> oEmojiInfos)
        {
            // The face tabs are laid out as a base face followed by kana (+1) and alphanumeric
            // (+2) faces, for both lyrics (base 0) and ruby (base RubyKanji). DetectCharType
            // relies on that order.
            int tBaseFaceTabIndex = 0;
            if (oIsRuby)
            {
                tBaseFaceTabIndex = (int)FontFaceTabs.RubyKanji;
            }

            int tCellAscent = oFontFamilies[tBaseFaceTabIndex].GetCellAscent(oFontStyles[tBaseFaceTabIndex]);
            int tCellDescent = oFontFamilies[tBaseFaceTabIndex].GetCellDescent(oFontStyles[tBaseFaceTabIndex]);
            // The base face's descent in pixels at its size. Example: size 60, cell ascent 1800,
            // cell descent 200 gives 60 * 200 / 2000 = 6, using integer division.
            int tBaseDescent = oCharSizes[tBaseFaceTabIndex] * tCellDescent / (tCellAscent + tCellDescent);

            Point tPivot = new Point(0, 0);

            List<string> tStringCombiningChars = StringToCombiningCharacters(oString, oEmojiInfos);
            // A typographic format adds no padding around the glyph, so the path starts close to x
            // = 0.
            StringFormat tStringFormat = new StringFormat(StringFormat.GenericTypographic);

            foreach (string tStringCombiningChar in tStringCombiningChars)
            {
                // Only the first char decides the face. An emoji entry starts with
                // EMOJI_SPECIFIER, which lies outside every range DetectCharType checks, so it
                // keeps the base tab.
                int tType = DetectCharType(tStringCombiningChar[0], tBaseFaceTabIndex);
                int tTypeCellAscent = oFontFamilies[tType].GetCellAscent(oFontStyles[tType]);
                int tTypeEmHeight = oFontFamilies[tType].GetEmHeight(oFontStyles[tType]);

                DrawGraphicsPath tGraphicsPath = new DrawGraphicsPath();
                tGraphicsPath.Char = tStringCombiningChar;
                tGraphicsPath.CharType = (FontFaceTabs)tType;
                tGraphicsPath.GraphicsPath = new GraphicsPath();
                tGraphicsPath.GraphicsPath.FillMode = FillMode.Winding;

                // Emoji entries keep an empty path; they are drawn as images by DrawEmoji.
                if (tGraphicsPath.Char[0] == EMOJI_SPECIFIER)
                {
                    string tKanji = tGraphicsPath.Char.Substring(1);
                    // The marker was made from this same list in StringToCombiningCharacters, so
                    // the first EmojiInfo with matching text is the one that produced it.
                    foreach (EmojiInfo tEmojiInfo in oEmojiInfos)
                    {
                        if (tEmojiInfo.Kanji == tKanji)
                        {
                            tGraphicsPath.EmojiInfo = tEmojiInfo;
                            break;
                        }
                    }

                    EmojiLayout tLayout = tGraphicsPath.EmojiInfo.Layout;
                    switch (tLayout)
                    {
                        // Fix keeps the image's own width and centres it vertically within the
                        // base character size.
                        case EmojiLayout.Fix:
                            tGraphicsPath.CharWidth = tGraphicsPath.EmojiInfo.BeforeImage.Width;
                            tGraphicsPath.TopOffset = (oCharSizes[tBaseFaceTabIndex] - tGraphicsPath.EmojiInfo.BeforeImage.Height) / 2 + oEdgeSizes[tBaseFaceTabIndex] / 2;
                            break;
                        default:
                            // Scales the image so its height equals the base size plus its edge,
                            // keeping the aspect ratio. Example: a 100x50 image with size 60 and
                            // edge 4 gets width 100 * 64 / 50 = 128.
                            tGraphicsPath.CharWidth = tGraphicsPath.EmojiInfo.BeforeImage.Width * (oCharSizes[tBaseFaceTabIndex] + oEdgeSizes[tBaseFaceTabIndex]) / tGraphicsPath.EmojiInfo.BeforeImage.Height;
                            tGraphicsPath.TopOffset = oEdgeSizes[tBaseFaceTabIndex] / 2;
                            break;
                    }
                }
                else
                {
                    // The glyph is added at pivot (0,0) using this character's own face and size.
                    tGraphicsPath.GraphicsPath.AddString(tStringCombiningChar, oFontFamilies[tType], (int)oFontStyles[tType], oCharSizes[tType], tPivot, tStringFormat);

                    // Lines this face's baseline up with the base face and centres a smaller face
                    // with the (base − type) / 2 term. Example: both sizes 60, ascent 1802 and em
                    // 2048, so the baseline is at 52 (integer division), and base descent is 6;
                    // then 60 − 52 + 0 − 6 = 2.
                    tGraphicsPath.TopOffset = oCharSizes[tType] - oCharSizes[tType] * tTypeCellAscent / tTypeEmHeight + (oCharSizes[tBaseFaceTabIndex] - oCharSizes[tType]) / 2 - tBaseDescent;
                    tGraphicsPath.BottomOffset = tBaseDescent;

                    using (Font tFont = new Font(oFontFamilies[tType], oCharSizes[tType], oFontStyles[tType]))
                    {
                        StringFormat tMeasureStringFormat = StringFormat.GenericTypographic;
                        tMeasureStringFormat.SetMeasurableCharacterRanges(new CharacterRange[] { new CharacterRange(0, tStringCombiningChar.Length) });
                        // Appending "A" keeps the character from being trailing text, so a space
                        // still gets a measured width. Only the range covering the character
                        // itself is measured.
                        RectangleF tRectangleFLetter = oGraphics.MeasureCharacterRanges(tStringCombiningChar + "A", tFont, new RectangleF(0, 0, float.MaxValue, float.MaxValue), tMeasureStringFormat)[0].GetBounds(oGraphics);

                        float tShiftX;
                        RectangleF tRectangleFGlyph = tGraphicsPath.GraphicsPath.GetBounds();
                        // Shifts by whichever left edge is smaller, glyph or measured box, so that
                        // edge lands on x = 0. Example: glyph left 3 and box left 1 give a shift
                        // of −1. Glyph left −2 and box left 0 give a shift of +2, so an
                        // overhanging glyph starts at 0.
                        if (tRectangleFGlyph.Left >= tRectangleFLetter.Left)
                        {
                            tShiftX = -tRectangleFLetter.Left;
                        }
                        else
                        {
                            tShiftX = -tRectangleFGlyph.Left;
                        }
                        Matrix tMatrix = new Matrix();
                        tMatrix.Translate(tShiftX, 0);
                        tGraphicsPath.GraphicsPath.Transform(tMatrix);
                        tMatrix.Dispose();
                        tRectangleFGlyph = tGraphicsPath.GraphicsPath.GetBounds();

                        // Example: a measured width of 60 gives 51. If the shifted glyph reaches x
                        // = 55, the width becomes 55 so the glyph does not run into the next
                        // character.
                        tGraphicsPath.CharWidth = (int)(tRectangleFLetter.Width * MEASURE_WIDTH_ADJUSTER);
                        if (tGraphicsPath.CharWidth < tRectangleFGlyph.Right)
                        {
                            tGraphicsPath.CharWidth = (int)tRectangleFGlyph.Right;
                        }
                    }
                }

                oGraphicsPaths.Add(tGraphicsPath);
            }
        }

        /// <summary>
        /// Splits a line at its time tags into LyricsParts. Text between two tags runs from the
        /// first tag's time to the second's. Text before the first tag has begin and end both set
        /// to that tag's time, and text after the last tag has both set to the last tag's time.
        /// Example: "[00:01:00]あい[00:02:00]う" gives "あい" 1000–2000 and "う" 2000–2000. A line with
        /// no tags gives one part with both times −1.
        /// </summary>
        public static KaraokeStyle AnalyzeLyricsLine(string oLine, int oLineIndexInFile)
        {
            KaraokeStyle tKaraokeStyle = new KaraokeStyle();
            tKaraokeStyle.Kind = LyricsLineKind.Lyrics;
            tKaraokeStyle.LineIndexInFile = oLineIndexInFile;
            tKaraokeStyle.LyricsParts = new List<LyricsPart>();

            StringBuilder tPlainText = new StringBuilder();

            int tPos = 0;
            int tTime;
            int tLastTime = UNDEFINED_TIME;
            while (tPos < oLine.Length)
            {
                LyricsPart tLyrics = new LyricsPart();

                // tTime holds this tag's time, or UNDEFINED_TIME when no further tag is found.
                int tTagPos = FindTimeTag(oLine, tPos, out tTime);
                if (tTagPos < 0)
                {
                    // Set no time code.
                    tLyrics.BeginTime = tLastTime;
                    tLyrics.EndTime = tLastTime;

                    tLyrics.Lyrics = oLine.Substring(tPos);
                    tKaraokeStyle.LyricsParts.Add(tLyrics);
                    tPlainText.Append(tLyrics.Lyrics);

                    tPos = oLine.Length;
                }
                else if (tPos != tTagPos)
                {
                    // Set time codes.
                    tLyrics.BeginTime = (tLastTime == UNDEFINED_TIME) ? tTime : tLastTime;
                    tLyrics.EndTime = tTime;

                    tLyrics.Lyrics = oLine.Substring(tPos, tTagPos - tPos);
                    tKaraokeStyle.LyricsParts.Add(tLyrics);
                    tPlainText.Append(tLyrics.Lyrics);

                    tPos = tTagPos + TIME_TAG_LENGTH;
                }
                else
                {
                    // Adjacent tags or a leading tag add no part; they only update tLastTime
                    // below.
                    tPos = tTagPos + TIME_TAG_LENGTH;
                }

                tLastTime = tTime;
            }

            // An empty line or a line made only of tags yields no parts and returns null.
            if (tKaraokeStyle.LyricsParts.Count == 0)
            {
                return null;
            }

            tKaraokeStyle.PlainText = tPlainText.ToString();
            return tKaraokeStyle;
        }

        /// <summary>
        /// Maps a character position to the first RubyInfo, in ApplyRubies order, whose text starts
        /// exactly at that position. A match also needs a non-empty ruby and a window that contains
        /// the characters' times; a negative bound is ignored. Entries spanning several characters
        /// are not checked for overlap, so neighbouring positions can both get rubies. oBeginTimes
        /// and oEndTimes must be parallel to oPlainTextChars, as GetBeginAndEndTimes produces them.
        /// </summary>
        public static SortedDictionary<int, RubyInfo> ApplyRubiesWithPos(KaraokeStyle oKaraokeStyle, List<string> oPlainTextChars, List<int> oBeginTimes, List<int> oEndTimes)
        {
            SortedDictionary<int, RubyInfo> tPosToRubyInfo = new SortedDictionary<int, RubyInfo>();

            for (int tPos = 0; tPos < oPlainTextChars.Count; tPos++)
            {
                foreach (RubyInfo tRubyInfo in oKaraokeStyle.ApplyRubies)
                {
                    if (string.IsNullOrEmpty(tRubyInfo.Ruby))
                    {
                        continue;
                    }

                    // CombiningIndexOf searches from tPos onward, so only a result equal to tPos
                    // means the text starts here.
                    int tKanjiPos = CombiningIndexOf(oPlainTextChars, tRubyInfo.Kanji, tPos);
                    if (tKanjiPos != tPos)
                    {
                        continue;
                    }

                    // Skips when the ruby starts later than this character begins.
                    if ((tRubyInfo.BeginTime >= 0) && (tRubyInfo.BeginTime > oBeginTimes[tPos]))
                    {
                        continue;
                    }

                    // The last covered position is found by counting the kanji's text elements.
                    // The match is skipped when that character ends after the ruby does.
                    if ((tRubyInfo.EndTime >= 0) && (oEndTimes[tPos + new StringInfo(tRubyInfo.Kanji).LengthInTextElements - 1] > tRubyInfo.EndTime))
                    {
                        continue;
                    }

                    tPosToRubyInfo[tPos] = tRubyInfo;
                    break;
                }
            }

            return tPosToRubyInfo;
        }

        /// <summary>
        /// Returns the first position at or after oBegin where consecutive entries concatenate to
        /// oTarget, or −1. oTarget must be non-empty. Example: ["漢","字","だ"] with "漢字" builds "漢"
        /// then "漢字" at position 0 and returns 0. Building stops once the joined text is as long as
        /// the target.
        /// </summary>
        public static int CombiningIndexOf(List<string> oPlainTextChars, string oTarget, int oBegin)
        {
            for (int tPos = oBegin; tPos < oPlainTextChars.Count; tPos++)
            {
                if (oPlainTextChars[tPos][0] == oTarget[0])
                {
                    // When both are a single char, the equal first chars already prove a match.
                    if ((oPlainTextChars[tPos].Length == 1) && (oTarget.Length == 1))
                    {
                        return tPos;
                    }

                    string tCombi = string.Empty;
                    for (int tPos2 = tPos; tPos2 < oPlainTextChars.Count; tPos2++)
                    {
                        tCombi += oPlainTextChars[tPos2];
                        if (tCombi == oTarget)
                        {
                            return tPos;
                        }

                        if (tCombi.Length >= oTarget.Length)
                        {
                            break;
                        }
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Resolves each face tab's font name through the follow chain. new FontFamily throws
        /// ArgumentException for a name that is not installed. The returned families are not
        /// disposed here.
        /// </summary>
        public static FontFamily[] CreateFontFamilies(KaraokeFont oKaraokeFont)
        {
            FontFamily[] tFontFamilies = new FontFamily[(int)FontFaceTabs.End];

            for (int tFontFaceTabIndex = 0; tFontFaceTabIndex < (int)FontFaceTabs.End; tFontFaceTabIndex++)
            {
                tFontFamilies[tFontFaceTabIndex] = new FontFamily(FontNameIncludeFollow(oKaraokeFont, tFontFaceTabIndex));
            }

            return tFontFamilies;
        }

        /// <summary>
        /// Sizes come from the follow chain, and the lyrics base tab falls back to the default
        /// control font.
        /// </summary>
        public static int[] CreateFontCharSizes(KaraokeFont oKaraokeFont)
        {
            int[] tFontCharSizes = new int[(int)FontFaceTabs.End];

            for (int tFontFaceTabIndex = 0; tFontFaceTabIndex < (int)FontFaceTabs.End; tFontFaceTabIndex++)
            {
                tFontCharSizes[tFontFaceTabIndex] = FontCharSizeIncludeFollow(oKaraokeFont, tFontFaceTabIndex);
            }

            return tFontCharSizes;
        }

        /// <summary>
        /// Edge sizes come from the follow chain. 0 is kept as "no edge", and DrawLyrics skips
        /// edges whose pen width is 0.
        /// </summary>
        public static int[] CreateFontEdgeSizes(KaraokeFont oKaraokeFont)
        {
            int[] tFontEdgeSizes = new int[(int)FontFaceTabs.End];

            for (int tFontFaceTabIndex = 0; tFontFaceTabIndex < (int)FontFaceTabs.End; tFontFaceTabIndex++)
            {
                tFontEdgeSizes[tFontFaceTabIndex] = FontEdgeSizeIncludeFollow(oKaraokeFont, tFontFaceTabIndex);
            }

            return tFontEdgeSizes;
        }

        /// <summary>
        /// Styles follow the same chain as the font names, so each style stays paired with its
        /// family.
        /// </summary>
        public static FontStyle[] CreateFontStyles(KaraokeFont oKaraokeFont)
        {
            FontStyle[] tFontStyles = new FontStyle[(int)FontFaceTabs.End];

            for (int tFontFaceTabIndex = 0; tFontFaceTabIndex < (int)FontFaceTabs.End; tFontFaceTabIndex++)
            {
                tFontStyles[tFontFaceTabIndex] = FontStyleIncludeFollow(oKaraokeFont, tFontFaceTabIndex);
            }

            return tFontStyles;
        }

        /// <summary>
        /// Builds two pens per face tab: even index for the before colour, odd index for the after
        /// colour. DrawLyrics picks them with DetectCharType * 2. Width is the edge size times
        /// oScale, rounded up; example: edge 5 at scale 1.5 gives 8. Brushes are made for the
        /// vertical span oTop..oBottom. Round joins keep the corners of the edge outline smooth.
        /// </summary>
        public static Pen[] CreatePens(KaraokeFont oKaraokeFont, int[] oEdgeSizes, float oScale, int oTop, int oBottom, ColorTabs oBeforeColorTab, ColorTabs oAfterColorTab)
        {
            Pen[] tPens = new Pen[(int)FontFaceTabs.End * 2];

            for (int tFontFaceTabIndex = 0; tFontFaceTabIndex < (int)FontFaceTabs.End; tFontFaceTabIndex++)
            {
                int tWidth = (int)(Math.Ceiling(oEdgeSizes[tFontFaceTabIndex] * oScale));

                using (Brush tBrush = oKaraokeFont.BrushInfos[(int)oBeforeColorTab].CreateBrush(oTop, oBottom))
                {
                    tPens[tFontFaceTabIndex * 2] = new Pen(tBrush, tWidth);
                    tPens[tFontFaceTabIndex * 2].LineJoin = LineJoin.Round;
                }

                using (Brush tBrush = oKaraokeFont.BrushInfos[(int)oAfterColorTab].CreateBrush(oTop, oBottom))
                {
                    tPens[tFontFaceTabIndex * 2 + 1] = new Pen(tBrush, tWidth);
                    tPens[tFontFaceTabIndex * 2 + 1].LineJoin = LineJoin.Round;
                }
            }

            return tPens;
        }

        /// <summary>
        /// Returns offset copies of the paths for drawing a shadow. Only the path, times, bounds
        /// and Char are copied. Emoji entries therefore come out with an empty path and no
        /// EmojiInfo, and draw nothing. Left and Right are not moved by oSlide.X, because
        /// LayoutString already widened Right by the shadow's X slide.
        /// </summary>
        public static List<DrawGraphicsPath> CreateShadowGraphicsPath(List<DrawGraphicsPath> oGraphicsPaths, Point oSlide)
        {
            List<DrawGraphicsPath> tGraphicsPaths = new List<DrawGraphicsPath>();

            foreach (DrawGraphicsPath tGraphicsPath in oGraphicsPaths)
            {
                DrawGraphicsPath tNewGraphicsPath = new DrawGraphicsPath();
                tNewGraphicsPath.GraphicsPath = (GraphicsPath)tGraphicsPath.GraphicsPath.Clone();
                Matrix tMatrix = new Matrix();
                tMatrix.Translate(oSlide.X, oSlide.Y);
                tNewGraphicsPath.GraphicsPath.Transform(tMatrix);
                tMatrix.Dispose();
                tNewGraphicsPath.BeginTime = tGraphicsPath.BeginTime;
                tNewGraphicsPath.EndTime = tGraphicsPath.EndTime;
                tNewGraphicsPath.Left = tGraphicsPath.Left;
                tNewGraphicsPath.Right = tGraphicsPath.Right;
                tNewGraphicsPath.Top = tGraphicsPath.Top + oSlide.Y;
                tNewGraphicsPath.Bottom = tGraphicsPath.Bottom + oSlide.Y;
                tNewGraphicsPath.Char = tGraphicsPath.Char;

                tGraphicsPaths.Add(tNewGraphicsPath);
            }

            return tGraphicsPaths;
        }

        /// <summary>
        /// Reads an XML file written by Serialize. A missing file or malformed XML raises the
        /// exception from StreamReader or XmlSerializer.
        /// </summary>
        public static T Deserialize<T>(string oPath)
        {
            XmlSerializer tSerializer = new XmlSerializer(typeof(T));

            using (StreamReader tReader = new StreamReader(oPath, new UTF8Encoding(false)))
            {
                return (T)tSerializer.Deserialize(tReader);
            }
        }

        /// <summary>
        /// Returns oBaseType + 1 for hiragana U+3041–U+3096 and katakana U+30A1–U+30FA. It returns
        /// oBaseType + 2 for ASCII digits and letters, and oBaseType otherwise. Example: ('あ', 0)
        /// gives 1, and 'A' with the ruby base gives the ruby base + 2. Full-width digits and the
        /// prolonged sound mark U+30FC fall outside these ranges and keep the base tab.
        /// </summary>
        public static int DetectCharType(char oChar, int oBaseType)
        {
            if (((0x3041 <= oChar) && (oChar <= 0x3096)) || ((0x30A1 <= oChar) && (oChar <= 0x30FA)))
            {
                // Hiragana or Katakana.
                oBaseType += 1;
            }
            else if (('0' <= oChar) && (oChar <= '9'))
            {
                // Numeric.
                oBaseType += 2;
            }
            else if ((('A' <= oChar) && (oChar <= 'Z')) || (('a' <= oChar) && (oChar <= 'z')))
            {
                // Alphabet.
                oBaseType += 2;
            }

            return oBaseType;
        }

        /// <summary>
        /// Both arrays must hold no null entries.
        /// </summary>
        public static void DisposePensAndBrushes(Pen[] oPens, Brush[] oBrushes)
        {
            foreach (Pen tPen in oPens)
            {
                tPen.Dispose();
            }

            foreach (Brush tBrush in oBrushes)
            {
                tBrush.Dispose();
            }
        }

        /// <summary>
        /// Always returns default(T), so a call like x = DisposeResource(x) disposes and clears a
        /// field in one step.
        /// </summary>
        public static T DisposeResource<T>(T oDisposable) where T : IDisposable
        {
            if (oDisposable != null)
            {
                oDisposable.Dispose();
            }

            return default(T);
        }

        /// <summary>
        /// Draws one line of characters at oSampleTimeMs in two passes: edge strokes first (skipped
        /// in easy mode), then fills or emoji images over them. A character being wiped is split at
        /// a border x: right of the border uses the before pen, brush or image, and left of it the
        /// after one. A character whose time is still ahead is all before; one whose time has
        /// passed is all after. oBrushes[0] is before and oBrushes[1] is after.
        /// </summary>
        public static void DrawLyrics(Graphics oGraphics, List<DrawGraphicsPath> oGraphicsPaths, int oWidth, int oHeight, Pen[] oPens, Brush[] oBrushes, int oSampleTimeMs, bool oEasyMode, bool oIsRuby)
        {
            if (!oEasyMode)
            {
                for (int tIndex = 0; tIndex < oGraphicsPaths.Count; tIndex++)
                {
                    if (string.IsNullOrEmpty(oGraphicsPaths[tIndex].Char))
                    {
                        continue;
                    }

                    if (oGraphicsPaths[tIndex].EmojiInfo != null)
                    {
                        continue;
                    }

                    int tBaseFaceTabIndex = 0;
                    if (oIsRuby)
                    {
                        tBaseFaceTabIndex = (int)FontFaceTabs.RubyKanji;
                    }

                    // Even pen is the before colour and odd pen the after colour, as laid out by
                    // CreatePens.
                    int tPenIndex = DetectCharType(oGraphicsPaths[tIndex].Char[0], tBaseFaceTabIndex) * 2;
                    if (oPens[tPenIndex].Width == 0)
                    {
                        continue;
                    }

                    // Besides the character's own window, the split also applies during the next
                    // character's window and, for edges only, in the gap between the two. During
                    // those spans the border comes from the next character, so the edge reaching
                    // into it is split at the same x.
                    if ((oGraphicsPaths[tIndex].BeginTime <= oSampleTimeMs && oSampleTimeMs <= oGraphicsPaths[tIndex].EndTime)
                        || (tIndex < oGraphicsPaths.Count - 1 && oGraphicsPaths[tIndex + 1].BeginTime <= oSampleTimeMs && oSampleTimeMs <= oGraphicsPaths[tIndex + 1].EndTime)
                        || (tIndex < oGraphicsPaths.Count - 1 && oGraphicsPaths[tIndex].EndTime <= oSampleTimeMs && oSampleTimeMs <= oGraphicsPaths[tIndex + 1].BeginTime))
                    {
                        int tBorder;
                        if (oSampleTimeMs > oGraphicsPaths[tIndex].EndTime)
                        {
                            tBorder = DrawLyricsWipeLeft(oGraphicsPaths, tIndex + 1, oSampleTimeMs);
                        }
                        else
                        {
                            tBorder = DrawLyricsWipeLeft(oGraphicsPaths, tIndex, oSampleTimeMs);
                            // Keeps an overlapping border from passing the next character's start.
                            // Example: own Left 0, Right 60, next Left 50. At 90% the border is
                            // 54, greater than 50. The next character's border is clamped to its
                            // Left, 50, because its begin time is not yet reached.
                            if (tIndex < oGraphicsPaths.Count - 1 && tBorder > oGraphicsPaths[tIndex + 1].Left)
                            {
                                tBorder = DrawLyricsWipeLeft(oGraphicsPaths, tIndex + 1, oSampleTimeMs);
                            }
                        }

                        // The clip runs from the border to past the right of the line; the second
                        // clip covers the character from its Left up to the border.
                        oGraphics.SetClip(new Rectangle(tBorder, 0, oWidth, oHeight));
                        oGraphics.DrawPath(oPens[tPenIndex], oGraphicsPaths[tIndex].GraphicsPath);

                        oGraphics.SetClip(new Rectangle(oGraphicsPaths[tIndex].Left, 0, tBorder - oGraphicsPaths[tIndex].Left, oHeight));
                        oGraphics.DrawPath(oPens[tPenIndex + 1], oGraphicsPaths[tIndex].GraphicsPath);

                        oGraphics.ResetClip();
                    }
                    else if (oSampleTimeMs < oGraphicsPaths[tIndex].BeginTime)
                    {
                        oGraphics.DrawPath(oPens[tPenIndex], oGraphicsPaths[tIndex].GraphicsPath);
                    }
                    else
                    {
                        oGraphics.DrawPath(oPens[tPenIndex + 1], oGraphicsPaths[tIndex].GraphicsPath);
                    }
                }
            }

            // The fill pass has no gap condition, so between two characters' windows a finished
            // character is drawn fully in the after colour.
            for (int tIndex = 0; tIndex < oGraphicsPaths.Count; tIndex++)
            {
                if (string.IsNullOrEmpty(oGraphicsPaths[tIndex].Char))
                {
                    continue;
                }

                if ((oGraphicsPaths[tIndex].BeginTime <= oSampleTimeMs && oSampleTimeMs <= oGraphicsPaths[tIndex].EndTime)
                    || (tIndex < oGraphicsPaths.Count - 1 && oGraphicsPaths[tIndex + 1].BeginTime <= oSampleTimeMs && oSampleTimeMs <= oGraphicsPaths[tIndex + 1].EndTime))
                {
                    int tBorder;
                    if (oSampleTimeMs > oGraphicsPaths[tIndex].EndTime)
                    {
                        tBorder = DrawLyricsWipeLeft(oGraphicsPaths, tIndex + 1, oSampleTimeMs);
                    }
                    else
                    {
                        tBorder = DrawLyricsWipeLeft(oGraphicsPaths, tIndex, oSampleTimeMs);
                    }

                    oGraphics.SetClip(new Rectangle(tBorder, 0, oWidth, oHeight));
                    if (oGraphicsPaths[tIndex].EmojiInfo == null)
                    {
                        oGraphics.FillPath(oBrushes[0], oGraphicsPaths[tIndex].GraphicsPath);
                    }
                    else
                    {
                        DrawEmoji(oGraphics, oGraphicsPaths, tIndex, oGraphicsPaths[tIndex].EmojiInfo.BeforeImage);
                    }

                    oGraphics.SetClip(new Rectangle(oGraphicsPaths[tIndex].Left, 0, tBorder - oGraphicsPaths[tIndex].Left, oHeight));
                    if (oGraphicsPaths[tIndex].EmojiInfo == null)
                    {
                        oGraphics.FillPath(oBrushes[1], oGraphicsPaths[tIndex].GraphicsPath);
                    }
                    else
                    {
                        DrawEmoji(oGraphics, oGraphicsPaths, tIndex, oGraphicsPaths[tIndex].EmojiInfo.AfterImage);
                    }

                    oGraphics.ResetClip();
                }
                else if (oSampleTimeMs < oGraphicsPaths[tIndex].BeginTime)
                {
                    if (oGraphicsPaths[tIndex].EmojiInfo == null)
                    {
                        oGraphics.FillPath(oBrushes[0], oGraphicsPaths[tIndex].GraphicsPath);
                    }
                    else
                    {
                        DrawEmoji(oGraphics, oGraphicsPaths, tIndex, oGraphicsPaths[tIndex].EmojiInfo.BeforeImage);
                    }
                }
                else
                {
                    if (oGraphicsPaths[tIndex].EmojiInfo == null)
                    {
                        oGraphics.FillPath(oBrushes[1], oGraphicsPaths[tIndex].GraphicsPath);
                    }
                    else
                    {
                        DrawEmoji(oGraphics, oGraphicsPaths, tIndex, oGraphicsPaths[tIndex].EmojiInfo.AfterImage);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the next '[' at or after oBeginPos and reads "[mm:ss:xx]" at fixed offsets. It
        /// returns the bracket's position and the time in milliseconds. If there is no '[', or
        /// fewer than ten chars remain from it, it returns −1 and oTime stays −1. The separators
        /// are not checked.
        /// </summary>
        public static int FindTimeTag(string oLine, int oBeginPos, out int oTime)
        {
            oTime = UNDEFINED_TIME;

            int tTagPos = oLine.IndexOf('[', oBeginPos);
            if (tTagPos < 0)
            {
                return -1;
            }

            if (oLine.Length < tTagPos + TIME_TAG_LENGTH)
            {
                return -1;
            }

            int tMinute;
            // Each TryParse result is ignored, so a field that is not a number counts as 0.
            int.TryParse(oLine.Substring(tTagPos + 1, 2), out tMinute);
            int tSecond;
            int.TryParse(oLine.Substring(tTagPos + 4, 2), out tSecond);
            int tHundredth;
            int.TryParse(oLine.Substring(tTagPos + 7, 2), out tHundredth);
            // Hundredths become milliseconds by multiplying by 10.
            // Example: "[01:23:45]" gives 60000 + 23000 + 450 = 83450 ms.
            oTime = (60 * tMinute) * 1000 + (tSecond * 1000) + (10 * tHundredth);
            return tTagPos;
        }

        /// <summary>
        /// Produces one begin and one end time per display character, in the same order as
        /// StringToCombiningCharacters over all parts in turn. Leading ASCII or ideographic spaces
        /// get the part's begin time, and trailing ones its end time. The characters between share
        /// the part's time evenly. Example: "あいう" over 1000–1300 gives begins 1000, 1100, 1200 and
        /// ends 1100, 1200, 1300.
        /// </summary>
        public static void GetBeginAndEndTimes(List<LyricsPart> oLyricsParts, List<EmojiInfo> oEmojiInfos, out List<int> oBeginTimes, out List<int> oEndTimes)
        {
            oBeginTimes = new List<int>();
            oEndTimes = new List<int>();

            foreach (LyricsPart tLyrics in oLyricsParts)
            {
                int tPartTime = tLyrics.EndTime - tLyrics.BeginTime;
                List<string> tStringCombiningChars = StringToCombiningCharacters(tLyrics.Lyrics, oEmojiInfos);

                int tIndexAfter = 0;
                for (; tIndexAfter < tStringCombiningChars.Count; tIndexAfter++)
                {
                    if ((tStringCombiningChars[tIndexAfter] != " ") && (tStringCombiningChars[tIndexAfter] != "\u3000"))
                    {
                        break;
                    }

                    oBeginTimes.Add(tLyrics.BeginTime);
                    oEndTimes.Add(tLyrics.BeginTime);
                }

                int tIndexBefore = tStringCombiningChars.Count - 1;
                // Stops at tIndexAfter, so a part made only of spaces gives tCharCount 0 and all
                // its spaces are counted as leading.
                for (; tIndexAfter < tIndexBefore; tIndexBefore--)
                {
                    if ((tStringCombiningChars[tIndexBefore] != " ") && (tStringCombiningChars[tIndexBefore] != "\u3000"))
                    {
                        break;
                    }
                }

                int tCharCount = tIndexBefore - tIndexAfter + 1;

                for (int tCharNo = 0; tCharNo < tCharCount; tCharNo++)
                {
                    oBeginTimes.Add(tLyrics.BeginTime + tCharNo * tPartTime / tCharCount);
                    // The end is counted back from the part's end so the last character ends
                    // exactly at EndTime despite integer division.
                    oEndTimes.Add(tLyrics.EndTime - ((tCharCount - 1) - tCharNo) * tPartTime / tCharCount);
                }

                // Trailing spaces get the part's end time. For an empty part this count is 0 −
                // (−1) − 1 = 0.
                for (int tCharNo = 0; tCharNo < tStringCombiningChars.Count - tIndexBefore - 1; tCharNo++)
                {
                    oBeginTimes.Add(tLyrics.EndTime);
                    oEndTimes.Add(tLyrics.EndTime);
                }
            }
        }

        /// <summary>
        /// True only when the output is one of the two transparent PNG formats and this is not a
        /// preview.
        /// </summary>
        public static bool IsArgbPngOut(ProjectSettings oProjectSettings, bool oIsPreview)
        {
            return ((oProjectSettings.DestFormat == DestFormat.ArgbPng || oProjectSettings.DestFormat == DestFormat.ArgbPngOnlyJimaku) && !oIsPreview);
        }

        /// <summary>
        /// Fills an UpdaterLauncher and returns its Launch status. The latest-version feed is set
        /// only when oCheckLatest is true, and oForceShow is passed both as a property and to
        /// Launch.
        /// </summary>
        public static StatusT LaunchUpdater(bool oCheckLatest, bool oForceShow, IntPtr oHWnd, bool oClearUpdateCache, bool oForceInstall, LogWriter oLogWriter)
        {
            UpdaterLauncher tUpdaterLauncher = new UpdaterLauncher();
            tUpdaterLauncher.ID = @"NicoKaraMaker";
            tUpdaterLauncher.Name = APP_NAME_J;
            tUpdaterLauncher.Wait = 3;
            tUpdaterLauncher.UpdateRss = @"https://updates.example/soft/NicoKaraMaker_AutoUpdate.xml";
            tUpdaterLauncher.CurrentVer = APP_VER;
            if (oCheckLatest)
            {
                tUpdaterLauncher.LatestRss = @"https://updates.example/soft/NicoKaraMaker_JPN.xml";
            }
            tUpdaterLauncher.LogWriter = oLogWriter;
            tUpdaterLauncher.ForceShow = oForceShow;
            tUpdaterLauncher.NotifyHWnd = oHWnd;
            tUpdaterLauncher.ClearUpdateCache = oClearUpdateCache;
            tUpdaterLauncher.ForceInstall = oForceInstall;
            return tUpdaterLauncher.Launch(oForceShow);
        }

        /// <summary>
        /// Places paths oBegin..oEnd−1 left to right from oLeft at line top oTop. Glyph paths are
        /// translated in place, so each path must be laid out only once after
        /// AddStringToGraphicsPaths. Left and Right become the wipe bounds used by DrawLyrics. For
        /// glyphs these add half the edge width on each side, plus the shadow's X slide on the
        /// right.
        /// </summary>
        public static void LayoutString(List<DrawGraphicsPath> oGraphicsPaths, int oBegin, int oEnd, KaraokeFont oKaraokeFont, int oTop, int oLeft, int[] oEdgeSizes, int oInterval)
        {
            Matrix tMatrix = new Matrix();

            for (int tIndex = oBegin; tIndex < oEnd; tIndex++)
            {
                if (oGraphicsPaths[tIndex].EmojiInfo == null)
                {
                    tMatrix.Reset();
                    tMatrix.Translate(oLeft, oTop + oGraphicsPaths[tIndex].TopOffset);
                    oGraphicsPaths[tIndex].GraphicsPath.Transform(tMatrix);

                    if (oGraphicsPaths[tIndex].GraphicsPath.GetBounds().IsEmpty)
                    {
                        // A glyph with no outline, such as a space, gets a zero-width point at the
                        // middle of its width. Example: CharWidth 20 at oLeft 100 gives Left =
                        // Right = 110.
                        oGraphicsPaths[tIndex].Left = oGraphicsPaths[tIndex].Right = oLeft + oGraphicsPaths[tIndex].CharWidth / 2;
                    }
                    else
                    {
                        oGraphicsPaths[tIndex].Left = (int)oGraphicsPaths[tIndex].GraphicsPath.GetBounds().Left - oEdgeSizes[(int)oGraphicsPaths[tIndex].CharType] / 2;
                        oGraphicsPaths[tIndex].Right = (int)oGraphicsPaths[tIndex].GraphicsPath.GetBounds().Right + oEdgeSizes[(int)oGraphicsPaths[tIndex].CharType] / 2 + oKaraokeFont.ShadowSlide.X;
                    }

                    // When bounds overlap, the previous Right is trimmed back to this Left. An
                    // outline-less glyph is instead moved to the previous Right.
                    if (tIndex > oBegin && oGraphicsPaths[tIndex - 1].Right > oGraphicsPaths[tIndex].Left)
                    {
                        if (oGraphicsPaths[tIndex].GraphicsPath.GetBounds().IsEmpty)
                        {
                            oGraphicsPaths[tIndex].Left = oGraphicsPaths[tIndex - 1].Right;
                        }
                        else
                        {
                            oGraphicsPaths[tIndex - 1].Right = oGraphicsPaths[tIndex].Left;
                        }
                    }

                    // Example: oLeft 100, CharWidth 50, interval 4 puts the next character at 154.
                    oLeft += oGraphicsPaths[tIndex].CharWidth + oInterval;
                }
                else
                {
                    // Adds to the existing Left, which starts at 0 for a new entry, so the image
                    // sits at the current pen position.
                    oGraphicsPaths[tIndex].Left += oLeft;
                    if (tIndex > oBegin && oGraphicsPaths[tIndex - 1].Right > oGraphicsPaths[tIndex].Left)
                    {
                        oGraphicsPaths[tIndex].Left = oGraphicsPaths[tIndex - 1].Right;
                    }

                    oGraphicsPaths[tIndex].Right = oGraphicsPaths[tIndex].Left + oGraphicsPaths[tIndex].CharWidth;

                    if (tIndex + 1 < oEnd)
                    {
                        // Extends the emoji's wipe range by half the next character's edge width.
                        oGraphicsPaths[tIndex].Right += oEdgeSizes[(int)oGraphicsPaths[tIndex + 1].CharType] / 2;
                    }

                    // The pen position continues from Right, including that edge allowance, rather
                    // than from Left + CharWidth.
                    oLeft = oGraphicsPaths[tIndex].Right + oInterval;
                }
            }
            tMatrix.Dispose();
        }

        public static void LogEnvironmentInfo(LogWriter oLogWriter)
        {
            SystemEnvironment tSystemEnvironment = new SystemEnvironment();
            tSystemEnvironment.LogEnvironment(oLogWriter);
        }

        public static float PointToPixel(float oPoint)
        {
            // Converts points to pixels at 96 dpi; example: 9 points gives 12 pixels.
            return oPoint * 96.0f / 72.0f;
        }

        public static string RssIniPath()
        {
            string tSettingsPath = SettingsPath();
            // Removes SettingsPath's trailing backslash and takes the parent folder, then appends
            // the updater folder and the config file name.
            return Path.GetDirectoryName(tSettingsPath.Substring(0, tSettingsPath.Length - 1)) + @"\" + FOLDER_NAME_CUPDATER + FILE_NAME_RSS_INI;
        }

        /// <summary>
        /// Rebuilds a tagged string from ruby parts. Each part's text is followed by its end tag,
        /// except after the last part. A begin tag is written only when it differs from the
        /// previous end. Example: "か" 1000–1200, "ん" 1200–1500, "じ" 1600–1800 gives
        /// "か[00:01:20]ん[00:01:50][00:01:60]じ". The first begin and last end are never written.
        /// Every written time must be in the tag range, or TimeToTimeTag throws.
        /// </summary>
        public static string RubyPartsToString(List<LyricsPart> oRubyParts)
        {
            if (oRubyParts == null)
            {
                return string.Empty;
            }

            StringBuilder tStringBuilder = new StringBuilder();
            for (int tPos = 0; tPos < oRubyParts.Count; tPos++)
            {
                if (tPos > 0)
                {
                    if (oRubyParts[tPos - 1].EndTime != oRubyParts[tPos].BeginTime)
                    {
                        tStringBuilder.Append(TimeToTimeTag(oRubyParts[tPos].BeginTime));
                    }
                }
                tStringBuilder.Append(oRubyParts[tPos].Lyrics);
                if (tPos < oRubyParts.Count - 1)
                {
                    tStringBuilder.Append(TimeToTimeTag(oRubyParts[tPos].EndTime));
                }
            }
            return tStringBuilder.ToString();
        }

        /// <summary>
        /// Overwrites oPath with UTF-8 XML without a byte-order mark, the encoding Deserialize
        /// reads.
        /// </summary>
        public static void Serialize(string oPath, object oObject)
        {
            XmlSerializer tSerializer = new XmlSerializer(oObject.GetType());

            using (StreamWriter tWriter = new StreamWriter(oPath, false, new UTF8Encoding(false)))
            {
                tSerializer.Serialize(tWriter, oObject);
            }
        }

        public static string SettingsPath()
        {
            // Application.UserAppDataPath ends in company, product and version folders. Three
            // parent steps reach the application-data root, where the fixed settings folder is
            // added. The result ends in a backslash, which RssIniPath relies on.
            return Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(Application.UserAppDataPath))) + @"\ELVELIO\NicoKaraMaker\";
        }

        /// <summary>
        /// Splits oString into text elements, but when emoji are defined an emoji's text becomes
        /// one entry: EMOJI_SPECIFIER followed by that text. The first EmojiInfo in list order
        /// whose text starts at the current element wins. The comparison is case-sensitive and
        /// culture-aware.
        /// </summary>
        public static List<string> StringToCombiningCharacters(string oString, List<EmojiInfo> oEmojiInfos)
        {
            List<string> tAnalysedString = new List<string>();

            TextElementEnumerator tTextElementEnumerator = StringInfo.GetTextElementEnumerator(oString);

            while (tTextElementEnumerator.MoveNext())
            {
                if (oEmojiInfos.Count > 0)
                {
                    bool tHit = false;
                    string tCompareString = oString.Substring(tTextElementEnumerator.ElementIndex);
                    foreach (EmojiInfo tEmojiInfo in oEmojiInfos)
                    {
                        if (string.Compare(tCompareString, 0, tEmojiInfo.Kanji, 0, tEmojiInfo.Kanji.Length, false) == 0)
                        {
                            tHit = true;
                            tAnalysedString.Add(new string(EMOJI_SPECIFIER, 1) + tEmojiInfo.Kanji);

                            // The index of the emoji text's last char. The enumerator advances
                            // until it reaches it, and the loop's next MoveNext steps past.
                            // Example: a 3-char text at index 5 stops at index 7.
                            int tHitLastIndex = tTextElementEnumerator.ElementIndex + tEmojiInfo.Kanji.Length - 1;
                            while (tTextElementEnumerator.ElementIndex < tHitLastIndex)
                            {
                                tTextElementEnumerator.MoveNext();
                            }
                            break;
                        }
                    }
                    if (tHit)
                    {
                        continue;
                    }
                }

                tAnalysedString.Add(tTextElementEnumerator.GetTextElement());
            }

            return tAnalysedString;
        }

        public static int StringWidthBeforeRubySlide(List<DrawGraphicsPath> oGraphicsPaths, int oBegin, int oEnd, int oInterval)
        {
            // Sum of CharWidth plus one interval between each pair. Example: three widths of 50
            // with interval 4 gives 158. An empty range gives −oInterval.
            int tWidth = oInterval * ((oEnd - oBegin) - 1);
            for (int tIndex = oBegin; tIndex < oEnd; tIndex++)
            {
                tWidth += oGraphicsPaths[tIndex].CharWidth;
            }
            return tWidth;
        }

        /// <summary>
        /// Formats milliseconds as "[mm:ss:xx]". Parsing the result with FindTimeTag gives back the
        /// time with its last digit zeroed. UNDEFINED_TIME (−1) is out of range and throws.
        /// </summary>
        public static string TimeToTimeTag(int oTime)
        {
            if ((oTime < TIME_TAG_TIME_MIN) || (oTime > TIME_TAG_TIME_MAX))
            {
                throw new Exception("タイムタグは " + TIME_TAG_TIME_MIN + "～" + TIME_TAG_TIME_MAX + " ミリ秒の範囲にして下さい。");
            }

            // The last millisecond digit is dropped.
            // Example: 83456 gives "[01:23:45]". TIME_TAG_TIME_MAX (5999990) is the largest time
            // that still fits two-digit minutes, "[99:59:99]".
            int tHundredth = (oTime % 1000) / 10;
            int tSecond = (oTime % (60 * 1000)) / 1000;
            int tMinute = oTime / (60 * 1000);
            return @"[" + tMinute.ToString(@"D2") + @":" + tSecond.ToString(@"D2") + @":" + tHundredth.ToString(@"D2") + @"]";
        }

        public static void ThrowExceptionForHR(int oHResult, string oMessage)
        {
            // Non-negative HRESULTs are success codes and return quietly.
            if (oHResult >= 0)
            {
                return;
            }

            // The COMException carries oHResult as its error code and DirectShow's text for it in
            // the message.
            throw new COMException(oMessage + "：\n" + DsError.GetErrorText(oHResult), oHResult);
        }

        private static void DrawEmoji(Graphics oGraphics, List<DrawGraphicsPath> oGraphicsPaths, int oIndex, Image oImage)
        {
            // Draws the image at the entry's Left and its Top plus TopOffset, CharWidth wide, with
            // height kept in proportion. Example: a 100x50 image at width 128 is 64 high. Any clip
            // set by DrawLyrics limits which part shows.
            oGraphics.DrawImage(oImage, oGraphicsPaths[oIndex].Left, oGraphicsPaths[oIndex].Top + oGraphicsPaths[oIndex].TopOffset, oGraphicsPaths[oIndex].CharWidth, oImage.Height * oGraphicsPaths[oIndex].CharWidth / oImage.Width);
        }

        /// <summary>
        /// Returns the wipe border x for entry oIndex: it moves linearly from Left to Right over
        /// BeginTime..EndTime. Times before BeginTime are clamped, but times after EndTime are not,
        /// so the border can pass Right. A zero-length window returns the midpoint. Example: Left
        /// 100, Right 160, 1000–1300 at 1100 gives 100 + 60 * 100 / 300 = 120. DrawLyrics passes
        /// tIndex + 1 only when a next entry exists.
        /// </summary>
        private static int DrawLyricsWipeLeft(List<DrawGraphicsPath> oGraphicsPaths, int oIndex, int oSampleTimeMs)
        {
            if (oGraphicsPaths[oIndex].BeginTime == oGraphicsPaths[oIndex].EndTime)
            {
                return (oGraphicsPaths[oIndex].Left + oGraphicsPaths[oIndex].Right) / 2;
            }
            else
            {
                if (oSampleTimeMs < oGraphicsPaths[oIndex].BeginTime)
                {
                    oSampleTimeMs = oGraphicsPaths[oIndex].BeginTime;
                }

                return oGraphicsPaths[oIndex].Left + ((oGraphicsPaths[oIndex].Right - oGraphicsPaths[oIndex].Left) * (oSampleTimeMs - oGraphicsPaths[oIndex].BeginTime) / (oGraphicsPaths[oIndex].EndTime - oGraphicsPaths[oIndex].BeginTime));
            }
        }

        /// <summary>
        /// An unset size (0 or less) takes the size of the tab it follows, as given by
        /// FOLLOW_FONT_INDICES. The Lyrics tab falls back to the default control font in pixels.
        /// </summary>
        private static int FontCharSizeIncludeFollow(KaraokeFont oKaraokeFont, int oFontFaceTabIndex)
        {
            int tSize;
            // Example: ruby tab 5 unset moves to 3, and if that is unset, to 0.
            while ((tSize = oKaraokeFont.FontInfos[oFontFaceTabIndex].CharSize) <= 0)
            {
                if (oFontFaceTabIndex == (int)FontFaceTabs.LyricKanji)
                {
                    // Example: a 9-point default font gives 12 pixels.
                    tSize = (int)PointToPixel(Control.DefaultFont.SizeInPoints);
                    break;
                }

                oFontFaceTabIndex = FOLLOW_FONT_INDICES[oFontFaceTabIndex];
            }

            return tSize;
        }

        /// <summary>
        /// Only negative values count as unset here, because an edge of 0 is valid and means no
        /// edge. An unset lyrics base tab falls back to 1.
        /// </summary>
        private static int FontEdgeSizeIncludeFollow(KaraokeFont oKaraokeFont, int oFontFaceTabIndex)
        {
            int tSize = 1;
            while ((tSize = oKaraokeFont.FontInfos[oFontFaceTabIndex].EdgeSize) < 0)
            {
                if (oFontFaceTabIndex == (int)FontFaceTabs.LyricKanji)
                {
                    tSize = 1;
                    break;
                }

                oFontFaceTabIndex = FOLLOW_FONT_INDICES[oFontFaceTabIndex];
            }

            return tSize;
        }

        /// <summary>
        /// A null or empty name counts as unset and follows the chain. The lyrics base tab falls
        /// back to the default control font's name.
        /// </summary>
        private static string FontNameIncludeFollow(KaraokeFont oKaraokeFont, int oFontFaceTabIndex)
        {
            string tName;
            while (string.IsNullOrEmpty(tName = oKaraokeFont.FontInfos[oFontFaceTabIndex].FontName))
            {
                if (oFontFaceTabIndex == (int)FontFaceTabs.LyricKanji)
                {
                    tName = Control.DefaultFont.Name;
                    break;
                }

                oFontFaceTabIndex = FOLLOW_FONT_INDICES[oFontFaceTabIndex];
            }

            return tName;
        }

        /// <summary>
        /// Follows the chain while the font name is unset, not the style. A tab without its own
        /// font therefore takes the style of the tab whose font it uses.
        /// </summary>
        private static FontStyle FontStyleIncludeFollow(KaraokeFont oKaraokeFont, int oFontFaceTabIndex)
        {
            while (string.IsNullOrEmpty(oKaraokeFont.FontInfos[oFontFaceTabIndex].FontName))
            {
                if (oFontFaceTabIndex == (int)FontFaceTabs.LyricKanji)
                {
                    return Control.DefaultFont.Style;
                }

                oFontFaceTabIndex = FOLLOW_FONT_INDICES[oFontFaceTabIndex];
            }

            return oKaraokeFont.FontInfos[oFontFaceTabIndex].FontStyle;
        }
    }
}

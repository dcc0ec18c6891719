/*
 * Holds the saved settings of one karaoke project: source movie and lyrics paths, each kept both
 * absolute and relative, the font and layout preset tables, one style per lyrics line, ruby
 * entries and the output target. Both constructors run Init first so every list exists; passing
 * true to the second one then fills ten font presets and ten layout presets built by
 * CreateKaraokeFont and CreateKaraokeLayout. The line-scanning methods walk KaraokeStyles and
 * judge each line by its Kind and by the Continuous flag of the layout its KaraokeLayoutIndex
 * picks, so they depend on KaraokeLayouts already holding those indexes. Properties marked
 * XmlIgnore are left out when XmlSerializer writes or reads the object. CreateKaraokeFont shares
 * the mBestFont cache across its calls on one instance.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Security.Principal;
using Microsoft.Win32;
using Hnx8.ReadJEnc;
using System.IO.Compression;
using System.Management;

namespace Elvelio.NkmShared.Ver462
{
    /// <summary>
    /// 設定 (本体)
    /// </summary>
    public class ProjectSettings
    {
        /// <summary>
        /// 歌詞用 フォントの数
        /// </summary>
        public const int NUM_KARAOKE_FONTS = 10;

        /// <summary>
        /// 歌詞用 配置の数
        /// </summary>
        public const int NUM_KARAOKE_LAYOUTS = 10;

        /// <summary>
        /// 最適なフォント名 (キャッシュ)
        /// </summary>
        private string mBestFont;

        public string AppVer { get; set; }

        /// <summary>
        /// ふりがな
        /// </summary>
        public List<RubyInfo> RubyInfos { get; set; }

        /// <summary>
        /// プロジェクトのファイル名
        /// </summary>
        [XmlIgnore]
        public string ProjectPath { get; set; }

        /// <summary>
        /// XmlSerializer skips this flag, so after deserializing it holds false; nothing in this
        /// class sets or reads it, and the same holds for the three flags after it.
        /// </summary>
        [XmlIgnore]
        public bool IsSourceMoviePathChanged { get; set; }

        [XmlIgnore]
        public bool IsLyricsPathChanged { get; set; }

        [XmlIgnore]
        public bool IsLyricsInStylesUpdateNeeded { get; set; }

        [XmlIgnore]
        public bool IsKaraokeDataWarningsShown { get; set; }

        /// <summary>
        /// 映像のフルパス
        /// </summary>
        public string SourceMoviePath { get; set; }

        /// <summary>
        /// 映像の相対パス
        /// </summary>
        public string SourceMovieRelativePath { get; set; }

        /// <summary>
        /// 歌詞のフルパス
        /// </summary>
        public string LyricsPath { get; set; }

        /// <summary>
        /// 歌詞の相対パス
        /// </summary>
        public string LyricsRelativePath { get; set; }

        /// <summary>
        /// 歌詞用 フォント
        /// </summary>
        public List<KaraokeFont> KaraokeFonts { get; set; }

        /// <summary>
        /// 歌詞用 配置
        /// </summary>
        public List<KaraokeLayout> KaraokeLayouts { get; set; }

        /// <summary>
        /// 歌詞の各行のスタイル
        /// </summary>
        public List<KaraokeStyle> KaraokeStyles { get; set; }

        /// <summary>
        /// 出力形式
        /// </summary>
        public DestFormat DestFormat { get; set; }

        /// <summary>
        /// 出力映像のパス
        /// </summary>
        public string DestMoviePath { get; set; }

        /// <summary>
        /// コンストラクター
        /// </summary>
        public ProjectSettings()
        {
            // Only the lists are created here, so all four start empty; until KaraokeLayouts is
            // filled, the scanning methods throw on any Lyrics line that they reach.
            Init();
        }

        /// <summary>
        /// 新規プロジェクト時に呼び出す
        /// </summary>
        public ProjectSettings(bool oSetDefaults)
        {
            // Init has to run before the loops below, because they call Add on KaraokeFonts and
            // KaraokeLayouts, which would otherwise still be null.
            Init();

            // Passing false gives the same empty state as the parameterless constructor.
            if (oSetDefaults)
            {
                // The loop counter is passed as the preset number, so each font's position in the
                // list equals its case in CreateKaraokeFont; for example KaraokeFonts[9] is the
                // "コーラス" preset.
                for (int i = 0; i < NUM_KARAOKE_FONTS; i++)
                {
                    KaraokeFonts.Add(CreateKaraokeFont(i));
                }

                // In the same way, layout i is preset i of CreateKaraokeLayout, so a style whose
                // KaraokeLayoutIndex is 9 is the only default that the scanning methods treat as
                // continuous.
                for (int i = 0; i < NUM_KARAOKE_LAYOUTS; i++)
                {
                    KaraokeLayouts.Add(CreateKaraokeLayout(i));
                }
            }
        }

        /// <summary>
        /// 継続行の最後の行番号を返す
        /// </summary>
        /// <param name="oLineIndex">行番号(0～)</param>
        public int ContinuousLineIndex(int oLineIndex)
        {
            // The result starts at the given line, so it comes back unchanged when the next line
            // is not continuous or when oLineIndex is the last line. Example with 0 Lyrics and 1
            // non-continuous Lyrics: ContinuousLineIndex(0) returns 0.
            int ret = oLineIndex;

            // Scans forward from the line after oLineIndex, reusing the parameter as the cursor.
            // Continuous Lyrics lines move the result on, and Empty lines are passed over without
            // moving it. Any other line ends the scan. Example with 0 Lyrics, 1 continuous, 2
            // Empty, 3 continuous, 4 Lyrics: ContinuousLineIndex(0) returns 3.
            for (oLineIndex = oLineIndex + 1; oLineIndex < KaraokeStyles.Count; oLineIndex++)
            {
                // Kind is tested first, and && stops there, so only Lyrics lines need a
                // KaraokeLayoutIndex inside KaraokeLayouts. An out-of-range index on a Lyrics line
                // throws ArgumentOutOfRangeException from the list indexer. The same holds in the
                // other three line-scanning methods.
                if ((KaraokeStyles[oLineIndex].Kind == LyricsLineKind.Lyrics) && (KaraokeLayouts[KaraokeStyles[oLineIndex].KaraokeLayoutIndex].Continuous))
                {
                    ret = oLineIndex;
                    continue;
                }
                else if (KaraokeStyles[oLineIndex].Kind != LyricsLineKind.Empty)
                {
                    // A non-continuous Lyrics line, a page break or a paragraph break ends the
                    // scan here. Empty lines match neither branch, so the loop goes on past them.
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// 歌詞の行数を継続行を除いてカウントする
        /// </summary>
        /// <param name="oTopLineIndex">行番号(0～)</param>
        public int CountPageLinesWithoutContinuous(int oTopLineIndex)
        {
            // Returns 0 when oTopLineIndex is at or past the end of KaraokeStyles. It also returns
            // 0 when the line at oTopLineIndex is itself a page or paragraph break, because the
            // start line is tested too.
            int ret = 0;

            // Counting starts at oTopLineIndex itself and runs to the next page or paragraph
            // break, or to the end of the list. Only non-continuous Lyrics lines count; Empty and
            // continuous lines add nothing. Example with 0 Lyrics, 1 continuous, 2 Empty, 3
            // Lyrics, 4 PageBreak: CountPageLinesWithoutContinuous(0) returns 2.
            for (; oTopLineIndex < KaraokeStyles.Count; oTopLineIndex++)
            {
                if ((KaraokeStyles[oTopLineIndex].Kind == LyricsLineKind.PageBreak) || (KaraokeStyles[oTopLineIndex].Kind == LyricsLineKind.ParagraphBreak))
                {
                    break;
                }
                else if ((KaraokeStyles[oTopLineIndex].Kind == LyricsLineKind.Lyrics) && (!KaraokeLayouts[KaraokeStyles[oTopLineIndex].KaraokeLayoutIndex].Continuous))
                {
                    ret += 1;
                }
            }

            return ret;
        }

        /// <summary>
        /// oRelativePathが有効な場合はoRelativePathを返し、無効な場合はoAbsolutePathを返す
        /// </summary>
        public string SelectPath(string oRelativePath, string oAbsolutePath)
        {
            // The relative path is resolved against the folder that holds the project file, so it
            // only points somewhere useful once ProjectPath has been set.
            string path = Common.MakeAbsolutePath(Path.GetDirectoryName(ProjectPath), oRelativePath);

            // File.Exists returns false rather than throwing when the path is null, empty or
            // malformed, so any failure to resolve falls through to the absolute path. That path
            // is returned as it is, whether or not it exists.
            if (File.Exists(path))
            {
                return path;
            }
            else
            {
                return oAbsolutePath;
            }
        }

        /// <summary>
        /// 前の空行以外の行番号を返す
        /// </summary>
        /// <param name="oLineIndex">行番号(0～)</param>
        public int PrevLineIndexWithoutEmpty(int oLineIndex)
        {
            // Starting one line back means the line passed in is never a candidate. If every
            // earlier line is skipped, the loop runs out with the index at -1, and that is what is
            // returned. Example with 0 Empty and 1 Lyrics: PrevLineIndexWithoutEmpty(1) returns
            // -1, and PrevLineIndexWithoutEmpty(0) also returns -1.
            oLineIndex -= 1;

            for (; oLineIndex >= 0; oLineIndex--)
            {
                // Empty lines and continuous Lyrics lines are skipped. The first other line stops
                // the walk, including page and paragraph breaks.
                if ((KaraokeStyles[oLineIndex].Kind != LyricsLineKind.Empty) && (!((KaraokeStyles[oLineIndex].Kind == LyricsLineKind.Lyrics) && (KaraokeLayouts[KaraokeStyles[oLineIndex].KaraokeLayoutIndex].Continuous))))
                {
                    break;
                }
            }

            // The result may be a break line rather than a lyrics line. Example with 0 PageBreak,
            // 1 Empty, 2 Lyrics: PrevLineIndexWithoutEmpty(2) returns 0, so callers must check
            // Kind and must handle -1.
            return oLineIndex;
        }

        /// <summary>
        /// プロジェクト名
        /// </summary>
        /// <remarks></remarks>
        public string ProjectName()
        {
            // Both a null ProjectPath and an empty one give the fixed placeholder name. Otherwise
            // the name is the file name including its extension, with no folder.
            if (string.IsNullOrEmpty(ProjectPath))
            {
                return "新規プロジェクト";
            }
            else
            {
                return Path.GetFileName(ProjectPath);
            }
        }

        /// <summary>
        /// 継続行の影響を考慮したページの先頭の行番号を返す
        /// </summary>
        /// <param name="oLineIndex">行番号(0～)</param>
        public int TopLineIndex(int oLineIndex)
        {
            // If no non-continuous Lyrics line comes before oLineIndex back to the break or the
            // start, oLineIndex itself is returned. This happens even when it is a continuous
            // line.
            int ret = oLineIndex;

            // With oLineIndex at 0 the loop never runs, and 0 comes back. The line at oLineIndex
            // is not itself tested for a break, because the walk starts one line before it.
            oLineIndex -= 1;

            // Walks backward from the line before oLineIndex, and every non-continuous Lyrics line
            // moves the result up. Empty and continuous lines are skipped, and the first page or
            // paragraph break ends the walk. Example with 0 PageBreak, 1 Lyrics, 2 continuous, 3
            // Lyrics: TopLineIndex(3) returns 1.
            for (; oLineIndex >= 0; oLineIndex--)
            {
                if ((KaraokeStyles[oLineIndex].Kind == LyricsLineKind.PageBreak) || (KaraokeStyles[oLineIndex].Kind == LyricsLineKind.ParagraphBreak))
                {
                    break;
                }
                else if ((KaraokeStyles[oLineIndex].Kind == LyricsLineKind.Lyrics) && (!KaraokeLayouts[KaraokeStyles[oLineIndex].KaraokeLayoutIndex].Continuous))
                {
                    // The walk does not stop at the first match; it keeps going back, so the final
                    // result is the earliest non-continuous Lyrics line after the nearest break.
                    // Example with 0 Lyrics, 1 Lyrics, 2 Lyrics: TopLineIndex(2) returns 0.
                    ret = oLineIndex;
                    continue;
                }
            }

            return ret;
        }

        /// <summary>
        /// 最適なフォント名を返す
        /// </summary>
        private string BestFont()
        {
            // The collection is disposed when the using block ends, and its family list is read
            // once. The outer loop runs over the preference list, so the order of
            // NkmCommon.PREFERRED_FONTS decides the winner, not the order in which fonts are
            // installed. For example, if the first and third preferred names are both installed,
            // the first is returned. Names are compared with ==, which is exact and
            // case-sensitive.
            using (InstalledFontCollection collection = new InstalledFontCollection())
            {
                System.Drawing.FontFamily[] families = collection.Families;

                foreach (string prefer in NkmCommon.PREFERRED_FONTS)
                {
                    foreach (System.Drawing.FontFamily family in families)
                    {
                        if (prefer == family.Name)
                        {
                            return prefer;
                        }
                    }
                }
            }

            // This point is reached only when none of the preferred names is installed. The cache
            // in CreateKaraokeFont then stays empty, so each later call enumerates the fonts
            // again, and every preset gets a null FontName.
            return null;
        }

        /// <summary>
        /// 既定のフォント設定を取得
        /// </summary>
        private KaraokeFont CreateKaraokeFont(int oIndex)
        {
            KaraokeFont ret = new KaraokeFont();

            // mBestFont belongs to this instance, so the font search runs on the first of the ten
            // calls from the constructor and later calls reuse its result.
            if (string.IsNullOrEmpty(mBestFont))
            {
                mBestFont = BestFont();
            }

            // Six new BrushInfo objects are made for each preset, so no two presets share a brush,
            // and editing one font's colors does not change another's.
            ret.MainCharBeforeColor = new BrushInfo();
            ret.MainCharAfterColor = new BrushInfo();
            ret.MainEdgeBeforeColor = new BrushInfo();
            ret.MainEdgeAfterColor = new BrushInfo();
            ret.ShadowCharBeforeColor = new BrushInfo();
            ret.ShadowCharAfterColor = new BrushInfo();

            ret.FontName = mBestFont;
            ret.FontStyle = FontStyle.Bold;

            // These base values hold for every preset unless a case below replaces them: main text
            // before the color change is white, the edge is black before and white after. Each
            // brush also gets a two-stop gradient at positions 0 and 1 even when its Type is
            // Solid, so a brush that is later switched to Gradient already has stops in it.
            ret.MainCharBeforeColor.Type = BrushType.Solid;
            ret.MainCharBeforeColor.SolidColor = Color.White;
            ret.MainCharBeforeColor.GradientColors = new List<Color>(new Color[] { Color.White, Color.Gray });
            ret.MainCharBeforeColor.GradientPositions = new List<float>(new float[] { 0, 1 });

            ret.MainEdgeBeforeColor.Type = BrushType.Solid;
            ret.MainEdgeBeforeColor.SolidColor = Color.Black;
            ret.MainEdgeBeforeColor.GradientColors = new List<Color>(new Color[] { Color.DarkGray, Color.Black });
            ret.MainEdgeBeforeColor.GradientPositions = new List<float>(new float[] { 0, 1 });

            ret.MainEdgeAfterColor.Type = BrushType.Solid;
            ret.MainEdgeAfterColor.SolidColor = Color.White;
            ret.MainEdgeAfterColor.GradientColors = new List<Color>(new Color[] { Color.White, Color.Gray });
            ret.MainEdgeAfterColor.GradientPositions = new List<float>(new float[] { 0, 1 });

            // Every preset gets a shadow offset of 3 pixels right and 3 down, text size 40 with
            // edge 10, and ruby size 18 with edge 10. Only preset 9 changes one of these, after
            // the switch has begun.
            ret.UseShadow = true;

            ret.ShadowSlide = new Point(3, 3);

            ret.LyricsCharSize = 40;
            ret.LyricsEdgeSize = 10;

            ret.RubyCharSize = 18;
            ret.RubyEdgeSize = 10;

            // Each case sets the name, the main after-color and both shadow colors; cases 1 and 9
            // also replace the edge before-color. In every case the shadow before and after colors
            // are the same, so the shadow does not change at the color switch. If oIndex falls
            // outside 0 to 9, Name stays null and those brushes keep only what new BrushInfo gives
            // them.
            switch (oIndex)
            {
                case 0:
                    {
                        ret.Name = "標準配色";

                        // The after-color keeps the same solid color as its gradient end, with
                        // Gray at the 0 stop. Cases 2 to 9 use this same shape with their own
                        // colors.
                        ret.MainCharAfterColor.Type = BrushType.Solid;
                        ret.MainCharAfterColor.SolidColor = Color.Blue;
                        ret.MainCharAfterColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.Blue });
                        ret.MainCharAfterColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        ret.ShadowCharBeforeColor.Type = BrushType.Solid;
                        ret.ShadowCharBeforeColor.SolidColor = Color.FromArgb(255, 155, 155);
                        ret.ShadowCharBeforeColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.FromArgb(255, 155, 155) });
                        ret.ShadowCharBeforeColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        ret.ShadowCharAfterColor.Type = BrushType.Solid;
                        ret.ShadowCharAfterColor.SolidColor = Color.FromArgb(255, 155, 155);
                        ret.ShadowCharAfterColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.FromArgb(255, 155, 155) });
                        ret.ShadowCharAfterColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        break;
                    }

                case 1:
                    {
                        ret.Name = "アイス";

                        // This is the only default where the main after-color is a gradient. Its
                        // five colors pair by index with the five positions below: the base color
                        // sits at 0, 0.5, 0.9 and 1, and the lighter color peaks at 0.7. Example:
                        // at position 0.6 the brush is halfway between the base color and the
                        // peak.
                        ret.MainCharAfterColor.Type = BrushType.Gradient;
                        ret.MainCharAfterColor.SolidColor = Color.Blue;
                        ret.MainCharAfterColor.GradientColors = new List<Color>(new Color[] { Color.Blue, Color.Blue, Color.Aqua, Color.Blue, Color.Blue });
                        ret.MainCharAfterColor.GradientPositions = new List<float>(new float[] { 0, 0.5f, 0.7f, 0.9f, 1 });

                        // The edge before-color switches to a matching five-stop gradient in
                        // darker shades, but it keeps the black SolidColor from the base values.
                        ret.MainEdgeBeforeColor.Type = BrushType.Gradient;
                        ret.MainEdgeBeforeColor.GradientColors = new List<Color>(new Color[] { Color.Black, Color.Black, Color.DarkGray, Color.Black, Color.Black });
                        ret.MainEdgeBeforeColor.GradientPositions = new List<float>(new float[] { 0, 0.5f, 0.7f, 0.9f, 1 });

                        ret.ShadowCharBeforeColor.Type = BrushType.Solid;
                        ret.ShadowCharBeforeColor.SolidColor = Color.FromArgb(255, 155, 155);
                        ret.ShadowCharBeforeColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.FromArgb(255, 155, 155) });
                        ret.ShadowCharBeforeColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        ret.ShadowCharAfterColor.Type = BrushType.Solid;
                        ret.ShadowCharAfterColor.SolidColor = Color.FromArgb(255, 155, 155);
                        ret.ShadowCharAfterColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.FromArgb(255, 155, 155) });
                        ret.ShadowCharAfterColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        break;
                    }

                case 2:
                    {
                        ret.Name = "赤";

                        ret.MainCharAfterColor.Type = BrushType.Solid;
                        ret.MainCharAfterColor.SolidColor = Color.Red;
                        ret.MainCharAfterColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.Red });
                        ret.MainCharAfterColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        ret.ShadowCharBeforeColor.Type = BrushType.Solid;
                        ret.ShadowCharBeforeColor.SolidColor = Color.FromArgb(255, 155, 155);
                        ret.ShadowCharBeforeColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.FromArgb(255, 155, 155) });
                        ret.ShadowCharBeforeColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        ret.ShadowCharAfterColor.Type = BrushType.Solid;
                        ret.ShadowCharAfterColor.SolidColor = Color.FromArgb(255, 155, 155);
                        ret.ShadowCharAfterColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.FromArgb(255, 155, 155) });
                        ret.ShadowCharAfterColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        break;
                    }

                case 3:
                    {
                        ret.Name = "橙";

                        ret.MainCharAfterColor.Type = BrushType.Solid;
                        ret.MainCharAfterColor.SolidColor = Color.FromArgb(240, 155, 0);
                        ret.MainCharAfterColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.FromArgb(240, 155, 0) });
                        ret.MainCharAfterColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        ret.ShadowCharBeforeColor.Type = BrushType.Solid;
                        ret.ShadowCharBeforeColor.SolidColor = Color.FromArgb(255, 225, 155);
                        ret.ShadowCharBeforeColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.FromArgb(255, 225, 155) });
                        ret.ShadowCharBeforeColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        ret.ShadowCharAfterColor.Type = BrushType.Solid;
                        ret.ShadowCharAfterColor.SolidColor = Color.FromArgb(255, 225, 155);
                        ret.ShadowCharAfterColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.FromArgb(255, 225, 155) });
                        ret.ShadowCharAfterColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        break;
                    }

                case 4:
                    {
                        ret.Name = "緑";

                        ret.MainCharAfterColor.Type = BrushType.Solid;
                        ret.MainCharAfterColor.SolidColor = Color.Green;
                        ret.MainCharAfterColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.Green });
                        ret.MainCharAfterColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        ret.ShadowCharBeforeColor.Type = BrushType.Solid;
                        ret.ShadowCharBeforeColor.SolidColor = Color.DarkGreen;
                        ret.ShadowCharBeforeColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.DarkGreen });
                        ret.ShadowCharBeforeColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        ret.ShadowCharAfterColor.Type = BrushType.Solid;
                        ret.ShadowCharAfterColor.SolidColor = Color.DarkGreen;
                        ret.ShadowCharAfterColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.DarkGreen });
                        ret.ShadowCharAfterColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        break;
                    }

                case 5:
                    {
                        ret.Name = "水";

                        ret.MainCharAfterColor.Type = BrushType.Solid;
                        ret.MainCharAfterColor.SolidColor = Color.FromArgb(0, 225, 240);
                        ret.MainCharAfterColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.FromArgb(0, 225, 240) });
                        ret.MainCharAfterColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        ret.ShadowCharBeforeColor.Type = BrushType.Solid;
                        ret.ShadowCharBeforeColor.SolidColor = Color.FromArgb(100, 185, 155);
                        ret.ShadowCharBeforeColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.FromArgb(100, 185, 155) });
                        ret.ShadowCharBeforeColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        ret.ShadowCharAfterColor.Type = BrushType.Solid;
                        ret.ShadowCharAfterColor.SolidColor = Color.FromArgb(100, 185, 155);
                        ret.ShadowCharAfterColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.FromArgb(100, 185, 155) });
                        ret.ShadowCharAfterColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        break;
                    }

                case 6:
                    {
                        ret.Name = "紫";

                        ret.MainCharAfterColor.Type = BrushType.Solid;
                        ret.MainCharAfterColor.SolidColor = Color.Purple;
                        ret.MainCharAfterColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.Purple });
                        ret.MainCharAfterColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        ret.ShadowCharBeforeColor.Type = BrushType.Solid;
                        ret.ShadowCharBeforeColor.SolidColor = Color.FromArgb(200, 200, 155);
                        ret.ShadowCharBeforeColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.FromArgb(200, 200, 155) });
                        ret.ShadowCharBeforeColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        ret.ShadowCharAfterColor.Type = BrushType.Solid;
                        ret.ShadowCharAfterColor.SolidColor = Color.FromArgb(200, 200, 155);
                        ret.ShadowCharAfterColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.FromArgb(200, 200, 155) });
                        ret.ShadowCharAfterColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        break;
                    }

                case 7:
                    {
                        ret.Name = "桃";

                        ret.MainCharAfterColor.Type = BrushType.Solid;
                        ret.MainCharAfterColor.SolidColor = Color.FromArgb(255, 0, 225);
                        ret.MainCharAfterColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.FromArgb(255, 0, 225) });
                        ret.MainCharAfterColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        ret.ShadowCharBeforeColor.Type = BrushType.Solid;
                        ret.ShadowCharBeforeColor.SolidColor = Color.FromArgb(200, 200, 255);
                        ret.ShadowCharBeforeColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.FromArgb(200, 200, 255) });
                        ret.ShadowCharBeforeColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        ret.ShadowCharAfterColor.Type = BrushType.Solid;
                        ret.ShadowCharAfterColor.SolidColor = Color.FromArgb(200, 200, 255);
                        ret.ShadowCharAfterColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.FromArgb(200, 200, 255) });
                        ret.ShadowCharAfterColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        break;
                    }

                case 8:
                    {
                        ret.Name = "グレー";

                        ret.MainCharAfterColor.Type = BrushType.Solid;
                        ret.MainCharAfterColor.SolidColor = Color.FromArgb(100, 100, 100);
                        ret.MainCharAfterColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.FromArgb(100, 100, 100) });
                        ret.MainCharAfterColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        ret.ShadowCharBeforeColor.Type = BrushType.Solid;
                        ret.ShadowCharBeforeColor.SolidColor = Color.FromArgb(200, 200, 200);
                        ret.ShadowCharBeforeColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.FromArgb(200, 200, 200) });
                        ret.ShadowCharBeforeColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        ret.ShadowCharAfterColor.Type = BrushType.Solid;
                        ret.ShadowCharAfterColor.SolidColor = Color.FromArgb(200, 200, 200);
                        ret.ShadowCharAfterColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.FromArgb(200, 200, 200) });
                        ret.ShadowCharAfterColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        break;
                    }

                case 9:
                    {
                        ret.Name = "コーラス";

                        ret.MainCharAfterColor.Type = BrushType.Solid;
                        ret.MainCharAfterColor.SolidColor = Color.FromArgb(225, 100, 0);
                        ret.MainCharAfterColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.FromArgb(225, 100, 0) });
                        ret.MainCharAfterColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        // This is the only other case that replaces the edge before-color, here
                        // with a solid dark shade and a Gray-to-shade gradient. The edge
                        // after-color stays the base white.
                        ret.MainEdgeBeforeColor.Type = BrushType.Solid;
                        ret.MainEdgeBeforeColor.SolidColor = Color.FromArgb(100, 50, 50);
                        ret.MainEdgeBeforeColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.FromArgb(100, 50, 50) });
                        ret.MainEdgeBeforeColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        ret.ShadowCharBeforeColor.Type = BrushType.Solid;
                        ret.ShadowCharBeforeColor.SolidColor = Color.FromArgb(240, 155, 0);
                        ret.ShadowCharBeforeColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.FromArgb(240, 155, 0) });
                        ret.ShadowCharBeforeColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        ret.ShadowCharAfterColor.Type = BrushType.Solid;
                        ret.ShadowCharAfterColor.SolidColor = Color.FromArgb(240, 155, 0);
                        ret.ShadowCharAfterColor.GradientColors = new List<Color>(new Color[] { Color.Gray, Color.FromArgb(240, 155, 0) });
                        ret.ShadowCharAfterColor.GradientPositions = new List<float>(new float[] { 0, 1 });

                        // This overrides the base edge size of 10 that was set before the switch,
                        // so this preset draws a thinner edge around its text. That only works
                        // because the base values are assigned before the switch runs.
                        ret.LyricsEdgeSize = 6;

                        break;
                    }
            }

            return ret;
        }

        /// <summary>
        /// 既定の配置設定を取得
        /// </summary>
        private KaraokeLayout CreateKaraokeLayout(int oIndex)
        {
            // The base layout is left-aligned with a 30 horizontal margin, bottom-aligned with a
            // 45 vertical margin, and not continuous. Each case changes only the name and at most
            // one or two of these values.
            KaraokeLayout ret = new KaraokeLayout();

            ret.Continuous = false;
            ret.HorizontalAlignment = HorizontalLayoutAlignment.Left;
            ret.HorizontalMargin = 30;
            ret.SmartHorizon = SmartHorizon.Multi;
            ret.VerticalAlignment = VerticalLayoutAlignment.Bottom;
            ret.VerticalMargin = 45;
            ret.LyricsInterval = 8;
            ret.RubyInterval = 4;
            ret.RubyMargin = 4;

            switch (oIndex)
            {
                case 0:
                    {
                        ret.Name = "下-1";
                        // Preset 0 is the only default that aligns to the right.
                        ret.HorizontalAlignment = HorizontalLayoutAlignment.Right;

                        break;
                    }

                case 1:
                    {
                        ret.Name = "下-2";
                        // Presets 1 to 3 raise the vertical margin in steps of 85 from the base
                        // 45, giving 130, 215 and 300, so with bottom alignment each preset sits
                        // one step higher than the one before it.
                        ret.VerticalMargin = 130;

                        break;
                    }

                case 2:
                    {
                        ret.Name = "下-3";
                        ret.VerticalMargin = 215;

                        break;
                    }

                case 3:
                    {
                        ret.Name = "下-4";
                        ret.VerticalMargin = 300;

                        break;
                    }

                case 4:
                    {
                        // Presets 4 to 8 keep every base value and differ from one another only by
                        // Name.
                        ret.Name = "予備-1";

                        break;
                    }

                case 5:
                    {
                        ret.Name = "予備-2";

                        break;
                    }

                case 6:
                    {
                        ret.Name = "予備-3";

                        break;
                    }

                case 7:
                    {
                        ret.Name = "予備-4";

                        break;
                    }

                case 8:
                    {
                        ret.Name = "予備-5";

                        break;
                    }

                case 9:
                    {
                        ret.Name = "前行追随";
                        // This is the only default layout that has Continuous set. That flag is
                        // what ContinuousLineIndex, CountPageLinesWithoutContinuous,
                        // PrevLineIndexWithoutEmpty and TopLineIndex read through each style's
                        // KaraokeLayoutIndex.
                        ret.Continuous = true;

                        break;
                    }
            }

            return ret;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Init()
        {
            // Init replaces all four lists with new empty ones and leaves the paths, the flags and
            // mBestFont as they are. In this class it runs only from the constructors.
            KaraokeFonts = new List<KaraokeFont>();
            KaraokeLayouts = new List<KaraokeLayout>();
            KaraokeStyles = new List<KaraokeStyle>();

            RubyInfos = new List<RubyInfo>();
        }
    }
}

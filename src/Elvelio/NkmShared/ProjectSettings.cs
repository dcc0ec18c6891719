/*
 * Holds a karaoke project's settings: where the source movie and lyrics live, the font and layout
 * presets, one style entry per lyrics line, and the output target, together with flags and lists
 * that exist only while the project is open. The constructor given true fills ten font presets and
 * ten layout presets, and the font presets use the first preferred font family found installed.
 * The line-walking methods read KaraokeStyles and look up each Lyrics line's layout to tell a
 * continuation line from one that starts a new display line. Page and paragraph breaks bound their
 * searches. ProjectPath is not saved, so it has to be set after loading before SelectPath,
 * ProjectName or KeepCompatibility can use it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Xml.Serialization;

using Elvelio;

namespace Elvelio.NkmShared
{
    /// <summary>
    /// Saved with XmlSerializer; properties marked XmlIgnore live only while the project is open.
    /// Lines in KaraokeStyles refer to KaraokeLayouts by index. The line-grouping methods treat a
    /// Lyrics line whose layout is Continuous as belonging to the line before it.
    /// </summary>
    public class ProjectSettings
    {
        /// <summary>
        /// The number of presets the defaulting constructor creates. KeepCompatibility also loops
        /// exactly this many times, so a project it migrates must hold at least this many fonts, in
        /// both the current and the older format.
        /// </summary>
        public const int NUM_DEFAULT_KARAOKE_FONTS = 10;
        public const int NUM_DEFAULT_KARAOKE_LAYOUTS = 10;

        /// <summary>
        /// Compared as a string against "Ver 4.62" in KeepCompatibility to decide whether the
        /// older-format migration runs.
        /// </summary>
        public string AppVer { get; set; }
        /// <summary>
        /// This is saved with the project. Setting IsLyricsPathChanged to true also turns it on,
        /// and nothing in this class turns it back off.
        /// </summary>
        public bool IsDefaultStyleNeeded { get; set; }
        /// <summary>
        /// Not saved. It must be assigned once the file is loaded, because SelectPath resolves
        /// relative paths against its folder and KeepCompatibility reads this file again.
        /// </summary>
        [XmlIgnore]
        public string ProjectPath { get; set; }
        [XmlIgnore]
        public List<RubyInfo> RubyInfos { get; set; }
        [XmlIgnore]
        public List<EmojiInfo> EmojiInfos { get; set; }
        [XmlIgnore]
        public bool IsSourceMoviePathChanged { get; set; }
        /// <summary>
        /// Setting this to true also sets IsDefaultStyleNeeded. Setting it to false clears only
        /// this flag, so the earlier request for a default style stays in place.
        /// </summary>
        [XmlIgnore]
        public bool IsLyricsPathChanged
        {
            get { return mIsLyricsPathChanged; }
            set
            {
                mIsLyricsPathChanged = value;
                // Only a true value raises the saved flag. A false value never lowers it.
                if (mIsLyricsPathChanged)
                {
                    IsDefaultStyleNeeded = true;
                }
            }
        }
        [XmlIgnore]
        public bool IsLyricsInStylesUpdateNeeded { get; set; }
        [XmlIgnore]
        public bool IsKaraokeDataWarningsShown { get; set; }
        [XmlIgnore]
        public bool IsFrameDropWarningsShown { get; set; }
        public string SourceMoviePath { get; set; }
        public string SourceMovieRelativePath { get; set; }
        public string LyricsPath { get; set; }
        public string LyricsRelativePath { get; set; }
        /// <summary>
        /// Presets that the per-line styles in KaraokeStyles refer to. The defaulting constructor
        /// fills ten entries, and Init leaves the list empty.
        /// </summary>
        public List<KaraokeFont> KaraokeFonts { get; set; }
        /// <summary>
        /// Presets looked up by each Lyrics line's KaraokeLayoutIndex. Any index stored in a style
        /// must stay valid here, or the line methods throw.
        /// </summary>
        public List<KaraokeLayout> KaraokeLayouts { get; set; }
        /// <summary>
        /// One entry per lyrics line, in display order. The line-navigation methods rely on each
        /// entry's Kind being Lyrics, Empty, PageBreak or ParagraphBreak.
        /// </summary>
        public List<KaraokeStyle> KaraokeStyles { get; set; }
        public DestFormat DestFormat { get; set; }
        public string DestMoviePath { get; set; }
        public bool DoubleFrame { get; set; }
        /// <summary>
        /// Caches the family name BestFont chose, so that building ten fonts scans the installed
        /// fonts once. When BestFont found nothing, the field stays null and the scan runs again
        /// for every font.
        /// </summary>
        private string mBestFont;
        /// <summary>
        /// Backing field for IsLyricsPathChanged, so that its setter can also raise
        /// IsDefaultStyleNeeded.
        /// </summary>
        private bool mIsLyricsPathChanged;

        /// <summary>
        /// XmlSerializer needs a parameterless constructor. This one only creates empty lists and
        /// adds no presets, so loading a file does not mix presets from the file with defaults.
        /// </summary>
        public ProjectSettings()
        {
            Init();
        }

        /// <summary>
        /// With true, appends the default presets after Init has created the empty lists. Fonts
        /// come first, then layouts, and each preset's position in its list is the index passed to
        /// its factory.
        /// </summary>
        public ProjectSettings(bool oSetDefaults)
        {
            Init();

            if (oSetDefaults)
            {
                // Font i is built by case i of CreateKaraokeFont. For example, index 0 gets the
                // blue scheme and index 8 gets the smaller scheme without a shadow.
                for (int i = 0; i < NUM_DEFAULT_KARAOKE_FONTS; i++)
                {
                    KaraokeFonts.Add(CreateKaraokeFont(i));
                }

                // Layout i is built by case i of CreateKaraokeLayout. Indices 0 to 7 are the
                // bottom and top rows, and the two remaining indices come from NkmCommon's layout
                // constants.
                for (int i = 0; i < NUM_DEFAULT_KARAOKE_LAYOUTS; i++)
                {
                    KaraokeLayouts.Add(CreateKaraokeLayout(i));
                }
            }
        }

        /// <summary>
        /// Returns the last line of the run of continuous-layout lines that follows oLineIndex,
        /// skipping Empty lines between them. Example: Lyrics, Empty, continuous Lyrics, Lyrics
        /// gives 2 for index 0. Trailing Empty lines are never included. Every Lyrics line's
        /// KaraokeLayoutIndex must be valid in KaraokeLayouts.
        /// </summary>
        public int ContinuousLineIndex(int oLineIndex)
        {
            // The result starts at the given line, so the method returns oLineIndex itself when
            // the next non-Empty line is not a continuation. For example, Lyrics, Lyrics gives 0
            // for index 0.
            int result = oLineIndex;
            // The scan starts after the given line, so the kind of the given line does not matter.
            oLineIndex++;

            for (; oLineIndex < KaraokeStyles.Count; oLineIndex++)
            {
                // 継続レイアウトの行のみ継続行と判断する。
                if (KaraokeStyles[oLineIndex].Kind == LyricsLineKind.Lyrics &&
                    KaraokeLayouts[KaraokeStyles[oLineIndex].KaraokeLayoutIndex].Continuous)
                {
                    // The result moves only on continuation lines. An Empty line after the last
                    // continuation therefore never becomes the result.
                    result = oLineIndex;
                }
                else if (KaraokeStyles[oLineIndex].Kind != LyricsLineKind.Empty)
                {
                    // A break or a non-continuous Lyrics line ends the run. Empty lines fall
                    // through both branches and are simply passed over.
                    break;
                }
            }

            // When oLineIndex is the last line or past the end, the loop does not run and the
            // input comes back unchanged.
            return result;
        }

        /// <summary>
        /// Counts Lyrics lines with a non-continuous layout from oTopLineIndex up to, not
        /// including, the next page or paragraph break. Continuation lines are thus counted with
        /// the line they follow. Example: Lyrics, continuous Lyrics, Empty, Lyrics, PageBreak gives
        /// 2. Returns 0 if oTopLineIndex is a break or past the end.
        /// </summary>
        public int CountPageLinesWithoutContinuous(int oTopLineIndex)
        {
            // The count starts at zero, so a range with only Empty lines, continuation lines or an
            // immediate break gives 0.
            int result = 0;

            for (; oTopLineIndex < KaraokeStyles.Count; oTopLineIndex++)
            {
                // Both break kinds end the count, and the break line itself is never counted.
                if (KaraokeStyles[oTopLineIndex].Kind == LyricsLineKind.PageBreak ||
                    KaraokeStyles[oTopLineIndex].Kind == LyricsLineKind.ParagraphBreak)
                {
                    break;
                }

                // Only Lyrics lines that start a new display line are counted. Empty lines and
                // continuation lines add nothing.
                if (KaraokeStyles[oTopLineIndex].Kind == LyricsLineKind.Lyrics &&
                    !KaraokeLayouts[KaraokeStyles[oTopLineIndex].KaraokeLayoutIndex].Continuous)
                {
                    result++;
                }
            }

            // Paired with TopLineIndex, this gives the number of display lines in the page or
            // paragraph that holds a line.
            return result;
        }

        /// <summary>
        /// Migrates a project saved by version 4.62 or earlier. It reads ProjectPath again in the
        /// older format and copies the old per-font colors, font name, style and sizes into the
        /// newer brush and font arrays. Call it only after ProjectPath is set and KaraokeFonts is
        /// loaded with at least ten entries.
        /// </summary>
        public void KeepCompatibility()
        {
            // 4.62以前の処理。

            if (string.Compare(AppVer, "Ver 4.62") <= 0)
            {
                // string.Compare here is culture-sensitive and lexical. "Ver 4.60" and "Ver 4.62"
                // both compare less than or equal, so the block runs, while "Ver 4.63" compares
                // greater and skips it. A null AppVer compares less than any string, so the block
                // runs then as well.
                Ver462.ProjectSettings ps
                    = NkmCommon.Deserialize<Ver462.ProjectSettings>(ProjectPath);

                // Index i of the old font list is mapped onto index i of the current list for the
                // first ten fonts only.
                for (int i = 0; i < NUM_DEFAULT_KARAOKE_FONTS; i++)
                {
                    // The six single colors of the old format go to the brush slots named by
                    // ColorTabs. Any other brush slot keeps the value it was loaded with.
                    KaraokeFonts[i].BrushInfos[(int)ColorTabs.MainCharAfter]
                                        = ps.KaraokeFonts[i].MainCharAfterColor;
                    KaraokeFonts[i].BrushInfos[(int)ColorTabs.MainEdgeAfter]
                                        = ps.KaraokeFonts[i].MainEdgeAfterColor;
                    KaraokeFonts[i].BrushInfos[(int)ColorTabs.ShadowCharAfter]
                                        = ps.KaraokeFonts[i].ShadowCharAfterColor;
                    KaraokeFonts[i].BrushInfos[(int)ColorTabs.MainCharBefore]
                                        = ps.KaraokeFonts[i].MainCharBeforeColor;
                    KaraokeFonts[i].BrushInfos[(int)ColorTabs.MainEdgeBefore]
                                        = ps.KaraokeFonts[i].MainEdgeBeforeColor;
                    KaraokeFonts[i].BrushInfos[(int)ColorTabs.ShadowCharBefore]
                                        = ps.KaraokeFonts[i].ShadowCharBeforeColor;

                    // Every font face's sizes are first reset to -1. Afterwards, only LyricKanji
                    // and RubyKanji receive old values.
                    for (int j = 0; j < (int)FontFaceTabs.End; j++)
                    {
                        // The same -1 that CreateKaraokeFont uses for the faces it leaves without
                        // a size of their own.
                        KaraokeFonts[i].FontInfos[j].CharSize = -1;
                        KaraokeFonts[i].FontInfos[j].EdgeSize = -1;
                    }

                    // Only the LyricKanji face receives the old font name and style. RubyKanji
                    // receives sizes only, so its name and style stay as loaded.
                    KaraokeFonts[i].FontInfos[(int)FontFaceTabs.LyricKanji].FontName
                        = ps.KaraokeFonts[i].FontName;
                    KaraokeFonts[i].FontInfos[(int)FontFaceTabs.LyricKanji].FontStyle
                        = ps.KaraokeFonts[i].FontStyle;
                    KaraokeFonts[i].FontInfos[(int)FontFaceTabs.LyricKanji].CharSize
                        = ps.KaraokeFonts[i].LyricsCharSize;
                    KaraokeFonts[i].FontInfos[(int)FontFaceTabs.LyricKanji].EdgeSize
                        = ps.KaraokeFonts[i].LyricsEdgeSize;
                    KaraokeFonts[i].FontInfos[(int)FontFaceTabs.RubyKanji].CharSize
                        = ps.KaraokeFonts[i].RubyCharSize;
                    KaraokeFonts[i].FontInfos[(int)FontFaceTabs.RubyKanji].EdgeSize
                        = ps.KaraokeFonts[i].RubyEdgeSize;
                }
            }
        }

        /// <summary>
        /// The relative path is resolved against the folder of ProjectPath, and it wins when that
        /// file exists. Otherwise the absolute path is returned as given, whether or not that file
        /// exists.
        /// </summary>
        public string SelectPath(string oRelativePath, string oAbsolutePath)
        {
            // Path.GetDirectoryName drops the file name, so a project at C:\p\a.xml with relative
            // path m.mp4 is resolved from C:\p.
            string path = Common.MakeAbsolutePath(Path.GetDirectoryName(ProjectPath),
                                                  oRelativePath);
            if (File.Exists(path))
            {
                return path;
            }

            // The absolute path is returned here without any check, so callers may still receive a
            // path to a missing file.
            return oAbsolutePath;
        }

        /// <summary>
        /// Walks back from the line before oLineIndex, skipping Empty lines and continuous Lyrics
        /// lines. It returns the first other line, which may be a break. Returns -1 when nothing
        /// qualifies, so callers must check before indexing. Example: Lyrics, continuous Lyrics,
        /// Empty, Lyrics gives 0 for index 3.
        /// </summary>
        public int PrevLineIndexWithoutEmpty(int oLineIndex)
        {
            // The scan starts one line above oLineIndex, so an input of 0 returns -1 at once.
            oLineIndex--;

            for (; oLineIndex >= 0; oLineIndex--)
            {
                // A line stops the scan unless it is Empty or a continuation Lyrics line. A break
                // line therefore stops it too and is returned.
                if (KaraokeStyles[oLineIndex].Kind != LyricsLineKind.Empty &&
                    (KaraokeStyles[oLineIndex].Kind != LyricsLineKind.Lyrics ||
                     !KaraokeLayouts[KaraokeStyles[oLineIndex].KaraokeLayoutIndex].Continuous))
                {
                    break;
                }
            }

            // When no line stops the scan, the loop ends with the index at -1, and that -1 is
            // returned as is.
            return oLineIndex;
        }

        /// <summary>
        /// Used for display. It gives the file name with its extension, or a fixed placeholder name
        /// while the project has no path.
        /// </summary>
        public string ProjectName()
        {
            // A new, unsaved project has a null or empty ProjectPath.
            if (string.IsNullOrEmpty(ProjectPath))
            {
                return "新規プロジェクト";
            }

            // Only the file name is returned, without the folder. For example, C:\p\song.xml gives
            // song.xml.
            return Path.GetFileName(ProjectPath);
        }

        /// <summary>
        /// Returns the first non-continuous Lyrics line of the page or paragraph holding
        /// oLineIndex, searching back to the previous break. Falls back to oLineIndex when there is
        /// none, even if that line is Empty, continuous or a break. Example: PageBreak, Empty,
        /// Lyrics, continuous Lyrics, Lyrics gives 2 for index 4.
        /// CountPageLinesWithoutContinuous(2) then gives 2.
        /// </summary>
        public int TopLineIndex(int oLineIndex)
        {
            // The starting line is the fallback. It is replaced only when a non-continuous Lyrics
            // line is found above it, before any break.
            int result = oLineIndex;
            // The starting line itself is never tested. Even if it is a non-continuous Lyrics
            // line, the fallback already covers it.
            oLineIndex--;

            for (; oLineIndex >= 0; oLineIndex--)
            {
                // Lines above a page or paragraph break belong to an earlier page, so the walk
                // stops at the break without including it.
                if (KaraokeStyles[oLineIndex].Kind == LyricsLineKind.PageBreak ||
                    KaraokeStyles[oLineIndex].Kind == LyricsLineKind.ParagraphBreak)
                {
                    break;
                }

                // Empty and continuation lines are passed over without ending the walk. This lets
                // the search reach back past them to an earlier line that starts a display line.
                if (KaraokeStyles[oLineIndex].Kind == LyricsLineKind.Lyrics &&
                    !KaraokeLayouts[KaraokeStyles[oLineIndex].KaraokeLayoutIndex].Continuous)
                {
                    // The walk goes upward and keeps overwriting the result, so the value left at
                    // the end is the topmost qualifying line.
                    result = oLineIndex;
                }
            }

            // For index 0, or when a break sits right above the line, the loop ends at once and
            // the input comes back.
            return result;
        }

        /// <summary>
        /// Returns the first name from NkmCommon.PREFERRED_FONTS that exactly matches an installed
        /// family name, or null when none matches. The order of the preferred list decides the
        /// result, and the order of the installed families does not.
        /// </summary>
        private string BestFont()
        {
            // The using block disposes the InstalledFontCollection, including on the early return
            // from inside the loop.
            using (InstalledFontCollection ifc = new InstalledFontCollection())
            {
                // The family array is read once here, and the inner loop then reuses it for every
                // preferred name.
                FontFamily[] ffs = ifc.Families;

                foreach (string s in NkmCommon.PREFERRED_FONTS)
                {
                    for (int i = 0; i < ffs.Length; i++)
                    {
                        // The match is an ordinal, case-sensitive string equality against each
                        // family's name.
                        if (s == ffs[i].Name)
                        {
                            return s;
                        }
                    }
                }
            }

            // Returning null leaves the lyrics font name of each default font unset, and it also
            // makes CreateKaraokeFont scan again for the next font.
            return null;
        }

        /// <summary>
        /// Builds preset font oIndex. Brush slots 1, 3 and 4, the six font faces and the shadow are
        /// set the same way for every index first. The switch then gives each index a name and its
        /// own brush slots 0, 2 and 5, and sometimes 4. An index outside 0 to 9 gets the shared
        /// values only and no name.
        /// </summary>
        private KaraokeFont CreateKaraokeFont(int oIndex)
        {
            // The code writes brush and font slots 0 to 5 directly, so it relies on the
            // KaraokeFont constructor providing at least six entries in each list.
            KaraokeFont kf = new KaraokeFont();

            // The font scan runs lazily on the first call. The result is reused for later fonts as
            // long as it is not null.
            if (string.IsNullOrEmpty(mBestFont))
            {
                mBestFont = BestFont();
            }

            // Each gradient below lists as many positions as colors, running from 0.0 to 1.0. Keep
            // both lists the same length when editing.
            kf.BrushInfos[1].Type                = BrushType.Solid;
            kf.BrushInfos[1].SolidColor          = Color.White;
            kf.BrushInfos[1].GradientColors      = new List<Color>()
                                                       { Color.White, Color.Gray, Color.Gray };
            kf.BrushInfos[1].GradientPositions   = new List<float>()
                                                       { 0.0F, 0.5F, 1.0F };

            // Slot 3 uses the same solid white as slot 1. Case 8 later overrides only its solid
            // color.
            kf.BrushInfos[3].Type                = BrushType.Solid;
            kf.BrushInfos[3].SolidColor          = Color.White;
            kf.BrushInfos[3].GradientColors      = new List<Color>()
                                                       { Color.White, Color.Gray, Color.Gray };
            kf.BrushInfos[3].GradientPositions   = new List<float>()
                                                       { 0.0F, 0.5F, 1.0F };

            // Slot 4 defaults to solid black. Cases 1 and 9 change it, and case 1 keeps this black
            // solid color while switching the slot to a gradient.
            kf.BrushInfos[4].Type                = BrushType.Solid;
            kf.BrushInfos[4].SolidColor          = Color.Black;
            kf.BrushInfos[4].GradientColors      = new List<Color>()
                                                       { Color.DarkGray, Color.Black, Color.Black };
            kf.BrushInfos[4].GradientPositions   = new List<float>()
                                                       { 0.0F, 0.5F, 1.0F };

            // フォントのデフォルト。

            kf.FontInfos[0].FontName        = mBestFont;
            // Only face 0 gets a concrete font name. Faces 1 to 5 keep null names, and faces 1, 2,
            // 4 and 5 also keep -1 sizes.
            kf.FontInfos[0].FontStyle       = FontStyle.Bold;
            kf.FontInfos[0].CharSize        = 40;
            kf.FontInfos[0].EdgeSize        = 10;

            // A -1 size is the same value KeepCompatibility writes into every face before filling
            // in the old sizes.
            kf.FontInfos[1].FontName        = null;
            kf.FontInfos[1].FontStyle       = FontStyle.Bold;
            kf.FontInfos[1].CharSize        = -1;
            kf.FontInfos[1].EdgeSize        = -1;

            kf.FontInfos[2].FontName        = null;
            kf.FontInfos[2].FontStyle       = FontStyle.Bold;
            kf.FontInfos[2].CharSize        = -1;
            kf.FontInfos[2].EdgeSize        = -1;

            kf.FontInfos[3].FontName        = null;
            kf.FontInfos[3].FontStyle       = FontStyle.Bold;
            // Face 3 has its own size of 18 and edge of 10. Case 8 lowers these values along with
            // face 0.
            kf.FontInfos[3].CharSize        = 18;
            kf.FontInfos[3].EdgeSize        = 10;

            kf.FontInfos[4].FontName        = null;
            kf.FontInfos[4].FontStyle       = FontStyle.Bold;
            kf.FontInfos[4].CharSize        = -1;
            kf.FontInfos[4].EdgeSize        = -1;

            kf.FontInfos[5].FontName        = null;
            kf.FontInfos[5].FontStyle       = FontStyle.Bold;
            kf.FontInfos[5].CharSize        = -1;
            kf.FontInfos[5].EdgeSize        = -1;

            // 影のデフォルト。

            kf.UseShadow = true;
            // The shadow is turned on with an offset of 3 pixels right and 3 down for every
            // preset. Case 8 turns it off again.
            kf.ShadowSlide = new Point(3, 3);

            // The case number is the preset's position in KaraokeFonts, because the constructor
            // passes the loop index.
            switch (oIndex)
            {
            // Cases 0 and 2 to 7 follow one pattern: a solid color in slot 0, and one shared solid
            // color in slots 2 and 5. Each gradient starts with gray.
            case 0:
                kf.Name = "標準配色";

                kf.BrushInfos[0].Type                = BrushType.Solid;
                kf.BrushInfos[0].SolidColor          = Color.Blue;
                kf.BrushInfos[0].GradientColors      = new List<Color>()
                                                           { Color.Gray, Color.Blue, Color.Blue };
                kf.BrushInfos[0].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };

                kf.BrushInfos[2].Type                = BrushType.Solid;
                kf.BrushInfos[2].SolidColor          = Color.FromArgb(255, 155, 155);
                kf.BrushInfos[2].GradientColors      = new List<Color>()
                                                           { Color.Gray,
                                                             Color.FromArgb(255, 155, 155),
                                                             Color.FromArgb(255, 155, 155) };
                kf.BrushInfos[2].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };

                kf.BrushInfos[5].Type                = BrushType.Solid;
                kf.BrushInfos[5].SolidColor          = Color.FromArgb(255, 155, 155);
                kf.BrushInfos[5].GradientColors      = new List<Color>()
                                                           { Color.Gray,
                                                             Color.FromArgb(255, 155, 155),
                                                             Color.FromArgb(255, 155, 155) };
                kf.BrushInfos[5].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };
                break;

            // Unlike the other presets, this one uses five-stop gradients in slots 0 and 4, with a
            // lighter band between positions 0.5 and 0.9.
            case 1:
                kf.Name = "アイス";

                // The solid color is set as well, so that switching Type back to Solid still gives
                // blue.
                kf.BrushInfos[0].Type                = BrushType.Gradient;
                kf.BrushInfos[0].SolidColor          = Color.Blue;
                kf.BrushInfos[0].GradientColors      = new List<Color>()
                                                           { Color.Blue, Color.Blue,
                                                             Color.Aqua, Color.Blue,
                                                             Color.Blue };
                kf.BrushInfos[0].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 0.7F, 0.9F, 1.0F };

                // Only Type and the gradient change here. SolidColor keeps the black from the
                // shared defaults.
                kf.BrushInfos[4].Type                = BrushType.Gradient;
                kf.BrushInfos[4].GradientColors      = new List<Color>()
                                                           { Color.Black, Color.Black,
                                                             Color.DarkGray, Color.Black,
                                                             Color.Black };
                kf.BrushInfos[4].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 0.7F, 0.9F, 1.0F };

                kf.BrushInfos[2].Type                = BrushType.Solid;
                kf.BrushInfos[2].SolidColor          = Color.FromArgb(255, 155, 155);
                kf.BrushInfos[2].GradientColors      = new List<Color>()
                                                           { Color.Gray,
                                                             Color.FromArgb(255, 155, 155),
                                                             Color.FromArgb(255, 155, 155) };
                kf.BrushInfos[2].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };

                kf.BrushInfos[5].Type                = BrushType.Solid;
                kf.BrushInfos[5].SolidColor          = Color.FromArgb(255, 155, 155);
                kf.BrushInfos[5].GradientColors      = new List<Color>()
                                                           { Color.Gray,
                                                             Color.FromArgb(255, 155, 155),
                                                             Color.FromArgb(255, 155, 155) };
                kf.BrushInfos[5].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };
                break;

            case 2:
                kf.Name = "赤";

                kf.BrushInfos[0].Type                = BrushType.Solid;
                kf.BrushInfos[0].SolidColor          = Color.Red;
                kf.BrushInfos[0].GradientColors      = new List<Color>()
                                                           { Color.Gray, Color.Red, Color.Red };
                kf.BrushInfos[0].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };

                kf.BrushInfos[2].Type                = BrushType.Solid;
                kf.BrushInfos[2].SolidColor          = Color.FromArgb(255, 155, 155);
                kf.BrushInfos[2].GradientColors      = new List<Color>()
                                                           { Color.Gray,
                                                             Color.FromArgb(255, 155, 155),
                                                             Color.FromArgb(255, 155, 155) };
                kf.BrushInfos[2].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };

                kf.BrushInfos[5].Type                = BrushType.Solid;
                kf.BrushInfos[5].SolidColor          = Color.FromArgb(255, 155, 155);
                kf.BrushInfos[5].GradientColors      = new List<Color>()
                                                           { Color.Gray,
                                                             Color.FromArgb(255, 155, 155),
                                                             Color.FromArgb(255, 155, 155) };
                kf.BrushInfos[5].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };
                break;

            case 3:
                kf.Name = "橙";

                kf.BrushInfos[0].Type                = BrushType.Solid;
                kf.BrushInfos[0].SolidColor          = Color.FromArgb(240, 155, 0);
                kf.BrushInfos[0].GradientColors      = new List<Color>()
                                                           { Color.Gray,
                                                             Color.FromArgb(240, 155, 0),
                                                             Color.FromArgb(240, 155, 0) };
                kf.BrushInfos[0].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };

                kf.BrushInfos[2].Type                = BrushType.Solid;
                kf.BrushInfos[2].SolidColor          = Color.FromArgb(255, 225, 155);
                kf.BrushInfos[2].GradientColors      = new List<Color>()
                                                           { Color.Gray,
                                                             Color.FromArgb(255, 225, 155),
                                                             Color.FromArgb(255, 225, 155) };
                kf.BrushInfos[2].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };

                kf.BrushInfos[5].Type                = BrushType.Solid;
                kf.BrushInfos[5].SolidColor          = Color.FromArgb(255, 225, 155);
                kf.BrushInfos[5].GradientColors      = new List<Color>()
                                                           { Color.Gray,
                                                             Color.FromArgb(255, 225, 155),
                                                             Color.FromArgb(255, 225, 155) };
                kf.BrushInfos[5].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };
                break;

            case 4:
                kf.Name = "緑";

                kf.BrushInfos[0].Type                = BrushType.Solid;
                kf.BrushInfos[0].SolidColor          = Color.Green;
                kf.BrushInfos[0].GradientColors      = new List<Color>()
                                                           { Color.Gray, Color.Green, Color.Green };
                kf.BrushInfos[0].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };

                kf.BrushInfos[2].Type                = BrushType.Solid;
                kf.BrushInfos[2].SolidColor          = Color.DarkGreen;
                kf.BrushInfos[2].GradientColors      = new List<Color>()
                                                           { Color.Gray,
                                                             Color.DarkGreen,
                                                             Color.DarkGreen };
                kf.BrushInfos[2].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };

                kf.BrushInfos[5].Type                = BrushType.Solid;
                kf.BrushInfos[5].SolidColor          = Color.DarkGreen;
                kf.BrushInfos[5].GradientColors      = new List<Color>()
                                                           { Color.Gray,
                                                             Color.DarkGreen,
                                                             Color.DarkGreen };
                kf.BrushInfos[5].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };
                break;

            case 5:
                kf.Name = "水";

                kf.BrushInfos[0].Type                = BrushType.Solid;
                kf.BrushInfos[0].SolidColor          = Color.FromArgb(0, 225, 240);
                kf.BrushInfos[0].GradientColors      = new List<Color>()
                                                           { Color.Gray,
                                                             Color.FromArgb(0, 225, 240),
                                                             Color.FromArgb(0, 225, 240) };
                kf.BrushInfos[0].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };

                kf.BrushInfos[2].Type                = BrushType.Solid;
                kf.BrushInfos[2].SolidColor          = Color.FromArgb(100, 185, 155);
                kf.BrushInfos[2].GradientColors      = new List<Color>()
                                                           { Color.Gray,
                                                             Color.FromArgb(100, 185, 155),
                                                             Color.FromArgb(100, 185, 155) };
                kf.BrushInfos[2].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };

                kf.BrushInfos[5].Type                = BrushType.Solid;
                kf.BrushInfos[5].SolidColor          = Color.FromArgb(100, 185, 155);
                kf.BrushInfos[5].GradientColors      = new List<Color>()
                                                           { Color.Gray,
                                                             Color.FromArgb(100, 185, 155),
                                                             Color.FromArgb(100, 185, 155) };
                kf.BrushInfos[5].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };
                break;

            case 6:
                kf.Name = "紫";

                kf.BrushInfos[0].Type                = BrushType.Solid;
                kf.BrushInfos[0].SolidColor          = Color.Purple;
                kf.BrushInfos[0].GradientColors      = new List<Color>()
                                                           { Color.Gray,
                                                             Color.Purple,
                                                             Color.Purple };
                kf.BrushInfos[0].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };

                kf.BrushInfos[2].Type                = BrushType.Solid;
                kf.BrushInfos[2].SolidColor          = Color.FromArgb(200, 200, 155);
                kf.BrushInfos[2].GradientColors      = new List<Color>()
                                                           { Color.Gray,
                                                             Color.FromArgb(200, 200, 155),
                                                             Color.FromArgb(200, 200, 155) };
                kf.BrushInfos[2].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };

                kf.BrushInfos[5].Type                = BrushType.Solid;
                kf.BrushInfos[5].SolidColor          = Color.FromArgb(200, 200, 155);
                kf.BrushInfos[5].GradientColors      = new List<Color>()
                                                           { Color.Gray,
                                                             Color.FromArgb(200, 200, 155),
                                                             Color.FromArgb(200, 200, 155) };
                kf.BrushInfos[5].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };
                break;

            case 7:
                kf.Name = "桃";

                kf.BrushInfos[0].Type                = BrushType.Solid;
                kf.BrushInfos[0].SolidColor          = Color.FromArgb(255, 0, 225);
                kf.BrushInfos[0].GradientColors      = new List<Color>()
                                                           { Color.Gray,
                                                             Color.FromArgb(255, 0, 225),
                                                             Color.FromArgb(255, 0, 225) };
                kf.BrushInfos[0].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };

                kf.BrushInfos[2].Type                = BrushType.Solid;
                kf.BrushInfos[2].SolidColor          = Color.FromArgb(200, 200, 255);
                kf.BrushInfos[2].GradientColors      = new List<Color>()
                                                           { Color.Gray,
                                                             Color.FromArgb(200, 200, 255),
                                                             Color.FromArgb(200, 200, 255) };
                kf.BrushInfos[2].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };

                kf.BrushInfos[5].Type                = BrushType.Solid;
                kf.BrushInfos[5].SolidColor          = Color.FromArgb(200, 200, 255);
                kf.BrushInfos[5].GradientColors      = new List<Color>()
                                                           { Color.Gray,
                                                             Color.FromArgb(200, 200, 255),
                                                             Color.FromArgb(200, 200, 255) };
                kf.BrushInfos[5].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };
                break;

            // This preset shrinks faces 0 and 3, drops the shadow, and uses grays throughout.
            case 8:
                kf.Name = "曲情報";

                // 影を使わない。
                kf.UseShadow = false;

                // フォントサイズを小さめにする。
                kf.FontInfos[0].CharSize             = 30;
                // Face 0 goes from 40 and 10 to 30 and 5, and face 3 goes from 18 and 10 to 14 and
                // 5.
                kf.FontInfos[0].EdgeSize             = 5;
                kf.FontInfos[3].CharSize             = 14;
                kf.FontInfos[3].EdgeSize             = 5;

                // 全体的に、ちょと暗めの色にして、サブ扱いする。
                kf.BrushInfos[0].Type                = BrushType.Solid;
                // In this slot the solid color and the gradient colors differ: 235 gray when
                // solid, and 100 gray in the gradient.
                kf.BrushInfos[0].SolidColor          = Color.FromArgb(235, 235, 235);
                kf.BrushInfos[0].GradientColors      = new List<Color>()
                                                           { Color.Gray,
                                                             Color.FromArgb(100, 100, 100),
                                                             Color.FromArgb(100, 100, 100) };
                kf.BrushInfos[0].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };

                // Only the solid color of slot 3 changes. Its Type and gradient keep the shared
                // white defaults.
                kf.BrushInfos[3].SolidColor          = Color.FromArgb(235, 235, 235);

                kf.BrushInfos[2].Type                = BrushType.Solid;
                kf.BrushInfos[2].SolidColor          = Color.FromArgb(200, 200, 200);
                kf.BrushInfos[2].GradientColors      = new List<Color>()
                                                           { Color.Gray,
                                                             Color.FromArgb(200, 200, 200),
                                                             Color.FromArgb(200, 200, 200) };
                kf.BrushInfos[2].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };

                kf.BrushInfos[5].Type                = BrushType.Solid;
                kf.BrushInfos[5].SolidColor          = Color.FromArgb(200, 200, 200);
                kf.BrushInfos[5].GradientColors      = new List<Color>()
                                                           { Color.Gray,
                                                             Color.FromArgb(200, 200, 200),
                                                             Color.FromArgb(200, 200, 200) };
                kf.BrushInfos[5].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };
                break;

            case 9:
                kf.Name = "コーラス";

                kf.BrushInfos[0].Type                = BrushType.Solid;
                kf.BrushInfos[0].SolidColor          = Color.FromArgb(225, 100, 0);
                kf.BrushInfos[0].GradientColors      = new List<Color>()
                                                           { Color.Gray,
                                                             Color.FromArgb(225, 100, 0),
                                                             Color.FromArgb(225, 100, 0) };
                kf.BrushInfos[0].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };

                // The only case besides case 1 that replaces slot 4's shared black defaults, here
                // with a solid dark red-brown.
                kf.BrushInfos[4].Type                = BrushType.Solid;
                kf.BrushInfos[4].SolidColor          = Color.FromArgb(100, 50, 50);
                kf.BrushInfos[4].GradientColors      = new List<Color>()
                                                           { Color.Gray,
                                                             Color.FromArgb(100, 50, 50),
                                                             Color.FromArgb(100, 50, 50) };
                kf.BrushInfos[4].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };

                kf.BrushInfos[2].Type                = BrushType.Solid;
                kf.BrushInfos[2].SolidColor          = Color.FromArgb(240, 155, 0);
                kf.BrushInfos[2].GradientColors      = new List<Color>()
                                                           { Color.Gray,
                                                             Color.FromArgb(240, 155, 0),
                                                             Color.FromArgb(240, 155, 0) };
                kf.BrushInfos[2].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };

                kf.BrushInfos[5].Type                = BrushType.Solid;
                kf.BrushInfos[5].SolidColor          = Color.FromArgb(240, 155, 0);
                kf.BrushInfos[5].GradientColors      = new List<Color>()
                                                           { Color.Gray,
                                                             Color.FromArgb(240, 155, 0),
                                                             Color.FromArgb(240, 155, 0) };
                kf.BrushInfos[5].GradientPositions   = new List<float>()
                                                           { 0.0F, 0.5F, 1.0F };
                break;
            }

            // The caller appends the result to KaraokeFonts, so it is never shared between
            // presets.
            return kf;
        }

        /// <summary>
        /// Builds preset layout oIndex. Shared defaults come first, then the switch renames the
        /// preset and overrides fields per index. An index matching no case keeps the defaults and
        /// has no name.
        /// </summary>
        private KaraokeLayout CreateKaraokeLayout(int oIndex)
        {
            KaraokeLayout kl = new KaraokeLayout();

            // Every layout starts as non-continuous. Only the LAYOUT_INDEX_CONTINUOUS case sets
            // this flag.
            kl.Continuous         = false;
            kl.HorizontalAlignment = HorizontalLayoutAlignment.Left;
            // The 30 horizontal margin is never overridden by any case.
            kl.HorizontalMargin   = 30;
            kl.SmartHorizon       = SmartHorizon.Multi;
            kl.VerticalAlignment   = VerticalLayoutAlignment.Bottom;
            // The margin of 45 is what case 0 keeps. Cases 1 to 3 step up by 85 to 130, 215 and
            // 300, and the top row uses 115, 200, 285 and 370.
            kl.VerticalMargin     = 45;

            // The 0 intervals are kept by every case. RubyMargin is changed only by the credits
            // case.
            kl.LyricsInterval     = 0;
            kl.RubyInterval       = 0;
            kl.RubyMargin         = 4;

            // The two NkmCommon constants are case labels, so the compiler requires them to differ
            // from 0 to 7 and from each other.
            switch (oIndex)
            {
            // Only the first bottom layout is right-aligned. Cases 1 to 3 keep the left alignment.
            case 0:
                kl.Name = "下-1";
                kl.HorizontalAlignment = HorizontalLayoutAlignment.Right;
                break;

            // Cases 1 to 3 change only the name and the vertical margin, so all the other fields
            // stay at the defaults.
            case 1:
                kl.Name = "下-2";
                kl.VerticalMargin = 130;
                break;

            case 2:
                kl.Name = "下-3";
                kl.VerticalMargin = 215;
                break;

            case 3:
                kl.Name = "下-4";
                kl.VerticalMargin = 300;
                break;

            // The first top layout stays left-aligned, while cases 5 to 7 switch to the right.
            case 4:
                kl.Name = "上-1";
                kl.VerticalAlignment = VerticalLayoutAlignment.Top;
                kl.VerticalMargin = 115;
                break;

            // Cases 5 to 7 differ only in name and vertical margin.
            case 5:
                kl.Name = "上-2";
                kl.HorizontalAlignment = HorizontalLayoutAlignment.Right;
                kl.VerticalAlignment = VerticalLayoutAlignment.Top;
                kl.VerticalMargin = 200;
                break;

            case 6:
                kl.Name = "上-3";
                kl.HorizontalAlignment = HorizontalLayoutAlignment.Right;
                kl.VerticalAlignment = VerticalLayoutAlignment.Top;
                kl.VerticalMargin = 285;
                break;

            case 7:
                kl.Name = "上-4";
                kl.HorizontalAlignment = HorizontalLayoutAlignment.Right;
                kl.VerticalAlignment = VerticalLayoutAlignment.Top;
                kl.VerticalMargin = 370;
                break;

            // Keeps the default 45 vertical margin, but measured from the top. It disables
            // SmartHorizon and lowers the ruby margin from 4 to 1.
            case NkmCommon.LAYOUT_INDEX_CREDITS:
                kl.Name = "曲情報";
                kl.SmartHorizon = SmartHorizon.None;
                kl.VerticalAlignment = VerticalLayoutAlignment.Top;
                kl.RubyMargin = 1;
                break;

            // This is the only default layout with Continuous set. The line methods above treat
            // Lyrics lines using it as part of the preceding line.
            case NkmCommon.LAYOUT_INDEX_CONTINUOUS:
                kl.Name = "前行追随";
                kl.Continuous = true;
                break;
            }

            // The caller appends each new layout, so the layout's position in KaraokeLayouts
            // equals oIndex.
            return kl;
        }

        /// <summary>
        /// Both constructors call this, so every list starts non-null and empty before defaults or
        /// loaded data are added.
        /// </summary>
        private void Init()
        {
            // The saved lists and the open-only lists are all created fresh. The line methods can
            // then read KaraokeStyles.Count on a new project without a null check.
            KaraokeFonts = new List<KaraokeFont>();
            KaraokeLayouts = new List<KaraokeLayout>();
            KaraokeStyles = new List<KaraokeStyle>();
            RubyInfos = new List<RubyInfo>();
            EmojiInfos = new List<EmojiInfo>();
        }
    }
}

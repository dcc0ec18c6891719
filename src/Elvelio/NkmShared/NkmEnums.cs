/*
 * Defines the option and state enums used across the program: colour and font tabs, output
 * formats, layout alignments, lyric encodings and line kinds, and preview and drawing states.
 * Several of them end with an End member after the real values, so End's integer equals the number
 * of entries before it.
 */
using System;

namespace Elvelio.NkmShared
{
    public enum ColorSpecifyType
    {
        Rgb,
        WebCode,
    }

    public enum ColorTabs
    {
        /// <summary>
        /// The three after-wipe tabs take values 0 to 2, and the matching before-wipe tabs follow
        /// at 3 to 5.
        /// </summary>
        MainCharAfter,
        MainEdgeAfter,
        ShadowCharAfter,
        MainCharBefore,
        MainEdgeBefore,
        ShadowCharBefore,
        /// <summary>
        /// End is 6, the number of colour tabs above it.
        /// </summary>
        End,
    }

    public enum DestFormat
    {
        UnCompressedAvi,
        ArgbPng,
        ArgbPngOnlyJimaku,
        End,
    }

    public enum DrawingLoad
    {
        Normal,
        UseCache,
        Busy,
    }

    public enum EmojiLayout
    {
        Fix,
        Zoom,
        End,
    }

    public enum FontFaceTabs
    {
        LyricKanji,
        LyricKana,
        LyricAlnum,
        RubyKanji,
        RubyKana,
        RubyAlnum,
        /// <summary>
        /// Lyric faces take 0 to 2 and ruby faces take 3 to 5, so End is 6.
        /// </summary>
        End,
    }

    public enum HorizontalLayoutAlignment
    {
        Left,
        Center,
        Right,
    }

    public enum KaraokeArea
    {
        Top,
        Bottom,
    }

    public enum LyricsEncoding
    {
        /// <summary>
        /// AutoDetect is zero, so it is the default value of an uninitialised LyricsEncoding.
        /// </summary>
        AutoDetect,
        ShiftJis,
        Jis,
        EucJp,
        Utf16Le,
        Utf16Be,
        Utf8,
        End,
    }

    public enum LyricsLineKind
    {
        Lyrics,
        PageBreak,
        ParagraphBreak,
        Empty,
        AtTag,
        Invalid,
    }

    public enum PreviewState
    {
        Stopped,
        Paused,
        Running,
    }

    public enum RubyAlignment
    {
        Auto,
        Center,
        EqualSpace,
    }

    public enum SmartHorizon
    {
        None,
        Single,
        Multi,
    }

    public enum VerticalLayoutAlignment
    {
        Top,
        Middle,
        Bottom,
    }

    public enum WipeKind
    {
        Before,
        After,
        End,
    }
}

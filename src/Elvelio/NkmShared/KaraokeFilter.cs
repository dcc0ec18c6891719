/*
 * Overlays timed karaoke lyrics and their ruby onto every ARGB32 frame that passes through a
 * DirectShow sample grabber, and can also save each composited frame as a PNG. The constructor
 * fixes the media type and callback. SetupAfterConnection then reads the connected frame size,
 * stride and frame time. SetProjectSettings builds an offscreen bitmap of that size.
 * SetupKaraokeData lays out glyph paths at source size, adds shadows and scales them to the frame.
 * BufferCB runs per frame, draws into the offscreen bitmap and copies it back into the frame
 * buffer; errors are stored there and rethrown by ThrowIfError.
 */
using DirectShowLib;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;

namespace Elvelio.NkmShared
{
    /// <summary>
    /// Registers itself as its own ISampleGrabberCB, so the grabber calls BufferCB with a pointer
    /// to each frame's bytes on the streaming thread.
    /// </summary>
    public class KaraokeFilter : SampleGrabber, ISampleGrabberCB
    {
        // この filter に設定された ProjectSettings
        private ProjectSettings mProjectSettings;
        // オフスクリーン用の Bitmap
        private Bitmap mOffScreenBitmap;
        // オフスクリーン用の Graphics
        private Graphics mOffScreenGraphics;
        // 縮小後動画の stride 幅 (BufferCB で使う)
        private int mReducedStride;
        // 縮小後映像の横幅 (BufferCB で使う)
        private int mReducedWidth;
        // 縮小後映像の縦幅 (BufferCB で使う)
        private int mReducedHeight;
        // 1 フレームあたりの時間 [ms] (プレビューで遅れがこの値を超えると手抜き処理に入る)
        private int mAvgTimePerFrame;

        // src 時刻の字幕パス
        private List<List<DrawGraphicsPath>> mAllLyricsGraphicsPaths;
        // src 時刻のふちどりパス
        private List<List<DrawGraphicsPath>> mAllShadowLyricsGraphicsPaths;
        // src 時刻のルビパス
        private List<List<DrawGraphicsPath>> mAllRubyGraphicsPaths;
        // src 時刻のルビのふちどりパス
        private List<List<DrawGraphicsPath>> mAllShadowRubyGraphicsPaths;
        // 前回の描画処理
        private DrawingLoad mPrevLoad = DrawingLoad.Normal;

        // 処理したフレーム数
        private int mNumDrawnFrames = 0;
        // プレビューで実際には描画しなかったフレーム数
        private int mNumDropFrames = 0;
        // 最大フレーム数 (動画の長さからの見積もり)
        private int mNumMaxFrames;
        // mNumDrawnFrames をファイル出力する時に使う文字列フォーマット
        private string mNumDrawnFramesFormat;

        // BufferCB がエラーになったかどうか
        private bool mIsError = false;
        // エラーメッセージ
        private string mErrorMessage;

        // 入力動画の横幅
        public int SourceWidth { get; set; }
        // 入力動画の縦幅
        public int SourceHeight { get; set; }
        // プレビューかどうか
        public bool IsPreview { get; set; }
        // パフォーマンスを優先して影を描画しない
        public bool EasyMode { get; set; }
        // 経過時間を描画するかどうか
        public bool TimeStampMode { get; set; }
        // 前回の BufferCB で処理したサンプル時刻
        private double mPrevSampleTime = -1;

        // 現在の位置 (ミリ秒)
        public int CachedPosition { get; set; }
        // mNumDrawnFrames のプロパティ
        public int NumDrawnFrames
        {
            // BufferCB increments the backing field with Interlocked, and the same field numbers
            // the PNG files written by DrawLyrics.
            get { return mNumDrawnFrames; }
            // Setting it, for example back to 0, also restarts the PNG file numbering.
            set { mNumDrawnFrames = value; }
        }
        // mNumDropFrames のプロパティ
        public int NumDropFrames
        {
            get { return mNumDropFrames; }
            set { mNumDropFrames = value; }
        }
        // mNumMaxFrames のプロパティ
        public int NumMaxFrames
        {
            // Stays 0 until SetupAfterConnection has estimated it from the duration.
            get { return mNumMaxFrames; }
        }
        // シーク用
        public IMediaSeeking MediaSeeking { get; set; }

        // コンストラクター
        public KaraokeFilter()
        {
            // The filter itself implements the grabber's COM interface, so a cast is enough to
            // configure it.
            ISampleGrabber sampleGrabber = (ISampleGrabber)this;

            // RGB32(ARGB32) で処理する
            var mediaType = new AMMediaType
            {
                majorType = MediaType.Video,
                subType = MediaSubType.ARGB32,
                formatType = FormatType.VideoInfo
            };
            // Asks for 32-bit ARGB video with a VideoInfo header; BufferCB and the bitmaps wrapped
            // around the buffer rely on 4 bytes per pixel.
            NkmCommon.ThrowExceptionForHR(sampleGrabber.SetMediaType(mediaType), "カラオケ字幕フィルターのメディア設定ができませんでした");
            // The local media type is freed once it has been handed to SetMediaType.
            DsUtils.FreeAMMediaType(mediaType);

            // Samples are buffered so the connected frame data is kept by the grabber.
            NkmCommon.ThrowExceptionForHR(sampleGrabber.SetBufferSamples(true), "カラオケ字幕フィルターの設定ができませんでした");
            // Callback mode 1 selects BufferCB, which receives a raw buffer pointer and length;
            // mode 0 would select SampleCB instead.
            NkmCommon.ThrowExceptionForHR(sampleGrabber.SetCallback(this, 1), "カラオケ字幕フィルターの設定ができませんでした");
        }

        // フレームごとに呼ばれ、字幕を描画する
        // プレビューで描画が遅れているときは、前回のオフスクリーン画像を使うかフレームをスキップする
        public int BufferCB(double oSampleTime, IntPtr oBuffer, int oBufferLen)
        {
            try
            {
                // Until SetProjectSettings has run, frames pass through untouched and are not
                // counted.
                if (mProjectSettings == null)
                {
                    return 0;
                }

                if (IsPreview)
                {
                    // How far the cached playback position is ahead of this sample, in ms; for
                    // example a position of 5100 and a sample time of 5.0 s give 100.
                    var diff = CachedPosition - (int)(oSampleTime * 1000);

                    // Falls behind by more than one frame time, so the frame is not fully drawn.
                    if (diff > mAvgTimePerFrame)
                    {
                        // && binds tighter than ||, so this reads (diff > 2 frames and last frame
                        // not Normal) or last frame Busy. With 33 ms frames: diff 50 after Normal
                        // gives UseCache, diff 70 next gives Busy, diff 40 then stays Busy, and
                        // only diff 20 or less draws normally again.
                        if (diff > mAvgTimePerFrame * 2 && mPrevLoad != DrawingLoad.Normal || mPrevLoad == DrawingLoad.Busy)
                        {
                            // Busy はフレームを描画しない
                            mPrevLoad = DrawingLoad.Busy;
                            // A Busy frame's buffer is left as it arrived, so it shows without
                            // lyrics.
                            Interlocked.Increment(ref mNumDropFrames);
                        }
                        else
                        {
                            // UseCache は前回のオフスクリーン画像をそのまま使う
                            DrawLastOffScreen(oBuffer);
                            mPrevLoad = DrawingLoad.UseCache;
                            Interlocked.Increment(ref mNumDropFrames);
                        }
                    }
                    else
                    {
                        // Only this branch resets the state to Normal, so Busy ends only once diff
                        // is within one frame time.
                        DrawLyrics(oSampleTime, oBuffer);
                        mPrevLoad = DrawingLoad.Normal;
                    }
                }
                else	// not IsPreview
                {
                    // 出力ではフレームの巻き戻しが発生したら中止する
                    if (oSampleTime <= mPrevSampleTime)
                    {
                        throw new Exception("フレームの巻き戻しが発生したため、中止します。\n映像や音声を扱う他のアプリケーションが起動していないか、確認して下さい。");
                    }
                    // Only frames that are drawn update the previous time, so the check always
                    // compares against the last drawn frame.
                    DrawLyrics(oSampleTime, oBuffer);
                    mPrevSampleTime = oSampleTime;
                }

                // Reached for Busy and UseCache frames too, so the drawn count includes dropped
                // frames.
                Interlocked.Increment(ref mNumDrawnFrames);

                return 0;
            }
            catch (Exception e)
            {
                // Nothing in this class clears the flag, so after one failure ThrowIfError keeps
                // throwing.
                mIsError = true;
                mErrorMessage = e.Message;
                // The exception cannot leave the COM callback, so the message is kept for
                // ThrowIfError on the caller's thread.
                return (int)HRESULT.E_FAIL;
            }
        }

        // SampleCB は使わない
        public int SampleCB(double oSampleTime, IMediaSample oSample)
        {
            // The grabber uses BufferCB in callback mode 1; this method only releases the COM
            // reference of any sample it is given.
            Marshal.ReleaseComObject(oSample);
            return 0;
        }

        // 設定をセットしてリソースを作り直す
        public void SetProjectSettings(ProjectSettings oProjectSettings)
        {
            // Settings are stored before the offscreen resources are rebuilt; glyph paths are not
            // rebuilt here but by SetupKaraokeData.
            mProjectSettings = oProjectSettings;

            // Disposes the previous offscreen bitmap and graphics before replacing them.
            ClearResources();

            // Sizes the new bitmap from mReducedWidth and mReducedHeight, so SetupAfterConnection
            // has to run first.
            CreateResources();
        }

        // 接続後に接続されたメディアの情報を取得する
        public void SetupAfterConnection(long oDuration, out int oReducedWidth, out int oReducedHeight)
        {
            ISampleGrabber sampleGrabber = (ISampleGrabber)this;
            // Filled by GetConnectedMediaType and freed in the finally block even when a step
            // throws.
            AMMediaType pmt = new AMMediaType();

            // C# needs the out parameters assigned before a normal return.
            oReducedWidth = 0;
            oReducedHeight = 0;

            try
            {
                int hr = sampleGrabber.GetConnectedMediaType(pmt);
                NkmCommon.ThrowExceptionForHR(hr, "動画のメディア情報を取得できませんでした");

                // VideoInfoHeader 以外のフォーマットは考慮しない
                if (pmt.formatType != FormatType.VideoInfo || pmt.formatPtr == IntPtr.Zero)
                {
                    throw new NotSupportedException("動画のメディア情報が未対応の形式で記録されています");
                }

                // Copies the unmanaged header into a managed struct.
                var videoInfoHeader = (VideoInfoHeader)Marshal.PtrToStructure(pmt.formatPtr, typeof(VideoInfoHeader));
                // The reduced size is the size of the frames actually flowing through the graph,
                // which can differ from SourceWidth and SourceHeight.
                oReducedWidth = mReducedWidth = videoInfoHeader.BmiHeader.Width;
                oReducedHeight = mReducedHeight = videoInfoHeader.BmiHeader.Height;
                // Bytes per row; at 32 bits per pixel a width of 640 gives 2560, with no padding
                // since every row is a multiple of 4 bytes.
                mReducedStride = oReducedWidth * (videoInfoHeader.BmiHeader.BitCount / 8);

                // AvgTimePerFrame is in 100 ns units; 333333 becomes 33 ms after integer division.
                mAvgTimePerFrame = (int)(videoInfoHeader.AvgTimePerFrame / 10000); // 100ns -> ms
                // Duration and frame time share the 100 ns unit, so their ratio is a frame count
                // with 1 percent headroom: 10 s is 100,000,000, times 1.01 divided by 333333 gives
                // 303.
                mNumMaxFrames = (int)(oDuration * 1.01 / videoInfoHeader.AvgTimePerFrame);
                // Zero-padding width for PNG numbers: Log10(303) is about 2.48, giving 2 + 1 = 3
                // digits and the format "D3".
                mNumDrawnFramesFormat = "D" + ((int)Math.Log10(mNumMaxFrames) + 1).ToString();
            }
            finally
            {
                DsUtils.FreeAMMediaType(pmt);
            }
        }

        // 描画用の文字パスを作成して配置する
        public void SetupKaraokeData(ref string oWarnings)
        {
            // A SourceWidth of 0 means no source size was set, so layout runs at frame size and
            // CalcScale returns 1.
            if (SourceWidth == 0)
            {
                // ソースサイズが未指定なら等倍として計算する
                SourceWidth = mReducedWidth;
                SourceHeight = mReducedHeight;
            }

            // Disposes the paths from any earlier call before the lists are recreated.
            ClearGraphicsPaths();

            // オリジナルサイズでのレイアウトを作る
            CreateGraphicsPaths();
            // Builds unpositioned glyph paths per line, with null entries for non-lyrics lines so
            // every list index matches the KaraokeStyles index.
            CreateGraphicsPathsShape();

            // 歌詞とルビを配置する
            int lyricsTop = 0;
            // These values outlive one iteration so a continuous line can reuse the previous
            // line's position and settings.
            int lyricsBottom = 0;
            int lyricsInterval = 0;
            int lyricsWidthBeforeRubySlide = 0;
            int rubyInterval = 0;
            int rubyMargin = 0;
            RubyAlignment rubyAlignment = RubyAlignment.Auto;
            // A pass that positions each lyrics line vertically, times its characters and places
            // its rubies above them.
            for (var i = 0; i < mProjectSettings.KaraokeStyles.Count; ++i)
            {
                var style = mProjectSettings.KaraokeStyles[i];
                if (style.Kind != LyricsLineKind.Lyrics)
                {
                    continue;
                }

                var font = mProjectSettings.KaraokeFonts[style.KaraokeFontIndex];
                var layout = mProjectSettings.KaraokeLayouts[style.KaraokeLayoutIndex];

                // Line metrics come from the LyricKanji and RubyKanji tabs of the font's size and
                // edge tables.
                var partCharSizes = NkmCommon.CreateFontCharSizes(font);
                var lyricsCharSize = partCharSizes[(int)FontFaceTabs.LyricKanji];
                var rubyCharSize = partCharSizes[(int)FontFaceTabs.RubyKanji];
                var partEdgeSizes = NkmCommon.CreateFontEdgeSizes(font);
                var lyricsEdgeSize = partEdgeSizes[(int)FontFaceTabs.LyricKanji];
                var rubyEdgeSize = partEdgeSizes[(int)FontFaceTabs.RubyKanji];

                // A continuous line goes on from where the previous line ended. It reuses that
                // line's top, bottom, interval and ruby settings. If the first lyrics line
                // is continuous, it starts from all zeros.
                if (layout.Continuous)
                {
                    // A continuous line starts at the accumulated width of the lines before it, on
                    // the same top and with the same interval.
                    NkmCommon.LayoutString(mAllLyricsGraphicsPaths[i], 0, mAllLyricsGraphicsPaths[i].Count, font, lyricsTop, lyricsWidthBeforeRubySlide, partEdgeSizes, lyricsInterval);
                    // Accumulates width so a further continuous line starts after this one.
                    lyricsWidthBeforeRubySlide += NkmCommon.StringWidthBeforeRubySlide(mAllLyricsGraphicsPaths[i], 0, mAllLyricsGraphicsPaths[i].Count, lyricsInterval);
                }
                else
                {
                    // A new line takes its vertical position from its own layout and resets the x
                    // start to 0.
                    lyricsTop = CalcLyricsTop(font, layout);
                    lyricsBottom = lyricsTop + lyricsCharSize;
                    lyricsInterval = layout.LyricsInterval;
                    NkmCommon.LayoutString(mAllLyricsGraphicsPaths[i], 0, mAllLyricsGraphicsPaths[i].Count, font, lyricsTop, 0, partEdgeSizes, lyricsInterval);
                    lyricsWidthBeforeRubySlide = NkmCommon.StringWidthBeforeRubySlide(mAllLyricsGraphicsPaths[i], 0, mAllLyricsGraphicsPaths[i].Count, lyricsInterval);
                    rubyInterval = layout.RubyInterval;
                    rubyMargin = layout.RubyMargin;
                    rubyAlignment = layout.RubyAlignment;
                }

                // 歌詞の上端と下端を設定する
                foreach (var graphicsPath in mAllLyricsGraphicsPaths[i])
                {
                    // Top and Bottom include half the edge width on each side; DrawLyrics passes
                    // the first path's pair to CreatePens and CreateBrush. For lyricsTop 600, size
                    // 48 and edge 8 they become 596 and 652.
                    graphicsPath.Top = lyricsTop - lyricsEdgeSize / 2;
                    graphicsPath.Bottom = lyricsBottom + lyricsEdgeSize / 2;
                }

                // 歌詞の文字ごとに時刻を割り当て、ルビを配置する
                var plainText = NkmCommon.StringToCombiningCharacters(style.PlainText, mProjectSettings.EmojiInfos);
                List<int> begins, ends;
                NkmCommon.GetBeginAndEndTimes(style.LyricsParts, mProjectSettings.EmojiInfos, out begins, out ends);
                // Assigns each glyph its sung begin and end time; begins, ends and the path list
                // must have at least plainText.Count entries.
                for (var character = 0; character < plainText.Count; ++character)
                {
                    mAllLyricsGraphicsPaths[i][character].BeginTime = begins[character];
                    mAllLyricsGraphicsPaths[i][character].EndTime = ends[character];
                }
                var begin = 0;
                // Ruby sits above the first glyph, lifted by its BottomOffset, the ruby size and
                // the margin: top 600, offset 0, ruby size 20 and margin 4 give 576, with the
                // bottom at 596.
                var rubyTop = lyricsTop - mAllLyricsGraphicsPaths[i][0].BottomOffset - rubyCharSize - rubyMargin;
                var rubyBottom = rubyTop + rubyCharSize;
                // Each pair's Key is the index of the first parent character; begin walks the
                // flattened ruby list in the same order CreateGraphicsPathsShape built it.
                foreach (var rubyInfo in NkmCommon.ApplyRubiesWithPos(style, plainText, begins, ends))
                {
                    // 親文字の上にルビを配置する
                    LayoutRubies(mAllRubyGraphicsPaths[i], begin, begin + rubyInfo.Value.Ruby.Length,
                        font, rubyTop,
                        (int)mAllLyricsGraphicsPaths[i][rubyInfo.Key].GraphicsPath.GetBounds().Left,
                        (int)mAllLyricsGraphicsPaths[i][rubyInfo.Key + new StringInfo(rubyInfo.Value.Kanji).LengthInTextElements - 1].GraphicsPath.GetBounds().Right,
                        rubyCharSize, partEdgeSizes, rubyInterval, rubyAlignment,
                        rubyInfo.Value.Kanji);

                    // 前のルビと重なったときは、歌詞とルビを右方向にずらす
                    if (begin > 0)
                    {
                        // The gap between the previous ruby's right and this ruby's left, with
                        // half of each edge added and the layout's ruby interval taken off. Left
                        // 200, Right 195, edges 4 and interval 2 give 7, so nothing moves; Left
                        // 190 gives -3.
                        var collisionDistance = mAllRubyGraphicsPaths[i][begin].Left + partEdgeSizes[(int)mAllRubyGraphicsPaths[i][begin].CharType] / 2 - mAllRubyGraphicsPaths[i][begin - 1].Right + partEdgeSizes[(int)mAllRubyGraphicsPaths[i][begin - 1].CharType] / 2 - layout.RubyInterval;
                        if (collisionDistance < 0)
                        {
                            // Moves the lyrics from this parent to the line's end, but only this
                            // ruby's characters, since later rubies are placed afterwards from the
                            // moved lyrics.
                            SlideStrings(mAllLyricsGraphicsPaths[i], rubyInfo.Key, mAllLyricsGraphicsPaths[i].Count, -collisionDistance);
                            SlideStrings(mAllRubyGraphicsPaths[i], begin, begin + rubyInfo.Value.Ruby.Length, -collisionDistance);
                            // The slide widens the line, so a following continuous line starts
                            // further right.
                            lyricsWidthBeforeRubySlide -= collisionDistance;
                        }

                        // 前の文字のルビが右方向に食い込んでいるときはクロップしておく
                        if (mAllRubyGraphicsPaths[i][begin - 1].Right > mAllRubyGraphicsPaths[i][begin].Left)
                        {
                            mAllRubyGraphicsPaths[i][begin - 1].Right = mAllRubyGraphicsPaths[i][begin].Left;
                        }
                    }

                    // ルビ部品の最初と最後の時刻を親文字に合わせる
                    rubyInfo.Value.RubyParts[0].BeginTime = 0;
                    rubyInfo.Value.RubyParts[rubyInfo.Value.RubyParts.Count - 1].EndTime = ends[rubyInfo.Key + new StringInfo(rubyInfo.Value.Kanji).LengthInTextElements - 1] - begins[rubyInfo.Key];

                    // 各ルビ文字に開始と終了の時刻を割り当てる
                    List<int> rubyBegins, rubyEnds;
                    NkmCommon.GetBeginAndEndTimes(rubyInfo.Value.RubyParts, mProjectSettings.EmojiInfos, out rubyBegins, out rubyEnds);
                    // Adds the parent's begin back to make absolute times; rubyBegins and rubyEnds
                    // need at least Ruby.Length entries.
                    for (var j = 0; j < rubyInfo.Value.Ruby.Length; ++j)
                    {
                        mAllRubyGraphicsPaths[i][begin + j].BeginTime = begins[rubyInfo.Key] + rubyBegins[j];
                        mAllRubyGraphicsPaths[i][begin + j].EndTime = begins[rubyInfo.Key] + rubyEnds[j];
                    }

                    // Moves the flattened ruby index past this ruby's characters.
                    begin += rubyInfo.Value.Ruby.Length;
                }

                // ルビの上端と下端を設定する
                foreach (var graphicsPath in mAllRubyGraphicsPaths[i])
                {
                    // Every ruby on the line shares one band, edge included, like the lyrics
                    // above.
                    graphicsPath.Top = rubyTop - rubyEdgeSize / 2;
                    graphicsPath.Bottom = rubyBottom + rubyEdgeSize / 2;
                }
            }

            // 歌詞を左右に寄せて配置する
            for (var i = 0; i < mProjectSettings.KaraokeStyles.Count; ++i)
            {
                var style = mProjectSettings.KaraokeStyles[i];
                if (style.Kind != LyricsLineKind.Lyrics || mProjectSettings.KaraokeLayouts[style.KaraokeLayoutIndex].Continuous)
                {
                    continue;
                }

                LayoutLyrics(i, ref oWarnings);
            }

            // 影の作成は、配置位置が確定し終わってから行う
            for (var i = 0; i < mProjectSettings.KaraokeStyles.Count; ++i)
            {
                var style = mProjectSettings.KaraokeStyles[i];
                if (style.Kind != LyricsLineKind.Lyrics)
                {
                    // Null placeholders keep the shadow lists aligned with KaraokeStyles like the
                    // main lists.
                    mAllShadowLyricsGraphicsPaths.Add(null);
                    mAllShadowRubyGraphicsPaths.Add(null);
                    continue;
                }
                var font = mProjectSettings.KaraokeFonts[style.KaraokeFontIndex];

                mAllShadowLyricsGraphicsPaths.Add(NkmCommon.CreateShadowGraphicsPath(mAllLyricsGraphicsPaths[i], font.ShadowSlide));
                mAllShadowRubyGraphicsPaths.Add(NkmCommon.CreateShadowGraphicsPath(mAllRubyGraphicsPaths[i], font.ShadowSlide));
            }

            // 縮小に合わせて文字パスを変換する
            var scale = CalcScale();
            // ScaleDrawGraphicsPaths accepts the null entries of lines that are not lyrics lines.
            if (scale != 1)
            {
                for (var i = 0; i < mProjectSettings.KaraokeStyles.Count; ++i)
                {
                    ScaleDrawGraphicsPaths(mAllLyricsGraphicsPaths[i], scale);
                    ScaleDrawGraphicsPaths(mAllRubyGraphicsPaths[i], scale);
                    ScaleDrawGraphicsPaths(mAllShadowLyricsGraphicsPaths[i], scale);
                    ScaleDrawGraphicsPaths(mAllShadowRubyGraphicsPaths[i], scale);
                }
            }
        }

        // BufferCB でエラーが発生していたら例外を投げる
        public void ThrowIfError()
        {
            // The caller polls this on its own thread to surface a failure stored by BufferCB.
            if (mIsError)
            {
                throw new Exception(mErrorMessage);
            }
        }

        // スマートホライゾン配置
        private void ApplySmartHorizonIfNeeded(int oLineIndex, ref int oLeft)
        {
            // Only Left and Right alignment call this, and only the SmartHorizon setting decides
            // any change.
            var horizontalAlignment = mProjectSettings.KaraokeLayouts[mProjectSettings.KaraokeStyles[oLineIndex].KaraokeLayoutIndex].HorizontalAlignment;
            var smartHorizon = mProjectSettings.KaraokeLayouts[mProjectSettings.KaraokeStyles[oLineIndex].KaraokeLayoutIndex].SmartHorizon;
            int left, right, width;
            GetStringWidthWithContinuous(oLineIndex, out left, out right, out width);
            // One lyrics-size character is used as overlap slack in both modes.
            var lyricsCharSize = NkmCommon.CreateFontCharSizes(mProjectSettings.KaraokeFonts[mProjectSettings.KaraokeStyles[oLineIndex].KaraokeFontIndex])[(int)FontFaceTabs.LyricKanji];
            switch (smartHorizon)
            {
                case SmartHorizon.Single:
                    {
                        var altWidth = SourceWidth / 2 - width + lyricsCharSize / 2;
                        if (altWidth > 0)
                        {
                            if (horizontalAlignment == HorizontalLayoutAlignment.Left)
                            {
                                // A left line starts at 390 and ends at 990, half a character past
                                // the centre.
                                oLeft = altWidth;
                            }
                            else
                            {
                                // A right line starts half a character before the centre, at 930
                                // in the example, so the two lines overlap by one character. When
                                // altWidth is not positive, oLeft keeps its margin-based value.
                                oLeft = SourceWidth / 2 - lyricsCharSize / 2;
                            }
                        }
                    }
                    break;
                case SmartHorizon.Multi:
                    {
                        var topLineIndex = mProjectSettings.TopLineIndex(oLineIndex);
                        var pageLines = mProjectSettings.CountPageLinesWithoutContinuous(topLineIndex);
                        // A lone line on its page is centred whatever its alignment.
                        if (pageLines == 1)
                        {
                            oLeft = (SourceWidth - width) / 2;
                        }
                        else
                        {
                            var leftWidth = 0;
                            var centerWidth = 0;
                            var rightWidth = 0;
                            // Scans from the page's top line to the next page or paragraph break
                            // and keeps the widest line per alignment.
                            for (var i = topLineIndex; i < mProjectSettings.KaraokeStyles.Count; ++i)
                            {
                                if (mProjectSettings.KaraokeStyles[i].Kind == LyricsLineKind.PageBreak ||
                                    mProjectSettings.KaraokeStyles[i].Kind == LyricsLineKind.ParagraphBreak)
                                {
                                    break;
                                }
                                // Continuous lines are skipped because width2 already spans the
                                // whole chain.
                                if (mProjectSettings.KaraokeStyles[i].Kind != LyricsLineKind.Lyrics ||
                                    mProjectSettings.KaraokeLayouts[mProjectSettings.KaraokeStyles[i].KaraokeLayoutIndex].Continuous)
                                {
                                    continue;
                                }
                                int left2, right2, width2;
                                GetStringWidthWithContinuous(i, out left2, out right2, out width2);
                                switch (mProjectSettings.KaraokeLayouts[mProjectSettings.KaraokeStyles[i].KaraokeLayoutIndex].HorizontalAlignment)
                                {
                                    case HorizontalLayoutAlignment.Left:
                                        leftWidth = Math.Max(leftWidth, width2);
                                        break;
                                    case HorizontalLayoutAlignment.Center:
                                        centerWidth = Math.Max(centerWidth, width2);
                                        break;
                                    case HorizontalLayoutAlignment.Right:
                                        rightWidth = Math.Max(rightWidth, width2);
                                        break;
                                    default:
                                        break;
                                }
                            }
                            // Spare width after margins and the widest lines, plus one character
                            // of slack: 1920 - 80 - 700 - 800 + 60 = 400.
                            var altWidth = SourceWidth - mProjectSettings.KaraokeLayouts[mProjectSettings.KaraokeStyles[oLineIndex].KaraokeLayoutIndex].HorizontalMargin * 2 - leftWidth - centerWidth - rightWidth + lyricsCharSize;
                            if (altWidth > 0)
                            {
                                if (horizontalAlignment == HorizontalLayoutAlignment.Left)
                                {
                                    // Left lines move right and right lines move left by half the
                                    // spare, 200 each in the example, bringing the columns toward
                                    // each other.
                                    oLeft = oLeft + altWidth / 2;
                                }
                                else
                                {
                                    oLeft = oLeft - altWidth / 2;
                                }
                            }                            
                        }
                    }
                    break;
                default:
                    // do nothing
                    break;
            }
        }

        /// <summary>
        /// Returns the top y of the lyrics line at source size from the layout's vertical
        /// alignment.
        /// </summary>
        private int CalcLyricsTop(KaraokeFont oKaraokeFont, KaraokeLayout oKaraokeLayout)
        {
            var lyricsTop = 0;
            var lyricsCharSize = NkmCommon.CreateFontCharSizes(oKaraokeFont)[(int)FontFaceTabs.LyricKanji];

            switch (oKaraokeLayout.VerticalAlignment)
            {
                case VerticalLayoutAlignment.Top:
                    lyricsTop = oKaraokeLayout.VerticalMargin;
                    break;
                case VerticalLayoutAlignment.Middle:
                    // Middle centres the character box: height 1080 and size 60 give 510.
                    lyricsTop = (SourceHeight - lyricsCharSize) / 2;
                    break;
                case VerticalLayoutAlignment.Bottom:
                    // Bottom: height 1080, margin 40 and size 60 give 980. An alignment not listed
                    // leaves 0.
                    lyricsTop = SourceHeight - oKaraokeLayout.VerticalMargin - lyricsCharSize;
                    break;
            }

            return lyricsTop;
        }

        // 縮小スケールを計算する
        // 等倍の場合は誤差が出ないように 1 を返す
        private float CalcScale()
        {
            // A reduced width of 960 against a source width of 1920 gives 0.5.
            return SourceWidth == mReducedWidth ? 1 : (float)mReducedWidth / (float)SourceWidth;
        }

        // 文字パスを破棄する
        private void ClearGraphicsPaths()
        {
            // Each call disposes its glyph paths and sets the field to null.
            ClearGraphicsPaths(ref mAllLyricsGraphicsPaths);
            ClearGraphicsPaths(ref mAllShadowLyricsGraphicsPaths);
            ClearGraphicsPaths(ref mAllRubyGraphicsPaths);
            ClearGraphicsPaths(ref mAllShadowRubyGraphicsPaths);
            mAllRubyGraphicsPaths = null;
        }

        /// <summary>
        /// Takes the list by ref so the field itself is nulled after its paths are disposed.
        /// </summary>
        private void ClearGraphicsPaths(ref List<List<DrawGraphicsPath>> oAllGraphicsPaths)
        {
            if (oAllGraphicsPaths == null)
            {
                return;
            }

            foreach (var inner in oAllGraphicsPaths)
            {
                if (inner != null)
                {
                    // Null entries from lines that are not lyrics lines are skipped.
                    foreach (var graphicsPath in inner)
                    {
                        graphicsPath.GraphicsPath.Dispose();
                    }
                }
            }

            oAllGraphicsPaths = null;
        }

        // リソースを破棄する
        private void ClearResources()
        {
            // The helper's return value replaces each field.
            mOffScreenBitmap = NkmCommon.DisposeResource(mOffScreenBitmap);
            mOffScreenGraphics = NkmCommon.DisposeResource(mOffScreenGraphics);
        }

        private int ContinuousWidth(int oLineIndex)
        {
            var width = 0;
            for (++oLineIndex; oLineIndex < mProjectSettings.KaraokeStyles.Count; ++oLineIndex)
            {
                if (mProjectSettings.KaraokeStyles[oLineIndex].Kind != LyricsLineKind.Lyrics ||
                    !mProjectSettings.KaraokeLayouts[mProjectSettings.KaraokeStyles[oLineIndex].KaraokeLayoutIndex].Continuous)
                {
                    break;
                }
                var style = mProjectSettings.KaraokeStyles[oLineIndex];
                var lyricsInterval = mProjectSettings.KaraokeLayouts[style.KaraokeLayoutIndex].LyricsInterval;
                var lyricsCharSize = NkmCommon.CreateFontCharSizes(mProjectSettings.KaraokeFonts[style.KaraokeFontIndex])[(int)FontFaceTabs.LyricKanji];
                var lyricsEdgeSize = NkmCommon.CreateFontEdgeSizes(mProjectSettings.KaraokeFonts[style.KaraokeFontIndex])[(int)FontFaceTabs.LyricKanji];
                width += NkmCommon.StringWidthBeforeRubySlide(mAllLyricsGraphicsPaths[oLineIndex], 0, mAllLyricsGraphicsPaths[oLineIndex].Count, lyricsInterval) + lyricsInterval;
                width += lyricsEdgeSize / 2;
            }
            return width;
        }

        // 文字パスのリストを作成する
        private void CreateGraphicsPaths()
        {
            // Fresh empty lists; the shadow lists stay empty until the shadow pass in
            // SetupKaraokeData.
            mAllLyricsGraphicsPaths = new List<List<DrawGraphicsPath>>();
            mAllShadowLyricsGraphicsPaths = new List<List<DrawGraphicsPath>>();
            mAllRubyGraphicsPaths = new List<List<DrawGraphicsPath>>();
            mAllShadowRubyGraphicsPaths = new List<List<DrawGraphicsPath>>();
        }

        /// <summary>
        /// Builds glyph paths with mOffScreenGraphics, so SetProjectSettings must have created it
        /// first.
        /// </summary>
        private void CreateGraphicsPathsShape()
        {
            // 歌詞とルビの文字パスを作っておく
            foreach (var style in mProjectSettings.KaraokeStyles)
            {
                if (style.Kind != LyricsLineKind.Lyrics)
                {
                    // Null entries keep the list index equal to the style index.
                    mAllLyricsGraphicsPaths.Add(null);
                    mAllRubyGraphicsPaths.Add(null);
                    continue;
                }

                var font = mProjectSettings.KaraokeFonts[style.KaraokeFontIndex];

                var fontFamilies = NkmCommon.CreateFontFamilies(font);
                var fontStyles = NkmCommon.CreateFontStyles(font);
                var partCharSizes = NkmCommon.CreateFontCharSizes(font);
                var partEdgeSizes = NkmCommon.CreateFontEdgeSizes(font);

                var graphicsPaths = new List<DrawGraphicsPath>();
                foreach (var lyricsPart in style.LyricsParts)
                {
                    // All parts of the line append to one list in order, with false marking
                    // lyrics, not ruby.
                    NkmCommon.AddStringToGraphicsPaths(mOffScreenGraphics, graphicsPaths, lyricsPart.Lyrics, fontFamilies, fontStyles, partCharSizes, partEdgeSizes, false, mProjectSettings.EmojiInfos);
                }
                var allRubyGraphicsPaths = new List<DrawGraphicsPath>();
                List<int> begins, ends;
                NkmCommon.GetBeginAndEndTimes(style.LyricsParts, mProjectSettings.EmojiInfos, out begins, out ends);
                var plainText = NkmCommon.StringToCombiningCharacters(style.PlainText, mProjectSettings.EmojiInfos);
                // Every ruby of the line goes into one flat list; SetupKaraokeData later finds
                // each ruby by a running offset.
                foreach (var rubyInfo in NkmCommon.ApplyRubiesWithPos(style, plainText, begins, ends))
                {
                    var rubyGraphicsPaths = new List<DrawGraphicsPath>();
                    NkmCommon.AddStringToGraphicsPaths(mOffScreenGraphics, rubyGraphicsPaths, rubyInfo.Value.Ruby, fontFamilies, fontStyles, partCharSizes, partEdgeSizes, true, mProjectSettings.EmojiInfos);
                    allRubyGraphicsPaths.AddRange(rubyGraphicsPaths);
                }

                mAllLyricsGraphicsPaths.Add(graphicsPaths);
                mAllRubyGraphicsPaths.Add(allRubyGraphicsPaths);

                // The font families are only needed while building paths, and every tab up to
                // FontFaceTabs.End is disposed.
                for (int fontFaceTabIndex = 0; fontFaceTabIndex < (int)FontFaceTabs.End; ++fontFaceTabIndex)
                {
                    NkmCommon.DisposeResource(fontFamilies[fontFaceTabIndex]);
                }
            }
        }

        // オフスクリーン用のリソースを作る
        private void CreateResources()
        {
            // Format32bppPArgb で作成する（Mono の GDI+ は Argb に描画した後の RotateFlip を反映しない）
            mOffScreenBitmap = new Bitmap(mReducedWidth, mReducedHeight, PixelFormat.Format32bppPArgb);
            // The graphics object draws into mOffScreenBitmap and stays with it until
            // ClearResources.
            mOffScreenGraphics = Graphics.FromImage(mOffScreenBitmap);
            // High-quality smoothing and pixel offset make antialiased glyph edges.
            mOffScreenGraphics.SmoothingMode = SmoothingMode.HighQuality;
            mOffScreenGraphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
        }

        // 前回描画したオフスクリーン画像をそのままフレームに書き込む
        private void DrawLastOffScreen(IntPtr oBuffer)
        {
            // The offscreen bitmap is already in buffer row order from the end of DrawLyrics, so
            // it is copied without a flip.
            // The frame is opaque, so premultiplied ARGB holds the same bytes; Mono's GDI+ writes
            // drawing back into a caller's buffer only for this format.
            using (var bitmap = new Bitmap(mReducedWidth, mReducedHeight, mReducedStride, PixelFormat.Format32bppPArgb, oBuffer))
            using (var g = Graphics.FromImage(bitmap))
            {
                // The bitmap wraps the frame buffer itself, so drawing into it writes straight
                // into the outgoing frame.
                g.DrawImage(mOffScreenBitmap, 0, 0, mReducedWidth, mReducedHeight);
            }
        }

        // 現在の時刻に合わせて、フレームに字幕を重ね書きする
        private void DrawLyrics(double oSampleTime, IntPtr oBuffer)
        {
            // The frame is opaque, so premultiplied ARGB holds the same bytes; Mono's GDI+ writes
            // drawing back into a caller's buffer only for this format.
            using (var bitmap = new Bitmap(mReducedWidth, mReducedHeight, mReducedStride, PixelFormat.Format32bppPArgb, oBuffer))
            {
                // For PNG-only-subtitles output, the offscreen image is recreated blank instead of
                // receiving the video frame, so the saved PNG holds only lyrics.
                if (NkmCommon.IsArgbPngOut(mProjectSettings, IsPreview) && mProjectSettings.DestFormat == DestFormat.ArgbPngOnlyJimaku)
                {
                    // 字幕のみの出力のときは、透過状態の画像から描画する
                    ClearResources();
                    CreateResources();
                }
                else
                {
                    // Copies the video frame into the offscreen image, then flips it vertically
                    // because the buffer rows run bottom-up while drawing expects top-down.
                    mOffScreenGraphics.DrawImage(bitmap, 0, 0, mReducedWidth, mReducedHeight);
                    mOffScreenBitmap.RotateFlip(RotateFlipType.Rotate180FlipX);
                }

                // Seconds become whole milliseconds, the unit of line show times and glyph times.
                var sampleTime = (int)(oSampleTime * 1000);
                for (var i = 0; i < mProjectSettings.KaraokeStyles.Count; ++i)
                {
                    var style = mProjectSettings.KaraokeStyles[i];
                    // A line is drawn only for ShowBeginTime <= t < ShowEndTime.
                    if (style.Kind != LyricsLineKind.Lyrics ||
                        sampleTime < style.ShowBeginTime || style.ShowEndTime <= sampleTime)
                    {
                        continue;
                    }

                    var font = mProjectSettings.KaraokeFonts[style.KaraokeFontIndex];
                    var scale = CalcScale();
                    var edgeSizes = NkmCommon.CreateFontEdgeSizes(font);

                    // 影、ルビ、歌詞の順に描画する
                    Pen[] pens;
                    var brushes = new Brush[2];

                    // Ruby layers are skipped when the line has no ruby; the shadow ruby list has
                    // the same count as the ruby list.
                    if (mAllShadowRubyGraphicsPaths[i].Count > 0)
                    {
                        if (font.UseShadow && !EasyMode)
                        {
                            // Brush 0 holds the before colour and brush 1 the after colour of the
                            // wipe; pens and brushes are made for this layer and disposed right
                            // after use.
                            pens = NkmCommon.CreatePens(font, edgeSizes, scale, mAllShadowRubyGraphicsPaths[i][0].Top, mAllShadowRubyGraphicsPaths[i][0].Bottom, ColorTabs.ShadowCharBefore, ColorTabs.ShadowCharAfter);
                            brushes[0] = font.BrushInfos[(int)ColorTabs.ShadowCharBefore].CreateBrush(mAllShadowRubyGraphicsPaths[i][0].Top, mAllShadowRubyGraphicsPaths[i][0].Bottom);
                            brushes[1] = font.BrushInfos[(int)ColorTabs.ShadowCharAfter].CreateBrush(mAllShadowRubyGraphicsPaths[i][0].Top, mAllShadowRubyGraphicsPaths[i][0].Bottom);
                            // The final true marks the ruby layers; the lyrics calls pass false.
                            NkmCommon.DrawLyrics(mOffScreenGraphics, mAllShadowRubyGraphicsPaths[i], mReducedWidth, mReducedHeight, pens, brushes, sampleTime, EasyMode, true);
                            NkmCommon.DisposePensAndBrushes(pens, brushes);
                        }

                        pens = NkmCommon.CreatePens(font, edgeSizes, scale, mAllRubyGraphicsPaths[i][0].Top, mAllRubyGraphicsPaths[i][0].Bottom, ColorTabs.MainEdgeBefore, ColorTabs.MainEdgeAfter);
                        brushes[0] = font.BrushInfos[(int)ColorTabs.MainCharBefore].CreateBrush(mAllRubyGraphicsPaths[i][0].Top, mAllRubyGraphicsPaths[i][0].Bottom);
                        brushes[1] = font.BrushInfos[(int)ColorTabs.MainCharAfter].CreateBrush(mAllRubyGraphicsPaths[i][0].Top, mAllRubyGraphicsPaths[i][0].Bottom);
                        NkmCommon.DrawLyrics(mOffScreenGraphics, mAllRubyGraphicsPaths[i], mReducedWidth, mReducedHeight, pens, brushes, sampleTime, EasyMode, true);
                        NkmCommon.DisposePensAndBrushes(pens, brushes);
                    }

                    // Shadows are skipped in EasyMode as well as when the font has none.
                    if (font.UseShadow && !EasyMode)
                    {
                        pens = NkmCommon.CreatePens(font, edgeSizes, scale, mAllShadowLyricsGraphicsPaths[i][0].Top, mAllShadowLyricsGraphicsPaths[i][0].Bottom, ColorTabs.ShadowCharBefore, ColorTabs.ShadowCharAfter);
                        brushes[0] = font.BrushInfos[(int)ColorTabs.ShadowCharBefore].CreateBrush(mAllShadowLyricsGraphicsPaths[i][0].Top, mAllShadowLyricsGraphicsPaths[i][0].Bottom);
                        brushes[1] = font.BrushInfos[(int)ColorTabs.ShadowCharAfter].CreateBrush(mAllShadowLyricsGraphicsPaths[i][0].Top, mAllShadowLyricsGraphicsPaths[i][0].Bottom);
                        NkmCommon.DrawLyrics(mOffScreenGraphics, mAllShadowLyricsGraphicsPaths[i], mReducedWidth, mReducedHeight, pens, brushes, sampleTime, EasyMode, false);
                        NkmCommon.DisposePensAndBrushes(pens, brushes);
                    }

                    pens = NkmCommon.CreatePens(font, edgeSizes, scale, mAllLyricsGraphicsPaths[i][0].Top, mAllLyricsGraphicsPaths[i][0].Bottom, ColorTabs.MainEdgeBefore, ColorTabs.MainEdgeAfter);
                    brushes[0] = font.BrushInfos[(int)ColorTabs.MainCharBefore].CreateBrush(mAllLyricsGraphicsPaths[i][0].Top, mAllLyricsGraphicsPaths[i][0].Bottom);
                    brushes[1] = font.BrushInfos[(int)ColorTabs.MainCharAfter].CreateBrush(mAllLyricsGraphicsPaths[i][0].Top, mAllLyricsGraphicsPaths[i][0].Bottom);
                    NkmCommon.DrawLyrics(mOffScreenGraphics, mAllLyricsGraphicsPaths[i], mReducedWidth, mReducedHeight, pens, brushes, sampleTime, EasyMode, false);
                    NkmCommon.DisposePensAndBrushes(pens, brushes);
                }

                // 経過時間を左上に描画する
                if (TimeStampMode)
                {
                    // The text height is one twentieth of the frame height, 36 for a 720-pixel
                    // frame.
                    var fontHeight = mReducedHeight / 20;
                    using (var font = new Font("ＭＳ ゴシック", fontHeight, FontStyle.Regular))
                    {
                        var timeStamp = NkmCommon.TimeToTimeTag(sampleTime);
                        var size = mOffScreenGraphics.MeasureString(timeStamp, font);
                        // A black box the size of the measured text keeps the white time readable
                        // on any video.
                        mOffScreenGraphics.FillRectangle(Brushes.Black, 0, 0, size.Width, size.Height);
                        mOffScreenGraphics.DrawString(timeStamp, font, Brushes.White, 0, 0);
                    }
                }

                // 画像ファイル出力
                if (NkmCommon.IsArgbPngOut(mProjectSettings, IsPreview))
                {
                    // Example: out.png with "D4" at frame 12 becomes out_0012.png in the same
                    // folder.
                    // The PNG is saved from an Argb copy, so translucent edges keep their colour.
                    using (var png = new Bitmap(mOffScreenBitmap))
                    {
                        // Name, counter and extension are rebuilt beside the destination movie
                        // path.
                        png.Save(Path.Combine(Path.GetDirectoryName(mProjectSettings.DestMoviePath), Path.GetFileNameWithoutExtension(mProjectSettings.DestMoviePath) + "_" + mNumDrawnFrames.ToString(mNumDrawnFramesFormat) + Path.GetExtension(mProjectSettings.DestMoviePath)));
                    }
                }

                using (var g = Graphics.FromImage(bitmap))
                {
                    // Flips back to bottom-up before copying into the buffer, which leaves
                    // mOffScreenBitmap in buffer order for DrawLastOffScreen.
                    mOffScreenBitmap.RotateFlip(RotateFlipType.Rotate180FlipX);
                    g.DrawImage(mOffScreenBitmap, 0, 0, mReducedWidth, mReducedHeight);
                }
            }
        }

        // 文字全体の横の位置情報を、継続行を含めて取得する
        private void GetStringWidthWithContinuous(int oLineIndex, out int oLeft, out int oRight, out int oWidth)
        {
            // Left comes from this line's first glyph and right from the last glyph of its last
            // continuous line.
            var lastContinuous = mProjectSettings.ContinuousLineIndex(oLineIndex);
            oLeft = mAllLyricsGraphicsPaths[oLineIndex][0].Left;
            oRight = mAllLyricsGraphicsPaths[lastContinuous][mAllLyricsGraphicsPaths[lastContinuous].Count - 1].Right;
            oWidth = oRight - oLeft;
        }

        // 歌詞を左右に寄せて配置する
        private void LayoutLyrics(int oLineIndex, ref string oWarnings)
        {
            // 文字全体の横の位置を、継続行があったとき最終行までを含めて取得する
            int left, right, width;
            // For a chain, width covers every line in it, so the whole chain is aligned as one
            // piece.
            GetStringWidthWithContinuous(oLineIndex, out left, out right, out width);

            var font = mProjectSettings.KaraokeFonts[mProjectSettings.KaraokeStyles[oLineIndex].KaraokeFontIndex];
            var layout = mProjectSettings.KaraokeLayouts[mProjectSettings.KaraokeStyles[oLineIndex].KaraokeLayoutIndex];

            var horizontalAlignment = layout.HorizontalAlignment;
            var horizontalMargin = layout.HorizontalMargin;
            var newLeft = 0;

            switch (horizontalAlignment)
            {
                case HorizontalLayoutAlignment.Left:
                    // 左寄せ
                    newLeft = horizontalMargin;
                    // スマートホライゾン配置ならば、位置を調整する
                    ApplySmartHorizonIfNeeded(oLineIndex, ref newLeft);
                    break;
                case HorizontalLayoutAlignment.Center:
                    // 中央寄せ
                    newLeft = (SourceWidth - width) / 2;
                    break;
                case HorizontalLayoutAlignment.Right:
                    // 右寄せ
                    newLeft = SourceWidth - horizontalMargin - width;
                    // スマートホライゾン配置ならば、位置を調整する
                    ApplySmartHorizonIfNeeded(oLineIndex, ref newLeft);
                    break;
                default:
                    newLeft = 0;
                    break;
            }

            var lastContinuous = mProjectSettings.ContinuousLineIndex(oLineIndex);

            // 継続行の場合は継続行全体を平行移動する
            for (var li = oLineIndex; li <= lastContinuous; ++li)
            {
                if (mProjectSettings.KaraokeStyles[li].Kind != LyricsLineKind.Lyrics)
                {
                    continue;
                }
                SlideStrings(mAllLyricsGraphicsPaths[li], 0, mAllLyricsGraphicsPaths[li].Count, newLeft - left);
                SlideStrings(mAllRubyGraphicsPaths[li], 0, mAllRubyGraphicsPaths[li].Count, newLeft - left);
            }

            // 横幅からはみ出る場合は警告する
            if (mAllLyricsGraphicsPaths[oLineIndex][0].Left < 0 ||
                mAllLyricsGraphicsPaths[lastContinuous][mAllLyricsGraphicsPaths[lastContinuous].Count - 1].Right > SourceWidth)
            {
                oWarnings += (oLineIndex + 1) + " 行目の字幕が動画の横幅からはみ出ています。\n";
            }
        }

        // ルビを配置する
        private void LayoutRubies(List<DrawGraphicsPath> oGraphicsPaths, int oBegin, int oEnd, KaraokeFont oKaraokeFont, int oTop, int oLeft, int oRight, int oCharSize, int[] oEdgeSizes, int oInterval, RubyAlignment oRubyAlignment, string oParent)
        {
            // An alignment not listed leaves the rubies at their unlaid positions.
            switch (oRubyAlignment)
            {
                case RubyAlignment.Auto:
                    LayoutRubiesByAuto(oGraphicsPaths, oBegin, oEnd, oKaraokeFont, oTop, oLeft, oRight, oCharSize, oEdgeSizes, oInterval, oParent);
                    break;
                case RubyAlignment.Center:
                    LayoutRubiesByCenter(oGraphicsPaths, oBegin, oEnd, oKaraokeFont, oTop, oLeft, oRight, oCharSize, oEdgeSizes, oInterval, oParent);
                    break;
                case RubyAlignment.EqualSpace:
                    LayoutRubiesByEqualSpace(oGraphicsPaths, oBegin, oEnd, oKaraokeFont, oTop, oLeft, oRight, oCharSize, oEdgeSizes, oInterval, oParent);
                    break;
            }
        }

        private void LayoutRubiesByAuto(List<DrawGraphicsPath> oGraphicsPaths, int oBegin, int oEnd, KaraokeFont oKaraokeFont, int oTop, int oLeft, int oRight, int oCharSize, int[] oEdgeSizes, int oInterval, string oParent)
        {
            // A parent of only ASCII letters and digits gets centred ruby; all other parents, an
            // empty string included, get equal spacing.
            if (Regex.IsMatch(oParent, @"^[0-9a-zA-Z]+$"))
            {
                LayoutRubiesByCenter(oGraphicsPaths, oBegin, oEnd, oKaraokeFont, oTop, oLeft, oRight, oCharSize, oEdgeSizes, oInterval, oParent);
            }
            else
            {
                LayoutRubiesByEqualSpace(oGraphicsPaths, oBegin, oEnd, oKaraokeFont, oTop, oLeft, oRight, oCharSize, oEdgeSizes, oInterval, oParent);
            }
        }

        private void LayoutRubiesByCenter(List<DrawGraphicsPath> oGraphicsPaths, int oBegin, int oEnd, KaraokeFont oKaraokeFont, int oTop, int oLeft, int oRight, int oCharSize, int[] oEdgeSizes, int oInterval, string oParent)
        {
            // Width of the ruby run with the given interval between characters.
            var rubiesWidth = NkmCommon.StringWidthBeforeRubySlide(oGraphicsPaths, oBegin, oEnd, oInterval);
            // 最後の文字の右余白を取り除いて、文字のみの長さを計る
            var lastRubyCharWidth = oGraphicsPaths[oEnd - 1].CharWidth;
            var lastRubyCharWithoutSpaceWidth = (int)oGraphicsPaths[oEnd - 1].GraphicsPath.GetBounds().Width;
            // Replaces the last character's advance with its ink width, so trailing space does not
            // shift the centre.
            rubiesWidth = rubiesWidth - lastRubyCharWidth + lastRubyCharWithoutSpaceWidth;
            // Centres the run on the parent: a span from 100 to 200 and a run of 60 start at 120.
            // A wider run starts left of the parent.
            var newLeft = oLeft + (oRight - oLeft - rubiesWidth) / 2;
            NkmCommon.LayoutString(oGraphicsPaths, oBegin, oEnd, oKaraokeFont, oTop, newLeft, oEdgeSizes, oInterval);
        }

        private void LayoutRubiesByEqualSpace(List<DrawGraphicsPath> oGraphicsPaths, int oBegin, int oEnd, KaraokeFont oKaraokeFont, int oTop, int oLeft, int oRight, int oCharSize, int[] oEdgeSizes, int oInterval, string oParent)
        {
            // Width of the characters alone, with no interval.
            var rubiesWidth = NkmCommon.StringWidthBeforeRubySlide(oGraphicsPaths, oBegin, oEnd, 0);
            // Spare parent width divided by the number of ruby characters; a span of 120 with 60
            // of glyphs over 3 characters gives 20.
            var interval = (oRight - oLeft - rubiesWidth) / (oEnd - oBegin);
            // The interval never drops below the layout's ruby interval, even when the run is
            // wider than the parent.
            interval = interval < oInterval ? oInterval : interval; // 間隔が狭すぎるときは指定の間隔にする
            LayoutRubiesByCenter(oGraphicsPaths, oBegin, oEnd, oKaraokeFont, oTop, oLeft, oRight, oCharSize, oEdgeSizes, interval, oParent);
        }

        private void ScaleDrawGraphicsPaths(List<DrawGraphicsPath> oGraphicsPaths, float oScale)
        {
            // Null entries come from non-lyrics lines.
            if (oGraphicsPaths == null)
            {
                return;
            }

            var matrix = new Matrix();
            matrix.Scale(oScale, oScale);

            foreach (var drawGraphicsPath in oGraphicsPaths)
            {
                // The path is scaled about the origin, and each integer metric is scaled and
                // truncated: Left 301 at 0.5 becomes 150.
                drawGraphicsPath.GraphicsPath.Transform(matrix);
                drawGraphicsPath.Left = (int)(drawGraphicsPath.Left * oScale);
                drawGraphicsPath.Right = (int)(drawGraphicsPath.Right * oScale);
                drawGraphicsPath.CharWidth = (int)(drawGraphicsPath.CharWidth * oScale);
                drawGraphicsPath.TopOffset = (int)(drawGraphicsPath.TopOffset * oScale);
                drawGraphicsPath.BottomOffset = (int)(drawGraphicsPath.BottomOffset * oScale);
                drawGraphicsPath.Top = (int)(drawGraphicsPath.Top * oScale);
                drawGraphicsPath.Bottom = (int)(drawGraphicsPath.Bottom * oScale);
            }
            matrix.Dispose();
        }

        /// <summary>
        /// Shifts paths oBegin to oEnd - 1 along x only and moves Left and Right with them; Top and
        /// Bottom stay unchanged.
        /// </summary>
        private void SlideStrings(List<DrawGraphicsPath> oGraphicsPaths, int oBegin, int oEnd, int oSlide)
        {
            var matrix = new Matrix();
            for (var i = oBegin; i < oEnd; ++i)
            {
                // Rebuilt each iteration with the same translation, so each path moves by oSlide
                // exactly once.
                matrix.Reset();
                matrix.Translate(oSlide, 0);
                oGraphicsPaths[i].GraphicsPath.Transform(matrix);
                oGraphicsPaths[i].Left += oSlide;
                oGraphicsPaths[i].Right += oSlide;
            }
            matrix.Dispose();
        }
    }
}

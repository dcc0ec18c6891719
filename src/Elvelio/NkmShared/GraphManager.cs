/*
 * Builds and drives a DirectShow filter graph that sends a source movie's video through an
 * optional booster filter and a KaraokeFilter into a video window hosted in a Windows Forms
 * control and, when not previewing and not in ARGB PNG mode, also encodes video and audio into an
 * AVI file. The constructor does all the work in a fixed order: CreateGraph wires the filters,
 * KaraokeFilter.SetupAfterConnection reports the reduced frame size, SetVideoWindow sizes the
 * output window from that size, and file output then drops the sound renderer and the reference
 * clock. Every control, seeking, event, audio and frame-step interface is cast from the one
 * FilterGraph instance held in mFG, so all public calls act on that single graph.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DirectShowLib;

namespace Elvelio.NkmShared
{
    /// <summary>
    /// Owns one filter graph for its whole life. Construct it with the settings, the output control
    /// and a log writer, drive it with Run, Seek, Step, Stop and the query methods, then Dispose
    /// it.
    /// </summary>
    public class GraphManager : IDisposable
    {
        /// <summary>
        /// Graph name of a decoder that Dispose looks up and removes. IFilterGraph2.Connect may
        /// insert intermediate filters on its own, so a filter with this name can be in the graph
        /// without this class adding it.
        /// </summary>
        private const string FILTER_NAME_LAV_VIDEO_DECODER = "LAV Video Decoder";

        /// <summary>
        /// Event type passed to LogWriter for every progress line CreateGraph writes. Verbose-level
        /// messages use the regular TraceEventType member instead.
        /// </summary>
        private const TraceEventType TRACE_EVENT_TYPE_STATUS = (TraceEventType)1001;

        /// <summary>
        /// Starts as the filter returned by AddSourceFilter. For stream sources CreateGraph
        /// replaces it with the splitter, so later pin searches and Dispose act on the splitter.
        /// </summary>
        private IBaseFilter mSourceFilter;
        /// <summary>
        /// Set by CreateGraph when the demultiplexing filter exposes an audio output pin. Both the
        /// AVI audio wiring and RemoveSoundRendererIfNeeded depend on it.
        /// </summary>
        private bool mIsAudioPresent;
        private IBaseFilter mSoundRenderer;
        /// <summary>
        /// Tee output pin 0 and the renderer input pin are kept so RemoveSoundRendererIfNeeded can
        /// disconnect both ends before removing the renderer.
        /// </summary>
        private IPin mTeeAudioOutPinForRender;
        private IPin mRendererAudioInPin;
        private IMediaControl mMediaControl;
        private IMediaSeeking mMediaSeeking;
        private IMediaEventEx mMediaEventEx;
        private IBasicAudio mBasicAudio;
        private IVideoFrameStep mVideoFrameStep;
        /// <summary>
        /// Filled by KaraokeFilter.SetupAfterConnection in the constructor and read only by
        /// SetVideoWindow, which needs both to be non-zero for its aspect-ratio division.
        /// </summary>
        private int mReducedWidth;
        private int mReducedHeight;

        private bool mDisposed = false;
        private bool mIsArgbPngOut;
        /// <summary>
        /// Starts from the application setting, but CreateGraph clears it for file output without
        /// frame doubling. Every later branch reads the cleared value.
        /// </summary>
        private bool mUseBooster;
        private bool mDoubleFrame;
        /// <summary>
        /// Control whose window handle hosts the video renderer. Its client size also goes to the
        /// booster in preview mode and bounds the window in SetVideoWindow.
        /// </summary>
        private Control mOutScreen;
        private LogWriter mLogWriter;

        #region プロパティー

        protected string SourceMoviePath { get; private set; }

        public string DestMoviePath { get; private set; }

        public bool IsPreview { get; private set; }

        public KaraokeFilter KaraokeFilter { get; private set; }

        /// <summary>
        /// MP4ファイル入力でFileSourceが"Avi Splitter"固定になるため独自に作成する。
        /// </summary>
        private FilterGraph mFG = new FilterGraph();

        #endregion

        /// <summary>
        /// The steps below must stay in this order. SetupAfterConnection needs a connected graph to
        /// read Duration(), SetVideoWindow needs the reduced size it outputs, and removing the
        /// sound renderer must happen after the graph and its audio pins exist. DestMoviePath stays
        /// null in preview, where no file writer is added.
        /// </summary>
        public GraphManager(
            NicoKaraMakerSettings oNicoKaraMakerSettings,
            ProjectSettings oProjectSettings,
            Control oOutScreen, LogWriter oLogWriter, bool oIsPreview)
        {
            this.SourceMoviePath = oProjectSettings.SourceMoviePath;
            this.DestMoviePath = oIsPreview ? null : oProjectSettings.DestMoviePath;
            this.IsPreview = oIsPreview;
            // These casts query interfaces on the same COM graph object. None of them holds
            // separate state, so every call through them acts on mFG.
            this.mMediaControl = (IMediaControl)this.mFG;
            this.mMediaSeeking = (IMediaSeeking)this.mFG;
            this.mMediaEventEx = (IMediaEventEx)this.mFG;
            this.mBasicAudio = (IBasicAudio)this.mFG;
            this.mVideoFrameStep = (IVideoFrameStep)this.mFG;
            this.mIsArgbPngOut = NkmCommon.IsArgbPngOut(oProjectSettings, oIsPreview);
            this.mUseBooster = oNicoKaraMakerSettings.UseBooster;
            this.mDoubleFrame = oProjectSettings.DoubleFrame;
            this.mOutScreen = oOutScreen;
            this.mLogWriter = oLogWriter;

            CreateGraph();
            this.KaraokeFilter.SetupAfterConnection(
                Duration(),
                out this.mReducedWidth, out this.mReducedHeight);
            SetVideoWindow((IVideoWindow)this.mFG);
            RemoveSoundRendererIfNeeded();
            SetRenderSpeed();
        }

        #region デストラクター

        /// <summary>このインスタンスが使用しているリソースを解放します。</summary>
        ~GraphManager()
        {
            // The finalizer passes false, so Dispose(bool) only marks the instance disposed and
            // does not touch the graph from the finalizer thread.
            this.Dispose(false);
        }

        /// <summary>このインスタンスが使用しているリソースを解放します。</summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);    // デストラクターを無効化（ファイナライザー実行を抑制）
        }

        #endregion

        #region メソッド

        /// <summary>動画の長さを取得。</summary>
        /// <returns>動画の長さ。</returns>
        public long Duration()
        {
            // GetDuration reports in the graph's current time format, which is 100-nanosecond
            // units unless it has been changed.
            long lDuration;
            int lRetval = this.mMediaSeeking.GetDuration(out lDuration);
            // A zero length is the only case handed to ThrowExceptionForHR. A non-zero length is
            // returned whatever HRESULT GetDuration gave.
            if (lDuration == 0)
            {
                NkmCommon.ThrowExceptionForHR(lRetval, "動画の長さが不明です。");
            }
            return lDuration;
        }

        /// <summary>再生終了時のイベントコードを取得。</summary>
        /// <returns>イベントコード。</returns>
        public EventCode ExitCode()
        {
            // A timeout of 0 makes WaitForCompletion return at once instead of blocking.
            EventCode lEventCode;
            // Any non-zero HRESULT, such as the result while playback is still running, is
            // reported to the caller as EventCode.Time instead of the real completion code.
            if (this.mMediaEventEx.WaitForCompletion(0, out lEventCode) != 0)
            {
                return EventCode.Time;
            }
            return lEventCode;
        }

        /// <summary>現在の再生位置を取得。</summary>
        /// <returns>再生位置。</returns>
        public long Position()
        {
            // The stop position is fetched only because GetPositions requires it, and only the
            // current position is returned.
            long lCurrent, lStop;
            NkmCommon.ThrowExceptionForHR(
                this.mMediaSeeking.GetPositions(out lCurrent, out lStop), "動画の再生位置を取得できませんでした");
            return lCurrent;
        }

        /// <summary>再生開始。</summary>
        public void Run()
        {
            NkmCommon.ThrowExceptionForHR(this.mMediaControl.Run(), "動画を再生できませんでした");
        }

        /// <summary>指定した割合の位置へシーク。</summary>
        /// <param name="oRatio">動画の長さに対する割合。</param>
        public void Seek(double oRatio)
        {
            // The target is the movie length scaled by the ratio and truncated. For example, a
            // length of 600,000,000 and a ratio of 0.25 give 150,000,000. SeekToKeyFrame lets the
            // graph land on a nearby key frame instead of the exact position. NoPositioning leaves
            // the stop position unchanged.
            NkmCommon.ThrowExceptionForHR(
                this.mMediaSeeking.SetPositions(
                    new DsLong((long)(Duration() * oRatio)),
                    AMSeekingSeekingFlags.AbsolutePositioning | AMSeekingSeekingFlags.SeekToKeyFrame,
                    null, AMSeekingSeekingFlags.NoPositioning),
                "動画のシークができませんでした");
        }

        /// <summary>音量を設定。</summary>
        /// <param name="oVolume">音量（0 が最大）。</param>
        public void SetVolume(int oVolume)
        {
            // IBasicAudio volume runs from -10000 (silence) to 0 (full) in hundredths of a
            // decibel, and the input is squared and negated. So 0 gives full volume, 50 gives
            // -2500 and 100 gives -10000.
            this.mBasicAudio.put_Volume(-oVolume * oVolume);
        }

        /// <summary>1 フレーム進める。</summary>
        public void Step()
        {
            // Asks the frame-step interface to advance exactly one frame. The result of the call
            // is not checked.
            this.mVideoFrameStep.Step(1, null);
            EventCode lEventCode;
            // A timeout of -1 is infinite, so this call blocks the caller until WaitForCompletion
            // returns.
            this.mMediaEventEx.WaitForCompletion(-1, out lEventCode);
        }

        /// <summary>停止。</summary>
        public void Stop()
        {
            NkmCommon.ThrowExceptionForHR(this.mMediaControl.Stop(), "動画を停止できませんでした");
        }

        /// <summary>このインスタンスが使用しているリソースを解放します。</summary>
        /// <param name="oDisposing">Dispose() 内から呼ばれた場合は true、そうでない場合は false。</param>
        protected virtual void Dispose(bool oDisposing)
        {
            // 重複実行回避
            if (this.mDisposed)
            {
                // mDisposed makes a second Dispose call, or the finalizer after an explicit
                // Dispose, return here without stopping the graph again.
                return;
            }

            // アンマネージ・リソースの解放
            if (oDisposing)
            {
                // The graph is stopped before filters are removed from it.
                Stop();

                var filterGraph2 = (IFilterGraph2)this.mFG;
                // This removes whatever mSourceFilter currently holds, which is the splitter when
                // CreateGraph replaced the file source.
                filterGraph2.RemoveFilter(this.mSourceFilter);
                IBaseFilter lFilterLav;
                // The decoder is looked up by its graph name, because Connect may have inserted it
                // without this class keeping a reference.
                filterGraph2.FindFilterByName(FILTER_NAME_LAV_VIDEO_DECODER, out lFilterLav);
                filterGraph2.RemoveFilter(lFilterLav);
            }

            // 重複実行回避
            this.mDisposed = true;
        }

        /// <summary>フィルターを追加。</summary>
        /// <param name="oFilterGraph2">フィルターを追加する IFilterGraph2。</param>
        /// <param name="oFilterName">追加するフィルターの名称。</param>
        /// <param name="oFilterCategory">フィルターのカテゴリー。</param>
        private IBaseFilter AddFilterByName(IFilterGraph2 oFilterGraph2, string oFilterName, Guid oFilterCategory)
        {
            // 指定したカテゴリーのフィルタ一覧を取得
            DsDevice[] lDevices = DsDevice.GetDevicesOfCat(oFilterCategory);

            // 目的のフィルタを検索
            IBaseFilter lFilter = null;
            // Device names are compared with ordinal, case-sensitive string equality, and the
            // first match wins.
            foreach (DsDevice lDevice in lDevices)
            {
                if (lDevice.Name == oFilterName)
                {
                    Guid iid = typeof(IBaseFilter).GUID;
                    object source;
                    // Binds the device moniker to an IBaseFilter instance. The moniker is created
                    // by the system device enumerator.
                    lDevice.Mon.BindToObject(null, null, ref iid, out source);
                    lFilter = (IBaseFilter)source;
                    break;
                }
            }
            // A missing filter raises a plain Exception naming it. CreateGraph either catches
            // this, as it does for the splitter, or lets its outer catch rewrap it.
            if (lFilter == null)
            {
                throw new Exception("DirectShow フィルターがインストールされていません：" + oFilterName);
            }

            // 取得したフィルタを追加
            NkmCommon.ThrowExceptionForHR(
                oFilterGraph2.AddFilter(lFilter, oFilterName),
                "DirectShow フィルターを追加できませんでした：" + oFilterName);
            // The filter is added under the same name it was searched by, which is also the name
            // FindFilterByName would need to find it later.
            return lFilter;
        }

        /// <summary>フィルターを追加。</summary>
        /// <param name="oFilterGraph2">フィルターを追加する IFilterGraph2。</param>
        /// <param name="oFilterName">追加するフィルターの名称。</param>
        private IBaseFilter AddFilterByName(IFilterGraph2 oFilterGraph2, string oFilterName)
        {
            // Most filters used here are looked up in the legacy DirectShow filter category.
            return AddFilterByName(oFilterGraph2, oFilterName, FilterCategory.LegacyAmFilterCategory);
        }

        /// <summary>フィルターグラフの作成。</summary>
        private void CreateGraph()
        {
            // Any failure anywhere in the build, including int.Parse and missing filters, ends in
            // the catch at the bottom. There it is replaced by one exception whose message carries
            // the source path and the original message only.
            try
            {
                this.mLogWriter.LogMessage(
                    TRACE_EVENT_TYPE_STATUS,
                    "DirectShow フィルターを構築中... プレビュー：" + this.IsPreview.ToString());
                this.mLogWriter.LogMessage(
                    TRACE_EVENT_TYPE_STATUS, "\u3000元動画：" + this.SourceMoviePath);

                // フィルターグラフの作成
                var lFilterGraph2 = (IFilterGraph2)this.mFG;
                // Lets DirectShow pick a source filter for the file. If that filter's first output
                // delivers a raw byte stream, a splitter is inserted below. Otherwise the source
                // filter already exposes separate video and audio pins.
                NkmCommon.ThrowExceptionForHR(lFilterGraph2.AddSourceFilter(
                    this.SourceMoviePath, "Source Filter", out this.mSourceFilter), null);
                var lPin = DsFindPin.ByDirection(this.mSourceFilter, PinDirection.Output, 0); // 検出した IPin 
                string lLabel;
                IPin lPinVideoOut;
                IBaseFilter lFilterVideoDec;
                ICodecAPI lCodecApiVideoDec = null;
                // Only the media type the pin lists first is checked. See PinMedia.
                if (PinMediaMajorType(lPin) == DirectShowLib.MediaType.Stream)
                {
                    this.mLogWriter.LogMessage(TRACE_EVENT_TYPE_STATUS, "\u3000ソース出力は Stream です。");
                    bool lIsAppropriateStreamSplitter = false;

                    // The subtype the file source reports for the whole file decides the splitter.
                    // AVI gets the built-in AviSplitter, and anything else tries the named
                    // third-party splitter.
                    Guid lGuidStream = FileSourceMediaSubType((IFileSourceFilter)this.mSourceFilter);
                    if (lGuidStream == MediaSubType.Avi)
                    {
                        // AVI スプリッター
                        this.mSourceFilter = (IBaseFilter)new AviSplitter();
                        NkmCommon.ThrowExceptionForHR(
                            lFilterGraph2.AddFilter(this.mSourceFilter, "Splitter"), "AVI スプリッターを追加できませんでした");
                        this.mLogWriter.LogMessage(TRACE_EVENT_TYPE_STATUS, "\u3000AVI スプリッターを追加しました。");
                        lIsAppropriateStreamSplitter = true;
                    }
                    else
                    {
                        // Haali Media Splitter
                        try
                        {
                            // A failure here is only logged. The lIsAppropriateStreamSplitter flag
                            // then turns it into the unsupported-format exception below.
                            this.mSourceFilter = AddFilterByName(lFilterGraph2, "Haali Media Splitter (AR)");
                            this.mLogWriter.LogMessage(TRACE_EVENT_TYPE_STATUS, "\u3000Haali Media Splitter (AR) を追加しました。");
                            lIsAppropriateStreamSplitter = true;
                        }
                        catch (Exception)
                        {
                            this.mLogWriter.LogMessage(TRACE_EVENT_TYPE_STATUS, "\u3000Haali Media Splitter (AR) を追加できませんでした。");
                        }
                    }

                    if (!lIsAppropriateStreamSplitter)
                    {
                        throw new Exception("未対応の動画形式です：\nのストリーム GUID：" + lGuidStream.ToString());
                    }

                    // ストリームスプリッターの入力端子
                    IPin lPinStreamIn = DsFindPin.ByDirection(this.mSourceFilter, PinDirection.Input, 0);

                    // ファイルソースとストリームスプリッターの接続
                    NkmCommon.ThrowExceptionForHR(
                        lFilterGraph2.Connect(lPin, lPinStreamIn),
                        "動画とスプリッターを接続できませんでした");
                }

                // ブースターの使用要否
                if (this.mUseBooster)
                {
                    // The booster is used in preview whenever the setting is on. In file output it
                    // is used only when frame doubling is requested, and otherwise mUseBooster is
                    // cleared so the wiring below skips it.
                    if (this.IsPreview)
                    {
                        // プレビュー時は使用
                        lLabel = "\u3000ブースターを使用します：プレビューを高速化します。";
                    }
                    else
                    {
                        if (this.mDoubleFrame)
                        {
                            lLabel = "\u3000ブースターを使用します：フレーム倍増します。";
                        }
                        else
                        {
                            this.mUseBooster = false;
                            lLabel = "\u3000ブースターを使用しません：プレビューではありません。";
                        }
                    }
                }
                else
                {
                    lLabel = "\u3000ブースターを使用しません：設定がオフです。";
                }
                this.mLogWriter.LogMessage(TRACE_EVENT_TYPE_STATUS, lLabel);

                // ビデオ出力端子
                lPinVideoOut = FindPin(this.mSourceFilter, PinDirection.Output, DirectShowLib.MediaType.Video);

                // ブースターの生成
                lFilterVideoDec = null;
                lCodecApiVideoDec = null;
                if (this.mUseBooster)
                {
                    // ブースターの追加
                    lFilterVideoDec = NkmCommon.CreateNicoKaraMakerBooster();
                    NkmCommon.ThrowExceptionForHR(
                        lFilterGraph2.AddFilter(lFilterVideoDec, "Booster Filter"),
                        "ブースターを追加できませんでした");

                    // ブースターのプロパティ設定
                    string lStrWidth, lStrHeight, lStrPreview;
                    // In preview the booster is given the screen's client size and the preview flag
                    // "1"; for file output all three are "0". They are passed to ICodecAPI as strings.
                    if (this.IsPreview)
                    {
                        lStrWidth = this.mOutScreen.ClientRectangle.Width.ToString();
                        lStrHeight = this.mOutScreen.ClientRectangle.Height.ToString();
                        lStrPreview = "1";
                    }
                    else
                    {
                        lStrWidth = "0";
                        lStrHeight = "0";
                        lStrPreview = "0";
                    }
                    lCodecApiVideoDec = (ICodecAPI)lFilterVideoDec;
                    // Each property is written under its own GUID key as a string value. The three
                    // SetValue results are not checked.
                    Guid lGuidWidth = new Guid("{C9264703-AAD8-483E-AEE6-B13F84DBC2E0}");
                    object lObjWidth = lStrWidth;
                    lCodecApiVideoDec.SetValue(ref lGuidWidth, ref lObjWidth);
                    Guid lGuidHeight = new Guid("{CDA411A5-940A-4A78-93AE-F7DDDC69B962}");
                    object lObjHeight = lStrHeight;
                    lCodecApiVideoDec.SetValue(ref lGuidHeight, ref lObjHeight);
                    Guid lGuidPreview = new Guid("{C2A23D38-1D84-4033-A7A8-5991FD694A6B}");
                    object lObjPreview = lStrPreview;
                    lCodecApiVideoDec.SetValue(ref lGuidPreview, ref lObjPreview);

                    // ブースターの入力端子
                    IPin lPinBoosterIn = DsFindPin.ByDirection(lFilterVideoDec, PinDirection.Input, 0);

                    NkmCommon.ThrowExceptionForHR(
                        lFilterGraph2.Connect(lPinVideoOut, lPinBoosterIn), "動画とブースターを接続できませんでした");
                }

                // カラオケ字幕映像フィルターの生成
                this.KaraokeFilter = new KaraokeFilter();
                this.KaraokeFilter.IsPreview = this.IsPreview;
                this.KaraokeFilter.MediaSeeking = this.mMediaSeeking;
                var lBaseFilterKaraoke = (IBaseFilter)this.KaraokeFilter;
                NkmCommon.ThrowExceptionForHR(
                    lFilterGraph2.AddFilter(lBaseFilterKaraoke, "Karaoke Filter"),
                    "カラオケ字幕を追加できませんでした");
                IPin lPinKaraokeIn = DsFindPin.ByDirection(lBaseFilterKaraoke, PinDirection.Input, 0);

                // カラオケ字幕映像フィルターへの接続
                if (this.mUseBooster)
                {
                    // ブースターの出力端子
                    IPin lPinBoosterOut = DsFindPin.ByDirection(lFilterVideoDec, PinDirection.Output, 0);

                    // ブースターとカラオケ字幕フィルターの接続
                    NkmCommon.ThrowExceptionForHR(
                        lFilterGraph2.Connect(lPinBoosterOut, lPinKaraokeIn), "ブースターとカラオケ字幕を接続できませんでした");
                    // The source width and height are read back from the booster only after both
                    // its pins are connected. Their values must be decimal integer text, or
                    // int.Parse throws into the outer catch.
                    Guid lGuidSourceWidth = new Guid("{C7471F52-EA3D-421E-9391-BE6A3A0E82C8}");
                    object lObjSourceWidth = null;
                    lCodecApiVideoDec.GetValue(ref lGuidSourceWidth, out lObjSourceWidth);
                    this.KaraokeFilter.SourceWidth = int.Parse(lObjSourceWidth.ToString());
                    this.mLogWriter.LogMessage(
                        TraceEventType.Verbose, "CreateGraph() SourceWidth: " + lObjSourceWidth.ToString());
                    Guid lGuidSourceHeight = new Guid("{CBE6FE78-F576-4ABC-8FA9-CD3713B64E5A}");
                    object lObjSourceHeight = null;
                    lCodecApiVideoDec.GetValue(ref lGuidSourceHeight, out lObjSourceHeight);
                    this.KaraokeFilter.SourceHeight = int.Parse(lObjSourceHeight.ToString());
                    this.mLogWriter.LogMessage(
                        TraceEventType.Verbose, "CreateGraph() SourceHeight: " + lObjSourceHeight.ToString());
                }
                else
                {
                    // Without the booster, the splitter's video pin is joined straight to the
                    // KaraokeFilter. Connect may insert a decoder between them.
                    NkmCommon.ThrowExceptionForHR(
                        lFilterGraph2.Connect(lPinVideoOut, lPinKaraokeIn), "動画とカラオケ字幕を接続できませんでした");
                }

                // T フィルター（映像）の追加
                var lFilterVideoTee = AddFilterByName(lFilterGraph2, "Infinite Pin Tee Filter");
                var lPinKaraokeOut = DsFindPin.ByDirection(lBaseFilterKaraoke, PinDirection.Output, 0);
                var lPinVideoTeeIn = DsFindPin.ByDirection(lFilterVideoTee, PinDirection.Input, 0);
                NkmCommon.ThrowExceptionForHR(
                    lFilterGraph2.Connect(lPinKaraokeOut, lPinVideoTeeIn),
                    "カラオケ字幕と T フィルター（映像）を接続できませんでした");

                // ビデオレンダラーの追加
                var lFilterVideoRendererDef = (IBaseFilter)new VideoRendererDefault();
                NkmCommon.ThrowExceptionForHR(
                    lFilterGraph2.AddFilter(lFilterVideoRendererDef, "Video Renderer"),
                    "ビデオレンダラーを追加できませんでした");

                // T フィルター（映像）とビデオレンダラーの接続
                var lPinTeeVideoRender = DsFindPin.ByDirection(lFilterVideoTee, PinDirection.Output, 0);   // 検出したピン  
                var lPinVideoRend = DsFindPin.ByDirection(lFilterVideoRendererDef, PinDirection.Input, 0);
                NkmCommon.ThrowExceptionForHR(
                    lFilterGraph2.Connect(lPinTeeVideoRender, lPinVideoRend),
                    "T フィルター（映像）とビデオレンダラーを接続できませんでした");


                //==============================================================
                // 音声系統
                //==============================================================
                this.mIsAudioPresent = false;
                IBaseFilter lFilterAudioTee = null;
                // lPin is reused for the audio chain. It ends up on the last audio output before
                // the tee: either the splitter's audio pin for PCM, or the decoder's output.
                lPin = FindPin(this.mSourceFilter, PinDirection.Output, DirectShowLib.MediaType.Audio);
                if (lPin != null)  // 音声出力端子がある場合
                {
                    // ファイルソースフィルターと音声デコーダーの接続
                    Guid lMediaSubType = PinMediaSubType(lPin);
                    // PCM goes straight to the tee. MP3 gets the MP3 decoder DMO, and every other
                    // subtype gets the DTV-DVD audio decoder.
                    if (lMediaSubType != MediaSubType.PCM)
                    {
                        IBaseFilter lFilterAudioDec = null;
                        if (lMediaSubType == DsConstants.MEDIASUBTYPE_MP3)
                        {
                            lFilterAudioDec = AddFilterByName(lFilterGraph2, "MP3 Decoder DMO");
                        }
                        else
                        {
                            lFilterAudioDec = AddFilterByName(lFilterGraph2, "Microsoft DTV-DVD Audio Decoder");
                            ICodecAPI lCodecApiAudioDec = (ICodecAPI)lFilterAudioDec;
                            // Sets the decoder's common output format through ICodecAPI to the
                            // GUID in this string. The result is not checked.
                            object lObjValue = "{696E1D35-548F-4036-825F-7026C60011BD}";
                            Guid lGuidKey = DsConstants.CODECAPI_AVDecCommonOutputFormat;
                            lCodecApiAudioDec.SetValue(ref lGuidKey, ref lObjValue);
                        }

                        IPin lPinAudioDec = DsFindPin.ByDirection(lFilterAudioDec, PinDirection.Input, 0);
                        NkmCommon.ThrowExceptionForHR(
                            lFilterGraph2.Connect(lPin, lPinAudioDec),
                            "動画と音声デコーダーを接続できませんでした");
                        lPin = DsFindPin.ByDirection(lFilterAudioDec, PinDirection.Output, 0);  // 検出した IPin 
                    }
                    // Audio counts as present only once a decoded or PCM pin exists. A failed
                    // Connect above throws before this flag is set.
                    this.mIsAudioPresent = true;

                    // T フィルター（音声）の作成
                    lFilterAudioTee = AddFilterByName(lFilterGraph2, "Infinite Pin Tee Filter");
                    IPin lPinAudioTeeIn = DsFindPin.ByDirection(lFilterAudioTee, PinDirection.Input, 0);
                    NkmCommon.ThrowExceptionForHR(
                        lFilterGraph2.Connect(lPin, lPinAudioTeeIn),
                        "動画と T フィルター（音声）を接続できませんでした");

                    // サウンドレンダリングフィルターの使用準備
                    this.mSoundRenderer = (IBaseFilter)new DSoundRender();
                    NkmCommon.ThrowExceptionForHR(
                        lFilterGraph2.AddFilter(this.mSoundRenderer, "Sound Renderer"),
                        "サウンドレンダラーを追加できませんでした");

                    // T フィルター（音声）とサウンドレンダラーの接続
                    this.mTeeAudioOutPinForRender = DsFindPin.ByDirection(lFilterAudioTee, PinDirection.Output, 0);
                    this.mRendererAudioInPin = DsFindPin.ByDirection(this.mSoundRenderer, PinDirection.Input, 0);
                    NkmCommon.ThrowExceptionForHR(
                        lFilterGraph2.Connect(this.mTeeAudioOutPinForRender, this.mRendererAudioInPin),
                        "T フィルター（音声）とサウンドレンダラーを接続できませんでした");
                }

                // RGB24 フィルターの追加：専用出力
                if (!this.IsPreview && !this.mIsArgbPngOut)
                {
                    IBaseFilter lFilter = (IBaseFilter)new Rgb24Filter();
                    NkmCommon.ThrowExceptionForHR(
                        lFilterGraph2.AddFilter(lFilter, "RGB24 Filter"),
                        "RGB24 フィルターを追加できませんでした");

                    // T フィルター（映像）と RGB24 フィルターの接続
                    IPin lPinTeeVideoPreRend1 = DsFindPin.ByDirection(lFilterVideoTee, PinDirection.Output, 1); // 検出した IPin 
                    IPin lPinRgb24In = DsFindPin.ByDirection(lFilter, PinDirection.Input, 0);  // 検出した IPin 
                    NkmCommon.ThrowExceptionForHR(
                        lFilterGraph2.Connect(lPinTeeVideoPreRend1, lPinRgb24In),
                        "T フィルター（映像）と RGB24 フィルターを接続できませんでした");

                    // AVI Mux の追加
                    IBaseFilter lFilterAviMux = AddFilterByName(lFilterGraph2, "AVI Mux");

                    // RGB24 フィルターと AVI Mux の接続
                    IPin lPinRgb24Out = DsFindPin.ByDirection(lFilter, PinDirection.Output, 0);    // 検出した IPin 
                    IPin lPinAviMuxVideoIn = DsFindPin.ByDirection(lFilterAviMux, PinDirection.Input, 0);   // 検出した IPin 
                    NkmCommon.ThrowExceptionForHR(
                        lFilterGraph2.Connect(lPinRgb24Out, lPinAviMuxVideoIn),
                        "RGB24 フィルターと AVI Mux を接続できませんでした");

                    // 音声系統
                    if (this.mIsAudioPresent)
                    {
                        // T フィルター（音声）AVI Mux の接続
                        IPin lPinTeeAudioOut = DsFindPin.ByDirection(lFilterAudioTee, PinDirection.Output, 1);    // 検出した IPin 
                        // AVI Mux input 1 comes from the mux adding a new input pin after input 0
                        // was connected.
                        IPin lPinAviMuxAudioIn = DsFindPin.ByDirection(lFilterAviMux, PinDirection.Input, 1);   // 検出した IPin 
                        NkmCommon.ThrowExceptionForHR(
                            lFilterGraph2.Connect(lPinTeeAudioOut, lPinAviMuxAudioIn),
                            "T フィルター（音声） AVI Mux を接続できませんでした");
                    }

                    // ファイル出力フィルターの追加
                    IBaseFilter lFilterFileWrite = AddFilterByName(lFilterGraph2, "File writer");
                    // The file writer's target is DestMoviePath, which is never null here because
                    // this branch runs only outside preview.
                    SetFileWriter((IFileSinkFilter)lFilterFileWrite);

                    // AVI Mux とファイル出力の接続
                    IPin lPinAviOut = DsFindPin.ByDirection(lFilterAviMux, PinDirection.Output, 0);    // 検出した IPin 
                    IPin lPinFileWrite = DsFindPin.ByDirection(lFilterFileWrite, PinDirection.Input, 0);   // 検出した IPin 
                    NkmCommon.ThrowExceptionForHR(
                        lFilterGraph2.Connect(lPinAviOut, lPinFileWrite),
                        "AVI Mux とファイル出力を接続できませんでした");
                }

                this.mLogWriter.LogMessage(TRACE_EVENT_TYPE_STATUS, "DirectShow フィルターの構築が完了しました。");
            }
            catch (Exception oExcep)
            {
                // The new exception keeps only oExcep.Message, so the inner exception's type and
                // stack trace are not passed on.
                throw new Exception(
                      "動画を読み込めません：\n" + this.SourceMoviePath
                    + "\n動画形式に対応した適切な DirectShow フィルターがインストールされているか確認して下さい。"
                    + "\n追加情報：" + oExcep.Message);
            }
        }

        /// <summary>
        /// Reads the media type the file source assigned to its file and returns just the subtype.
        /// The AMMediaType is freed before returning, so no format block leaks.
        /// </summary>
        private Guid FileSourceMediaSubType(IFileSourceFilter oFileSourceFilter)
        {
            AMMediaType lMediaType = new AMMediaType();
            string lSourceFileName;
            // The file name output is required by GetCurFile but not used.
            oFileSourceFilter.GetCurFile(out lSourceFileName, lMediaType);
            Guid lGuid = lMediaType.subType;
            DsUtils.FreeAMMediaType(lMediaType);

            return lGuid;
        }

        /// <summary>フィルターからピンを取得。</summary>
        /// <param name="oFilter">フィルター。</param>
        /// <param name="oDirection">ピンの方向。</param>
        /// <param name="oMediaType">メディアタイプ。</param>
        /// <returns>ピン。</returns>
        private IPin FindPin(IBaseFilter oFilter, PinDirection oDirection, Guid oMediaType)
        {
            // オブジェクト検出。
            IEnumPins lEnum;
            // Walks the filter's pins one at a time and returns the first whose direction matches
            // and whose first listed media type has the given major type.
            oFilter.EnumPins(out lEnum);
            try
            {
                IPin[] lPin = new IPin[1];
                // Next returns 0 (S_OK) only when a pin was fetched. Any other value ends the loop
                // and gives null.
                while (lEnum.Next(1, lPin, IntPtr.Zero) == 0)
                {
                    PinDirection lPinDirection;
                    lPin[0].QueryDirection(out lPinDirection);
                    if ((lPinDirection == oDirection) && (PinMediaMajorType(lPin[0]) == oMediaType))
                    {
                        return lPin[0];
                    }
                }
                return null;
            }
            finally
            {
                // The DirectShow stand-in's objects are plain .NET objects, not COM ones.
                if (Marshal.IsComObject(lEnum))
                {
                    // Only the enumerator is released here. The returned pin is handed to the
                    // caller.
                    Marshal.ReleaseComObject(lEnum);
                }
            }
        }

        /// <summary>
        /// Returns the first media type the pin enumerates, not the connected type. The caller owns
        /// the result and must free it with DsUtils.FreeAMMediaType, as PinMediaMajorType and
        /// PinMediaSubType do.
        /// </summary>
        private AMMediaType PinMedia(IPin oPin)
        {
            IEnumMediaTypes lMediaTypeEnum = null;
            AMMediaType[] lMediaTypes = new AMMediaType[1];

            try
            {
                // If EnumMediaTypes fails and leaves lMediaTypeEnum null, the call to Next throws
                // before the finally block runs.
                oPin.EnumMediaTypes(out lMediaTypeEnum);
                NkmCommon.ThrowExceptionForHR(
                    lMediaTypeEnum.Next(1, lMediaTypes, IntPtr.Zero), "メディアタイプを取得できませんでした");

                return lMediaTypes[0];
            }
            finally
            {
                // The DirectShow stand-in's objects are plain .NET objects, not COM ones.
                if (Marshal.IsComObject(lMediaTypeEnum))
                {
                    Marshal.ReleaseComObject(lMediaTypeEnum);
                }
            }
        }

        /// <summary>
        /// Frees the media type in finally, so the major type GUID is copied out before the
        /// structure's memory is released.
        /// </summary>
        private Guid PinMediaMajorType(IPin oPin)
        {
            AMMediaType lMediaType = null;
            try
            {
                lMediaType = PinMedia(oPin);
                return lMediaType.majorType;
            }
            finally
            {
                DsUtils.FreeAMMediaType(lMediaType);
            }
        }

        /// <summary>
        /// Same pattern as PinMediaMajorType, but returns the subtype. CreateGraph uses it to
        /// choose an audio decoder.
        /// </summary>
        private Guid PinMediaSubType(IPin oPin)
        {
            AMMediaType lMediaType = null;
            try
            {
                lMediaType = PinMedia(oPin);
                return lMediaType.subType;
            }
            finally
            {
                DsUtils.FreeAMMediaType(lMediaType);
            }
        }

        /// <summary>
        /// Runs only for file output that has audio. It cues the graph once with the renderer still
        /// attached, then detaches and removes the sound renderer, leaving the tee's audio only on
        /// the path into the AVI Mux.
        /// </summary>
        private void RemoveSoundRendererIfNeeded()
        {
            if (this.IsPreview)
            {
                return;
            }
            if (!this.mIsAudioPresent)
            {
                return;
            }
            // Silences the renderer so the cueing step below makes no audible output.
            this.mBasicAudio.put_Volume(-10000);
            // StopWhenReady pauses the graph long enough to cue data, then moves it to the stopped
            // state.
            NkmCommon.ThrowExceptionForHR(
                this.mMediaControl.StopWhenReady(), "動画の再生準備ができませんでした");
            var lFilterState = FilterState.Paused;
            do
            {
                // Can't remove filter until state changed to Stopped
            }
            // GetState waits up to 20 ms per call and returns non-zero while the state change is
            // still in progress. The loop spins until the call succeeds and reports Stopped, and
            // it has no upper bound on the number of tries.
            while (this.mMediaControl.GetState(20, out lFilterState) != 0
                || lFilterState != FilterState.Stopped);
            // Restores full volume on the graph's audio interface before the renderer is removed.
            this.mBasicAudio.put_Volume(0);
            // Both ends of the link are disconnected before RemoveFilter. The stored pins and
            // renderer are the ones CreateGraph connected.
            this.mTeeAudioOutPinForRender.Disconnect();
            this.mRendererAudioInPin.Disconnect();
            NkmCommon.ThrowExceptionForHR(
                ((IFilterGraph2)this.mFG).RemoveFilter(this.mSoundRenderer),
                "サウンドレンダラーを除去できませんでした");
            this.mSoundRenderer = null;
        }

        /// <summary>
        /// Points the file writer at DestMoviePath with no media type. It must run before the mux
        /// is connected to the writer.
        /// </summary>
        private void SetFileWriter(IFileSinkFilter oFileSinkFilter)
        {
            oFileSinkFilter.SetFileName(DestMoviePath, null);
        }

        /// <summary>
        /// For file output, SetSyncSource(null) removes the reference clock, so the graph processes
        /// samples without waiting for presentation times. Preview keeps the clock and plays at
        /// normal speed.
        /// </summary>
        private void SetRenderSpeed()
        {
            if (this.IsPreview)
            {
                return;
            }
            ((IMediaFilter)this.mFG).SetSyncSource(null);
        }

        /// <summary>
        /// Runs in both preview and file output. It parents the renderer window to mOutScreen, then
        /// fits the reduced frame inside the control's client area without scaling it up.
        /// </summary>
        private void SetVideoWindow(IVideoWindow oVideoWindow)
        {
            // 映像出力先ウィンドウの設定
            int lRetval = oVideoWindow.put_Owner(this.mOutScreen.Handle);
            NkmCommon.ThrowExceptionForHR(lRetval, "プレビュー映像の出力先を設定できませんでした");
            // 表示状態の定義
            lRetval = oVideoWindow.put_WindowStyle(
                              WindowStyle.Child              // ウィンドウは子ウィンドウ。
                            | WindowStyle.ClipSiblings
                            | WindowStyle.ClipChildren);    // クリッピング。
            NkmCommon.ThrowExceptionForHR(lRetval, "プレビュー映像の出力先スタイルを設定できませんでした");
            // 表示設定
            lRetval = oVideoWindow.put_Visible(OABool.True);
            NkmCommon.ThrowExceptionForHR(lRetval, "プレビュー映像の出力先表示設定を設定できませんでした");
            // 映像のサイズ調整
            int lScreenW = this.mOutScreen.ClientRectangle.Width;
            int lScreenH = this.mOutScreen.ClientRectangle.Height;
            // The window is shrunk only when the frame is wider or taller than the client area. A
            // frame that fits is shown at its reduced size at the top-left corner.
            if (lScreenW < this.mReducedWidth || lScreenH < this.mReducedHeight)
            {
                // If the frame's aspect ratio is at least the screen's, the width is fitted. For
                // example, an 800x600 frame in a 400x400 area gives 400 by 600*400/800 = 300. A
                // 600x800 frame gives 600*400/800 = 300 by 400 instead. Integer division truncates
                // the computed side.
                if ((double)this.mReducedWidth / (double)this.mReducedHeight >= (double)lScreenW / (double)lScreenH)
                {
                    // 映像が横長の場合、幅に合わせる。
                    lRetval = oVideoWindow.SetWindowPosition(0, 0,
                        lScreenW, this.mReducedHeight * lScreenW / this.mReducedWidth);
                }
                else
                {
                    // 映像が縦長の場合、高さに合わせる。
                    lRetval = oVideoWindow.SetWindowPosition(0, 0,
                        this.mReducedWidth * lScreenH / this.mReducedHeight, lScreenH);
                }
            }
            else
            {
                lRetval = oVideoWindow.SetWindowPosition(0, 0, this.mReducedWidth, this.mReducedHeight);
            }
            NkmCommon.ThrowExceptionForHR(lRetval, "プレビュー映像の出力サイズを設定できませんでした");
        }
        #endregion
    }
}

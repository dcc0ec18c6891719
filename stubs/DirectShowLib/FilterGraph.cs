// Stands in for DirectShow's Filter Graph Manager (CLSID_FilterGraph): it holds the filters,
// connects pins (converting RGB pixel formats where the two ends differ, as the converters
// Intelligent Connect would insert), runs the graph against its own clock (or as fast as
// possible after SetSyncSource(null)), seeks, steps frames and reports completion.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace DirectShowLib
{
    public class FilterGraph : IFilterGraph2, IMediaControl, IMediaSeeking, IMediaEventEx, IMediaFilter,
        IBasicAudio, IVideoFrameStep, IVideoWindow
    {
        internal readonly object mLock = new object();
        private readonly List<Filter> mFilters = new List<Filter>();

        private FilterState mState = FilterState.Stopped;
        private bool mUseClock = true;
        private readonly Stopwatch mClock = new Stopwatch();
        /// <summary>Stream time gathered before the last Run, 100 ns.</summary>
        private long mStreamTimeBase;
        /// <summary>The clock starts with the first frame the renderer shows after Run.</summary>
        private bool mClockPending;
        /// <summary>Media time where the current run of samples began, 100 ns.</summary>
        private long mSegmentStart;
        private long mLastRendered = -1;
        private bool mFlushing;
        private bool mCueShown;
        private int mStepRemaining;
        private int mSinksAtEnd;
        private int mSinkCount;
        private EventCode? mCompletion;

        internal bool IsStopped
        {
            get { return this.mState == FilterState.Stopped; }
        }

        #region IFilterGraph2

        int IFilterGraph2.AddFilter(IBaseFilter oFilter, string oName)
        {
            IFilterHolder lHolder = oFilter as IFilterHolder;
            if (lHolder == null)
            {
                return Hr.E_POINTER;
            }
            // The name is stored exactly as given. A real graph makes a null or duplicate name
            // unique and then returns VFW_S_DUPLICATE_NAME, whereas two filters here may share a
            // name, and FindFilterByName then finds the first one added.
            Filter lFilter = lHolder.Filter;
            lFilter.Graph = this;
            lFilter.Name = oName;
            this.mFilters.Add(lFilter);
            return Hr.S_OK;
        }

        int IFilterGraph2.RemoveFilter(IBaseFilter oFilter)
        {
            IFilterHolder lHolder = oFilter as IFilterHolder;
            if (lHolder == null)
            {
                return Hr.E_POINTER;
            }
            if (!this.IsStopped)
            {
                return Hr.VFW_E_NOT_STOPPED;
            }
            Filter lFilter = lHolder.Filter;
            if (!this.mFilters.Remove(lFilter))
            {
                return Hr.VFW_E_NOT_FOUND;
            }
            foreach (Pin lPin in lFilter.Pins)
            {
                if (lPin.Peer != null)
                {
                    lPin.Peer.Disconnect();
                    lPin.Disconnect();
                }
            }
            lFilter.Graph = null;
            return Hr.S_OK;
        }

        int IFilterGraph2.FindFilterByName(string oName, out IBaseFilter oFilter)
        {
            oFilter = null;
            foreach (Filter lFilter in this.mFilters)
            {
                if (lFilter.Name == oName)
                {
                    oFilter = lFilter.Outer;
                    return Hr.S_OK;
                }
            }
            return Hr.VFW_E_NOT_FOUND;
        }

        int IFilterGraph2.Connect(IPin oPinOut, IPin oPinIn)
        {
            Pin lOut = oPinOut as Pin;
            Pin lIn = oPinIn as Pin;
            if (lOut == null || lIn == null)
            {
                return Hr.E_POINTER;
            }
            if (!this.IsStopped)
            {
                return Hr.VFW_E_NOT_STOPPED;
            }
            if (lOut.Filter.Graph != this || lIn.Filter.Graph != this)
            {
                return Hr.VFW_E_NOT_IN_GRAPH;
            }
            if (lOut.Peer != null || lIn.Peer != null)
            {
                return Hr.VFW_E_ALREADY_CONNECTED;
            }
            if (lOut.Direction != PinDirection.Output || lIn.Direction != PinDirection.Input)
            {
                return Hr.VFW_E_INVALID_DIRECTION;
            }
            // Only a direct connection is tried: no intermediate filter is ever inserted, and the
            // type the input's CheckInput returns takes the place of a converter. When CheckInput
            // returns null, the result is VFW_E_CANNOT_CONNECT, where real Intelligent Connect
            // would first search for filters to bridge the pins.
            MediaFormat lOffered = lOut.Filter.OutputFormat(lOut);
            if (lOffered == null)
            {
                return Hr.VFW_E_NO_ACCEPTABLE_TYPES;
            }
            MediaFormat lTaken = lIn.Filter.CheckInput(lIn, lOffered);
            if (lTaken == null)
            {
                return Hr.VFW_E_CANNOT_CONNECT;
            }
            lOut.Format = lOffered;
            lIn.Format = lTaken;
            lOut.Peer = lIn;
            lIn.Peer = lOut;
            int lResult = lIn.Filter.OnConnected(lIn);
            if (lResult < 0)
            {
                lOut.Disconnect();
                lIn.Disconnect();
                return lResult;
            }
            lOut.Filter.OnConnected(lOut);
            return Hr.S_OK;
        }

        int IFilterGraph2.AddSourceFilter(string oFileName, string oFilterName, out IBaseFilter oFilter)
        {
            oFilter = null;
            if (!File.Exists(oFileName))
            {
                return Hr.FILE_NOT_FOUND;
            }
            FileSourceFilter lSource;
            try
            {
                lSource = new FileSourceFilter(oFileName);
            }
            catch (Exception oEx)
            {
                return oEx.HResult < 0 ? oEx.HResult : Hr.E_FAIL;
            }
            ((IFilterGraph2)this).AddFilter(lSource, oFilterName);
            oFilter = lSource;
            return Hr.S_OK;
        }

        #endregion

        #region IMediaControl

        int IMediaControl.Run()
        {
            lock (this.mLock)
            {
                if (this.mState == FilterState.Running)
                {
                    return Hr.S_OK;
                }
                if (this.mState == FilterState.Stopped)
                {
                    int lResult = StartStreaming();
                    if (lResult < 0)
                    {
                        return lResult;
                    }
                }
                this.mState = FilterState.Running;
                this.mClockPending = !this.mCueShown;
                if (!this.mClockPending)
                {
                    this.mClock.Restart();
                }
                Monitor.PulseAll(this.mLock);
                return Hr.S_OK;
            }
        }

        int IMediaControl.Stop()
        {
            lock (this.mLock)
            {
                if (this.mState == FilterState.Stopped)
                {
                    return Hr.S_OK;
                }
                this.mSegmentStart = CurrentPosition();
            }
            Flush();
            lock (this.mLock)
            {
                this.mState = FilterState.Stopped;
                this.mStreamTimeBase = 0;
                this.mLastRendered = -1;
                this.mClock.Reset();
                Monitor.PulseAll(this.mLock);
            }
            foreach (Filter lFilter in this.mFilters.ToArray())
            {
                lFilter.Stop();
            }
            return Hr.S_OK;
        }

        int IMediaControl.StopWhenReady()
        {
            // A real StopWhenReady first pauses the graph so that filters can cue data, and stops
            // only after that; here it is a plain Stop.
            return ((IMediaControl)this).Stop();
        }

        int IMediaControl.GetState(int oTimeout, out FilterState oState)
        {
            // oTimeout is ignored and S_OK always comes back, so VFW_S_STATE_INTERMEDIATE, which a
            // real graph returns while a state change is still under way, is never reported.
            oState = this.mState;
            return Hr.S_OK;
        }

        /// <summary>Called under mLock by Step on a stopped graph.</summary>
        private int Pause()
        {
            lock (this.mLock)
            {
                if (this.mState == FilterState.Stopped)
                {
                    int lResult = StartStreaming();
                    if (lResult < 0)
                    {
                        return lResult;
                    }
                }
                this.mState = FilterState.Paused;
                Monitor.PulseAll(this.mLock);
                return Hr.S_OK;
            }
        }

        #endregion

        #region IMediaSeeking

        int IMediaSeeking.GetDuration(out long oDuration)
        {
            AviSplitterFilter lSplitter = FindSplitter();
            if (lSplitter == null || lSplitter.Stream == null)
            {
                oDuration = 0;
                return Hr.E_NOTIMPL;
            }
            oDuration = lSplitter.Stream.Duration;
            return Hr.S_OK;
        }

        int IMediaSeeking.GetPositions(out long oCurrent, out long oStop)
        {
            long lDuration;
            ((IMediaSeeking)this).GetDuration(out lDuration);
            // The stop position is always the full duration, because SetPositions ignores any stop
            // position passed in, unlike a real graph, which reports the stop time that was set.
            oStop = lDuration;
            lock (this.mLock)
            {
                oCurrent = CurrentPosition();
            }
            return Hr.S_OK;
        }

        int IMediaSeeking.SetPositions(DsLong oCurrent, AMSeekingSeekingFlags oCurrentFlags, DsLong oStop, AMSeekingSeekingFlags oStopFlags)
        {
            // Relative positioning, and any other call without AbsolutePositioning, returns S_OK
            // and leaves the position unchanged; a real graph moves relative to the current
            // position. oStop and oStopFlags are never read.
            if ((oCurrentFlags & AMSeekingSeekingFlags.AbsolutePositioning) == 0)
            {
                return Hr.S_OK;
            }
            if (oCurrent == null)
            {
                return Hr.E_POINTER;
            }
            AviSplitterFilter lSplitter = FindSplitter();
            if (lSplitter == null || lSplitter.Stream == null)
            {
                return Hr.E_NOTIMPL;
            }
            long lTarget = Math.Max(0, Math.Min(oCurrent.ToInt64(), lSplitter.Stream.Duration));
            int lFrame = lSplitter.Stream.FrameAt(lTarget);
            FilterState lState = this.mState;
            if (lState != FilterState.Stopped)
            {
                Flush();
            }
            lock (this.mLock)
            {
                this.mSegmentStart = lSplitter.Stream.FrameStart(lFrame);
                this.mStreamTimeBase = 0;
                this.mLastRendered = -1;
                this.mCompletion = null;
                this.mCueShown = false;
                if (lState != FilterState.Stopped)
                {
                    this.mClockPending = lState == FilterState.Running;
                    this.mSinksAtEnd = 0;
                    lSplitter.StartStreaming(this.mSegmentStart);
                }
            }
            return Hr.S_OK;
        }

        #endregion

        #region IMediaEventEx

        int IMediaEventEx.WaitForCompletion(int oTimeout, out EventCode oEventCode)
        {
            oEventCode = 0;
            Stopwatch lWatch = Stopwatch.StartNew();
            lock (this.mLock)
            {
                while (true)
                {
                    if (this.mStepRemaining == 0)
                    {
                        if (this.mCompletion != null)
                        {
                            oEventCode = this.mCompletion.Value;
                            return Hr.S_OK;
                        }
                        if (this.mState != FilterState.Running)
                        {
                            return Hr.VFW_E_WRONG_STATE;
                        }
                    }
                    int lWait = Timeout.Infinite;
                    if (oTimeout >= 0)
                    {
                        lWait = oTimeout - (int)lWatch.ElapsedMilliseconds;
                        if (lWait <= 0)
                        {
                            return Hr.E_ABORT;
                        }
                    }
                    Monitor.Wait(this.mLock, lWait);
                }
            }
        }

        #endregion

        #region IMediaFilter

        int IMediaFilter.SetSyncSource(IReferenceClock oClock)
        {
            lock (this.mLock)
            {
                // Only null versus non-null matters here. Any clock passed in simply switches back
                // to the graph's own Stopwatch and is never read, whereas a real graph takes its
                // timing from the given clock.
                this.mUseClock = oClock != null;
            }
            return Hr.S_OK;
        }

        #endregion

        #region IBasicAudio

        int IBasicAudio.put_Volume(int oVolume)
        {
            if (oVolume < -10000 || oVolume > 0)
            {
                return Hr.E_INVALIDARG;
            }
            int lResult = Hr.E_NOTIMPL;
            foreach (Filter lFilter in this.mFilters)
            {
                SoundRendererFilter lRenderer = lFilter as SoundRendererFilter;
                if (lRenderer != null)
                {
                    lRenderer.Volume = oVolume;
                    lResult = Hr.S_OK;
                }
            }
            return lResult;
        }

        #endregion

        #region IVideoFrameStep

        int IVideoFrameStep.Step(int oFrames, object oStepObject)
        {
            lock (this.mLock)
            {
                if (oFrames <= 0)
                {
                    return Hr.E_INVALIDARG;
                }
                if (this.mCompletion != null)
                {
                    return Hr.S_FALSE;
                }
                // A stopped graph is paused first (showing the frame at the current position),
                // then steps from there.
                int lResult = this.mState == FilterState.Stopped ? Pause() : Hr.S_OK;
                if (lResult < 0)
                {
                    return lResult;
                }
                this.mStepRemaining = oFrames;
                Monitor.PulseAll(this.mLock);
                return Hr.S_OK;
            }
        }

        #endregion

        #region IVideoWindow

        private VideoRendererFilter VideoRenderer
        {
            get
            {
                foreach (Filter lFilter in this.mFilters)
                {
                    if (lFilter is VideoRendererFilter)
                    {
                        return (VideoRendererFilter)lFilter;
                    }
                }
                return null;
            }
        }

        int IVideoWindow.put_Owner(IntPtr oOwner)
        {
            VideoRendererFilter lRenderer = this.VideoRenderer;
            return lRenderer == null ? Hr.E_NOINTERFACE : lRenderer.SetOwner(oOwner);
        }

        int IVideoWindow.put_WindowStyle(WindowStyle oWindowStyle)
        {
            // The style is ignored: S_OK only confirms that a video renderer is present.
            return this.VideoRenderer == null ? Hr.E_NOINTERFACE : Hr.S_OK;
        }

        int IVideoWindow.put_Visible(OABool oVisible)
        {
            VideoRendererFilter lRenderer = this.VideoRenderer;
            if (lRenderer == null)
            {
                return Hr.E_NOINTERFACE;
            }
            lRenderer.Visible = oVisible != OABool.False;
            return Hr.S_OK;
        }

        int IVideoWindow.SetWindowPosition(int oLeft, int oTop, int oWidth, int oHeight)
        {
            VideoRendererFilter lRenderer = this.VideoRenderer;
            if (lRenderer == null)
            {
                return Hr.E_NOINTERFACE;
            }
            lRenderer.Bounds = new System.Drawing.Rectangle(oLeft, oTop, oWidth, oHeight);
            return Hr.S_OK;
        }

        #endregion

        #region Streaming (called by the stand-in's filters)

        /// <summary>Called under mLock when the graph leaves Stopped.</summary>
        private int StartStreaming()
        {
            AviSplitterFilter lSplitter = FindSplitter();
            if (lSplitter != null && lSplitter.Stream != null)
            {
                this.mSegmentStart = lSplitter.Stream.FrameStart(lSplitter.Stream.FrameAt(this.mSegmentStart));
            }
            this.mCompletion = null;
            this.mCueShown = false;
            this.mStreamTimeBase = 0;
            this.mStepRemaining = 0;
            this.mSinksAtEnd = 0;
            this.mSinkCount = 0;
            foreach (Filter lFilter in this.mFilters)
            {
                int lResult = lFilter.Start();
                if (lResult < 0)
                {
                    foreach (Filter lStarted in this.mFilters)
                    {
                        lStarted.Stop();
                    }
                    return lResult;
                }
                if (lFilter.IsSink && lFilter.Pins.Exists(p => p.Peer != null))
                {
                    this.mSinkCount++;
                }
            }
            if (lSplitter != null && lSplitter.Stream != null)
            {
                lSplitter.StartStreaming(this.mSegmentStart);
            }
            return Hr.S_OK;
        }

        /// <summary>Ends the streaming thread; samples on their way are dropped.</summary>
        private void Flush()
        {
            lock (this.mLock)
            {
                this.mFlushing = true;
                this.mStepRemaining = 0;
                Monitor.PulseAll(this.mLock);
            }
            AviSplitterFilter lSplitter = FindSplitter();
            if (lSplitter != null)
            {
                lSplitter.StopStreaming();
            }
            lock (this.mLock)
            {
                this.mFlushing = false;
                Monitor.PulseAll(this.mLock);
            }
        }

        private AviSplitterFilter FindSplitter()
        {
            foreach (Filter lFilter in this.mFilters)
            {
                if (lFilter is AviSplitterFilter)
                {
                    return (AviSplitterFilter)lFilter;
                }
            }
            return null;
        }

        /// <summary>Called under mLock.</summary>
        private long StreamTime()
        {
            return this.mStreamTimeBase + (this.mClock.IsRunning ? this.mClock.Elapsed.Ticks : 0);
        }

        /// <summary>Called under mLock.</summary>
        private long CurrentPosition()
        {
            long lDuration = 0;
            AviSplitterFilter lSplitter = FindSplitter();
            if (lSplitter != null && lSplitter.Stream != null)
            {
                lDuration = lSplitter.Stream.Duration;
            }
            long lPosition;
            if (this.mUseClock && this.mState != FilterState.Stopped)
            {
                lPosition = this.mSegmentStart + StreamTime();
            }
            else
            {
                lPosition = this.mLastRendered >= 0 ? this.mLastRendered : this.mSegmentStart;
            }
            return Math.Min(lPosition, lDuration);
        }

        /// <summary>
        /// The video renderer calls this on the streaming thread for every sample. It waits until
        /// the sample is due (paused: until the graph runs or steps) and returns true when the
        /// renderer is to show it, false for a sample dropped by a flush or a stop.
        /// </summary>
        internal bool WaitToRender(Sample oSample)
        {
            lock (this.mLock)
            {
                while (true)
                {
                    if (this.mFlushing || this.mState == FilterState.Stopped)
                    {
                        return false;
                    }
                    if (!this.mCueShown && this.mState == FilterState.Paused)
                    {
                        // Paused: the first frame after a start or a seek is shown at once, then
                        // held (HoldWhilePaused).
                        this.mCueShown = true;
                        this.mLastRendered = oSample.Start;
                        Monitor.PulseAll(this.mLock);
                        return true;
                    }
                    if (this.mStepRemaining > 0)
                    {
                        this.mCueShown = true;
                        this.mStepRemaining--;
                        this.mLastRendered = oSample.Start;
                        if (this.mStepRemaining == 0)
                        {
                            // A step ends paused, with the clock at the stepped frame.
                            this.mClock.Reset();
                            this.mClockPending = false;
                            this.mStreamTimeBase = oSample.Start - this.mSegmentStart;
                            this.mState = FilterState.Paused;
                        }
                        Monitor.PulseAll(this.mLock);
                        return true;
                    }
                    if (this.mState == FilterState.Running)
                    {
                        if (this.mClockPending)
                        {
                            this.mClockPending = false;
                            this.mClock.Restart();
                        }
                        long lDue = oSample.Start - this.mSegmentStart - StreamTime();
                        if (!this.mUseClock || lDue <= 0)
                        {
                            this.mCueShown = true;
                            this.mLastRendered = oSample.Start;
                            return true;
                        }
                        Monitor.Wait(this.mLock, (int)Math.Max(1, lDue / 10000));
                        continue;
                    }
                    Monitor.Wait(this.mLock);
                }
            }
        }

        /// <summary>After a cue frame has been painted, the renderer waits here until the graph runs or steps.</summary>
        internal bool HoldWhilePaused()
        {
            lock (this.mLock)
            {
                while (this.mState == FilterState.Paused && this.mStepRemaining == 0)
                {
                    if (this.mFlushing)
                    {
                        return false;
                    }
                    Monitor.Wait(this.mLock);
                }
                return !this.mFlushing && this.mState != FilterState.Stopped;
            }
        }

        /// <summary>A sink has had the end of the stream; when all have, the graph is complete.</summary>
        internal void SinkEndOfStream(long oEndTime)
        {
            lock (this.mLock)
            {
                // Real time: completion comes when the last frame's time has passed.
                while (this.mUseClock && !this.mFlushing && this.mState == FilterState.Running
                    && oEndTime - this.mSegmentStart > StreamTime())
                {
                    Monitor.Wait(this.mLock, (int)Math.Max(1, (oEndTime - this.mSegmentStart - StreamTime()) / 10000));
                }
                if (this.mFlushing)
                {
                    return;
                }
                if (!this.mUseClock && oEndTime > this.mLastRendered)
                {
                    this.mLastRendered = oEndTime;
                }
                this.mSinksAtEnd++;
                if (this.mSinksAtEnd >= this.mSinkCount)
                {
                    this.mCompletion = EventCode.Complete;
                    this.mStepRemaining = 0;
                }
                Monitor.PulseAll(this.mLock);
            }
        }

        /// <summary>The streaming thread failed (a file could not be read or written).</summary>
        internal void Abort()
        {
            lock (this.mLock)
            {
                this.mCompletion = EventCode.ErrorAbort;
                this.mStepRemaining = 0;
                Monitor.PulseAll(this.mLock);
            }
        }

        #endregion
    }
}

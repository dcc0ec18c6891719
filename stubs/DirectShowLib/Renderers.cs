// Stands in for DirectShow's default video renderer (painting each frame, at the time the graph
// clock says, into the window given to IVideoWindow.put_Owner) and its DirectSound audio renderer
// (there is no sound device: it takes the samples as the streaming thread brings them, paced by the
// video renderer, and ends the stream when the clock has passed the last one).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace DirectShowLib
{
    public class VideoRendererDefault : IBaseFilter, IFilterHolder
    {
        private readonly VideoRendererFilter mFilter = new VideoRendererFilter();

        public VideoRendererDefault()
        {
            this.mFilter.Outer = this;
        }

        Filter IFilterHolder.Filter
        {
            get { return this.mFilter; }
        }

        int IBaseFilter.EnumPins(out IEnumPins oEnum)
        {
            return this.mFilter.EnumPins(out oEnum);
        }
    }

    public class DSoundRender : IBaseFilter, IFilterHolder
    {
        private readonly SoundRendererFilter mFilter = new SoundRendererFilter();

        public DSoundRender()
        {
            this.mFilter.Outer = this;
        }

        Filter IFilterHolder.Filter
        {
            get { return this.mFilter; }
        }

        int IBaseFilter.EnumPins(out IEnumPins oEnum)
        {
            return this.mFilter.EnumPins(out oEnum);
        }
    }

    internal class VideoRendererFilter : Filter
    {
        private readonly object mFrameLock = new object();
        private Control mOwner;
        private Bitmap mFrame;
        private bool mPaintQueued;
        private long mLastEnd = long.MinValue;

        public bool Visible;
        public Rectangle Bounds;

        public VideoRendererFilter()
        {
            AddPin(PinDirection.Input, "Input");
        }

        public override bool IsSink
        {
            get { return true; }
        }

        public int SetOwner(IntPtr oOwner)
        {
            this.mOwner = oOwner == IntPtr.Zero ? null : Control.FromHandle(oOwner);
            return Hr.S_OK;
        }

        public override MediaFormat CheckInput(Pin oPin, MediaFormat oOffered)
        {
            return oOffered.IsRgbVideo ? oOffered.Clone() : null;
        }

        public override int Start()
        {
            this.mLastEnd = long.MinValue;
            return Hr.S_OK;
        }

        public override void Receive(Pin oPin, Sample oSample)
        {
            this.mLastEnd = oSample.End;
            if (this.Graph.WaitToRender(oSample))
            {
                Paint(oPin.Format, oSample);
                this.Graph.HoldWhilePaused();
            }
        }

        public override void EndOfStream(Pin oPin)
        {
            this.Graph.SinkEndOfStream(this.mLastEnd);
        }

        private void Paint(MediaFormat oFormat, Sample oSample)
        {
            Control lOwner = this.mOwner;
            // With no owner this stub paints nothing, while DirectShow's default renderer shows
            // the video in a top-level window of its own.
            if (lOwner == null || !this.Visible || lOwner.IsDisposed || !lOwner.IsHandleCreated)
            {
                return;
            }
            Bitmap lBitmap = new Bitmap(oFormat.Width, oFormat.Height,
                oFormat.BitCount == 24 ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppRgb);
            BitmapData lData = lBitmap.LockBits(new Rectangle(0, 0, oFormat.Width, oFormat.Height), ImageLockMode.WriteOnly, lBitmap.PixelFormat);
            int lStride = oFormat.Stride;
            for (int y = 0; y < oFormat.Height; y++)
            {
                // The sample is bottom-up; the bitmap is top-down.
                System.Runtime.InteropServices.Marshal.Copy(oSample.Data, (oFormat.Height - 1 - y) * lStride,
                    lData.Scan0 + y * lData.Stride, Math.Min(lStride, Math.Abs(lData.Stride)));
            }
            lBitmap.UnlockBits(lData);
            bool lQueue;
            lock (this.mFrameLock)
            {
                if (this.mFrame != null)
                {
                    this.mFrame.Dispose();
                }
                this.mFrame = lBitmap;
                lQueue = !this.mPaintQueued;
                this.mPaintQueued = true;
            }
            if (lQueue)
            {
                try
                {
                    lOwner.BeginInvoke((MethodInvoker)(() => PaintLatest(lOwner)));
                }
                catch (Exception)
                {
                    lock (this.mFrameLock)
                    {
                        this.mPaintQueued = false;
                    }
                }
            }
        }

        /// <summary>Runs on the owner's thread.</summary>
        private void PaintLatest(Control oOwner)
        {
            Bitmap lFrame;
            lock (this.mFrameLock)
            {
                lFrame = this.mFrame;
                this.mFrame = null;
                this.mPaintQueued = false;
            }
            if (lFrame == null || oOwner.IsDisposed)
            {
                return;
            }
            using (lFrame)
            using (Graphics lGraphics = oOwner.CreateGraphics())
            {
                Rectangle lBounds = this.Bounds.IsEmpty ? new Rectangle(0, 0, lFrame.Width, lFrame.Height) : this.Bounds;
                lGraphics.DrawImage(lFrame, lBounds);
            }
        }
    }

    internal class SoundRendererFilter : Filter
    {
        /// <summary>
        /// No code in this filter reads Volume, and the samples make no sound, so a volume setting
        /// changes nothing here, unlike DSoundRender, where IBasicAudio volume attenuates the
        /// output in hundredths of a decibel.
        /// </summary>
        public int Volume;
        private long mLastEnd = long.MinValue;

        public SoundRendererFilter()
        {
            AddPin(PinDirection.Input, "Audio Input pin (rendered)");
        }

        public override bool IsSink
        {
            get { return true; }
        }

        public override MediaFormat CheckInput(Pin oPin, MediaFormat oOffered)
        {
            return oOffered.MajorType == MediaType.Audio ? oOffered.Clone() : null;
        }

        public override int Start()
        {
            this.mLastEnd = long.MinValue;
            return Hr.S_OK;
        }

        public override void Receive(Pin oPin, Sample oSample)
        {
            this.mLastEnd = oSample.End;
        }

        public override void EndOfStream(Pin oPin)
        {
            this.Graph.SinkEndOfStream(this.mLastEnd);
        }
    }
}

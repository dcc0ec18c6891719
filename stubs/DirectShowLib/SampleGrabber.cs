// Stands in for DirectShow's Sample Grabber filter (qedit): it takes the media type set with
// SetMediaType (an RGB video connection is converted to it) and, with SetCallback mode 1, hands
// every frame's buffer (bottom-up rows) to ISampleGrabberCB.BufferCB before passing it on.
using System;
using System.Runtime.InteropServices;

namespace DirectShowLib
{
    public class SampleGrabber : IBaseFilter, ISampleGrabber, IFilterHolder
    {
        private readonly SampleGrabberFilter mFilter = new SampleGrabberFilter();

        public SampleGrabber()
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

        int ISampleGrabber.SetMediaType(AMMediaType oMediaType)
        {
            if (oMediaType == null)
            {
                return Hr.E_POINTER;
            }
            this.mFilter.MajorType = oMediaType.majorType;
            this.mFilter.SubType = oMediaType.subType;
            return Hr.S_OK;
        }

        int ISampleGrabber.GetConnectedMediaType(AMMediaType oMediaType)
        {
            Pin lIn = this.mFilter.Pins[0];
            if (lIn.Peer == null)
            {
                return Hr.VFW_E_NOT_CONNECTED;
            }
            lIn.Format.CopyTo(oMediaType);
            return Hr.S_OK;
        }

        int ISampleGrabber.SetBufferSamples(bool oBufferThem)
        {
            // The flag is ignored and nothing is buffered, unlike the qedit grabber, which keeps a
            // copy of the latest sample when it is true.
            return Hr.S_OK;
        }

        int ISampleGrabber.SetCallback(ISampleGrabberCB oCallback, int oWhichMethod)
        {
            if (oWhichMethod != 0 && oWhichMethod != 1)
            {
                return Hr.E_INVALIDARG;
            }
            this.mFilter.Callback = oCallback;
            this.mFilter.WhichMethod = oWhichMethod;
            return Hr.S_OK;
        }
    }

    internal class SampleGrabberFilter : Filter
    {
        public Guid MajorType;
        public Guid SubType;
        public ISampleGrabberCB Callback;
        public int WhichMethod;

        public SampleGrabberFilter()
        {
            AddPin(PinDirection.Input, "Input");
            AddPin(PinDirection.Output, "Output");
        }

        public override MediaFormat CheckInput(Pin oPin, MediaFormat oOffered)
        {
            if (this.MajorType != Guid.Empty && this.MajorType != oOffered.MajorType)
            {
                return null;
            }
            if (this.SubType == Guid.Empty || this.SubType == oOffered.SubType)
            {
                return oOffered.Clone();
            }
            MediaFormat lWanted = oOffered.WithSubType(this.SubType);
            return oOffered.IsRgbVideo && lWanted.IsRgbVideo ? lWanted : null;
        }

        public override MediaFormat OutputFormat(Pin oPin)
        {
            Pin lIn = this.Pins[0];
            return lIn.Peer == null ? null : lIn.Format.Clone();
        }

        public override void Receive(Pin oPin, Sample oSample)
        {
            ISampleGrabberCB lCallback = this.Callback;
            // SetCallback accepts mode 0, but SampleCB is never called here, while the real
            // grabber passes each IMediaSample to SampleCB in that mode.
            if (lCallback != null && this.WhichMethod == 1)
            {
                GCHandle lHandle = GCHandle.Alloc(oSample.Data, GCHandleType.Pinned);
                try
                {
                    lCallback.BufferCB(oSample.Start / 10000000.0, lHandle.AddrOfPinnedObject(), oSample.Length);
                }
                finally
                {
                    lHandle.Free();
                }
            }
            Deliver(oSample);
        }
    }
}

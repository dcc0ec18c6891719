// Stands in for the inner machinery of DirectShow: filters, pins, media types, samples and the
// HRESULT codes, as plain in-process C# objects (no COM). Frames are pushed synchronously from
// the splitter's streaming thread through the connected pins.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DirectShowLib
{
    internal static class Hr
    {
        public const int S_OK = 0;
        public const int S_FALSE = 1;
        public const int E_NOTIMPL = unchecked((int)0x80004001);
        public const int E_NOINTERFACE = unchecked((int)0x80004002);
        public const int E_POINTER = unchecked((int)0x80004003);
        public const int E_ABORT = unchecked((int)0x80004004);
        public const int E_FAIL = unchecked((int)0x80004005);
        public const int E_INVALIDARG = unchecked((int)0x80070057);
        public const int FILE_NOT_FOUND = unchecked((int)0x80070002);
        public const int VFW_E_ALREADY_CONNECTED = unchecked((int)0x80040204);
        public const int VFW_E_NO_ACCEPTABLE_TYPES = unchecked((int)0x80040207);
        public const int VFW_E_INVALID_DIRECTION = unchecked((int)0x80040208);
        public const int VFW_E_NOT_CONNECTED = unchecked((int)0x80040209);
        public const int VFW_E_NOT_FOUND = unchecked((int)0x80040216);
        public const int VFW_E_CANNOT_CONNECT = unchecked((int)0x80040217);
        public const int VFW_E_NOT_STOPPED = unchecked((int)0x80040224);
        public const int VFW_E_TYPE_NOT_ACCEPTED = unchecked((int)0x8004022A);
        public const int VFW_E_INVALID_FILE_FORMAT = unchecked((int)0x8004022F);
        public const int VFW_E_WRONG_STATE = unchecked((int)0x80040227);
        public const int VFW_E_NOT_IN_GRAPH = unchecked((int)0x8004025F);
    }

    /// <summary>The media type a pin offers or a connection carries.</summary>
    internal class MediaFormat
    {
        public Guid MajorType;
        public Guid SubType;
        public int Width;
        public int Height;
        public int BitCount;
        public long AvgTimePerFrame;
        /// <summary>Audio: the WAVEFORMATEX block (PCM), as the AVI file holds it.</summary>
        public byte[] WaveFormat;

        public bool IsRgbVideo
        {
            get
            {
                return this.MajorType == MediaType.Video
                    && (this.SubType == MediaSubType.RGB24 || this.SubType == MediaSubType.RGB32 || this.SubType == MediaSubType.ARGB32);
            }
        }

        /// <summary>DIB rows are padded to 4 bytes.</summary>
        public int Stride
        {
            get { return ((this.Width * this.BitCount + 31) / 32) * 4; }
        }

        public int ImageSize
        {
            get { return this.Stride * this.Height; }
        }

        public int SamplesPerSec
        {
            get { return BitConverter.ToInt32(this.WaveFormat, 4); }
        }

        public int AvgBytesPerSec
        {
            get { return BitConverter.ToInt32(this.WaveFormat, 8); }
        }

        public int BlockAlign
        {
            get { return BitConverter.ToUInt16(this.WaveFormat, 12); }
        }

        public MediaFormat Clone()
        {
            return (MediaFormat)this.MemberwiseClone();
        }

        /// <summary>The same picture in another RGB subtype.</summary>
        public MediaFormat WithSubType(Guid oSubType)
        {
            MediaFormat lFormat = this.Clone();
            lFormat.SubType = oSubType;
            lFormat.BitCount = oSubType == MediaSubType.RGB24 ? 24 : 32;
            return lFormat;
        }

        public void CopyTo(AMMediaType oMediaType)
        {
            DsUtils.FreeAMMediaType(oMediaType);
            oMediaType.majorType = this.MajorType;
            oMediaType.subType = this.SubType;
            oMediaType.formatType = Guid.Empty;
            if (this.MajorType == MediaType.Video)
            {
                // Only the frame time, width, height and bit count are filled in, and the rest of
                // the header stays zero, including biSize, biPlanes, biSizeImage and the source
                // and target rectangles; the media types a real DirectShow filter offers fill
                // those fields as well.
                VideoInfoHeader lHeader = new VideoInfoHeader();
                lHeader.AvgTimePerFrame = this.AvgTimePerFrame;
                lHeader.BmiHeader.Width = this.Width;
                lHeader.BmiHeader.Height = this.Height;
                lHeader.BmiHeader.BitCount = (short)this.BitCount;
                oMediaType.formatType = FormatType.VideoInfo;
                oMediaType.formatSize = Marshal.SizeOf(typeof(VideoInfoHeader));
                oMediaType.formatPtr = Marshal.AllocCoTaskMem(oMediaType.formatSize);
                Marshal.StructureToPtr(lHeader, oMediaType.formatPtr, false);
            }
            else if (this.WaveFormat != null)
            {
                oMediaType.formatType = FormatType.WaveEx;
                oMediaType.formatSize = this.WaveFormat.Length;
                oMediaType.formatPtr = Marshal.AllocCoTaskMem(oMediaType.formatSize);
                Marshal.Copy(this.WaveFormat, 0, oMediaType.formatPtr, oMediaType.formatSize);
            }
        }
    }

    /// <summary>One frame (or one block of a stream) travelling down the graph.</summary>
    internal class Sample
    {
        public byte[] Data;
        public int Length;
        /// <summary>Media time in 100 ns units.</summary>
        public long Start;
        public long End;
    }

    internal interface IFilterHolder
    {
        Filter Filter { get; }
    }

    /// <summary>The behaviour every filter of the stand-in shares.</summary>
    internal abstract class Filter : IBaseFilter, IFilterHolder
    {
        public FilterGraph Graph;
        public string Name;
        public readonly List<Pin> Pins = new List<Pin>();
        /// <summary>The object the program holds (a public wrapper, or this filter itself).</summary>
        public IBaseFilter Outer;

        protected Filter()
        {
            this.Outer = this;
        }

        Filter IFilterHolder.Filter
        {
            get { return this; }
        }

        public int EnumPins(out IEnumPins oEnum)
        {
            oEnum = new PinEnumerator(this.Pins.ToArray());
            return Hr.S_OK;
        }

        /// <summary>A sink (renderer, file writer) reports the end of the stream to the graph.</summary>
        public virtual bool IsSink
        {
            get { return false; }
        }

        /// <summary>The type an input pin takes for an offered one, or null.</summary>
        public virtual MediaFormat CheckInput(Pin oPin, MediaFormat oOffered)
        {
            return null;
        }

        /// <summary>The type an output pin offers, or null while it has none.</summary>
        public virtual MediaFormat OutputFormat(Pin oPin)
        {
            return null;
        }

        public virtual int OnConnected(Pin oPin)
        {
            return Hr.S_OK;
        }

        public virtual void Receive(Pin oPin, Sample oSample)
        {
        }

        public virtual void EndOfStream(Pin oPin)
        {
            DeliverEndOfStream();
        }

        /// <summary>Called when the graph leaves Stopped.</summary>
        public virtual int Start()
        {
            return Hr.S_OK;
        }

        /// <summary>Called when the graph has stopped (the streaming thread has ended).</summary>
        public virtual void Stop()
        {
        }

        protected Pin AddPin(PinDirection oDirection, string oName)
        {
            Pin lPin = new Pin(this, oDirection, oName);
            this.Pins.Add(lPin);
            return lPin;
        }

        protected void DeliverEndOfStream()
        {
            foreach (Pin lPin in this.Pins)
            {
                if (lPin.Direction == PinDirection.Output)
                {
                    lPin.DeliverEndOfStream();
                }
            }
        }

        protected void Deliver(Sample oSample)
        {
            foreach (Pin lPin in this.Pins)
            {
                if (lPin.Direction == PinDirection.Output)
                {
                    lPin.Deliver(oSample);
                }
            }
        }
    }

    internal class Pin : IPin
    {
        public readonly Filter Filter;
        public readonly PinDirection Direction;
        public readonly string Name;
        public Pin Peer;
        /// <summary>The connected type: for an input pin what arrives, for an output pin what is sent.</summary>
        public MediaFormat Format;
        private Sample mConverted;

        public Pin(Filter oFilter, PinDirection oDirection, string oName)
        {
            this.Filter = oFilter;
            this.Direction = oDirection;
            this.Name = oName;
        }

        public int QueryDirection(out PinDirection oPinDir)
        {
            oPinDir = this.Direction;
            return Hr.S_OK;
        }

        public int EnumMediaTypes(out IEnumMediaTypes oEnum)
        {
            // Input pins list no types, and an output pin lists at most the one type OutputFormat
            // returns, whereas a real pin may offer several preferred types.
            MediaFormat lFormat = this.Direction == PinDirection.Output ? this.Filter.OutputFormat(this) : null;
            oEnum = new MediaTypeEnumerator(lFormat == null ? new MediaFormat[0] : new[] { lFormat });
            return Hr.S_OK;
        }

        public int Disconnect()
        {
            if (this.Filter.Graph != null && !this.Filter.Graph.IsStopped)
            {
                return Hr.VFW_E_NOT_STOPPED;
            }
            if (this.Peer == null)
            {
                return Hr.S_FALSE;
            }
            this.Peer = null;
            this.Format = null;
            return Hr.S_OK;
        }

        /// <summary>Sends a sample to the connected input pin, converting RGB pixels when the two ends differ.</summary>
        public void Deliver(Sample oSample)
        {
            Pin lPeer = this.Peer;
            if (lPeer == null)
            {
                return;
            }
            // Real DirectShow pins hand samples on unchanged, and a change of pixel format needs a
            // converter filter placed between them; here the output pin rewrites the pixels itself
            // into a buffer it reuses, copying three bytes per pixel and setting the fourth to
            // 0xFF for 32-bit targets.
            if (lPeer.Format.SubType != this.Format.SubType)
            {
                oSample = Convert(oSample, this.Format, lPeer.Format);
            }
            lPeer.Filter.Receive(lPeer, oSample);
        }

        public void DeliverEndOfStream()
        {
            Pin lPeer = this.Peer;
            if (lPeer != null)
            {
                lPeer.Filter.EndOfStream(lPeer);
            }
        }

        private Sample Convert(Sample oSample, MediaFormat oFrom, MediaFormat oTo)
        {
            if (this.mConverted == null || this.mConverted.Data.Length != oTo.ImageSize)
            {
                this.mConverted = new Sample { Data = new byte[oTo.ImageSize] };
            }
            Sample lOut = this.mConverted;
            lOut.Length = oTo.ImageSize;
            lOut.Start = oSample.Start;
            lOut.End = oSample.End;
            int lInBytes = oFrom.BitCount / 8;
            int lOutBytes = oTo.BitCount / 8;
            int lInStride = oFrom.Stride;
            int lOutStride = oTo.Stride;
            byte[] lIn = oSample.Data;
            byte[] lData = lOut.Data;
            for (int y = 0; y < oTo.Height; y++)
            {
                int lI = y * lInStride;
                int lO = y * lOutStride;
                for (int x = 0; x < oTo.Width; x++)
                {
                    lData[lO] = lIn[lI];
                    lData[lO + 1] = lIn[lI + 1];
                    lData[lO + 2] = lIn[lI + 2];
                    if (lOutBytes == 4)
                    {
                        lData[lO + 3] = 0xFF;
                    }
                    lI += lInBytes;
                    lO += lOutBytes;
                }
            }
            return lOut;
        }
    }

    internal class PinEnumerator : IEnumPins
    {
        private readonly IPin[] mPins;
        private int mIndex;

        public PinEnumerator(IPin[] oPins)
        {
            this.mPins = oPins;
        }

        public int Next(int oCount, IPin[] oPins, IntPtr oFetched)
        {
            int lFetched = 0;
            while (lFetched < oCount && this.mIndex < this.mPins.Length)
            {
                oPins[lFetched++] = this.mPins[this.mIndex++];
            }
            if (oFetched != IntPtr.Zero)
            {
                Marshal.WriteInt32(oFetched, lFetched);
            }
            return lFetched == oCount ? Hr.S_OK : Hr.S_FALSE;
        }
    }

    internal class MediaTypeEnumerator : IEnumMediaTypes
    {
        private readonly MediaFormat[] mFormats;
        private int mIndex;

        public MediaTypeEnumerator(MediaFormat[] oFormats)
        {
            this.mFormats = oFormats;
        }

        public int Next(int oCount, AMMediaType[] oMediaTypes, IntPtr oFetched)
        {
            int lFetched = 0;
            while (lFetched < oCount && this.mIndex < this.mFormats.Length)
            {
                AMMediaType lMediaType = new AMMediaType();
                this.mFormats[this.mIndex++].CopyTo(lMediaType);
                oMediaTypes[lFetched++] = lMediaType;
            }
            if (oFetched != IntPtr.Zero)
            {
                Marshal.WriteInt32(oFetched, lFetched);
            }
            return lFetched == oCount ? Hr.S_OK : Hr.S_FALSE;
        }
    }
}

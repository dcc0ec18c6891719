// Stands in for DirectShow's Infinite Pin Tee, AVI Mux and File writer filters. The mux writes an
// uncompressed video-only AVI (OpenDML, a new RIFF part about every gigabyte) to the file name
// given to the writer, from the start of streaming until the end of the stream or Stop().
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DirectShowLib
{
    internal class InfTeeFilter : Filter
    {
        public InfTeeFilter()
        {
            AddPin(PinDirection.Input, "Input");
            AddPin(PinDirection.Output, "Output1");
        }

        public override MediaFormat CheckInput(Pin oPin, MediaFormat oOffered)
        {
            return oOffered.Clone();
        }

        public override MediaFormat OutputFormat(Pin oPin)
        {
            Pin lIn = this.Pins[0];
            return lIn.Peer == null ? null : lIn.Format.Clone();
        }

        public override int OnConnected(Pin oPin)
        {
            // A new output pin appears each time one is connected.
            if (oPin.Direction == PinDirection.Output)
            {
                AddPin(PinDirection.Output, "Output" + this.Pins.Count);
            }
            return Hr.S_OK;
        }

        public override void Receive(Pin oPin, Sample oSample)
        {
            Deliver(oSample);
        }
    }

    internal class FileWriterFilter : Filter, IFileSinkFilter
    {
        public string FileName;

        public FileWriterFilter()
        {
            AddPin(PinDirection.Input, "in");
        }

        public override bool IsSink
        {
            get { return true; }
        }

        public int SetFileName(string oFileName, AMMediaType oMediaType)
        {
            if (oFileName == null)
            {
                return Hr.E_POINTER;
            }
            this.FileName = oFileName;
            return Hr.S_OK;
        }

        public override MediaFormat CheckInput(Pin oPin, MediaFormat oOffered)
        {
            return oOffered.MajorType == MediaType.Stream ? oOffered.Clone() : null;
        }

        public override void EndOfStream(Pin oPin)
        {
            this.Graph.SinkEndOfStream(long.MinValue);
        }
    }

    internal class AviMuxFilter : Filter
    {
        private AviWriter mWriter;

        public AviMuxFilter()
        {
            AddPin(PinDirection.Input, "Input 01");
            AddPin(PinDirection.Output, "AVI Out");
        }

        public override MediaFormat CheckInput(Pin oPin, MediaFormat oOffered)
        {
            // Only one (uncompressed video) stream is muxed by the stand-in.
            return oOffered.IsRgbVideo && this.Pins.FindIndex(p => p.Direction == PinDirection.Input && p.Peer != null) < 0
                ? oOffered.Clone() : null;
        }

        public override MediaFormat OutputFormat(Pin oPin)
        {
            return new MediaFormat { MajorType = MediaType.Stream, SubType = MediaSubType.Avi };
        }

        public override int OnConnected(Pin oPin)
        {
            // Like the tee, the mux adds an input pin once the last one is connected.
            if (oPin.Direction == PinDirection.Input)
            {
                AddPin(PinDirection.Input, "Input " + (this.Pins.Count).ToString("D2"));
            }
            return Hr.S_OK;
        }

        public override int Start()
        {
            Pin lIn = this.Pins[0];
            Pin lOut = this.Pins.Find(p => p.Direction == PinDirection.Output);
            FileWriterFilter lWriter = lOut.Peer == null ? null : lOut.Peer.Filter as FileWriterFilter;
            if (lIn.Peer == null || lWriter == null)
            {
                return Hr.S_OK;
            }
            if (lWriter.FileName == null)
            {
                return Hr.E_FAIL;
            }
            try
            {
                this.mWriter = new AviWriter(lWriter.FileName, lIn.Format);
            }
            catch (Exception oEx)
            {
                return oEx.HResult < 0 ? oEx.HResult : Hr.E_FAIL;
            }
            return Hr.S_OK;
        }

        public override void Receive(Pin oPin, Sample oSample)
        {
            if (this.mWriter != null)
            {
                this.mWriter.WriteFrame(oSample.Data, oSample.Length);
            }
        }

        public override void EndOfStream(Pin oPin)
        {
            Finish();
            base.EndOfStream(oPin);
        }

        public override void Stop()
        {
            Finish();
        }

        private void Finish()
        {
            AviWriter lWriter = this.mWriter;
            this.mWriter = null;
            if (lWriter != null)
            {
                try
                {
                    lWriter.Close();
                }
                catch (IOException)
                {
                    // The streaming thread has already reported the failed write (ErrorAbort).
                }
            }
        }
    }

    /// <summary>Writes one uncompressed video stream as an OpenDML AVI.</summary>
    internal class AviWriter
    {
        private const long RIFF_LIMIT = 0x40000000;
        private const int SUPER_INDEX_ENTRIES = 256;
        private const int AVIF_HASINDEX = 0x10;
        private const int AVIF_ISINTERLEAVED = 0x100;
        private const int AVIIF_KEYFRAME = 0x10;

        private readonly FileStream mFile;
        private readonly BinaryWriter mOut;
        private readonly MediaFormat mFormat;
        private long mRiffStart;
        private long mMoviStart;
        private int mRiffCount;
        private int mTotalFrames;
        private int mFirstRiffFrames;
        private long mAvihTotalFramesPos;
        private long mStrhLengthPos;
        private long mDmlhPos;
        private long mSuperIndexPos;
        private readonly List<long> mPartOffsets = new List<long>();
        private readonly List<int> mPartSizes = new List<int>();
        private readonly List<long> mFrameOffsets = new List<long>();
        private readonly List<int> mFrameSizes = new List<int>();
        private readonly List<long[]> mSuperIndex = new List<long[]>();

        public AviWriter(string oPath, MediaFormat oFormat)
        {
            this.mFormat = oFormat;
            this.mFile = new FileStream(oPath, FileMode.Create, FileAccess.Write, FileShare.Read);
            this.mOut = new BinaryWriter(this.mFile);
            WriteHeaders();
        }

        public void WriteFrame(byte[] oData, int oLength)
        {
            if (this.mFile.Position - this.mRiffStart + oLength + 8 > RIFF_LIMIT && this.mFrameOffsets.Count > 0)
            {
                EndRiff();
                StartRiff("AVIX");
            }
            this.mFrameOffsets.Add(this.mFile.Position + 8);
            this.mFrameSizes.Add(oLength);
            Fourcc("00db");
            this.mOut.Write(oLength);
            this.mOut.Write(oData, 0, oLength);
            if ((oLength & 1) != 0)
            {
                this.mOut.Write((byte)0);
            }
            this.mTotalFrames++;
        }

        public void Close()
        {
            try
            {
                EndRiff();
                Patch(this.mAvihTotalFramesPos, this.mFirstRiffFrames);
                Patch(this.mStrhLengthPos, this.mTotalFrames);
                Patch(this.mDmlhPos, this.mTotalFrames);
                this.mFile.Position = this.mSuperIndexPos;
                this.mOut.Write(this.mSuperIndex.Count);
                this.mFile.Position += 16;
                foreach (long[] lEntry in this.mSuperIndex)
                {
                    this.mOut.Write(lEntry[0]);
                    this.mOut.Write((int)lEntry[1]);
                    this.mOut.Write((int)lEntry[2]);
                }
            }
            finally
            {
                this.mFile.Dispose();
            }
        }

        private void WriteHeaders()
        {
            MediaFormat lFormat = this.mFormat;
            long lScale = lFormat.AvgTimePerFrame;
            long lRate = 10000000;
            long lGcd = Gcd(lScale, lRate);
            StartRiff("AVI ");
            long lHdrl = StartList("hdrl");
            Fourcc("avih");
            this.mOut.Write(56);
            this.mOut.Write((int)(lFormat.AvgTimePerFrame / 10));
            this.mOut.Write((int)Math.Min(int.MaxValue, lFormat.ImageSize * lRate / Math.Max(1, lScale)));
            this.mOut.Write(0);
            this.mOut.Write(AVIF_HASINDEX | AVIF_ISINTERLEAVED);
            this.mAvihTotalFramesPos = this.mFile.Position;
            this.mOut.Write(0);
            this.mOut.Write(0);
            this.mOut.Write(1);
            this.mOut.Write(lFormat.ImageSize + 8);
            this.mOut.Write(lFormat.Width);
            this.mOut.Write(lFormat.Height);
            this.mOut.Write(new byte[16]);
            long lStrl = StartList("strl");
            Fourcc("strh");
            this.mOut.Write(56);
            Fourcc("vids");
            this.mOut.Write(0);
            this.mOut.Write(0);
            this.mOut.Write(0);
            this.mOut.Write(0);
            this.mOut.Write((int)(lScale / lGcd));
            this.mOut.Write((int)(lRate / lGcd));
            this.mOut.Write(0);
            this.mStrhLengthPos = this.mFile.Position;
            this.mOut.Write(0);
            this.mOut.Write(lFormat.ImageSize);
            this.mOut.Write(-1);
            this.mOut.Write(0);
            this.mOut.Write((short)0);
            this.mOut.Write((short)0);
            this.mOut.Write((short)lFormat.Width);
            this.mOut.Write((short)lFormat.Height);
            Fourcc("strf");
            this.mOut.Write(40);
            this.mOut.Write(40);
            this.mOut.Write(lFormat.Width);
            this.mOut.Write(lFormat.Height);
            this.mOut.Write((short)1);
            this.mOut.Write((short)lFormat.BitCount);
            this.mOut.Write(0);
            this.mOut.Write(lFormat.ImageSize);
            this.mOut.Write(new byte[16]);
            // OpenDML super index: one entry per RIFF part, filled in on Close.
            Fourcc("indx");
            this.mOut.Write(24 + 16 * SUPER_INDEX_ENTRIES);
            this.mOut.Write((short)4);
            this.mOut.Write((byte)0);
            this.mOut.Write((byte)0);
            this.mSuperIndexPos = this.mFile.Position;
            this.mOut.Write(0);
            Fourcc("00db");
            this.mOut.Write(new byte[12]);
            this.mOut.Write(new byte[16 * SUPER_INDEX_ENTRIES]);
            EndChunk(lStrl);
            long lOdml = StartList("odml");
            Fourcc("dmlh");
            this.mOut.Write(248);
            this.mDmlhPos = this.mFile.Position;
            this.mOut.Write(new byte[248]);
            EndChunk(lOdml);
            EndChunk(lHdrl);
            this.mMoviStart = StartList("movi");
        }

        private void StartRiff(string oType)
        {
            this.mRiffStart = this.mFile.Position;
            Fourcc("RIFF");
            this.mOut.Write(0);
            Fourcc(oType);
            this.mRiffCount++;
            if (this.mRiffCount > 1)
            {
                this.mMoviStart = StartList("movi");
            }
        }

        /// <summary>Closes the movi list (with its standard index) and the RIFF part.</summary>
        private void EndRiff()
        {
            if (this.mSuperIndex.Count < SUPER_INDEX_ENTRIES)
            {
                long lBase = this.mMoviStart;
                long lIndexPos = this.mFile.Position;
                Fourcc("ix00");
                this.mOut.Write(24 + 8 * this.mFrameOffsets.Count);
                this.mOut.Write((short)2);
                this.mOut.Write((byte)0);
                this.mOut.Write((byte)1);
                this.mOut.Write(this.mFrameOffsets.Count);
                Fourcc("00db");
                this.mOut.Write(lBase);
                this.mOut.Write(0);
                for (int i = 0; i < this.mFrameOffsets.Count; i++)
                {
                    this.mOut.Write((int)(this.mFrameOffsets[i] - lBase));
                    this.mOut.Write(this.mFrameSizes[i]);
                }
                this.mSuperIndex.Add(new long[] { lIndexPos, 32 + 8 * this.mFrameOffsets.Count, this.mFrameOffsets.Count });
            }
            EndChunk(this.mMoviStart - 8);
            if (this.mRiffCount == 1)
            {
                // The AVI 1.0 index of the first part, for readers without OpenDML.
                this.mFirstRiffFrames = this.mFrameOffsets.Count;
                Fourcc("idx1");
                this.mOut.Write(16 * this.mFrameOffsets.Count);
                for (int i = 0; i < this.mFrameOffsets.Count; i++)
                {
                    Fourcc("00db");
                    this.mOut.Write(AVIIF_KEYFRAME);
                    this.mOut.Write((int)(this.mFrameOffsets[i] - 8 - this.mMoviStart));
                    this.mOut.Write(this.mFrameSizes[i]);
                }
            }
            EndChunk(this.mRiffStart);
            this.mFrameOffsets.Clear();
            this.mFrameSizes.Clear();
        }

        /// <summary>Writes a LIST header and returns the position of its size field's chunk.</summary>
        private long StartList(string oType)
        {
            long lStart = this.mFile.Position;
            Fourcc("LIST");
            this.mOut.Write(0);
            Fourcc(oType);
            return oType == "movi" ? lStart + 8 : lStart;
        }

        /// <summary>Fills in the size of the chunk that starts at oStart, up to the current position.</summary>
        private void EndChunk(long oStart)
        {
            long lEnd = this.mFile.Position;
            this.mFile.Position = oStart + 4;
            this.mOut.Write((int)(lEnd - oStart - 8));
            this.mFile.Position = lEnd;
        }

        private void Patch(long oPosition, int oValue)
        {
            long lEnd = this.mFile.Position;
            this.mFile.Position = oPosition;
            this.mOut.Write(oValue);
            this.mFile.Position = lEnd;
        }

        private void Fourcc(string oId)
        {
            this.mOut.Write(Encoding.ASCII.GetBytes(oId));
        }

        private static long Gcd(long a, long b)
        {
            return b == 0 ? Math.Max(1, a) : Gcd(b, a % b);
        }
    }
}

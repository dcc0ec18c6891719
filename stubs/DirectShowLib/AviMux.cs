// Stands in for DirectShow's Infinite Pin Tee, AVI Mux and File writer filters. The mux writes an
// uncompressed video stream and, when its second input is connected, a PCM audio stream, interleaved
// as the samples arrive, into an AVI (OpenDML, a new RIFF part about every gigabyte) with the file
// name given to the writer, from the start of streaming until the end of the streams or Stop().
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        private int mEndsAwaited;

        public AviMuxFilter()
        {
            AddPin(PinDirection.Input, "Input 01");
            AddPin(PinDirection.Output, "AVI Out");
        }

        /// <summary>The connected audio input, or null.</summary>
        private Pin AudioPin
        {
            get { return this.Pins.Find(p => p.Direction == PinDirection.Input && p != this.Pins[0] && p.Peer != null); }
        }

        /// <summary>
        /// A second audio input is refused here, and so is any video that is not RGB. The real AVI
        /// Mux accepts several audio streams and compressed video.
        /// </summary>
        public override MediaFormat CheckInput(Pin oPin, MediaFormat oOffered)
        {
            // The stand-in muxes one uncompressed video stream, on the first input, and one PCM
            // audio stream, on a later one.
            bool lTaken = oPin == this.Pins[0] ? oOffered.IsRgbVideo : oOffered.WaveFormat != null && this.AudioPin == null;
            return lTaken ? oOffered.Clone() : null;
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
            Pin lAudio = this.AudioPin;
            Pin lOut = this.Pins.Find(p => p.Direction == PinDirection.Output);
            FileWriterFilter lWriter = lOut.Peer == null ? null : lOut.Peer.Filter as FileWriterFilter;
            this.mEndsAwaited = lAudio == null ? 1 : 2;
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
                this.mWriter = new AviWriter(lWriter.FileName, lIn.Format, lAudio == null ? null : lAudio.Format);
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
                this.mWriter.Write(oPin == this.Pins[0] ? 0 : 1, oSample.Data, oSample.Length);
            }
        }

        public override void EndOfStream(Pin oPin)
        {
            // The file is complete once every connected input has ended.
            if (--this.mEndsAwaited > 0)
            {
                return;
            }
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

    /// <summary>Writes an uncompressed video stream, and a PCM audio stream beside it, as an OpenDML AVI.</summary>
    internal class AviWriter
    {
        private const long RIFF_LIMIT = 0x40000000;
        private const int SUPER_INDEX_ENTRIES = 256;
        private const int AVIF_HASINDEX = 0x10;
        private const int AVIF_ISINTERLEAVED = 0x100;
        private const int AVIIF_KEYFRAME = 0x10;

        /// <summary>One stream's chunks in the current RIFF part, its length and its index entries.</summary>
        private class StreamData
        {
            public string ChunkId;
            /// <summary>Bytes of one unit of the stream's length: audio blocks; 0 for video, a frame a chunk.</summary>
            public int UnitSize;
            public int Length;
            public long StrhLengthPos;
            public long SuperIndexPos;
            public readonly List<long> Offsets = new List<long>();
            public readonly List<int> Sizes = new List<int>();
            public readonly List<long[]> SuperIndex = new List<long[]>();

            public int Units(int oSize)
            {
                return this.UnitSize == 0 ? 1 : oSize / this.UnitSize;
            }
        }

        private readonly FileStream mFile;
        private readonly BinaryWriter mOut;
        private readonly StreamData[] mStreams;
        private long mRiffStart;
        private long mMoviStart;
        private int mRiffCount;
        private int mFirstRiffFrames;
        private long mAvihTotalFramesPos;
        private long mDmlhPos;

        public AviWriter(string oPath, MediaFormat oVideo, MediaFormat oAudio)
        {
            StreamData lVideo = new StreamData { ChunkId = "00db" };
            this.mStreams = oAudio == null ? new[] { lVideo } : new[] { lVideo, new StreamData { ChunkId = "01wb", UnitSize = oAudio.BlockAlign } };
            this.mFile = new FileStream(oPath, FileMode.Create, FileAccess.Write, FileShare.Read);
            this.mOut = new BinaryWriter(this.mFile);
            WriteHeaders(oVideo, oAudio);
        }

        /// <summary>Writes a chunk of stream oStream: 0 a video frame, 1 audio.</summary>
        public void Write(int oStream, byte[] oData, int oLength)
        {
            if (this.mFile.Position - this.mRiffStart + oLength + 8 > RIFF_LIMIT && this.mStreams.Any(s => s.Offsets.Count > 0))
            {
                EndRiff();
                StartRiff("AVIX");
            }
            StreamData lStream = this.mStreams[oStream];
            lStream.Offsets.Add(this.mFile.Position + 8);
            lStream.Sizes.Add(oLength);
            Fourcc(lStream.ChunkId);
            this.mOut.Write(oLength);
            this.mOut.Write(oData, 0, oLength);
            if ((oLength & 1) != 0)
            {
                this.mOut.Write((byte)0);
            }
            lStream.Length += lStream.Units(oLength);
        }

        public void Close()
        {
            try
            {
                EndRiff();
                Patch(this.mAvihTotalFramesPos, this.mFirstRiffFrames);
                Patch(this.mDmlhPos, this.mStreams[0].Length);
                foreach (StreamData lStream in this.mStreams)
                {
                    Patch(lStream.StrhLengthPos, lStream.Length);
                    this.mFile.Position = lStream.SuperIndexPos;
                    this.mOut.Write(lStream.SuperIndex.Count);
                    this.mFile.Position += 16;
                    foreach (long[] lEntry in lStream.SuperIndex)
                    {
                        this.mOut.Write(lEntry[0]);
                        this.mOut.Write((int)lEntry[1]);
                        this.mOut.Write((int)lEntry[2]);
                    }
                }
            }
            finally
            {
                this.mFile.Dispose();
            }
        }

        private void WriteHeaders(MediaFormat oVideo, MediaFormat oAudio)
        {
            long lScale = oVideo.AvgTimePerFrame;
            long lRate = 10000000;
            long lGcd = Gcd(lScale, lRate);
            StartRiff("AVI ");
            long lHdrl = StartList("hdrl");
            Fourcc("avih");
            this.mOut.Write(56);
            this.mOut.Write((int)(oVideo.AvgTimePerFrame / 10));
            this.mOut.Write((int)Math.Min(int.MaxValue, oVideo.ImageSize * lRate / Math.Max(1, lScale)));
            this.mOut.Write(0);
            this.mOut.Write(AVIF_HASINDEX | AVIF_ISINTERLEAVED);
            this.mAvihTotalFramesPos = this.mFile.Position;
            this.mOut.Write(0);
            this.mOut.Write(0);
            this.mOut.Write(this.mStreams.Length);
            this.mOut.Write(oVideo.ImageSize + 8);
            this.mOut.Write(oVideo.Width);
            this.mOut.Write(oVideo.Height);
            this.mOut.Write(new byte[16]);
            long lStrl = StartList("strl");
            WriteStreamHeader(this.mStreams[0], "vids", lScale / lGcd, lRate / lGcd, oVideo.ImageSize, 0);
            this.mOut.Write((short)oVideo.Width);
            this.mOut.Write((short)oVideo.Height);
            Fourcc("strf");
            this.mOut.Write(40);
            this.mOut.Write(40);
            this.mOut.Write(oVideo.Width);
            this.mOut.Write(oVideo.Height);
            this.mOut.Write((short)1);
            this.mOut.Write((short)oVideo.BitCount);
            this.mOut.Write(0);
            this.mOut.Write(oVideo.ImageSize);
            this.mOut.Write(new byte[16]);
            WriteSuperIndex(this.mStreams[0]);
            EndChunk(lStrl);
            if (oAudio != null)
            {
                lStrl = StartList("strl");
                WriteStreamHeader(this.mStreams[1], "auds", oAudio.BlockAlign, oAudio.AvgBytesPerSec, oAudio.AvgBytesPerSec, oAudio.BlockAlign);
                this.mOut.Write(0);
                Fourcc("strf");
                this.mOut.Write(oAudio.WaveFormat.Length);
                this.mOut.Write(oAudio.WaveFormat);
                WriteSuperIndex(this.mStreams[1]);
                EndChunk(lStrl);
            }
            long lOdml = StartList("odml");
            Fourcc("dmlh");
            this.mOut.Write(248);
            this.mDmlhPos = this.mFile.Position;
            this.mOut.Write(new byte[248]);
            EndChunk(lOdml);
            EndChunk(lHdrl);
            this.mMoviStart = StartList("movi");
        }

        /// <summary>The strh chunk up to the right and bottom of its frame rectangle, which the caller writes.</summary>
        private void WriteStreamHeader(StreamData oStream, string oType, long oScale, long oRate, int oBufferSize, int oSampleSize)
        {
            Fourcc("strh");
            this.mOut.Write(56);
            Fourcc(oType);
            this.mOut.Write(0);
            this.mOut.Write(0);
            this.mOut.Write(0);
            this.mOut.Write(0);
            this.mOut.Write((int)oScale);
            this.mOut.Write((int)oRate);
            this.mOut.Write(0);
            oStream.StrhLengthPos = this.mFile.Position;
            this.mOut.Write(0);
            this.mOut.Write(oBufferSize);
            this.mOut.Write(-1);
            this.mOut.Write(oSampleSize);
            this.mOut.Write((short)0);
            this.mOut.Write((short)0);
        }

        /// <summary>The OpenDML super index of a stream: one entry per RIFF part, filled in on Close.</summary>
        private void WriteSuperIndex(StreamData oStream)
        {
            Fourcc("indx");
            this.mOut.Write(24 + 16 * SUPER_INDEX_ENTRIES);
            this.mOut.Write((short)4);
            this.mOut.Write((byte)0);
            this.mOut.Write((byte)0);
            oStream.SuperIndexPos = this.mFile.Position;
            this.mOut.Write(0);
            Fourcc(oStream.ChunkId);
            this.mOut.Write(new byte[12]);
            this.mOut.Write(new byte[16 * SUPER_INDEX_ENTRIES]);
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

        /// <summary>Closes the movi list (with each stream's standard index) and the RIFF part.</summary>
        private void EndRiff()
        {
            long lBase = this.mMoviStart;
            for (int s = 0; s < this.mStreams.Length; s++)
            {
                StreamData lStream = this.mStreams[s];
                if (lStream.SuperIndex.Count < SUPER_INDEX_ENTRIES)
                {
                    long lIndexPos = this.mFile.Position;
                    Fourcc("ix" + s.ToString("D2"));
                    this.mOut.Write(24 + 8 * lStream.Offsets.Count);
                    this.mOut.Write((short)2);
                    this.mOut.Write((byte)0);
                    this.mOut.Write((byte)1);
                    this.mOut.Write(lStream.Offsets.Count);
                    Fourcc(lStream.ChunkId);
                    this.mOut.Write(lBase);
                    this.mOut.Write(0);
                    int lUnits = 0;
                    for (int i = 0; i < lStream.Offsets.Count; i++)
                    {
                        this.mOut.Write((int)(lStream.Offsets[i] - lBase));
                        this.mOut.Write(lStream.Sizes[i]);
                        lUnits += lStream.Units(lStream.Sizes[i]);
                    }
                    lStream.SuperIndex.Add(new long[] { lIndexPos, 32 + 8 * lStream.Offsets.Count, lUnits });
                }
            }
            EndChunk(this.mMoviStart - 8);
            if (this.mRiffCount == 1)
            {
                // The AVI 1.0 index of the first part, in file order, for readers without OpenDML.
                this.mFirstRiffFrames = this.mStreams[0].Offsets.Count;
                var lEntries = this.mStreams.SelectMany(s => s.Offsets.Select((o, i) => new { s.ChunkId, Offset = o, Size = s.Sizes[i] }))
                    .OrderBy(e => e.Offset).ToList();
                Fourcc("idx1");
                this.mOut.Write(16 * lEntries.Count);
                foreach (var lEntry in lEntries)
                {
                    Fourcc(lEntry.ChunkId);
                    // Every idx1 entry is flagged as a key frame. The real AVI Mux sets this flag
                    // only for samples that are marked as sync points.
                    this.mOut.Write(AVIIF_KEYFRAME);
                    this.mOut.Write((int)(lEntry.Offset - 8 - this.mMoviStart));
                    this.mOut.Write(lEntry.Size);
                }
            }
            EndChunk(this.mRiffStart);
            foreach (StreamData lStream in this.mStreams)
            {
                lStream.Offsets.Clear();
                lStream.Sizes.Clear();
            }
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

// Stands in for DirectShow's File Source (Async.) and AVI Splitter filters. The source reports a
// RIFF AVI file as MediaType.Stream / MediaSubType.Avi and any other file with an unknown subtype;
// the splitter reads an uncompressed (BI_RGB, 24 or 32 bit) AVI and offers one video pin and, for a
// PCM track, one audio pin (a compressed track is not offered), and pushes the frames, bottom-up,
// and the audio chunks in time order on its own streaming thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace DirectShowLib
{
    public class AviSplitter : IBaseFilter, IFilterHolder
    {
        private readonly AviSplitterFilter mFilter = new AviSplitterFilter();

        public AviSplitter()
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

    internal class FileSourceFilter : Filter, IFileSourceFilter
    {
        private readonly string mPath;
        private readonly MediaFormat mFormat = new MediaFormat { MajorType = MediaType.Stream };

        public FileSourceFilter(string oPath)
        {
            this.mPath = oPath;
            byte[] lHead = new byte[12];
            using (FileStream lStream = new FileStream(oPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                lStream.Read(lHead, 0, lHead.Length);
            }
            if (Encoding.ASCII.GetString(lHead, 0, 4) == "RIFF" && Encoding.ASCII.GetString(lHead, 8, 4) == "AVI ")
            {
                this.mFormat.SubType = MediaSubType.Avi;
            }
            AddPin(PinDirection.Output, "Output");
        }

        public string Path
        {
            get { return this.mPath; }
        }

        public override MediaFormat OutputFormat(Pin oPin)
        {
            return this.mFormat.Clone();
        }

        public int GetCurFile(out string oFileName, AMMediaType oMediaType)
        {
            oFileName = this.mPath;
            if (oMediaType != null)
            {
                this.mFormat.CopyTo(oMediaType);
            }
            return Hr.S_OK;
        }
    }

    internal class AviSplitterFilter : Filter
    {
        private Thread mThread;
        private volatile bool mStopRequested;
        private Pin mAudioPin;

        public AviStream Stream;

        public AviSplitterFilter()
        {
            AddPin(PinDirection.Input, "input pin");
        }

        public override MediaFormat CheckInput(Pin oPin, MediaFormat oOffered)
        {
            return oOffered.MajorType == MediaType.Stream && oOffered.SubType == MediaSubType.Avi ? oOffered.Clone() : null;
        }

        public override int OnConnected(Pin oPin)
        {
            if (oPin.Direction != PinDirection.Input)
            {
                return Hr.S_OK;
            }
            FileSourceFilter lSource = oPin.Peer.Filter as FileSourceFilter;
            this.Stream = lSource == null ? null : AviStream.Read(lSource.Path);
            if (this.Stream == null)
            {
                return Hr.VFW_E_INVALID_FILE_FORMAT;
            }
            AddPin(PinDirection.Output, "Stream 00");
            if (this.Stream.AudioFormat != null)
            {
                this.mAudioPin = AddPin(PinDirection.Output, "Stream 01");
            }
            return Hr.S_OK;
        }

        public override MediaFormat OutputFormat(Pin oPin)
        {
            return (oPin == this.mAudioPin ? this.Stream.AudioFormat : this.Stream.Format).Clone();
        }

        /// <summary>Called by the graph (under its lock).</summary>
        public void StartStreaming(long oStart)
        {
            int lFirst = this.Stream.FrameAt(oStart);
            this.mStopRequested = false;
            this.mThread = new Thread(() => Push(lFirst));
            this.mThread.IsBackground = true;
            this.mThread.Name = "AVI Splitter";
            this.mThread.Start();
        }

        /// <summary>Called by the graph (not under its lock): ends the streaming thread.</summary>
        public void StopStreaming()
        {
            Thread lThread = this.mThread;
            this.mStopRequested = true;
            if (lThread != null && lThread != Thread.CurrentThread)
            {
                lThread.Join();
            }
            this.mThread = null;
        }

        private void Push(int oFirst)
        {
            Pin lOut = this.Pins.Find(p => p.Direction == PinDirection.Output);
            try
            {
                MediaFormat lFormat = this.Stream.Format;
                int lStride = lFormat.Stride;
                Sample lSample = new Sample { Data = new byte[lFormat.ImageSize], Length = lFormat.ImageSize };
                byte[] lRaw = new byte[lFormat.ImageSize];
                Sample lAudio = new Sample { Data = new byte[0] };
                // Audio goes out only to a connected pin, from the chunk that holds the first frame.
                int lAudioCount = this.mAudioPin != null && this.mAudioPin.Peer != null ? this.Stream.AudioSizes.Count : 0;
                int lChunk = lAudioCount == 0 ? 0 : this.Stream.AudioChunkAt(this.Stream.FrameStart(oFirst));
                using (FileStream lFile = new FileStream(this.Stream.Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    int i = oFirst;
                    while (!this.mStopRequested && (i < this.Stream.FrameCount || lChunk < lAudioCount))
                    {
                        if (lChunk < lAudioCount && (i >= this.Stream.FrameCount || this.Stream.AudioStart(lChunk) <= this.Stream.FrameStart(i)))
                        {
                            int lSize = this.Stream.AudioSizes[lChunk];
                            if (lAudio.Data.Length < lSize)
                            {
                                lAudio.Data = new byte[lSize];
                            }
                            ReadAt(lFile, this.Stream.AudioOffsets[lChunk], lAudio.Data, lSize);
                            lAudio.Length = lSize;
                            lAudio.Start = this.Stream.AudioStart(lChunk);
                            lAudio.End = this.Stream.AudioStart(lChunk + 1);
                            this.mAudioPin.Deliver(lAudio);
                            lChunk++;
                            continue;
                        }
                        ReadAt(lFile, this.Stream.Offsets[i], lRaw, Math.Min(this.Stream.Sizes[i], lRaw.Length));
                        // Top-down frames are flipped here, and the format carries a positive
                        // height. The real AVI Splitter leaves the sample data as stored and keeps
                        // the negative height in its media type.
                        if (this.Stream.TopDown)
                        {
                            // Samples always go out as a bottom-up DIB.
                            for (int y = 0; y < lFormat.Height; y++)
                            {
                                Buffer.BlockCopy(lRaw, y * lStride, lSample.Data, (lFormat.Height - 1 - y) * lStride, lStride);
                            }
                        }
                        else
                        {
                            Buffer.BlockCopy(lRaw, 0, lSample.Data, 0, lRaw.Length);
                        }
                        lSample.Start = this.Stream.FrameStart(i);
                        lSample.End = this.Stream.FrameStart(i + 1);
                        if (lOut != null)
                        {
                            lOut.Deliver(lSample);
                        }
                        i++;
                    }
                }
                if (!this.mStopRequested)
                {
                    DeliverEndOfStream();
                }
            }
            catch (Exception)
            {
                if (!this.mStopRequested && this.Graph != null)
                {
                    this.Graph.Abort();
                }
            }
        }

        private static void ReadAt(FileStream oFile, long oOffset, byte[] oBuffer, int oCount)
        {
            oFile.Position = oOffset;
            int lRead = 0;
            while (lRead < oCount)
            {
                int n = oFile.Read(oBuffer, lRead, oCount - lRead);
                if (n <= 0)
                {
                    throw new EndOfStreamException();
                }
                lRead += n;
            }
        }
    }

    /// <summary>
    /// The first video stream and the first PCM audio stream of a RIFF AVI file (AVI 1.0 and
    /// OpenDML AVIX parts).
    /// </summary>
    internal class AviStream
    {
        public string Path;
        public MediaFormat Format;
        public bool TopDown;
        public long Scale;
        public long Rate;
        public readonly List<long> Offsets = new List<long>();
        public readonly List<int> Sizes = new List<int>();
        /// <summary>The PCM audio stream's type, or null when there is none.</summary>
        public MediaFormat AudioFormat;
        public readonly List<long> AudioOffsets = new List<long>();
        public readonly List<int> AudioSizes = new List<int>();
        /// <summary>The audio bytes before each chunk, and in all as the last entry.</summary>
        public readonly List<long> AudioPositions = new List<long> { 0 };
        private string mAudioId;

        public int FrameCount
        {
            get { return this.Offsets.Count; }
        }

        public long Duration
        {
            get { return FrameStart(this.FrameCount); }
        }

        /// <summary>Rounded up, so that FrameAt(FrameStart(n)) is n.</summary>
        public long FrameStart(int oFrame)
        {
            return (oFrame * 10000000L * this.Scale + this.Rate - 1) / this.Rate;
        }

        public int FrameAt(long oTime)
        {
            return (int)Math.Min(this.FrameCount, oTime * this.Rate / (10000000L * this.Scale));
        }

        /// <summary>The time of audio chunk oChunk (of the end, after the last chunk).</summary>
        public long AudioStart(int oChunk)
        {
            return this.AudioPositions[oChunk] / this.AudioFormat.BlockAlign * 10000000L / this.AudioFormat.SamplesPerSec;
        }

        /// <summary>The audio chunk that holds time oTime (the chunk count when the audio has ended).</summary>
        public int AudioChunkAt(long oTime)
        {
            int lChunk = 0;
            while (lChunk < this.AudioSizes.Count && AudioStart(lChunk + 1) <= oTime)
            {
                lChunk++;
            }
            return lChunk;
        }

        /// <summary>Reads the headers and the frame positions; null when the file is no usable AVI.</summary>
        public static AviStream Read(string oPath)
        {
            try
            {
                using (FileStream lFile = new FileStream(oPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (BinaryReader lReader = new BinaryReader(lFile))
                {
                    AviStream lStream = new AviStream { Path = oPath };
                    int lStreamCount = 0;
                    string lVideoId = null;
                    long lPos = 0;
                    while (lPos + 12 <= lFile.Length)
                    {
                        lFile.Position = lPos;
                        string lId = Fourcc(lReader);
                        long lSize = lReader.ReadUInt32();
                        string lType = Fourcc(lReader);
                        if (lId != "RIFF" || (lType != "AVI " && lType != "AVIX"))
                        {
                            break;
                        }
                        lStream.Walk(lReader, lPos + 12, Math.Min(lPos + 8 + lSize, lFile.Length), ref lStreamCount, ref lVideoId);
                        lPos += 8 + lSize + (lSize & 1);
                    }
                    return lStream.Format == null || lStream.Rate == 0 || lStream.Scale == 0 ? null : lStream;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void Walk(BinaryReader oReader, long oStart, long oEnd, ref int oStreamCount, ref string oVideoId)
        {
            Stream lFile = oReader.BaseStream;
            long lPos = oStart;
            while (lPos + 8 <= oEnd)
            {
                lFile.Position = lPos;
                string lId = Fourcc(oReader);
                long lSize = oReader.ReadUInt32();
                long lData = lPos + 8;
                if (lId == "LIST")
                {
                    string lType = Fourcc(oReader);
                    if (lType == "strl")
                    {
                        ReadStreamHeader(oReader, lData + 4, lData + lSize, oStreamCount, ref oVideoId);
                        oStreamCount++;
                    }
                    else
                    {
                        Walk(oReader, lData + 4, Math.Min(lData + lSize, oEnd), ref oStreamCount, ref oVideoId);
                    }
                }
                else if (oVideoId != null && lId.Length == 4 && lId.Substring(0, 2) == oVideoId
                    && (lId.Substring(2) == "db" || lId.Substring(2) == "dc"))
                {
                    if (lSize == 0 && this.Offsets.Count > 0)
                    {
                        // An empty chunk repeats the previous frame.
                        this.Offsets.Add(this.Offsets[this.Offsets.Count - 1]);
                        this.Sizes.Add(this.Sizes[this.Sizes.Count - 1]);
                    }
                    else
                    {
                        this.Offsets.Add(lData);
                        this.Sizes.Add((int)lSize);
                    }
                }
                else if (this.mAudioId != null && lId == this.mAudioId + "wb" && lSize > 0)
                {
                    this.AudioOffsets.Add(lData);
                    this.AudioSizes.Add((int)lSize);
                    this.AudioPositions.Add(this.AudioPositions[this.AudioPositions.Count - 1] + lSize);
                }
                lPos = lData + lSize + (lSize & 1);
            }
        }

        /// <summary>
        /// Only the first video stream and the first PCM audio stream get through. The real AVI
        /// Splitter offers an output pin for every stream in the file, compressed audio included.
        /// </summary>
        private void ReadStreamHeader(BinaryReader oReader, long oStart, long oEnd, int oIndex, ref string oVideoId)
        {
            Stream lFile = oReader.BaseStream;
            long lPos = oStart;
            string lType = null;
            long lScale = 0;
            long lRate = 0;
            while (lPos + 8 <= oEnd)
            {
                lFile.Position = lPos;
                string lId = Fourcc(oReader);
                long lSize = oReader.ReadUInt32();
                if (lId == "strh")
                {
                    lType = Fourcc(oReader);
                    lFile.Position = lPos + 8 + 20;
                    lScale = oReader.ReadUInt32();
                    lRate = oReader.ReadUInt32();
                }
                else if (lId == "strf" && lType == "auds" && this.AudioFormat == null && lSize >= 16 && oReader.ReadUInt16() == 1)
                {
                    // WAVE_FORMAT_PCM, kept as a WAVEFORMATEX (cbSize 0).
                    byte[] lWaveFormat = new byte[18];
                    lFile.Position = lPos + 8;
                    lFile.Read(lWaveFormat, 0, 16);
                    this.AudioFormat = new MediaFormat { MajorType = MediaType.Audio, SubType = MediaSubType.PCM, WaveFormat = lWaveFormat };
                    this.mAudioId = oIndex.ToString("D2");
                }
                else if (lId == "strf" && lType == "vids" && oVideoId == null)
                {
                    oReader.ReadUInt32();
                    int lWidth = oReader.ReadInt32();
                    int lHeight = oReader.ReadInt32();
                    oReader.ReadUInt16();
                    int lBitCount = oReader.ReadUInt16();
                    uint lCompression = oReader.ReadUInt32();
                    Guid lSubType;
                    if (lCompression == 0 && lBitCount == 24)
                    {
                        lSubType = MediaSubType.RGB24;
                    }
                    else if (lCompression == 0 && lBitCount == 32)
                    {
                        lSubType = MediaSubType.RGB32;
                    }
                    else
                    {
                        // A compressed stream: its FOURCC subtype, which no filter here decodes.
                        lSubType = new Guid((int)lCompression, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xAA, 0x00, 0x38, 0x9B, 0x71);
                    }
                    this.TopDown = lHeight < 0;
                    this.Scale = lScale;
                    this.Rate = lRate;
                    this.Format = new MediaFormat
                    {
                        MajorType = MediaType.Video,
                        SubType = lSubType,
                        Width = lWidth,
                        Height = Math.Abs(lHeight),
                        BitCount = lBitCount,
                        AvgTimePerFrame = lRate == 0 ? 0 : 10000000L * lScale / lRate,
                    };
                    oVideoId = oIndex.ToString("D2");
                }
                lPos += 8 + lSize + (lSize & 1);
            }
        }

        private static string Fourcc(BinaryReader oReader)
        {
            return Encoding.ASCII.GetString(oReader.ReadBytes(4));
        }
    }
}

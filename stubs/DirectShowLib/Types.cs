// Stands in for DirectShow (Windows) and its .NET wrapper DirectShowLib: the structures, enums
// and GUID holders the program uses.
using System;
using System.Runtime.InteropServices;

namespace DirectShowLib
{
    public enum PinDirection
    {
        Input,
        Output,
    }

    public enum FilterState
    {
        Stopped,
        Paused,
        Running,
    }

    public enum EventCode
    {
        Complete = 0x01,
        ErrorAbort = 0x03,
        Time = 0x04,
    }

    [Flags]
    public enum AMSeekingSeekingFlags
    {
        NoPositioning = 0x00,
        AbsolutePositioning = 0x01,
        SeekToKeyFrame = 0x04,
    }

    [Flags]
    public enum WindowStyle
    {
        ClipChildren = 0x02000000,
        ClipSiblings = 0x04000000,
        Child = 0x40000000,
    }

    public enum OABool
    {
        False = 0,
        True = -1,
    }

    public class DsLong
    {
        private long mValue;

        public DsLong(long oValue)
        {
            this.mValue = oValue;
        }

        internal long ToInt64()
        {
            return this.mValue;
        }
    }

    /// <summary>
    /// DirectShowLib's AMMediaType also has fixedSizeSamples, temporalCompression, sampleSize and
    /// unkPtr, and a public formatSize. This stub lacks those four fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class AMMediaType
    {
        public Guid majorType;
        public Guid subType;
        public Guid formatType;
        internal int formatSize;
        public IntPtr formatPtr;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct BitmapInfoHeader
    {
        public int Width;
        public int Height;
        public short BitCount;
    }

    /// <summary>
    /// The library's VideoInfoHeader first holds source and target rectangles, bit rate and bit
    /// error rate, all left out here.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class VideoInfoHeader
    {
        public long AvgTimePerFrame;
        public BitmapInfoHeader BmiHeader;
    }

    public static class MediaType
    {
        public static readonly Guid Video = new Guid("73646976-0000-0010-8000-00aa00389b71");
        public static readonly Guid Audio = new Guid("73647561-0000-0010-8000-00aa00389b71");
        public static readonly Guid Stream = new Guid("e436eb83-524f-11ce-9f53-0020af0ba770");
    }

    public static class MediaSubType
    {
        public static readonly Guid Avi = new Guid("e436eb88-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid RGB24 = new Guid("e436eb7d-524f-11ce-9f53-0020af0ba770");
        internal static readonly Guid RGB32 = new Guid("e436eb7e-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid ARGB32 = new Guid("773c9ac0-3274-11d0-b724-00aa006c1a01");
        public static readonly Guid PCM = new Guid("00000001-0000-0010-8000-00aa00389b71");
    }

    public static class FormatType
    {
        public static readonly Guid VideoInfo = new Guid("05589f80-c356-11ce-bf01-00aa0055595a");
        internal static readonly Guid WaveEx = new Guid("05589f81-c356-11ce-bf01-00aa0055595a");
    }

    public static class FilterCategory
    {
        public static readonly Guid LegacyAmFilterCategory = new Guid("083863f1-70de-11d0-bd40-00a0c911ce86");
    }
}

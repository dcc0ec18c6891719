// Stands in for DirectShow (Windows) and its .NET wrapper DirectShowLib: the interfaces the
// program calls, as plain C# interfaces implemented by the in-process graph of this library.
using System;

namespace DirectShowLib
{
    /// <summary>
    /// These are plain C# interfaces without DirectShowLib's ComImport and Guid attributes, and
    /// each declares only a few of the real interface's methods.
    /// </summary>
    public interface IBaseFilter
    {
        int EnumPins(out IEnumPins ppEnum);
    }

    public interface IPin
    {
        int QueryDirection(out PinDirection pPinDir);

        int EnumMediaTypes(out IEnumMediaTypes ppEnum);

        int Disconnect();
    }

    public interface IEnumPins
    {
        int Next(int cPins, IPin[] ppPins, IntPtr pcFetched);
    }

    public interface IEnumMediaTypes
    {
        int Next(int cMediaTypes, AMMediaType[] ppMediaTypes, IntPtr pcFetched);
    }

    public interface IFilterGraph2
    {
        int AddFilter(IBaseFilter pFilter, string pName);

        int RemoveFilter(IBaseFilter pFilter);

        int FindFilterByName(string pName, out IBaseFilter ppFilter);

        int Connect(IPin ppinOut, IPin ppinIn);

        int AddSourceFilter(string lpcwstrFileName, string lpcwstrFilterName, out IBaseFilter ppFilter);
    }

    public interface IMediaControl
    {
        int Run();

        int Stop();

        int StopWhenReady();

        int GetState(int msTimeout, out FilterState pfs);
    }

    public interface IMediaSeeking
    {
        int GetDuration(out long pDuration);

        int GetPositions(out long pCurrent, out long pStop);

        int SetPositions(DsLong pCurrent, AMSeekingSeekingFlags dwCurrentFlags, DsLong pStop, AMSeekingSeekingFlags dwStopFlags);
    }

    public interface IMediaEventEx
    {
        int WaitForCompletion(int msTimeout, out EventCode pEvCode);
    }

    public interface IMediaFilter
    {
        int SetSyncSource(IReferenceClock pClock);
    }

    public interface IReferenceClock
    {
    }

    public interface IBasicAudio
    {
        int put_Volume(int lVolume);
    }

    public interface IVideoWindow
    {
        int put_Owner(IntPtr Owner);

        int put_WindowStyle(WindowStyle WindowStyle);

        int put_Visible(OABool Visible);

        int SetWindowPosition(int Left, int Top, int Width, int Height);
    }

    public interface IVideoFrameStep
    {
        int Step(int dwFrames, object pStepObject);
    }

    public interface IFileSourceFilter
    {
        int GetCurFile(out string pszFileName, AMMediaType pmt);
    }

    public interface IFileSinkFilter
    {
        int SetFileName(string pszFileName, AMMediaType pmt);
    }

    public interface ISampleGrabber
    {
        int SetMediaType(AMMediaType pmt);

        int GetConnectedMediaType(AMMediaType pmt);

        int SetBufferSamples(bool BufferThem);

        int SetCallback(ISampleGrabberCB pCallback, int WhichMethodToCallback);
    }

    public interface ISampleGrabberCB
    {
        int SampleCB(double SampleTime, IMediaSample pSample);

        int BufferCB(double SampleTime, IntPtr pBuffer, int BufferLen);
    }

    /// <summary>
    /// This IMediaSample has no members, unlike DirectShowLib's, which offers GetPointer, GetTime
    /// and the rest, so a SampleCB receiver cannot read a sample through it.
    /// </summary>
    public interface IMediaSample
    {
    }

    public interface ICodecAPI
    {
        int GetValue(ref Guid Api, out object Value);

        int SetValue(ref Guid Api, ref object Value);
    }

    public interface IMoniker
    {
        void BindToObject(object pbc, IMoniker pmkToLeft, ref Guid riidResult, out object ppvResult);
    }
}

// Stands in for DirectShowLib's helper classes (DsError, DsUtils, DsFindPin, DsDevice). The
// device list of the legacy filter category holds only the filters this stand-in provides:
// "Infinite Pin Tee Filter", "AVI Mux" and "File writer".
using System;
using System.Runtime.InteropServices;

namespace DirectShowLib
{
    public static class DsError
    {
        public static string GetErrorText(int hr)
        {
            string lText;
            switch (hr)
            {
                case Hr.E_NOTIMPL: lText = "Not implemented."; break;
                case Hr.E_NOINTERFACE: lText = "No such interface supported."; break;
                case Hr.E_POINTER: lText = "Invalid pointer."; break;
                case Hr.E_ABORT: lText = "Operation aborted."; break;
                case Hr.E_FAIL: lText = "Unspecified error."; break;
                case Hr.E_INVALIDARG: lText = "The parameter is incorrect."; break;
                case Hr.FILE_NOT_FOUND: lText = "The system cannot find the file specified."; break;
                case Hr.VFW_E_ALREADY_CONNECTED: lText = "The operation cannot be performed because the pins are already connected."; break;
                case Hr.VFW_E_NO_ACCEPTABLE_TYPES: lText = "No acceptable types were found."; break;
                case Hr.VFW_E_INVALID_DIRECTION: lText = "The pins have the wrong direction."; break;
                case Hr.VFW_E_NOT_CONNECTED: lText = "The operation cannot be performed because the pins are not connected."; break;
                case Hr.VFW_E_NOT_FOUND: lText = "An object or name was not found."; break;
                case Hr.VFW_E_CANNOT_CONNECT: lText = "No combination of intermediate filters could be found to make the connection."; break;
                case Hr.VFW_E_NOT_STOPPED: lText = "The operation could not be performed because the filter graph is not stopped."; break;
                case Hr.VFW_E_INVALID_FILE_FORMAT: lText = "The file format is invalid."; break;
                case Hr.VFW_E_WRONG_STATE: lText = "The operation cannot be performed in the current state."; break;
                case Hr.VFW_E_NOT_IN_GRAPH: lText = "The filter is not in the filter graph."; break;
                // An unlisted code gives "Unknown error." here. DirectShowLib asks quartz's
                // AMGetErrorText instead, which knows more codes, and it does not add the hex code
                // that is appended below.
                default: lText = "Unknown error."; break;
            }
            return lText + " (0x" + hr.ToString("X8") + ")";
        }
    }

    public static class DsUtils
    {
        public static void FreeAMMediaType(AMMediaType mediaType)
        {
            if (mediaType == null)
            {
                return;
            }
            if (mediaType.formatPtr != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(mediaType.formatPtr);
                mediaType.formatPtr = IntPtr.Zero;
            }
            mediaType.formatSize = 0;
        }
    }

    public static class DsFindPin
    {
        /// <summary>The iIndex-th pin of the given direction, or null.</summary>
        public static IPin ByDirection(IBaseFilter vSource, PinDirection vDir, int iIndex)
        {
            IEnumPins lEnum;
            if (vSource == null || vSource.EnumPins(out lEnum) < 0)
            {
                return null;
            }
            IPin[] lPins = new IPin[1];
            while (lEnum.Next(1, lPins, IntPtr.Zero) == Hr.S_OK)
            {
                PinDirection lDir;
                lPins[0].QueryDirection(out lDir);
                if (lDir == vDir && iIndex-- == 0)
                {
                    return lPins[0];
                }
            }
            return null;
        }
    }

    public class DsDevice
    {
        public string Name { get; private set; }

        public IMoniker Mon { get; private set; }

        public static DsDevice[] GetDevicesOfCat(Guid FilterCategory)
        {
            // Any other category, such as video capture devices or compressors, gives an empty
            // array, while DirectShowLib lists whatever the system has registered in that
            // category.
            if (FilterCategory != DirectShowLib.FilterCategory.LegacyAmFilterCategory)
            {
                return new DsDevice[0];
            }
            return new[]
            {
                new DsDevice { Name = "Infinite Pin Tee Filter", Mon = new FilterMoniker(() => new InfTeeFilter()) },
                new DsDevice { Name = "AVI Mux", Mon = new FilterMoniker(() => new AviMuxFilter()) },
                new DsDevice { Name = "File writer", Mon = new FilterMoniker(() => new FileWriterFilter()) },
            };
        }
    }

    internal class FilterMoniker : IMoniker
    {
        private readonly Func<Filter> mCreate;

        public FilterMoniker(Func<Filter> oCreate)
        {
            this.mCreate = oCreate;
        }

        public void BindToObject(object oBindCtx, IMoniker oToLeft, ref Guid oIid, out object oResult)
        {
            // oBindCtx, oToLeft and oIid are ignored, and every call builds a new filter; a real
            // moniker returns the interface named by oIid, or fails when the object lacks it.
            oResult = this.mCreate();
        }
    }
}

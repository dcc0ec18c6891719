/*
 * Gives names to COM result codes used here. S_OK is zero and S_FALSE is one, and both count as
 * success; every E_ and VFW_E_ entry has the high bit set and marks a failure.
 */
using DirectShowLib;
using Elvelio.NkmShared;
using System.Windows.Forms;

namespace Elvelio
{
    public enum HRESULT
    {
        S_FALSE = 0x00000001,
        S_OK = 0x00000000,
        /// <summary>
        /// These hex values exceed the int range, so the unchecked casts turn them into the
        /// negative int values the enum needs.
        /// </summary>
        E_FAIL = unchecked((int)0x80004005),
        E_INVALIDARG = unchecked((int)0x80070057),
        E_OUTOFMEMORY = unchecked((int)0x8007000E),
        VFW_E_ALREADY_CONNECTED = unchecked((int)0x80040204),
        VFW_E_INVALID_DIRECTION = unchecked((int)0x80040208),
        VFW_E_NO_ACCEPTABLE_TYPES = unchecked((int)0x80040207),
        VFW_E_NO_CLOCK = unchecked((int)0x80040213),
        VFW_E_NOT_STOPPED = unchecked((int)0x80040224),
        VFW_E_TYPE_NOT_ACCEPTED = unchecked((int)0x8004022A),
    }
}

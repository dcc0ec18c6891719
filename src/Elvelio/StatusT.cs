/*
 * Names status codes: Ok is zero, Error is minus one, and the remaining values bound an error
 * range.
 */
namespace Elvelio
{
    public enum StatusT
    {
        GeneralErrorBase = unchecked((int)0x80000000),
        ErrorsEnd = unchecked((int)0x8000FFFF),
        Error = -1,
        Ok = 0, // NO_ERROR
    }
}

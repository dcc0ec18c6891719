/*
 * Names two add-on kinds, LineBraker and LineStylist, valued zero and one.
 */
using Elvelio.NkmShared;

namespace NicoKaraMaker
{
    public enum AddOnType
    {
        LineBraker,
        LineStylist,
    }
}

/*
 * Lists three brush kinds, Solid, Gradient and MilleFeuille, valued zero to two.
 */
using System.Windows.Forms;

namespace Elvelio.NkmShared
{
    public enum BrushType
    {
        Solid,
        Gradient,
        MilleFeuille,
    }
}

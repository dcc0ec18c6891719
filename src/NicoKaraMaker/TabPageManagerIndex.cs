/*
 * Numbers the eight tab pages from Welcome to Write; End equals eight, their count.
 */
using System.Drawing;
using Elvelio.NkmShared;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace NicoKaraMaker
{
    public enum TabPageManagerIndex
    {
        Welcome, Source, Ruby, Font, Layout, Style, Preview, Write, End
    }
}

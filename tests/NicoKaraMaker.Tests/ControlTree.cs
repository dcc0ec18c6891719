using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace NicoKaraMaker.Tests
{
    /// <summary>Walks the controls the tests look for inside a form or page.</summary>
    internal static class ControlTree
    {
        /// <summary>Every control under oParent, at any depth.</summary>
        public static IEnumerable<Control> Descendants(Control oParent)
        {
            return oParent.Controls.Cast<Control>().SelectMany(oChild => new[] { oChild }.Concat(Descendants(oChild)));
        }
    }
}

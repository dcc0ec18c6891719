using System.Windows.Forms;

namespace Elvelio
{
}

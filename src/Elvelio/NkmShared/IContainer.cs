using Elvelio.NkmShared;

namespace Elvelio.NkmShared
{
}

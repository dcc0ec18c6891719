using Hnx8.ReadJEnc;

namespace Elvelio.NkmShared
{
}

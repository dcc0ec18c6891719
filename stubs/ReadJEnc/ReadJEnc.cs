// Stands in for the Hnx8.ReadJEnc library (a Japanese text encoding detector), which no
// registry serves. Placeholder until the detector lands: it only declares the namespace.
namespace Hnx8.ReadJEnc
{
    internal static class Placeholder
    {
    }
}

// Stand-in for the dongle vendor's library namespace WibuCmNET: 021 imports it and uses none of its
// types, so this marker only makes the namespace exist.
namespace WibuCmNET
{
    internal static class WibuCmNETNamespace { }
}

// Stand-in for the TelraTia framework namespaces that game files import but take no type from: the internal markers
// below make each namespace exist for a `using` in another assembly (namespaces resolve whatever their types' access).
namespace TelraTia.Behaviours
{
    internal static class NamespaceMarker
    {
    }
}

namespace TelraTia.Math
{
    internal static class NamespaceMarker
    {
    }
}

namespace TelraTia.Signals
{
    internal static class NamespaceMarker
    {
    }
}

namespace TelraTia.Unity.Tweening
{
    internal static class NamespaceMarker
    {
    }
}

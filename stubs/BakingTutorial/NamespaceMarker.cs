// Stand-in for the BakingTutorial namespace, which game files import but take no type from: an internal marker makes the
// namespace exist for a `using` in another assembly (namespaces resolve whatever their types' access).
namespace BakingTutorial
{
    internal static class NamespaceMarker
    {
    }
}

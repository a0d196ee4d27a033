// Stand-in for the LunchOrMunch namespace, which game files import but take no type from: an internal marker makes the
// namespace exist for a `using` in another assembly (namespaces resolve whatever their types' access).
namespace LunchOrMunch
{
    internal static class NamespaceMarker
    {
    }
}

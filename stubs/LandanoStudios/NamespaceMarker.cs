// Stand-in for the LandanoStudios.Math namespace, which game files import but take no type from: an internal marker makes the
// namespace exist for a `using` in another assembly (namespaces resolve whatever their types' access).
namespace LandanoStudios.Math
{
    internal static class NamespaceMarker
    {
    }
}

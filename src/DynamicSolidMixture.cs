/// <summary>
/// Adds no members, so it behaves exactly like DynamicMixture.
/// </summary>
public class DynamicSolidMixture : DynamicMixture
{
    
}

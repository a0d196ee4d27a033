/// <summary>
/// A bowl that reacts when a tool has been dipped into it.
/// </summary>
public interface IDippingContainer
{
    void OnObjectDipped();
}

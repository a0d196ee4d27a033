/// <summary>
/// A tool that can be dipped into a bowl; the dipping controller asks it whether it already
/// carries a layer of the bowl's content.
/// </summary>
public interface IDippable
{
    bool IsDipped();
}

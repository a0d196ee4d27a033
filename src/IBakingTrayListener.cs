/// <summary>
/// A step screen that a BakingTrayController tells about touches on its items.
/// </summary>
public interface IBakingTrayListener
{
    void OnItemTouchTap(ItemContainer itemContainer);

    void OnItemTouchDrag(ItemContainer itemContainer);

    void OnItemTouchDrop(ItemContainer itemContainer);
}

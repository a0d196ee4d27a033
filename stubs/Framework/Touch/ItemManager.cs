// Stand-in for the studio framework's ItemManager: observes a scroll list (and the buttons it holds) and turns their notices into item taps, drags, drops and button fires.
using ChocolateChip;

public class ItemManager : SubjectObserver
{
    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);

        ItemContainer itemContainer = args as ItemContainer;
        if (itemContainer != null)
        {
            if (itemContainer.TouchSubState == TouchSubStates.TouchTap && itemContainer.TouchState == TouchStates.TouchEnd)
            {
                OnItemTouchTap(itemContainer);
            }
            else if (itemContainer.TouchSubState == TouchSubStates.TouchDrag && itemContainer.TouchState == TouchStates.TouchMove)
            {
                OnItemTouchDrag(itemContainer);
            }
            else if (itemContainer.TouchSubState == TouchSubStates.TouchDrag && itemContainer.TouchState == TouchStates.TouchEnd)
            {
                OnItemTouchDrop(itemContainer);
            }
        }

        UIButton button = subject as UIButton;
        if (button != null && button.IsFired(subject, args))
        {
            OnButtonFire(button);
        }
    }

    protected virtual void OnItemTouchTap(ItemContainer itemContainer)
    {
    }

    protected virtual void OnItemTouchDrag(ItemContainer itemContainer)
    {
    }

    protected virtual void OnItemTouchDrop(ItemContainer itemContainer)
    {
    }

    protected virtual void OnButtonFire(UIButton button)
    {
    }
}

// Stand-in for the studio framework's ViewComponent: a part of a View that is told when its view opens and notifies the view (which observes it).
public class ViewComponent : SubjectObserver
{
    public virtual void OnViewOpened()
    {
    }
}

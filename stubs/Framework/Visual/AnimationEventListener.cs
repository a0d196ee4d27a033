// Stand-in for the studio framework's AnimationEventListener: a subject that tells its observers when an animation clip fires an event on its object.
public class AnimationEventListener : Subject
{
    /// <summary>Target of the clip's animation events; the event's parameter is passed on.</summary>
    public void OnAnimationEvent(object parameter)
    {
        NotifyObservers(parameter);
    }
}

// Stand-in for the studio framework's Observer: a MonoBehaviour that receives subjects' notifications.
using UnityEngine;

public class Observer : MonoBehaviour, IObserver
{
    public virtual void OnNotify(ISubject subject, object args)
    {
    }

    protected virtual void OnDestroy()
    {
    }
}

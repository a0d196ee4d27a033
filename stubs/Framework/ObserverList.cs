// Stand-in helper for the studio framework's observer pattern: the observer list that Subject, SubjectObserver, BaseSubject and ViewComponent share.
using System.Collections.Generic;

internal class ObserverList
{
    private readonly List<IObserver> m_Observers = new List<IObserver>();

    public void Add(IObserver observer)
    {
        if (observer != null && !m_Observers.Contains(observer))
        {
            m_Observers.Add(observer);
        }
    }

    public void Remove(IObserver observer)
    {
        m_Observers.Remove(observer);
    }

    public void Clear()
    {
        m_Observers.Clear();
    }

    // Notifies a copy of the list, so observers may register or unregister while being notified;
    // one removed during the loop is skipped, and a destroyed Unity object is dropped.
    public void Notify(ISubject subject, object args)
    {
        IObserver[] observers = m_Observers.ToArray();
        foreach (IObserver observer in observers)
        {
            if (!m_Observers.Contains(observer))
            {
                continue;
            }
            UnityEngine.Object unityObject = observer as UnityEngine.Object;
            if (!ReferenceEquals(unityObject, null) && unityObject == null)
            {
                m_Observers.Remove(observer);
                continue;
            }
            observer.OnNotify(subject, args);
        }
    }
}

// Stand-in for the studio framework's BaseSubject: a plain (serializable) subject that is not a component.
using System;

[Serializable]
public class BaseSubject : ISubject
{
    [NonSerialized]
    private ObserverList m_ObserverList = new ObserverList();

    private ObserverList Observers
    {
        get
        {
            if (m_ObserverList == null)
            {
                m_ObserverList = new ObserverList();
            }
            return m_ObserverList;
        }
    }

    public void RegisterObserver(IObserver observer)
    {
        Observers.Add(observer);
    }

    public void UnregisterObserver(IObserver observer)
    {
        Observers.Remove(observer);
    }

    public void NotifyObservers(object args = null)
    {
        Observers.Notify(this, args);
    }
}

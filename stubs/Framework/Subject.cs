// Stand-in for the studio framework's Subject: a MonoBehaviour that notifies its registered observers.
using UnityEngine;

public class Subject : MonoBehaviour, ISubject
{
    private readonly ObserverList m_ObserverList = new ObserverList();

    public void RegisterObserver(IObserver observer)
    {
        m_ObserverList.Add(observer);
    }

    public void UnregisterObserver(IObserver observer)
    {
        m_ObserverList.Remove(observer);
    }

    public void NotifyObservers(object args = null)
    {
        m_ObserverList.Notify(this, args);
    }

    protected virtual void OnDestroy()
    {
        m_ObserverList.Clear();
    }
}

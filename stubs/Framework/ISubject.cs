// Stand-in for the studio framework's ISubject: something observers register with and are notified by.
public interface ISubject
{
    void RegisterObserver(IObserver observer);
    void UnregisterObserver(IObserver observer);
    void NotifyObservers(object args = null);
}

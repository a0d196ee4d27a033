// Stand-in for the studio framework's IObserver: receives a subject's notifications (global, so it wins over System.IObserver<T>).
public interface IObserver
{
    void OnNotify(ISubject subject, object args);
}

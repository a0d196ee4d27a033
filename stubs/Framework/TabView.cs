// Stand-in for the studio framework's TabView: one tab of a tabbed menu, shown when its tab opens.
public class TabView : Observer
{
    public virtual void StartOpeningSequence()
    {
        gameObject.SetActive(true);
    }
}

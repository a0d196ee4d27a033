/// <summary>
/// Refills its item list with the active ScrollDataItems in its hierarchy.
/// </summary>
public class SpecialOrderScrollData : ScrollData
{
    override public void FeedComponentList()
    {
        m_ComponentList.Clear();
        m_ComponentList.AddRange(GetComponentsInChildren<ScrollDataItem>());
    }
}

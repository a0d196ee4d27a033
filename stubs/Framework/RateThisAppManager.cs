// Stand-in for the studio framework's RateThisAppManager (store rating prompt): no prompt exists in this build.
public class RateThisAppManager : ManagerSingleton<RateThisAppManager>
{
    // Whether a rating popup was shown: never.
    public bool TriggerPopup()
    {
        return false;
    }
}

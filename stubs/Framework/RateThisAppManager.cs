// Stand-in for the studio framework's RateThisAppManager (store rating prompt): no prompt exists in this build.
using UnityEngine;

public class RateThisAppManager : ManagerSingleton<RateThisAppManager>
{
    // Whether a rating popup was shown: never.
    public bool TriggerPopup()
    {
        Debug.Log("RateThisAppManager: no rating prompt in this build; none shown");
        return false;
    }
}

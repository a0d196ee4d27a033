// Stand-in for the Swrve analytics SDK component: never initializes, records nothing.
using System;

public class SwrveComponent
{
    // Raised when the SDK has initialized: never, in this build.
    public static Action m_OnSwrveInitialized;
}

/*
 * Close-up oven view that hands Init and End to its timer handle. It passes that handle's
 * NUMBER_ANIMATION_OVER event on to its own observers with the same argument.
 */
using UnityEngine;

public class OvenConventionnalCloseUp : ApplianceTool
{
    #region Members
    public BakingConventionnalTimerHandle m_TimerHandle;
    #endregion // Members

    #region Methods
    public void Init(float bakeDuration)
    {
        m_TimerHandle.Init(bakeDuration);
    }

    public void End()
    {
        m_TimerHandle.End();
    }

    #region Events
    /**
    * ISubject implementation
    */
    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);
        // Only events from m_TimerHandle are relayed. Any other notification gets only the base
        // handling.
        if (subject == m_TimerHandle)
        {
            if (args is BakingConventionnalTimerHandle.events)
            {
                BakingConventionnalTimerHandle.events evt = (BakingConventionnalTimerHandle.events)args;
                switch (evt)
                {
                    case BakingConventionnalTimerHandle.events.NUMBER_ANIMATION_OVER:
                        NotifyObservers(args);
                        break;
                }
            }
        }
    }
    #endregion // Events
    #endregion // Methods
}

/*
 * Bowl transfer view that handles the step's final transfer itself: it stops the source bowl's
 * transfer particles and finishes the step half a second later. Other transfers use the base
 * handling.
 */
using UnityEngine;


public class CustomBowlTransferStepView : BowlTransferStepView {
    private Timer m_TransferDelayTimer;
    
    protected override void Start() {
        base.Start();
        
        // Created with a zero duration; the actual half-second delay is passed to Start when the
        // final transfer ends.
        m_TransferDelayTimer = new Timer(0);
        m_TransferDelayTimer.m_OnDone += OnTransferDelayCompleted;
    }
    
    protected override void Update() {
        base.Update();
        
        if (m_TransferDelayTimer != null) {
            m_TransferDelayTimer.Update();
        }
    }
    
    protected override void OnDestroy() {
        base.OnDestroy();
        if (m_TransferDelayTimer != null) {
            m_TransferDelayTimer.m_OnDone -= OnTransferDelayCompleted;
        }
    }
    
    protected override void OnTransferOver() {
        if (m_RecipeStep.FinalBowlTransferInStep) {
            m_BowlFrom.m_MixtureController.m_TransferParticleSystem.Stop();
            
            // The step finishes when this timer completes; Update advances it each frame.
            m_TransferDelayTimer.Start(0.5f);
        } else {
            base.OnTransferOver();
        }
    }
    
    private void OnTransferDelayCompleted() {
        OnStepFinish();
    }
}

/*
 * Tray item that, on each touch, sorts itself into one of two states by its id. An empty id or a
 * recipe id makes it LOCKED; a tap or drag on it then cancels any drag and fires the
 * GO_TO_MAIN_MENU flow action with the id under "Recipe". Any other id makes it ITEM, and touching
 * it removes its pulse animation and particle hint. The state is recomputed in OnTouchBegan and
 * OnTouchMoved, and OnTouchEnded reads the value they left.
 */
using UnityEngine;
using ChocolateChip;
using System.Collections.Generic;

////////////////////////////////////////////////////////////////////////////////////////
// Class:LunchBoxDraggableItemContainer
// Specialises DraggableItemContainer to handle end tap functionality specifically for the rewards screen
////////////////////////////////////////////////////////////////////////////////////////
public class LunchBoxDraggableItemContainer : DraggableItemContainer
{
	//////////////////////////////////////////////////////////////////////////
	// GO_TO_MAIN_MENU - flowchart action called to go to main menu
	//////////////////////////////////////////////////////////////////////////
	private const string GO_TO_MAIN_MENU = "GO_TO_MAIN_MENU";

    /// <summary>
    /// LOCKED is entered for an empty id or a recipe id; ITEM is entered for any other id.
    /// </summary>
    public enum eState     
    {
        ITEM,
        LOCKED
    }

    /// <summary>
    /// ITEM until UpdateState first runs on a touch.
    /// </summary>
    private eState m_CurrentState = eState.ITEM;

    //////////////////////////////////////////////////////////////////////////////////////////
    // OnTouchBegan - called when touch has begun
    //////////////////////////////////////////////////////////////////////////////////////////
	public override bool OnTouchBegan(TouchEvent evt)
	{
		// The state is updated and hints removed only when the base class accepts the touch;
		// otherwise false is returned.
		if (base.OnTouchBegan(evt))
		{
            UpdateState();
            switch (m_CurrentState)
            {
                case eState.LOCKED:
                    break;
                case eState.ITEM:
                    StopPulseAnimation();
                    StopParticleHint();
                    break;
            }
			return true;		
		}
		return false;
	}

    //////////////////////////////////////////////////////////////////////////////////////////
    // OnTouchEnded - called when touch has ended
    //////////////////////////////////////////////////////////////////////////////////////////
	public override void OnTouchEnded(TouchEvent evt)
	{
		base.OnTouchEnded(evt);
        // A selection counts only when the item isn't animating and the scroll controller, if
        // present, hasn't moved, so scrolling the tray does not select a locked item.
        if (!m_IsAnimating)
        {
            if (m_ScrollController == null || !m_ScrollController.IsItemControllerMoved)
            {
                // Check end tap condition
                switch (m_CurrentState)
                {
                    case eState.LOCKED:
                        // Releasing a tap on a locked item opens the main menu with that item's
                        // id.
                        UnlockedRewardSelected();
                        break;
                    case eState.ITEM:
                        break;
                }
            }
        }
    }

    protected override void CheckEndTapAction(TouchEvent evt)
    {
        base.CheckEndTapAction(evt);
        // Only the tap sub-state stops the hints here.
        if (m_TouchSubState == TouchSubStates.TouchTap)
        {
            StopPulseAnimation();
            StopParticleHint();
        }
    }

    //////////////////////////////////////////////////////////////////////////////////////////
    // UpdateState - update the current state
    //////////////////////////////////////////////////////////////////////////////////////////
    private void UpdateState()
    {
        // update the drag state
        if (string.IsNullOrEmpty(m_ItemId) || GenericFunctions.IsRecipe(m_ItemId))
        {
            m_CurrentState = eState.LOCKED;
        }
        else
        {
            m_CurrentState = eState.ITEM;
        }
    }

    private void StopPulseAnimation()
    {
        BakingPulseNextButtonAnimation pulsing = GetComponentInChildren<BakingPulseNextButtonAnimation>();
        if (pulsing != null)
        {
            pulsing.StopPulsing();
            // The animation component is destroyed after stopping, so later touches find none and
            // skip this step.
            Destroy(pulsing);
        }
    }

    private void StopParticleHint()
    {
        // Only the first particle system found among the children is stopped, and its whole game
        // object is destroyed.
        ParticleSystem particleHint = GetComponentInChildren<ParticleSystem>();
        if (particleHint != null)
        {
			particleHint.Stop();
			Destroy(particleHint.gameObject);
        }
    }

    //////////////////////////////////////////////////////////////////////////////////////////
    // UnlockedRewardSelected - if an unlocked reward was selected
    //////////////////////////////////////////////////////////////////////////////////////////
    private void UnlockedRewardSelected()
    {
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("Recipe", m_ItemId);
		FlowManager.Instance.TriggerAction(GO_TO_MAIN_MENU, data);
    }

    public override void OnTouchMoved(TouchEvent evt)
    {
        base.OnTouchMoved(evt);
        // Dragging a locked item cancels the drag and opens the main menu, so a locked item is not
        // carried out of the tray.
        if (m_TouchState == TouchStates.TouchMove && m_TouchSubState == TouchSubStates.TouchDrag)
        {
            UpdateState();
            switch (m_CurrentState)
            {
                case eState.LOCKED:
                    CancelDragging();
                    UnlockedRewardSelected();
                    break;
            }
        }
    }
}

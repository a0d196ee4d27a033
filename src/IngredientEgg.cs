/*
 * Drives an egg ingredient through its cracking sequence. A drag into the bowl's zone tweens the
 * egg to the bowl edge, and the tween's completion callback plays the shell-cracking animation. A
 * coroutine then moves the egg to the container anchor, where it waits for a tap. The tap notifies
 * observers that the egg is cracked and advances the state. When the base add-ingredients
 * animation finishes, the egg content is attached as a visual to the bowl's most recent special
 * ingredient of the same type.
 */
using UnityEngine;
using TelraTia;
using System.Collections;
using TelraTia.Extensions;
using Budge;
using System.Collections.Generic;

public class IngredientEgg : IngredientObject
{
    public enum eEggState
    {
        CRACKED
    }

    public GameObject m_EggContent;
    public Animation m_EggShellCrackingAnimation;
    public string m_CrackingAnimationName;
    public HintAnimation m_Hint;
    public AudioClip m_CrackingSFX;

    /// <summary>
    /// Stays false until the egg reaches the container anchor; it is the gate that lets a tap count
    /// as cracking rather than starting a drag.
    /// </summary>
    protected bool m_CollisionDone = false;
    protected bool m_TapEnabled = false;
    /// <summary>
    /// Set once the egg starts moving to the bowl edge, so a later touch end no longer sends it
    /// back as dragged outside the zone.
    /// </summary>
    bool m_IsCracking = false;

    public override void OnNotify(ISubject subject, object args)
    {
        // Only touch-state notifications from a baking touchable object are routed; any other
        // subject or argument is ignored.
        if (subject is BakingTouchableObject && args is TouchableComponent.TouchableComponentState)
        {
            switch ((TouchableComponent.TouchableComponentState)args)
            {
                case TouchableComponent.TouchableComponentState.TouchBegan:
                {
                    OnValidTouchBegan();
                }
                break;
                case TouchableComponent.TouchableComponentState.TouchMoved:
                {
                    OnTouchMoved();
                }
                break;
                case TouchableComponent.TouchableComponentState.TouchEnded:
                {
                    OnTouchEnd();
                }
                break;
            }
        }
    }

    protected override void OnValidTouchBegan()
    {
        // The tap is honoured only after OnMovedToContainerAnchor has enabled it and the egg is
        // still in the anchor state; otherwise the base class handles the touch.
        if(m_TapEnabled && 
            m_CurrentState == eIngredientObjectState.MOVE_TO_CONTAINER_ANCHOR)
        {
            // Deactivating the touchable first keeps a second tap from notifying CRACKED again.
            m_TouchableObject.IsActive = false;
            NotifyObservers(eEggState.CRACKED);
            if (m_Hint != null)
            {
                m_Hint.StopAnimation();
            }
            UpdateToNextState();
        }
        else
        {
            base.OnValidTouchBegan();
        }
    }

    protected override void OnTouchMoved()
    {
        if(m_CurrentState == eIngredientObjectState.DRAGGED && IsInDraggingZone())
        {
            DisableInactivityAnimation();
            m_IsCracking = true;
            MoveEggToBowlEdge();
            // Cancelling all touches ends the drag, so the finger no longer competes with the
            // tween.
            TouchManager.Instance.CancelAllTouches();
        }
    }

    protected virtual void MoveEggToBowlEdge()
    {
        // Uses the top-edge zone when present, else the general dragging zone. For example, an egg
        // at x=3 beside a zone whose bounds end at x=2 is sent to x=2, keeping its own z; a point
        // already inside the bounds stays where it is.
        Vector3 nearestEdgePoint = (m_Bowl.TopEdgeDraggingZone != null) ? m_Bowl.TopEdgeDraggingZone.ClosestPointOnBounds(this.transform.position) : m_Bowl.m_DraggingZone.ClosestPointOnBounds(this.transform.position);
        Hashtable hash = new Hashtable();
        hash.Add("position", new Vector3(nearestEdgePoint.x , nearestEdgePoint.y, this.transform.position.z));
        hash.Add("easetype", iTween.EaseType.easeInOutQuad);
        hash.Add("speed", MOVE_TO_START_VELOCITY);
        // iTween calls OnReadyToCrack on this game object when the move ends, which begins the
        // crack.
        hash.Add("oncomplete", "OnReadyToCrack");
        hash.Add("oncompletetarget", gameObject);
        iTween.MoveTo(gameObject, hash);
    }

    protected virtual void OnReadyToCrack()
    {
        CrackEgg();
    }    

    protected override void OnTouchEnd()
    {
        if(m_CurrentState == eIngredientObjectState.DRAGGED && !m_IsCracking)
        {
            if(!IsInDraggingZone())
            {
                OnDraggedOutsideZone();
            }
        }
    }

    protected virtual void CrackEgg()
    {
        if (m_EggShellCrackingAnimation != null)
        {
            AudioManager.Instance.PlaySFX(m_CrackingSFX);
            // The wait is started with the clip's length, so the state advances only once the
            // cracking animation has played through.
            this.StartStoppableCoroutine(OnCrackingAnimationEnded(m_EggShellCrackingAnimation[m_CrackingAnimationName].length), true );
            m_EggShellCrackingAnimation.Play( m_CrackingAnimationName );
        }
        else
        {   
            //If have no cracking animation, just move to next state
            UpdateToNextState(eIngredientObjectState.MOVE_TO_CONTAINER_ANCHOR);
        }
    }

    protected virtual IEnumerator OnCrackingAnimationEnded(float time)
    {
        yield return new WaitForSeconds(time);
        UpdateToNextState(eIngredientObjectState.MOVE_TO_CONTAINER_ANCHOR);
    }

    protected override void OnMovedToContainerAnchor(GameObject ingredientObject)
    {
        Vector3 position = m_TouchableObject.transform.position;
        // Only z is taken from the bowl anchor, putting the egg at the anchor's depth while x and
        // y stay where the move left them.
        position.z = m_BowlAnchor.position.z;
        m_TouchableObject.transform.position = position;
        m_TouchableObject.IsActive = true;
        // From here the egg can only be tapped, not dragged again.
        m_TouchableObject.IsDraggable = false;
        m_TapEnabled = true;
        if (m_Hint != null)
        {
            m_Hint.StartAnimation();
        }
    }

    protected override void OnAddIngredientsAnimationEnded()
    {
        base.OnAddIngredientsAnimationEnded();
        AttachEggContentToSpecialIngredient(); 
    }

    protected virtual void AttachEggContentToSpecialIngredient()
    {
        // The ingredient is added before the lookup, so the last added special ingredient of this
        // type can be found.
        AddIngredientToContainer(false);
        if(m_EggContent != null)
        {
            SpecialIngredient specialIngredientContainer = m_Bowl.BowlContentController.GetLastAddedSpecialIngredient(m_IngredientType);
            if(specialIngredientContainer != null)
            {
                specialIngredientContainer.AddIngredientVisual( m_EggContent );
            }
        }
    }

    protected override void UpdateState()
    {
        
    }
}

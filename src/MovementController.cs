/*
 * Base for objects dragged by a TouchController and then either dropped into a target zone or
 * animated back to where the drag started. It observes the controller, turns its touch
 * notifications into OnTouchBegan/Moved/Ended calls, tests the controller's x and y against a
 * drop-target collider, and drives position tweens that disable touches while they run.
 * m_DraggedToZone records a zone hit during the drag, which suppresses the return animation. It is
 * cleared only when a move-to-anchor tween finishes. While m_DragTargetCollider is null, no
 * position counts as inside the zone.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Abstract class for easy movement
/// </summary>
public abstract class MovementController : SubjectObserver 
{
    /// <summary>
    /// Applied to z on touch begin. The pre-drag position is stored first, so returning to it
    /// restores the original z.
    /// </summary>
    protected const float DRAG_Z_OFFSET                 = -20f;
    protected const float ANIMATION_TIME                = .3f;
    /// <summary>
    /// Reference distance: a tween covering this many units lasts m_AnimationTime seconds, and
    /// other distances scale linearly.
    /// </summary>
    protected const float ANIMATION_DISTANCE            = 400f;
    protected const float ROTATION_VELOCITY             = 500f;

    [SerializeField] protected float m_AnimationTime    = ANIMATION_TIME;

    protected TouchController        m_TouchController  = null;

    protected Vector3                m_InitialTouchControllerPosition;
    protected Vector3                m_DragTarget;
    protected BoxCollider            m_DragTargetCollider;
    protected InterpolationAnimation m_CurrentAnimation;
    protected bool                   m_DraggedToZone    = false;

    #region Properties

    public TouchController TouchController
    {
        get { return m_TouchController; }
        // Moves the observer registration from the previous controller to the new one, so
        // notifications come only from the current controller.
        set 
        {
            if (m_TouchController != null) 
            {
                m_TouchController.UnregisterObserver(this);
            }
            m_TouchController = value;
            m_TouchController.RegisterObserver(this);
        }
    }

    /// <summary>
    /// Write-only pass-through to the controller's IsActive; ignored while no controller is set.
    /// </summary>
    public virtual bool IsActive
    {
        set 
        {
            if (m_TouchController != null) 
            {
                m_TouchController.IsActive = value;
            }
        }
    }
    #endregion

    #region Event Handlers

    //Forwards touch events from the touch controller
    public override void OnNotify(ISubject subject, object args)
    {
        // Only notifications from a TouchController carrying a touch state are routed; other
        // subjects and payloads stop after the base handling.
        base.OnNotify(subject, args);
        //send in Touch Event
        if (subject is TouchController &&
            args is TouchableComponent.TouchableComponentState) 
        {
            switch ((TouchableComponent.TouchableComponentState)args) 
            {
                case TouchableComponent.TouchableComponentState.TouchBegan:
                    OnTouchBegan();
                    break;
                case TouchableComponent.TouchableComponentState.TouchMoved:
                    OnTouchMoved();
                    break;
                case TouchableComponent.TouchableComponentState.TouchEnded:
                    OnTouchEnded();
                    break;
            }
        }
    }

    #endregion

    #region Protected methods
    protected virtual void OnTouchBegan()
    {
        m_InitialTouchControllerPosition = m_TouchController.transform.position;
        m_TouchController.transform.position = new Vector3(m_TouchController.transform.position.x,
                                                           m_TouchController.transform.position.y,
                                                           m_TouchController.transform.position.z + DRAG_Z_OFFSET);
    }

    protected virtual void OnTouchMoved()
    {
        //Detect when magical drop target is overlapping
        if (IsInDraggingZone())
        {
            // Runs on every move inside the zone, so the flag is set as soon as the object enters,
            // even if it leaves before release; the base implementation ignores cancelTouches.
            OnDraggedInsideZone(true);
        }
    }

    protected virtual void OnTouchEnded()
    {
        if (IsInDraggingZone()) 
        {
            OnDraggedInsideZone();
        } 
        else 
        {
            OnDraggedOutsideZone();
        }
    }

    protected virtual bool IsInDraggingZone()
    {
        if (m_DragTargetCollider != null) 
        {
            // Takes the collider's own z so the drag depth offset cannot push the point outside
            // the bounds; only x and y decide.
            Vector3 center = new Vector3(m_TouchController.transform.position.x,
                                         m_TouchController.transform.position.y,
                                         m_DragTargetCollider.transform.position.z);
            return m_DragTargetCollider.bounds.Contains(center);
        }
        return false;
    }

    protected virtual void OnDraggedInsideZone(bool cancelTouches = false)
    {
        m_DraggedToZone = true;
    }

    protected virtual void OnDraggedOutsideZone()
    {
        // Skips the return animation if the object entered the zone at any point during this drag.
        if (!m_DraggedToZone)
        {
            MoveBackToAnchor(m_InitialTouchControllerPosition);
        }
    }

    protected virtual void MoveToAnchor(Vector3 targetPosition, bool cancelTouches = false)
    {
        // Touches stay disabled after this tween, because OnMovedToAnchor does not re-enable them.
        IsActive = false;
        if (cancelTouches)
        {
            //Cancel all touches since we want object to move
            TouchManager.Instance.CancelAllTouches();
        }

        float distance = Vector3.Distance(m_TouchController.transform.position, targetPosition);
        // E.g. with the default 0.3 s, a 200-unit move lasts 0.3 * 200 / 400 = 0.15 s; zero
        // distance gives a zero-length tween.
        float duration = m_AnimationTime * distance / ANIMATION_DISTANCE;

        m_CurrentAnimation = InterpolationAnimation.InterpolateObject(m_TouchController.gameObject,
                                                                      targetPosition,
                                                                      m_TouchController.transform.eulerAngles,
                                                                      m_TouchController.transform.localScale,
                                                                      duration,
            //Quad is a smooterhwalk like start and end. Extra cut animation frames are needed for smoother animation
                                                                      InterpolationAnimation.EaseInOutType.Quad,
                                                                      OnMovedToAnchor,
                                                                      true);
        m_CurrentAnimation._IsLocal = false;
        m_CurrentAnimation.StartAnimation();
    }

    protected virtual void OnMovedToAnchor(GameObject ingredientObject)
    {
        // Clears the zone flag so a later drag ending outside the zone animates back again.
        m_DraggedToZone = false;
    }

    protected virtual void MoveBackToAnchor(Vector3 targetPosition)
    {
        IsActive = false;
        float distance = Vector3.Distance(m_TouchController.transform.position, targetPosition);
        float duration = m_AnimationTime * distance / ANIMATION_DISTANCE;

        m_CurrentAnimation = InterpolationAnimation.InterpolateObject(m_TouchController.gameObject,
                                                                      targetPosition,
                                                                      m_TouchController.transform.eulerAngles,
                                                                      m_TouchController.transform.localScale,
                                                                      duration,
            //Quad is a smooterhwalk like start and end. Extra cut animation frames are needed for smoother animation
                                                                      InterpolationAnimation.EaseInOutType.Quad,
                                                                      OnMovedBackToAnchor,
                                                                      true);
        m_CurrentAnimation._IsLocal = false;
        m_CurrentAnimation.StartAnimation();
    }

    protected virtual void OnMovedBackToAnchor(GameObject ingredientObject)
    {
        // Re-enables touches only after the return tween finishes, so the object cannot be grabbed
        // mid-flight.
        IsActive = true;
    }

    protected virtual void Rotate(Vector3 angle, string callBack, 
                                  [Optional, DefaultParameterValue(iTween.EaseType.easeInOutQuad)] iTween.EaseType easeType)
    {
        Hashtable args = new Hashtable();
        args.Add("rotation", angle);                                    // rotation is required.  Can be a transform or vector3. this should be the desired rotation you wish to apply to the transform.
        args.Add("easetype", easeType);                                 // easetype method for animation
        // iTween's speed option makes the duration depend on how far the rotation has to turn.
        args.Add("speed", ROTATION_VELOCITY);     // rotation speed used instead of a fixed animation time
        // iTween calls the named method on oncompletetarget, which is this component's GameObject,
        // while the rotation runs on the controller's object; an empty name falls back to
        // OnRotationCompleted.
        args.Add("oncomplete", string.IsNullOrEmpty(callBack) ? 
                               "OnRotationCompleted" : callBack);       // the name of the function on the scrip that you want called when the tween completes
        args.Add("oncompletetarget", this.gameObject);                  //        | object that contains the oncomplete method |  | the caller object is used if not supplied

        iTween.RotateTo(m_TouchController.gameObject, args);            // kick off the animation by passing the hashtables.
    }

    protected virtual void OnRotationCompleted() {}
    #endregion
}

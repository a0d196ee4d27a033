/*
 * Base component for an item shown during a recipe step. A caller configures display position,
 * scale, side and the hide and move flags through SetupRecipeItem, then reports transitions
 * through OnItemDisplayed and OnItemHidden. Each of those sets the item state, runs a one-shot
 * delegate, then notifies observers with the new eItemState. Subclasses override the empty hooks
 * for step changes, copying, resetting and state updates. The shadow and inactivity helpers act on
 * companions that may be absent.
 */
using System.Security;

using UnityEngine;

public class RecipeItem : SubjectObserver {
    public enum eItemState { INACTIVE, DISPLAYED, HIDDEN }
    public delegate void StateEventDelegate();
    protected const string DEFAULT_DISPLAY_SFX = "";

    public Shadow m_Shadow;

    public bool m_MoveToAnchorOnStart;

    [SerializeField] protected GameObject m_DecoratingAnchor = null;

    public StateEventDelegate m_DisplayStateDelegate;
    public StateEventDelegate m_HiddenStateDelegate;

    /// <summary>
    /// Starts as INACTIVE, the enum's default value; OnItemDisplayed and OnItemHidden are the only
    /// writers here.
    /// </summary>
    protected eItemState m_ItemState;

    /// <summary>
    /// Set by callers through MarkedAsHiding; OnItemHidden clears it back to false.
    /// </summary>
    protected bool m_IsMarkedAsHiding = false;

    protected int m_State = 0;

    protected Vector3 m_DisplayPosition = Vector3.zero;
    protected bool m_DisplayedFromLeftSide = true;
    protected string m_DisplaySFX = string.Empty;
    protected bool m_ShouldHideOnPreviousStep = true;
    protected bool m_ShouldHideOnNextStep = true;
    protected bool m_ShouldMove = true;

    [SerializeField] protected string m_ItemID = string.Empty;
    protected string m_CopyFromID = string.Empty;
    protected Vector3 m_DisplayScale = Vector3.one;

    public string DisplaySFX { set { m_DisplaySFX = value; } }

    public bool DisplayFromLeftSide { get { return m_DisplayedFromLeftSide; } set { m_DisplayedFromLeftSide = value; } }
    public Vector3 DisplayPosition { get { return m_DisplayPosition; } set { m_DisplayPosition = value; } }
    public Vector3 DisplayScale { get { return m_DisplayScale; } set { m_DisplayScale = value; } }
    public bool ShouldHideOnPrevious { get { return m_ShouldHideOnPreviousStep; } }
    public bool ShouldHideOnNextStep { get { return m_ShouldHideOnNextStep; } }
    public bool ShouldMove { get { return m_ShouldMove; } }

    public bool MarkedAsHiding { get { return m_IsMarkedAsHiding; } set { m_IsMarkedAsHiding = value; } }
    public eItemState ItemState { get { return m_ItemState; } }

    public string ItemID { get { return m_ItemID; } set { m_ItemID = value; } }
    public string CopyFromID { get { return m_CopyFromID; } set { m_CopyFromID = value; } }
    public GameObject DecorativeAnchor { get { return m_DecoratingAnchor; } set { m_DecoratingAnchor = value; } }

    /// <summary>
    /// Drops both pending one-shot delegates so neither stays referenced after the object is
    /// destroyed.
    /// </summary>
    protected override void OnDestroy() {
        base.OnDestroy();
        m_DisplayStateDelegate = null;
        m_HiddenStateDelegate = null;
    }


    /// <summary>
    /// Does nothing when no InactivityObject is attached; otherwise sets its animation to NONE and
    /// stops it.
    /// </summary>
    public virtual void DisableInactivityAnimation() {
        InactivityObject inactivity = GetComponent<InactivityObject>();
        if (inactivity != null) {
            inactivity.m_InactivityAnimation = InactivityObject.InactivityAnimation.NONE;
            inactivity.StopAnimation();
        }
    }
    /// <summary>
    /// Without an argument the shake animation is used; like the disable path, it does nothing
    /// without an InactivityObject.
    /// </summary>
    public virtual void EnableInactivityAnimation( InactivityObject.InactivityAnimation inactivityAnimation = InactivityObject.InactivityAnimation.SHAKE_ANIMATION ) {
        InactivityObject inactivity = GetComponent<InactivityObject>();
        if (inactivity != null) {
            inactivity.m_InactivityAnimation = inactivityAnimation;
            inactivity.StartInactivityAnimation();
        }
    }

    /// <summary>
    /// Only stores the values and neither moves, scales nor changes the item state; omitted
    /// parameters leave the hide and move flags true.
    /// </summary>
    public virtual void SetupRecipeItem(Vector3 displayPosition, Vector3 displayScale, bool displayFromLeftSide,
        bool shouldHideOnPrevious = true, bool shouldHideOnNext = true, bool shouldMove = true) {
        m_DisplayPosition = displayPosition;
        m_DisplayScale = displayScale;
        m_ShouldHideOnPreviousStep = shouldHideOnPrevious;
        m_ShouldHideOnNextStep = shouldHideOnNext;
        m_DisplayedFromLeftSide = displayFromLeftSide;
        m_ShouldMove = shouldMove;
    }

    public virtual void OnStepChange() {}

    /// <summary>
    /// Base items never hold up exiting; subclasses may override this to return false.
    /// </summary>
    public virtual bool IsReadyToExit() { return true; }

    public virtual void OnItemDisplayed() {
        // A null or empty sound name plays nothing.
        if ( string.IsNullOrEmpty( m_DisplaySFX ) == false ) {
            AudioManager.Instance.PlaySFX( m_DisplaySFX, false, 0f );
        }

        m_ItemState = eItemState.DISPLAYED;

        StateEventDelegate displayStateDelegate = m_DisplayStateDelegate;
        m_DisplayStateDelegate = null;
        if ( displayStateDelegate != null ) {
            // The delegate runs before observers are notified, and is cleared before the call, so
            // one it sets inside itself is kept.
            displayStateDelegate();
        }

        NotifyObservers( m_ItemState );
    }
    public virtual void OnItemHidden() {
        m_ItemState = eItemState.HIDDEN;
        m_IsMarkedAsHiding = false;

        // Handled like the display delegate, so a hidden callback fires at most once per
        // assignment.
        StateEventDelegate hiddenStateDelegate = m_HiddenStateDelegate;
        m_HiddenStateDelegate = null;
        if ( hiddenStateDelegate != null ) {
            hiddenStateDelegate();
        }

        NotifyObservers( m_ItemState );
    }

    public virtual void Copy() {}

    public virtual void Reset() {}



    /// <summary>
    /// Both shadow methods do nothing when m_Shadow is null; activation clears the drag and moving
    /// flags, while deactivation sets moving and leaves IsDragged unchanged.
    /// </summary>
    public virtual void ActivateShadow() {
        if ( m_Shadow != null ) {
            m_Shadow.IsDragged = false;
            m_Shadow.IsMoving = false;
            m_Shadow.ExpandShadow = true;
        }
    }

    public virtual void DesactivateShadow() {
        if ( m_Shadow != null ) {
            m_Shadow.IsMoving = true;
            m_Shadow.ExpandShadow = false;
        }
    }

    public virtual void UpdateState(int stateIndex = 0) {}
}

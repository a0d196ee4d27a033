#pragma warning disable 0219

using System;
using UnityEngine;

/// <summary>
/// Class to handle objects that need to be touched and dragged around
/// Basically an object that needs to move. Ex. Oven, trays, icing, gift box food
/// </summary>
public class BakingTouchableObject : Subject, ITouchable
{
    //Enum for which axis it is locked at
    public enum eAxis
    {
        X_AND_Y = 0,    //Default value. Move along both axis
        X_ONLY,         //Lock at horizontal movement only
        Y_ONLY,         //Lock at only vertical movement
    }
    
    protected TouchableComponent m_TouchableComponent;
    [SerializeField]
    protected bool m_IsUniqueSelectableObject;      //flag here if the item can only be selected one at a time. When a new one is touched, the old ones will be deselected.
    protected float m_DeltaTime;
    [SerializeField]
	protected eAxis m_LockToAxis;                   //Axis to limit movement of this object to
    [SerializeField]
	protected bool m_IsActive = true;               //initial state of whether this object is active or not
    [SerializeField]
    protected bool m_HandleMultiTouch = true;       //Whether or not this object will handle multi touches
    [SerializeField]
    protected TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.Medium;     //Touch Priority when this object gets touched, higher priority
    [SerializeField]
    protected bool m_SwallowTouches = true;         //Whether or not to swallow touching when this object gets touched
	/*__________________________________SWYPE__________________*/
	protected Vector3 m_DraggingOffset = Vector3.zero;
	[SerializeField]
	protected bool m_IsDraggable = true;
	protected Vector3 m_LastTouchWorldPosition = Vector3.zero;
	/*_________________________________________________________*/
    
    #region Properties

	//Flag that determines whether this object is active to be interacted with or not
	public bool IsActive
	{
		get{ return m_IsActive; }
		set {
			// Disabling the collider as well stops raycasts from reaching an inactive object at
			// all.
			GetComponent<Collider>().enabled = value;
			m_IsActive = value;
		}
	}

    //whether or not the item can only be selected one at a time. When a new one is touched, the old ones will be deselected.
    public bool IsUniqueSelectable
    {
        get { return m_IsUniqueSelectableObject; }
    }

    public float DeltaTime
    {
        get { return m_DeltaTime; }
    }

	/*_________________________________SWYPE__________________*/
	public Vector3 LastTouchWorldPosition
	{
		get { return m_LastTouchWorldPosition; }
	}
	
	public Vector3 DraggingOffset
	{
		get { return m_DraggingOffset; }
	}

	public bool IsDraggable
	{
		get {return m_IsDraggable; }
		set { m_IsDraggable = value; }
	}
	/*_______________________________________________________*/

    public TouchHandler.Priority TouchPriority
    {
        get { return m_TouchPriority; }
    }
    #endregion
    
    #region Overrides

    protected virtual void Start()
    {
        RegisterTouchableComponent();
    }

    protected override void OnDestroy()
    {
        // Base teardown runs first, then the touch handler is released; the null check makes a
        // second unregister harmless.
        base.OnDestroy();
        UnregisterTouchableComponent();
    }
    #endregion

    void RegisterTouchableComponent()
    {
        // Handler settings are applied after registering because the handler exists only once the
        // component is registered.
        m_TouchableComponent = new TouchableComponent(this, true);
        m_TouchableComponent.RegisterTouchComponent(m_TouchPriority);
        m_TouchableComponent.getTouchHandler().m_swallowsTouches = m_SwallowTouches;
        m_TouchableComponent.getTouchHandler().m_HandleMultipleTouch = m_HandleMultiTouch;
    }

    void UnregisterTouchableComponent()
    {
        if (m_TouchableComponent != null)
        {
            m_TouchableComponent.UnregisterTouchComponent();
            m_TouchableComponent = null;
        }
    }

    #region TouchController
    public virtual bool OnTouchBegan(TouchEvent evt)
    {
        //Determine initial position when selected
        if (!m_IsActive)
            return false;

        // Screen z of 0 gives a world point on the camera's near plane; only x and y of it are
        // used below.
        Vector3 touchWorldPosition = CameraManager.Instance.MainCamera.ScreenToWorldPoint(new Vector3(evt.position.x, evt.position.y, 0f));
        // The offset keeps the object's own z, so dragging moves it only in x and y and the point
        // grabbed stays under the finger.
        m_DraggingOffset = transform.position - new Vector3(touchWorldPosition.x, touchWorldPosition.y, transform.position.z);
        m_DeltaTime = 0;
        m_LastTouchWorldPosition = touchWorldPosition;
        NotifyObservers(TouchableComponent.TouchableComponentState.TouchBegan);
        return true;
    }

    public virtual void OnTouchMoved(TouchEvent evt)
    {
        Vector3 touchWorldPosition = CameraManager.Instance.MainCamera.ScreenToWorldPoint(new Vector3(evt.position.x, evt.position.y, 0f));
		if (m_IsDraggable) 
		{
			//Perform dragging logic
			Vector3 targetPosition = new Vector3 (touchWorldPosition.x, touchWorldPosition.y, transform.position.z) + m_DraggingOffset;
			//Check if there is a locked axis
			if (m_LockToAxis == eAxis.X_ONLY) 
			{
				// Locking copies the current coordinate back, so the locked axis never changes
				// while dragging.
				targetPosition.y = transform.position.y;
			} 
			else if (m_LockToAxis == eAxis.Y_ONLY) 
			{
				targetPosition.x = transform.position.x;
			}
			transform.position = targetPosition;
		}
        // Delta time is stored before notifying so observers reading DeltaTime see this frame's
        // value.
        m_DeltaTime = evt.deltaTime;
        m_LastTouchWorldPosition = touchWorldPosition;
        NotifyObservers(TouchableComponent.TouchableComponentState.TouchMoved);
    }

	public virtual void OnTouchEnded(TouchEvent evt)
	{
        m_DeltaTime = evt.deltaTime;
        NotifyObservers(TouchableComponent.TouchableComponentState.TouchEnded);
	}
    #endregion
}

using UnityEngine;

/// <summary>
/// Shadow that follows its owner at a fixed offset, fades in or out with ExpandShadow, and while
/// dragged stays on the ground height captured when the drag began.
/// </summary>
public class Shadow : MonoBehaviour
{
	#region Constants
	
	/// <summary>
	/// The shadow expansion in second.
	/// </summary>
	protected const float SHADOW_EXPANSION_SPEED = 4.0f;
	#endregion
	
	#region Properties
	
	/// <summary>
	/// Gets or sets a value indicating whether we expand the shadow (fade in).
	/// </summary>
	public bool ExpandShadow { get; set; }
	
	/// <summary>
	/// Gets or sets a value indicating whether we move the shadow.
	/// </summary>
	public bool IsMoving { get; set; }
	
	/// <summary>
	/// Gets or sets a value indicating whether is dragged mode.
	/// </summary>
	public bool IsDragged 
	{
		get;
		set;
	}
	
	/// <summary>
	/// Gets or sets the initial position.
	/// </summary>
	public Vector3 InitialPosition 
	{
		get;
		set;	
	}
	
	/// <summary>
	/// Gets or sets the initial rotation.
	/// </summary>
	/// <value>
	/// The initial rotation.
	/// </value>
	public Quaternion InitialRotation 
	{
		get;
		set;	
	}
	#endregion
	
	#region Members
	
	/// <summary>
	/// The touchable object who owns the shadow .
	/// </summary>
	public BakingTouchableObject m_TouchableObject;
	
	/// <summary>
	/// offset position between the parent and the shadow.
	/// </summary>
	public Vector3 m_ShadowOffSet;

	/// <summary>
	/// Indicates whether the next drag is the first one since the shadow was reset.
	/// </summary>
	private bool m_FirstTimeDragOrMove;
	#endregion
	
	#region Methods
	
	/// <summary>
	/// Called when the MonoBehaviour is created 
	/// Mendatory to reajust the fading if we need to reuse it
	/// </summary>
	protected void Awake()
	{	
		InitialPosition = transform.position;
		InitialRotation = transform.rotation;
	
		// A zero offset set in the inspector counts as unset, so the placed local position becomes
		// the offset; a real offset of exactly zero cannot be configured.
		if(m_ShadowOffSet == Vector3.zero)
		{
			m_ShadowOffSet = transform.localPosition;
		}
	}
	
	/// <summary>
	/// Update this instance, called every frame.
	/// </summary>
	protected void Update () 
	{
		// Pause
		if (PauseManager.Instance.IsPaused) {
			return;
		} // if

		// Handles the fading
		if (ExpandShadow) 
		{
			// Alpha moves by SHADOW_EXPANSION_SPEED per second, so a full fade takes 1 / 4 = 0.25
			// s. One step may overshoot past 1 or below 0, and the next frame clamps it.
			if(renderer.material.color.a < 1.0f)
			{
				renderer.material.color = new Color(renderer.material.color.r,renderer.material.color.g,renderer.material.color.b,renderer.material.color.a + (SHADOW_EXPANSION_SPEED * Time.deltaTime)); 	
			}
			else if(renderer.material.color.a > 1.0f)
			{
				renderer.material.color = new Color(renderer.material.color.r,renderer.material.color.g,renderer.material.color.b,1.0f); 	
			}
		}
		else 
		{
			if(renderer.material.color.a > 0.0f)
			{
				renderer.material.color = new Color(renderer.material.color.r,renderer.material.color.g,renderer.material.color.b,renderer.material.color.a - (SHADOW_EXPANSION_SPEED * Time.deltaTime));
			}
			else if(renderer.material.color.a < 0.0f)
			{
				renderer.material.color = new Color(renderer.material.color.r,renderer.material.color.g,renderer.material.color.b,0.0f); 	
			}
		}
		
		// Shadow is dragged
		if (IsDragged) 
		{
			// The first dragged frame after a rest captures the current world position as the
			// ground height that the shadow then keeps.
			if(m_FirstTimeDragOrMove)
			{
				m_FirstTimeDragOrMove = false;
				InitialPosition = transform.position;
			}
			// While dragged, x follows the owner, and y and z are pinned to the offset in local
			// space before the world y is clamped below.
			transform.localPosition = new Vector3(transform.localPosition.x, m_ShadowOffSet.y, m_ShadowOffSet.z);
			
			if(m_TouchableObject != null)
			{
				// The shadow drops back to the captured height only when the owner has been lifted
				// above it, so it never rises with the object.
				if(m_TouchableObject.transform.position.y > InitialPosition.y)
				{
					transform.position = new Vector3(transform.position.x,InitialPosition.y , transform.position.z);
				}
			}
			else
			{
				transform.position = new Vector3(transform.position.x,InitialPosition.y , transform.position.z);
			}
			
		}
		else if (IsMoving) {
		
			transform.localPosition = new Vector3(m_ShadowOffSet.x, m_ShadowOffSet.y, m_ShadowOffSet.z);
		}
		else
		{
			// Resting re-arms the capture, so the next drag records a fresh ground height.
			m_FirstTimeDragOrMove = true;
			transform.localPosition = new Vector3(m_ShadowOffSet.x, m_ShadowOffSet.y, m_ShadowOffSet.z);
		}
		
		// The rotation is reset every frame so the shadow keeps its initial orientation whatever
		// the parent does.
		transform.rotation = InitialRotation;
	}
	
	#endregion
}

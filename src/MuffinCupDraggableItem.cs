/*
 * A draggable muffin cup. When it is dropped inside a zone, it records and disables the first
 * target collider that contains its position, and exposes that collider as CupHole so the step
 * view can move the cup into it.
 */
using UnityEngine;

public class MuffinCupDraggableItem : DraggableItem 
{
    public bool m_HandleMultiTouch;

	private BoxCollider2D m_LandedInCollider;
	private bool m_NeedReset = true;

	public BoxCollider2D CupHole
	{
		get
		{
			return m_LandedInCollider;
		}
	}

	protected override void Start ()
	{
		base.Start ();
		// Applies the inspector's multi-touch setting to the touch handler once the base Start has
		// run.
		m_TouchableComponent.getTouchHandler().m_HandleMultipleTouch = m_HandleMultiTouch;
	}

	public void Enable()
	{
		this.GetComponent<BoxCollider2D> ().enabled = true;
	}

	public void Disable()
	{
		this.GetComponent<BoxCollider2D> ().enabled = false;
	}

	/// <summary>
	/// Captures the initial position only on the first call. Later calls keep that first value.
	/// </summary>
	public override void ResetInitialPosition()
	{
		if(m_NeedReset == true)
		{
			m_NeedReset = false;
			m_InitialPosition = this.gameObject.transform.position;
		}

	}

	protected override void OnItemDropInsideZone()
	{
		// CupHole stays null when no target zone contains the cup's position.
		if(m_TargetZones != null)
		{
			foreach(BoxCollider2D collider in m_TargetZones)
			{
				if(collider.OverlapPoint(transform.position))
				{
					collider.enabled = false;
					m_LandedInCollider = collider;
					break;
				}
			}
			
		}

		base.OnItemDropInsideZone ();
	}
}

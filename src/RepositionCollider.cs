using UnityEngine;


/// <summary>
/// Keeps the BoxCollider's center on a target point along the enabled axes, and re-checks this
/// every frame.
/// </summary>
public class RepositionCollider : MonoBehaviour {
	
	[SerializeField] private bool 		m_RepositionToTransform = false;
	[SerializeField] private Transform 	m_TransformAnchor;

	private static readonly Vector3 WORLD_CENTER	= Vector3.zero;

	private BoxCollider	m_Collider;		// Collider refernce for easy get/set
	private Vector3		m_InitialSize 	= Vector3.one;

	[SerializeField] private bool		m_Horizontally	  = true;
	[SerializeField] private bool		m_Vertically	  = true;

	[SerializeField] private Vector3	m_RepositionToWorldPoint = WORLD_CENTER;

	#region Unity Events
	// Use this for initialization
	void Awake () {

		// Collider
		m_Collider = gameObject.GetComponent<BoxCollider>();

		// Without a BoxCollider, Update returns early and the size stays at Vector3.one.
		if ( m_Collider != null )
			m_InitialSize = m_Collider.size;
	}

	// Update is called once per frame
	void Update () {

		// There is no colider, nothing to do
		if ( m_Collider == null ) return;
		if ( !gameObject.activeInHierarchy ) return;

		// Is the collider centered?	
		if ( IsCentered() ) return;

		// The collider is not centered
		// Resize collider to original scale
		Vector3 scale = transform.lossyScale;
		// Dividing by lossyScale keeps the collider's world size at its Awake size. For example, a
		// size of 2 at scale 4 becomes 0.5. Depth is always reset to 1.
		m_Collider.size = new Vector3(m_InitialSize.x / scale.x, m_InitialSize.y / scale.y, 1);

		// Reposition collider
		Vector3 center = m_Collider.center;
		Vector3 newPoint = m_RepositionToWorldPoint;

		// The anchor is used only when the flag is set and the anchor is assigned. Otherwise the
		// fixed world point is used.
		if ( m_RepositionToTransform && m_TransformAnchor != null)
			newPoint = m_TransformAnchor.position;

        if (m_Horizontally)
			center.x = newPoint.x - transform.position.x;

		if (m_Vertically)
			center.y = newPoint.y - transform.position.y;

		m_Collider.center = center;
	}

	#endregion

	/// <summary>
	/// Check if the collider is centered
	/// </summary>
	/// <returns></returns>
	private bool IsCentered() {

		if ( m_Collider == null ) return true;

		bool isCentered = true;
		Vector3 colPosition = transform.position + m_Collider.center;
		Vector3 newPoint    = m_RepositionToWorldPoint;

		if ( m_RepositionToTransform && m_TransformAnchor != null )
			newPoint = m_TransformAnchor.position;

		// Only enabled axes are compared, so a disabled axis never triggers repositioning.
		if ( m_Horizontally && colPosition.x != newPoint.x ) isCentered = false;
		if ( m_Vertically	&& colPosition.y != newPoint.y ) isCentered = false;

		return isCentered;
	}
}

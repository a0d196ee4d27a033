/*
 * A kebab piece that can be threaded, grilled, glazed and sprinkled. Awake hides its burned,
 * grilled, glaze and sprinkle visuals, and the stage callbacks show them in turn: grilling fades
 * in the burned sprite, the end of threading enables the glaze canvas and moves the piece and its
 * children to the Eatable layer, and the end of icing enables sprinkles. Its box collider switches
 * between a configured smaller size and the parent's collider size, and clones copy that choice.
 */
using UnityEngine;

public class KebabThreadableObject : ThreadableObject
{
	private const string CANVAS_TEXTURE_PROPERTY_NAME = "_MainTex";
	private const string EATING_LAYER_NAME = "Eatable";

	[SerializeField] BudgeSprite m_BurnedAsset;
	[SerializeField] BudgeSprite m_GrilledAsset;
	[SerializeField] IcingCanvas m_GlazeCanvas;
	[SerializeField] SprinklesCanvas m_SprinkleCanvas;
	[SerializeField] bool m_InvertCanvasX;
	/// <summary>
	/// A zero size turns both collider switches into no-ops.
	/// </summary>
	[SerializeField] Vector2 m_SmallerColliderSize = new Vector2(125f, 125f);

	/// <summary>
	/// Grill ratio up to which no burn is shown; it can be set from outside but not read.
	/// </summary>
	private float m_CookThreshold = 0.5f;
	
	public float CookThreshold {set {m_CookThreshold = value;}}
	public Vector2 SmallerColliderSize {get {return m_SmallerColliderSize;} set {m_SmallerColliderSize = value;}}

	protected override void Awake()
	{
		base.Awake();
		Reset();
	}

	protected override void Start()
	{
		base.Start();
		SwitchToBigCollider();
	}

	private void Reset()
	{
		if (m_BurnedAsset != null)
		{
			m_BurnedAsset.gameObject.SetActive(false);
		}
		if (m_GrilledAsset != null)
		{
			m_GrilledAsset.gameObject.SetActive(false);
		}
		if (m_GlazeCanvas != null)
		{
			m_GlazeCanvas.gameObject.SetActive(false);
		}
		if (m_SprinkleCanvas != null)
		{
			m_SprinkleCanvas.gameObject.SetActive(false);
		}
	}

    public override void SetPerpendicularToTangent(Vector3 tangent)
	{

	}

    public override void Clone(ref ThreadableObject newThreadableObject)
    {
        base.Clone(ref newThreadableObject);
        if (newThreadableObject is KebabThreadableObject)
        {
            KebabThreadableObject clonedGameObj = (KebabThreadableObject)newThreadableObject;
            clonedGameObj.SmallerColliderSize = m_SmallerColliderSize;
            // The clone gets the small collider only when this object's collider is currently at
            // the small size in X and Y; any other size sends the clone to the parent's size. Z is
            // ignored by the Vector2 cast.
            if ((Vector2)this.GetComponent<BoxCollider>().size != m_SmallerColliderSize)
            {
                clonedGameObj.SwitchToBigCollider();
            }
            else
            {
                clonedGameObj.SwitchToSmallCollider();
            }
        }
    }

    public void SwitchToSmallCollider()
    {
        if (m_SmallerColliderSize != Vector2.zero)
        {
            BoxCollider _collider = this.GetComponent<BoxCollider>();
            // Only X and Y are compared; assigning the Vector2 converts it to a Vector3 with Z set
            // to 0.
            if (_collider != null && (Vector2)_collider.size != m_SmallerColliderSize)
            {
                _collider.size = m_SmallerColliderSize;
            }
        }
    }

    public void SwitchToBigCollider()
    {
        if (m_SmallerColliderSize != Vector2.zero && transform.parent != null)
        {
            BoxCollider _collider = this.GetComponent<BoxCollider>();
            BoxCollider _parentCollider = transform.parent.GetComponent<BoxCollider>();
            // Only a collider currently at the small size is enlarged, and it takes the parent's
            // full size, Z included.
            if (_collider != null && _parentCollider != null && (Vector2)_collider.size == m_SmallerColliderSize)
            {
                _collider.size = _parentCollider.size;
            }
        }
    }

	public void OnGrilling(float ratio)
	{
		if (m_BurnedAsset != null)
		{
			m_BurnedAsset.gameObject.SetActive(true);
			// Burn alpha stays 0 up to the threshold and then rises linearly to 1 at ratio 1; with
			// the default 0.5, a ratio of 0.75 gives (0.75 - 0.5) / 0.5 = 0.5.
			float alphaValue = ratio < m_CookThreshold ? 0f : (ratio - m_CookThreshold) / (1f - m_CookThreshold);
			m_BurnedAsset.color = new Color(m_BurnedAsset.color.r, m_BurnedAsset.color.g, m_BurnedAsset.color.b, alphaValue);
		}
	}

	public void OnFlipping()
	{
        // Negating Y mirrors the piece vertically, and a second call restores it.
        transform.localScale = new Vector3(transform.localScale.x, -transform.localScale.y, transform.localScale.z);
	}

	public void OnFailing()
	{

	}

	public void OnReset()
	{
		Reset();
	}

	public void OnGrillFinished()
	{

	}

	public void OnThreadingFinished()
	{
        EnableGlazeCanvas();
        SetLayer(EATING_LAYER_NAME);
	}

	public void OnIcingFinished()
	{
        EnableSprinklesCanvas();
	}

    protected override void SetRotation(TouchEvent evt)
    {
        
    }

	private void EnableGlazeCanvas()
	{
		if (m_GlazeCanvas != null)
		{
			m_GlazeCanvas.gameObject.SetActive(true);
			m_GlazeCanvas.Clear();
			
			Vector2 scaleVec = m_GlazeCanvas.m_Renderer.material.GetTextureScale(CANVAS_TEXTURE_PROPERTY_NAME);
			// For a horizontal mirror, the X scale is negated and the texture offset by the
			// original X scale so it still covers the same area; a scale of (1, 1) becomes (-1, 1)
			// with offset (1, 0). Without inversion the offset is reset to zero.
			Vector2 offsetVec = m_InvertCanvasX ? new Vector2(scaleVec.x, 0f) : Vector2.zero;
			
			if (m_InvertCanvasX)
			{
				scaleVec.x = scaleVec.x * -1;
			}
			
			m_GlazeCanvas.m_Renderer.material.SetTextureScale(CANVAS_TEXTURE_PROPERTY_NAME, scaleVec);
			m_GlazeCanvas.m_Renderer.material.SetTextureOffset(CANVAS_TEXTURE_PROPERTY_NAME, offsetVec);
			
			// The hint gets the same mapping so it lines up with the canvas.
			if (m_GlazeCanvas.m_Hint != null)
			{
				m_GlazeCanvas.m_Hint.renderer.material.SetTextureScale(CANVAS_TEXTURE_PROPERTY_NAME, scaleVec);
				m_GlazeCanvas.m_Hint.renderer.material.SetTextureOffset(CANVAS_TEXTURE_PROPERTY_NAME, offsetVec);
			}
		}
	}

	private void EnableSprinklesCanvas()
	{
		if (m_SprinkleCanvas != null)
		{
			m_SprinkleCanvas.gameObject.SetActive(true);
			m_SprinkleCanvas.Clear();
			
			// Sprinkles use a fixed unit scale instead of the material's current one, so the
			// inverted mapping is always scale (-1, 1) with offset (1, 0).
			Vector2 offsetVec = m_InvertCanvasX ? new Vector2(1f, 0f) : Vector2.zero;
			Vector2 scaleVec = m_InvertCanvasX ? new Vector2(-1f, 1f) : Vector2.one;
			
			m_SprinkleCanvas.m_Renderer.material.SetTextureScale(CANVAS_TEXTURE_PROPERTY_NAME, scaleVec);
			m_SprinkleCanvas.m_Renderer.material.SetTextureOffset(CANVAS_TEXTURE_PROPERTY_NAME, offsetVec);
			
			if (m_SprinkleCanvas.Hint != null)
			{
				m_SprinkleCanvas.Hint.renderer.material.SetTextureScale(CANVAS_TEXTURE_PROPERTY_NAME, scaleVec);
				m_SprinkleCanvas.Hint.renderer.material.SetTextureOffset(CANVAS_TEXTURE_PROPERTY_NAME, offsetVec);
			}
		}
	}
	
	private void SetLayer(string layerName)
	{
		// Passing true includes inactive children, and the returned list also holds the root's own
		// transform, so the root is set a second time.
		gameObject.layer = LayerMask.NameToLayer(layerName);
		foreach(Transform child in GetComponentsInChildren<Transform>(true))
        {
            child.gameObject.layer = LayerMask.NameToLayer(layerName);
        }
	}

}

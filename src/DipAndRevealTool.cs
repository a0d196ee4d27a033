/*
 * Dipping and spreading tool: it loads a spread layer from the bowl, then fades and shrinks that
 * layer as canvas coverage grows, and notifies EVENT_TOOL_SPREAD_DEPLETED when the alpha reaches
 * zero. Touches on the tool itself (OnTouch*) and touches forwarded from canvases
 * (UpdateToolPosition) both go through HandleTouchEvent. It moves the tool, drives hints and
 * sound, and passes the phase to the dipping controller while dipping is enabled.
 * Dipping-controller notifications swap in a clipping shader during the dip and block touches
 * while the controller animates. Init must run first to link the controller and bowl.
 */
using System;
using UnityEngine;

public class DipAndRevealTool : RevealingTool, IDippable
{
	public enum eFunction
	{
		NONE,
		DIPPING,
		REVEALING,
	}

	public const string		EVENT_TOOL_SPREAD_DEPLETED		= "ToolSpreadDepleted";
	
	private const string 	CLIP_HEIGHT_SHADER_NAME 		= "TelraTia/Clip Height";
	/// <summary>
	/// Default bottom and top values written to the clip shader's _PositionBottom and _PositionTop;
	/// the serialized fields below can override them.
	/// </summary>
	private const float 	CLIPPING_POSITION_MIN 			= -384f;
	private const float 	CLIPPING_POSITION_MAX 			= 384f;
	/// <summary>
	/// Default multiplier for both alpha and scale depletion per unit of coverage gained.
	/// </summary>
	private const float 	SPREAD_DEPLETION_SPEED 			= 2f;
	
	/// <summary>
	/// z every touch end and dip sequence end snaps the tool back to.
	/// </summary>
	public const float    	TOOL_FIXED_DEPTH                = -100f;

	[SerializeField]
	protected RevealToolDippingController m_DippingController = null;

	protected Bowl m_Bowl = null;

	[SerializeField]
	protected Transform m_SpreadingPoint = null;

	[SerializeField]
	protected Transform m_SpreadLayerAnchor = null;

	[SerializeField]
	protected Renderer m_SpreadLayer = null;

	/// <summary>
	/// Captured in Awake and restored by RevealDippingLayer, so each dip refills the layer to its
	/// authored size and colour.
	/// </summary>
	protected Vector3 m_InitialSpreadScale = Vector3.one;
	protected Color m_InitialSpreadColor = Color.white;

	[SerializeField]
	protected float m_DepletionSpeedAlpha = SPREAD_DEPLETION_SPEED;
	[SerializeField]
	protected float m_DepletionSpeedScale = SPREAD_DEPLETION_SPEED;
	
	protected eFunction 	m_CurrentFunction 	= eFunction.DIPPING;
	protected bool 			m_DippingEnabled 	= true;
	
	/// <summary>
	/// True while a drag began on the tool itself; UpdateToolPosition then ignores canvas-forwarded
	/// touches.
	/// </summary>
	protected bool			m_TouchComponentDragged = false;
	/// <summary>
	/// Set on MOVE_TO_DROP_ANCHOR and DRAG_SUCCESSFUL, cleared on BACK_TO_IDLE and
	/// DIP_SEQUENCE_COMPLETED. While set, HandleTouchEvent does nothing and returns false.
	/// </summary>
	protected bool			m_BlockTouches			= false;

	[SerializeField]
	private string m_ClipShaderForDipping  = CLIP_HEIGHT_SHADER_NAME;
	[SerializeField]
	private float m_ClipMin = CLIPPING_POSITION_MIN;
	[SerializeField]
	private float m_ClipMax = CLIPPING_POSITION_MAX;
	
	/// <summary>
	/// Shaders saved in renderer order when the clip shader goes on, restored by index when it
	/// comes off.
	/// </summary>
	private Shader[] 		m_OriginalShaders;
	[SerializeField]
	private Vector3 m_HintWorldPosition = new Vector3(0, 0, -200);
	
	public bool DippingEnabled 
	{
		get 
		{ 
			return m_DippingEnabled; 
		}

		set
		{
			m_DippingEnabled = value;
		}
	}
	
	protected void Awake()
	{
		m_DislayOnTouchOnly = false;
		
		if (null == m_DippingController)
		{
			// Falls back to a controller on the same GameObject when none was assigned.
			m_DippingController = gameObject.GetComponent<RevealToolDippingController>();
		}
		
		if (null != m_SpreadLayerAnchor)
		{
			m_InitialSpreadScale = m_SpreadLayerAnchor.localScale;
		}
		
		if (null != m_SpreadLayer && null != m_SpreadLayer.material)
		{
			m_InitialSpreadColor = m_SpreadLayer.material.color;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (null != m_DippingController)
		{
			m_DippingController.UnregisterObserver(this);	
		}
	}

	public void Init(Bowl bowl)
	{
		m_Bowl = bowl;

		InactivityManager.Instance.AddInactivityObject(gameObject);

		if (null != m_DippingController)
		{
			m_DippingController.RegisterObserver(this);
			m_DippingController.Init(m_Bowl);
			// The hint is reparented under the current flow view at a fixed world position.
			m_DippingController.ReparentHintTransform(FlowManager.Instance.CurrentView.transform, m_HintWorldPosition);
		}
	}

	/// <summary>
	/// Example: an increment of 0.05 with both speeds at 2 lowers alpha by 0.1 and x and y scale by
	/// 0.1. z is forced to 1.
	/// </summary>
	public void DepleteSpread(float completionIncrement)
	{
		if (null != m_SpreadLayer)
		{
			Color color = m_SpreadLayer.material.color;
			
			color.a -= completionIncrement * m_DepletionSpeedAlpha;
			
			// At zero alpha the layer is hidden, the sound stops and observers are told the spread
			// is gone; the colour is still written afterwards.
			if (color.a <= 0f)
			{
				HideDippingLayer();
				StopSFX();
				
				NotifyObservers(EVENT_TOOL_SPREAD_DEPLETED);
			}
			
			m_SpreadLayer.material.color = color;
		}
		
		if (null != m_SpreadLayerAnchor)
		{
			Vector3 currentScale = m_SpreadLayerAnchor.localScale;
			
			m_SpreadLayerAnchor.localScale = new Vector3(
				currentScale.x - completionIncrement * m_DepletionSpeedScale,
				currentScale.y - completionIncrement * m_DepletionSpeedScale,
				1f
			);
		}
	}
	
	public void UpdateToolFunction(eFunction newFunction)
	{
		m_CurrentFunction = newFunction;
		
		if (m_CurrentFunction == eFunction.DIPPING)
		{
			SetupForDipping();
		}
		else if (m_CurrentFunction == eFunction.REVEALING)
		{
			SetupForRevealing();
		}
	}

	/// <summary>
	/// Canvas-forwarded touches are ignored while the tool's own drag is active.
	/// </summary>
	public void UpdateToolPosition(TouchEvent evt)
	{
		if (m_TouchComponentDragged)
		{
			return;
		}

		HandleTouchEvent(evt);
	}

	public void SetInitialAnchorValues(Transform anchorTransform = null)
	{
		if (null != m_DippingController)
		{
			m_DippingController.SetInitialValues(anchorTransform);
		}
	}

	public void RegisterObserverToTool(IObserver observer)
	{
		RegisterObserver(observer);

		if (null != m_DippingController)
		{
			m_DippingController.RegisterObserver(observer);
		}
	}

	public void UnregisterObserverFromTool(IObserver observer)
	{
		UnregisterObserver(observer);
		
		if (null != m_DippingController)
		{
			m_DippingController.UnregisterObserver(observer);
		}
	}

	/// <summary>
	/// Enabling saves each renderer's shader, swaps in the clip shader and sets its bounds where
	/// the properties exist. Disabling restores the saved shaders only when the renderer count
	/// still matches.
	/// </summary>
	public void SetClippingShaderForDipping(bool enableMask)
	{
		Renderer[] renderers = m_ToolVisual.GetComponentsInChildren<Renderer>(true);
		
		if (null == renderers)
		{
			return;
		}
		
		if (enableMask)
		{
			m_OriginalShaders = new Shader[renderers.Length];
			
			int counter = 0;
			foreach (Renderer currentRenderer in renderers)
			{
				m_OriginalShaders[counter] = currentRenderer.material.shader;
				counter++;
				
				// Renderer.material gives each renderer its own material instance, so other users
				// of the shared material are unaffected.
				currentRenderer.material.shader = Shader.Find(m_ClipShaderForDipping);
				
				if (currentRenderer.material.HasProperty("_PositionBottom"))
				{
					currentRenderer.material.SetFloat("_PositionBottom", m_ClipMin);
				}
				
				if (currentRenderer.material.HasProperty("_PositionTop"))
				{
					currentRenderer.material.SetFloat("_PositionTop", m_ClipMax);
				}
			}
		}
		else
		{
			if (null != m_OriginalShaders && renderers.Length == m_OriginalShaders.Length)
			{
				int counter = 0;
				foreach (Renderer currentRenderer in renderers)
				{
					currentRenderer.material.shader = m_OriginalShaders[counter];
					counter++;
				}
			}
		}
	}

	/// <summary>
	/// While revealing, the tool is offset so the spreading point, not the pivot, sits under the
	/// finger. Example: spreading point 2 units left of the pivot and touch at x=10 puts the tool
	/// at x=12. z is kept from the current position.
	/// </summary>
	protected override void SetToolPosition(TouchEvent evt)
	{
		Vector3 newPosition = CameraManager.Instance.MainCamera.ScreenToWorldPoint(evt.position);
		
		Vector3 spreadingPositionToNewPosition = newPosition;
		if (m_CurrentFunction == eFunction.REVEALING)
		{
			spreadingPositionToNewPosition = newPosition - (m_SpreadingPoint.position - transform.position);
		}

		spreadingPositionToNewPosition.z = transform.position.z;

		transform.position = spreadingPositionToNewPosition;
	}

	/// <summary>
	/// Zeroes the visual's local x and y and adds them to the tool's local position instead,
	/// keeping the visual's z.
	/// </summary>
	protected virtual void CenterToolVisualToTouchableComponent()
	{
		Vector3 toolVisualLocalPosition = m_ToolVisual.localPosition;
		m_ToolVisual.localPosition = new Vector3(0f, 0f, toolVisualLocalPosition.z);
		
		Vector3 toolLocalPosition = transform.localPosition + new Vector3(toolVisualLocalPosition.x, toolVisualLocalPosition.y, 0f);
		transform.localPosition = toolLocalPosition;
	}

	protected virtual void SetupForDipping()
	{
		StopSFX();
		
		if (null != m_DippingController)
		{
			m_DippingController.DippingEnabled = true;
		}
	}
	
	protected virtual void SetupForRevealing()
	{
		if (null != m_DippingController)
		{
			m_DippingController.DippingEnabled = false;
		}
	}

	protected virtual void TouchPhaseBegan(TouchEvent evt)
	{
		StopInactivityHints();

		m_PlayerIsDragging = true;

		// The spreading sound plays only in the reveal function; dipping touches are silent.
		if (m_CurrentFunction == eFunction.REVEALING)
		{
			PlaySFX();
		}

		SetToolPosition(evt);
	}
	
	protected virtual void TouchPhaseMoved(TouchEvent evt)
	{
		SetToolPosition(evt);
	}
	
	protected virtual void TouchPhaseEnded(TouchEvent evt)
	{
		// The shake hint returns on every release; the dipping hint only in the dip function.
		StartInactivityHints(m_CurrentFunction == eFunction.DIPPING);

		StopSFX();

		m_PlayerIsDragging = false;
		
		ResetToolDepth();
	}
	
	protected virtual void TouchPhaseCancelled(TouchEvent evt)
	{
		TouchPhaseEnded(evt);
	}

	/// <summary>
	/// Returns false only when touches are blocked. Stationary phases get no handler but are still
	/// passed to the dipping controller.
	/// </summary>
	private bool HandleTouchEvent(TouchEvent evt)
	{
		if (m_BlockTouches)
		{
			return false;
		}

		switch (evt.phase)
		{
			case TouchPhase.Began:
				TouchPhaseBegan(evt);
				break;

			case TouchPhase.Moved:
				TouchPhaseMoved(evt);
				break;

			case TouchPhase.Ended:
				TouchPhaseEnded(evt);
				break;

			case TouchPhase.Canceled:
				TouchPhaseCancelled(evt);
				break;
		}

		// DippingEnabled is cleared after revealing completes, so the controller then stops seeing
		// touches.
		if (null != m_DippingController && m_DippingEnabled)
		{
			m_DippingController.HandleTouchEvent(evt.phase);
		}

		return true;
	}

	private void StartInactivityHints(bool startDippingHint = false)
	{
		EnableInactivityAnimation(InactivityObject.InactivityAnimation.SHAKE_ANIMATION);
		
		if (null != m_DippingController && startDippingHint)
		{
			m_DippingController.StartHint();
		}
	}
	
	private void StopInactivityHints()
	{
		DisableInactivityAnimation();
		
		if (null != m_DippingController)
		{
			m_DippingController.StopHint();
		}
	}

	private void ResetToolDepth()
	{
		Vector3 currentPosition = transform.position;
		currentPosition.z = TOOL_FIXED_DEPTH;

		transform.position = currentPosition;
	}
	
	/*
	 * IObserver
	 */
	public override void OnNotify (ISubject subject, object args)
	{
		// Only RevealToolDippingController notifications change the tool; other subjects fall
		// through to the base handling.
		base.OnNotify (subject, args);

		if (null != subject)
		{
			if (subject is RevealToolDippingController)
			{
				if (args is DippingController.eDippingState)
				{
					DippingController.eDippingState state = (DippingController.eDippingState) args;

					switch (state)
					{
						case DippingController.eDippingState.DIP_IN:
							// The clip shader is on only between DIP_IN and DIP_OUT.
							SetClippingShaderForDipping(true);
							break;
						
						case DippingController.eDippingState.DIP_OUT:
							SetClippingShaderForDipping(false);
							break;
						
						case DippingController.eDippingState.MOVE_TO_DROP_ANCHOR:
							m_BlockTouches = true;
							break;
					}
				}
				else if (args is DippingController.eDippingEvent)
				{
					DippingController.eDippingEvent eventReceived = (DippingController.eDippingEvent) args;
					switch (eventReceived)
					{
						case DippingController.eDippingEvent.BACK_TO_IDLE:
							m_BlockTouches = false;
						break;

						case DippingController.eDippingEvent.DRAG_SUCCESSFUL:
							m_BlockTouches = true;
						break;
						
						case DippingController.eDippingEvent.DIP_SEQUENCE_COMPLETED:
							m_BlockTouches = false;
							// After the dip sequence the tool returns to its fixed depth and
							// accepts touches again.
							ResetToolDepth();
						break;
					}
				}
			}
		}
	}

	/*
	 * IMovableItem
	 */
	public override bool OnTouchBegan (TouchEvent evt)
	{
		// A handled begin marks the tool as dragged by itself, which mutes canvas-forwarded
		// touches until the end.
		m_TouchComponentDragged = HandleTouchEvent(evt);
		return m_TouchComponentDragged;
	}

	public override void OnTouchMoved(TouchEvent evt)
	{
		HandleTouchEvent(evt);
	}

	public override void OnTouchEnded(TouchEvent evt)
	{
		// Cleared before the end phase runs, so canvas touches are accepted again right after.
		m_TouchComponentDragged = false;
		HandleTouchEvent(evt);
	}

	/*
	 * IDippable
	 */
	public virtual void RevealDippingLayer(Color color)
	{
		// Restores the scale and colour captured in Awake and shows the layer, so it starts full
		// before DepleteSpread works on it.
		if (null != m_SpreadLayerAnchor)
		{
			m_SpreadLayerAnchor.localScale = m_InitialSpreadScale;
		}

		if (null != m_SpreadLayer)
		{
			m_SpreadLayer.material.color = m_InitialSpreadColor;
			m_SpreadLayer.enabled = true;
		}
	}

	public virtual void HideDippingLayer()
	{
		if (null != m_SpreadLayer)
		{
			m_SpreadLayer.enabled = false;
		}
	}

	public virtual bool IsDipped()
	{
		// Requires m_SpreadLayer to be assigned; there is no null check here.
		return m_SpreadLayer.enabled;
	}
}

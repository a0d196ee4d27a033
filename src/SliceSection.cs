/*
 * Represents one cut line between two tips and follows a CuttingTool attached through Init. Tool
 * events drive it: touch begin stops the hint, each move updates the overlay clipping to follow
 * the blade, reaching the target finishes the section, and a stopped cut restarts the hint after
 * HINT_RESET_TIME. The hint is an arrow moved by iTween along a child path, and its position
 * drives the line layer's clip. Finishing clips the overlay fully, disables the tool, optionally
 * moves the cut piece, cancels touches and notifies this section's own observers with null.
 * Setting IsEnabled starts the hint, or detaches from the tool and stops it.
 */
using UnityEngine;
using System;
using System.Collections;


public class SliceSection : SubjectObserver {

	public Transform m_StartTip;
	public Transform m_EndTip;
	
	public Renderer m_LineLayer;
	public Renderer m_OverlayLayer;
	
	public Transform m_DepthTransform;
	
	public const string HORIZONTAL_CLIP_SHADER = "Landano Studios/Generic Clip Width Color";
	public const string VERTICAL_CLIP_SHADER = "Landano Studios/Generic Clip Height Color";
	
	public const string HINT_ARROW_PREFAB = "Prefabs/GameScene/Hints/HintArrow";
	public const float HINT_VELOCITY = 300;
	private const float CUT_DISPLACEMENT_TIME = 0.5f;
	protected const float HINT_RESET_TIME = 1.0f;
	
	public GameObject m_SlicePiece;
	public float m_BladeWidth;
	
	[SerializeField]
	protected bool m_IsHorizontal = false;
	protected bool m_IsEnabled = false;
	
	[SerializeField]
	protected Vector3 m_CutDisplacement = Vector3.zero;

	/// <summary>
	/// Static, so a single arrow is shared by every section; each StartHint reparents it, and
	/// destroying any section destroys it.
	/// </summary>
	protected static GameObject m_HintArrow;
	protected iTweenPath m_HintPath;
	
	public float m_HintVelocity = HINT_VELOCITY;
	
	protected CuttingTool m_CuttingTool;
	
	protected Transform m_MinTip;
	protected Transform m_MaxTip;
	
	[SerializeField]
	protected bool m_MoveOnCut = false;
	
	protected InterpolationAnimation m_DisplacementAnimation;
	
	protected float m_HintTimer = 0;
	protected bool m_IsRestartingTimer = false;
	
	protected bool m_HintPlaying;
	
	public bool IsEnabled {
		get {
			return m_IsEnabled;
		}
		set {
			m_IsEnabled = value;
			if(m_IsEnabled) {
				StartHint();
			} else {
				// Unregistering here stops a disabled section from reacting to later tool events.
				if(m_CuttingTool != null) {
					m_CuttingTool.UnregisterObserver(this);
					m_CuttingTool = null;
				}
				
				StopHint();
			}
		}
	}
	
	public bool IsHorizontal {
		get {
			return m_IsHorizontal;
		}
	}
	
	public Transform CurrentTip {
		get {
			return m_StartTip;
		}
	}
	
	protected virtual void Awake() {
		string clipShader = HORIZONTAL_CLIP_SHADER;
		if(!m_IsHorizontal)
			clipShader = VERTICAL_CLIP_SHADER;

		m_HintPath = GetComponentInChildren<iTweenPath>();

		// Runs before Reset, which reads m_MinTip and m_MaxTip; Awake precedes Start, where Reset
		// is called.
		SetClipTransform();
		
		Shader cuttingClipShader = Shader.Find(clipShader);
		// Only the line layer's shader is replaced; the overlay keeps the shader of its own
		// material.
		if(m_LineLayer != null)
			m_LineLayer.material.shader = cuttingClipShader;
	}

	protected override void Start() {
		base.Start();

		Reset();	
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		
		// destroy hint arrow object
		if(m_HintArrow != null) {
			GameObject.DestroyImmediate(m_HintArrow.gameObject);
			m_HintArrow = null;
		}
		
		// unregister this observer from the cutting tool
		if(m_CuttingTool != null) {
			m_CuttingTool.UnregisterObserver(this);
			m_CuttingTool = null;			
		}

		m_StartTip = null;
		m_EndTip = null;
		m_LineLayer = null;
		m_OverlayLayer = null;
		m_SlicePiece = null;
		m_HintArrow = null;
		m_HintPath = null;
		
		// stop displacement animation
		if(m_DisplacementAnimation != null) {
			m_DisplacementAnimation.m_InterpolationCompleteDelegate = null;
			m_DisplacementAnimation.StopAnimation(true);
			m_DisplacementAnimation = null;
		}
	}

	protected virtual void Update () {
		
		// exit update if paused
		if(PauseManager.Instance.IsPaused)
			return;

		// timer
		if(m_IsRestartingTimer) {
			m_HintTimer += Time.deltaTime;
			// Only RestartHint sets the timer running; StartHint clears it, so this fires once per
			// restart.
			if(m_HintTimer >= HINT_RESET_TIME) {
				StartHint();
			}
		}
	}
	
	/// <summary>
	/// Spans the overlay clip from the min tip to the max tip along the cut axis, writing whichever
	/// of the Min/Max or Bottom/Top property names the material has.
	/// </summary>
	public virtual void Reset() {
		// reset shader material
		if(m_OverlayLayer != null) {
			if(m_OverlayLayer.material.HasProperty("_PositionMin")) {
				m_OverlayLayer.material.SetFloat("_PositionMin", m_IsHorizontal?m_MinTip.position.x:m_MinTip.position.y);
			} else if(m_OverlayLayer.material.HasProperty("_PositionBottom")) {
				m_OverlayLayer.material.SetFloat("_PositionBottom", m_IsHorizontal?m_MinTip.position.x:m_MinTip.position.y);
			}
			if(m_OverlayLayer.material.HasProperty("_PositionMax")) {
				m_OverlayLayer.material.SetFloat("_PositionMax", m_IsHorizontal?m_MaxTip.position.x:m_MaxTip.position.y);
			} else if(m_OverlayLayer.material.HasProperty("_PositionTop")) {
				m_OverlayLayer.material.SetFloat("_PositionTop", m_IsHorizontal?m_MaxTip.position.x:m_MaxTip.position.y);
			}
		}
	}
	
	public virtual void Init(CuttingTool cuttingTool) {
		m_CuttingTool = cuttingTool;
		m_CuttingTool.m_TouchableObject.IsActive = true;

		// A blade width of zero or less means the tool's blade width is used.
		if(m_BladeWidth <= 0) {
			m_BladeWidth = m_CuttingTool.BladeWidth;
		}

		if(m_CuttingTool != null) {
			m_CuttingTool.RegisterObserver(this);
		}
	}
	
	/// <summary>
	/// Horizontal cuts move the lower bound to the tool x plus blade width and keep the upper bound
	/// at the max tip; vertical cuts keep the lower bound at the min tip less blade width and move
	/// the upper bound to the tool y less blade width. Example: horizontal, tool x 40, blade 5
	/// gives a lower bound of 45.
	/// </summary>
	public virtual void UpdateClipping() {
		if(m_OverlayLayer != null) {
			if(m_OverlayLayer.material.HasProperty("_PositionMin")) {
				// blade width is added to the actual position because the clipping must stop in the middle of the blade.
				m_OverlayLayer.material.SetFloat("_PositionMin", m_IsHorizontal?m_CuttingTool.transform.position.x + m_BladeWidth:m_MinTip.position.y - m_BladeWidth);
			} else if(m_OverlayLayer.material.HasProperty("_PositionBottom")) {
				m_OverlayLayer.material.SetFloat("_PositionBottom", m_IsHorizontal?m_CuttingTool.transform.position.x + m_BladeWidth:m_MinTip.position.y - m_BladeWidth);
			}
			if(m_OverlayLayer.material.HasProperty("_PositionMax")) {
				m_OverlayLayer.material.SetFloat("_PositionMax", m_IsHorizontal?m_MaxTip.position.x + m_BladeWidth:m_CuttingTool.transform.position.y - m_BladeWidth);
			} else if(m_OverlayLayer.material.HasProperty("_PositionTop")) {
				m_OverlayLayer.material.SetFloat("_PositionTop", m_IsHorizontal?m_MaxTip.position.x + m_BladeWidth:m_CuttingTool.transform.position.y - m_BladeWidth);
			}
		}
	}
	
	protected virtual void OnToolMoved() {
		UpdateClipping();
	}

	/// <summary>
	/// Clipping completes before the tool is disabled, and touches are cancelled so no further
	/// touch events arrive for this cut.
	/// </summary>
	protected virtual void OnSliceSectionFinished() {	
		
		// auto complete the clipping
		AutoCompleteSliceSection();
		
		// disable the cutting tool
		m_CuttingTool.EnableAppliance(false);
		
		if(m_MoveOnCut) {
			MoveCutSection();
		}
		
		m_CuttingTool.m_TouchableObject.IsActive = false;
		
		TouchManager.Instance.CancelAllTouches();
		
		StopHint();
		
		// Observers receive null args on completion, unlike the tool's enum events.
		NotifyObservers( null );
	}

	protected virtual void AutoCompleteSliceSection() {
		// reset shader material
		if(m_OverlayLayer != null) {
			if(m_OverlayLayer.material.HasProperty("_PositionMax")) {
				// float.MinValue puts the upper bound below any lower bound.
				m_OverlayLayer.material.SetFloat("_PositionMax", float.MinValue);
			} else if(m_OverlayLayer.material.HasProperty("_PositionTop")) {
				m_OverlayLayer.material.SetFloat("_PositionTop", float.MinValue);
			}
		}
	}
	
	protected virtual void StartHint(bool force = false) {
		// Calls made while the hint is already playing are ignored unless forced, which is how
		// OnHintCompleted loops it.
		if(!m_HintPlaying || force) {
			// started playing
			m_HintPlaying = true;

			m_LineLayer.gameObject.SetActive( true );
			
			m_IsRestartingTimer = false;

			if(m_HintArrow == null) {
				// initialize arrow hint if it doesn't exist
				// load object from a resource folder
				
				GameObject prefab = Resources.Load(HINT_ARROW_PREFAB) as GameObject;
				if(prefab == null) {
					Debug.LogError(System.String.Format("Hint arrow prefab ({0}) is null.", HINT_ARROW_PREFAB), gameObject);
					return;
				}
				m_HintArrow = Instantiate(prefab) as GameObject;
			}
			
			m_HintArrow.transform.parent = transform;
			// The arrow starts at the first path node, and OnHintUpdated below syncs the clip to
			// it before the tween moves it.
			m_HintArrow.transform.position = m_HintPath.GetWorldSpaceNodes()[0];
			m_HintArrow.SetActive(true);
			
			// reset shader material
			m_LineLayer.material.SetFloat("_PositionMin", float.MinValue);
	
			Hashtable itweenParams = new Hashtable();
			itweenParams.Add( "path", m_HintPath.GetWorldSpaceNodes() );
			itweenParams.Add( "movetopath", false );
			itweenParams.Add( "axis", "x" );
			itweenParams.Add( "easetype", iTween.EaseType.linear );
			itweenParams.Add( "speed", HINT_VELOCITY );
			itweenParams.Add( "orienttopath", true );
			itweenParams.Add( "oncomplete", "OnHintCompleted" );
			itweenParams.Add( "oncompletetarget", gameObject );
			itweenParams.Add( "onupdate", "OnHintUpdated" );
			itweenParams.Add( "onupdatetarget", gameObject );
			
			iTween.MoveTo( m_HintArrow, itweenParams );
			OnHintUpdated();
		}
	}
	
	/// <summary>
	/// Keeps the hint hidden state as it is and lets Update call StartHint once HINT_RESET_TIME
	/// seconds pass.
	/// </summary>
	protected virtual void RestartHint() {

		m_HintPlaying = false;		
		m_HintTimer = 0;
		m_IsRestartingTimer = true;
	}
	
	protected virtual void StopHint() {
		m_HintPlaying = false;
		
		m_LineLayer.gameObject.SetActive( false );
		
		m_IsRestartingTimer = false;
		m_HintTimer = 0;
		if(m_HintArrow != null) {
			m_HintArrow.SetActive(false);
			iTween arrowTween = m_HintArrow.GetComponent<iTween>();
			if(arrowTween != null) {
				// Removing the iTween component halts the arrow's movement so a later StartHint
				// begins a fresh tween.
				GameObject.DestroyImmediate(arrowTween);
				arrowTween = null;
			}
		}
	}
	
	protected virtual void OnHintUpdated() {
		// update the clipping shader parameters
		float clipPosition = m_IsHorizontal ? m_HintArrow.transform.position.x : m_HintArrow.transform.position.y;
		// The line layer's upper clip bound follows the arrow along the cut axis.
		m_LineLayer.material.SetFloat("_PositionMax", clipPosition);
		
	}
	
	protected virtual void OnHintCompleted() {
		// reset hint
		StartHint(true);
	}
	
	protected virtual void SetClipTransform() {
		// store references to bottom and upper clipping transforms, which will be used for displacement and clip calculation
		if(m_IsHorizontal)
			m_MinTip = m_StartTip.position.x < m_EndTip.position.x ? m_StartTip : m_EndTip;
		else
			m_MinTip = m_StartTip.position.y < m_EndTip.position.y ? m_StartTip : m_EndTip;
		
		// If both tips sit at the same coordinate, the end tip becomes min and the start tip max.
		m_MaxTip = m_MinTip == m_StartTip ? m_EndTip : m_StartTip;
	}
	
	protected virtual void MoveCutSection() {
		if(m_SlicePiece != null) {
			// Target is the piece's current world position plus m_CutDisplacement; _IsLocal false
			// below keeps the move in world space.
			Vector3 displacementLocation = m_SlicePiece.transform.position + m_CutDisplacement;
			
			m_DisplacementAnimation = InterpolationAnimation.InterpolateObject(m_SlicePiece, displacementLocation, 
																				m_SlicePiece.transform.localEulerAngles, m_SlicePiece.transform.localScale, 
																				CUT_DISPLACEMENT_TIME,
																				InterpolationAnimation.EaseInOutType.Quad, null, true);
			m_DisplacementAnimation._IsLocal = false;
		
			m_DisplacementAnimation.StartAnimation();
		}
	}
	
	public override void OnNotify(ISubject subject, object args) {
		
		base.OnNotify (subject, args);
		
		// Only enum events from a CuttingTool are handled; other subjects and args are ignored.
		if(subject is CuttingTool && args is CuttingTool.eCuttingEvents) {
			switch((CuttingTool.eCuttingEvents)args) {
			case CuttingTool.eCuttingEvents.ToolTouchBegan:
				StopHint();
				break;
			case CuttingTool.eCuttingEvents.ToolMoved:
				OnToolMoved();
				break;
			case CuttingTool.eCuttingEvents.TargetReached:
				OnSliceSectionFinished();
				break;
			case CuttingTool.eCuttingEvents.CuttingStopped:
				RestartHint();
				break;
			default:
				break;	
			}
		}
	}
}

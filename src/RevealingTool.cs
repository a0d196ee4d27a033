/*
 * Moves a tool visual under the player's finger, with its own touch registration rather than
 * notifications. Touch begin shows the visual when it is set to appear only on touch, stops the
 * inactivity animation, positions the tool and starts the sounds. Touch end restores the shake
 * animation, stops the sounds and hides the visual again. Sounds are a looping start/loop/end set
 * under the "REVEALING" key plus random clips that chain into one another while dragging
 * continues.
 */
using UnityEngine;
using LandanoStudios.Math;

public class RevealingTool : ApplianceTool, ITouchable {

	public AudioClip[] m_RandomSFX;
	public AudioClip m_SFXStart;
	public AudioClip m_SFXLoop;
	public AudioClip m_SFXEnd;

	public BakingTouchableObject m_TouchableObject;
	public TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.Lowest;
	public bool m_SwallowsTouches = false;

	public Texture2D m_BrushTexture;
	public Transform m_ToolVisual;

	public float m_InLineBrushScale = 1f;
	public float m_OutLineBrushScale = 1f;

	[SerializeField]
	protected bool m_DislayOnTouchOnly = false;
	[SerializeField]
	protected bool m_HandleMultiTouch = true;

	protected TouchableComponent m_TouchableComponent;
	protected bool m_PlayerIsDragging = false;
	protected bool m_SFXIsPlaying = false;

	protected override void Start() {
		base.Start();
		
		// The touch handler exists only after registration, so the swallow and multi-touch
		// settings are applied just after it.
		m_TouchableComponent = new TouchableComponent(this, true);

		m_TouchableComponent.RegisterTouchComponent(m_TouchPriority);
		m_TouchableComponent.getTouchHandler().m_swallowsTouches = m_SwallowsTouches;
		m_TouchableComponent.getTouchHandler().m_HandleMultipleTouch = m_HandleMultiTouch;

		InactivityManager.Instance.AddInactivityObject(this.gameObject);
		InactivityManager.Instance.StartInactivityObject();

		if(m_DislayOnTouchOnly) {
			// hide display layer
			m_ToolVisual.gameObject.SetActive(false);
		}
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		StopSFX();

		if(m_TouchableComponent != null) {
			m_TouchableComponent.UnregisterTouchComponent();
		}
		m_BrushTexture = null;
		m_ToolVisual = null;
	}

	protected virtual void SetToolPosition(TouchEvent evt) {
		Vector3 toolPosition = CameraManager.Instance.MainCamera.ScreenToWorldPoint(evt.position);
		// Keeps the visual's own depth and takes only x and y from the touch.
		toolPosition.z = m_ToolVisual.transform.position.z;
		m_ToolVisual.transform.position = toolPosition;
	}

	protected virtual void PlaySFX()
	{
		// Plays only while dragging and when no random clip is active; m_SFXIsPlaying blocks
		// repeats during a chain.
		if(m_SFXIsPlaying == false && m_PlayerIsDragging)
		{
			m_SFXIsPlaying = true;

			if(m_SFXLoop != null && AudioManager.Instance.IsLoopingSFXPlaying("REVEALING") == false)
			{
				AudioManager.Instance.PlayLoopingSFX("REVEALING", m_SFXStart, m_SFXLoop, m_SFXEnd, 1.0f, false);
			}
			if(m_RandomSFX != null && m_RandomSFX.Length > 0)
			{
				// PlayNextSFX is passed as the completion callback, so each random clip starts the
				// next one.
				AudioManager.Instance.PlayRandomSFX(m_RandomSFX, PlayNextSFX);
			}
		}
	}

	protected virtual void PlayNextSFX()
	{
		// Clears the guard so PlaySFX can start another clip; once dragging stops, PlaySFX does
		// nothing and the chain ends.
		m_SFXIsPlaying = false;
		PlaySFX();
	}

	protected virtual void StopSFX()
	{
		m_SFXIsPlaying = false;

		// OnDestroy also calls this, and the audio manager may already be gone then, so the check
		// avoids creating it.
		if(AudioManager.IsInstanceNull == false)
		{
			AudioManager.Instance.StopLoopingSFX("REVEALING");
			if(m_RandomSFX != null && m_RandomSFX.Length > 0)
			{
				AudioManager.Instance.StopRandomSFX();
			}
		}
	}
	#region Touch Events

	public virtual bool OnTouchBegan(TouchEvent evt) {
		if(m_DislayOnTouchOnly) {
			// show display layer
			m_ToolVisual.gameObject.SetActive(true);
		}
		DisableInactivityAnimation();
		SetToolPosition(evt);
		m_PlayerIsDragging = true;
		PlaySFX();
		return true;
	}
	
	public virtual void OnTouchMoved(TouchEvent evt) {
		SetToolPosition(evt);
	}

	public virtual void OnTouchEnded(TouchEvent evt) {
		EnableInactivityAnimation(InactivityObject.InactivityAnimation.SHAKE_ANIMATION);
		m_PlayerIsDragging = false;
		StopSFX();

		if(m_DislayOnTouchOnly) {
			// hide display layer
			m_ToolVisual.gameObject.SetActive(false);
		}
	}
	#endregion
}

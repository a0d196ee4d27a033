using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Special order hint.
/// </summary>
public class SpecialOrderHint : Observer {

	#region Constants
	/// <summary>
	/// The special order display duration in second.
	/// </summary>
	private const float SPECIAL_ORDER_DISPLAY_DURATION = 0.5f;
	
	/// <summary>
	/// The min displayed duration in second.
	/// </summary>
	private const float MIN_DISPLAYED_DURATION = 3.0f;
	#endregion

	#region Members

	/// <summary>
	/// The touch blocker.
	/// </summary>
	public UIButton m_TouchBlocker;
	
	/// <summary>
	/// The displayed anchor which is the position the hint when its displayed.
	/// </summary>
	public Transform m_DisplayedAnchor;
	
	/// <summary>
	/// The special order item to display.
	/// </summary>
	private SpecialOrderItem m_SpecialOrderItem;
	
	/// <summary>
	/// The requests.
	/// </summary>
	private List<SpecialOrderRequest> m_Requests;

	/// <summary>
	/// The on hidden delegate.
	/// </summary>
	private InterpolationAnimation.InterpolationCompleteDelegate m_OnHiddenDelegate;
	
	/// <summary>
	/// Indicate if the hint has been displayed.
	/// </summary>
	private bool m_IsHintDisplayed;

	/// <summary>
	/// The current displayed duration.
	/// </summary>
	private float m_CurrentDisplayedDuration;
	#endregion
	
	/// <summary>
	/// Method called at the very beginning, used for variable initialization.
	/// </summary>
	private void Awake ()
	{
		if (m_TouchBlocker != null) {
			m_TouchBlocker.gameObject.SetActive(false);
			m_TouchBlocker.RegisterObserver(this);
		}
	}
	
	/// <summary>
	/// Method called every frame.
	/// </summary>
	private void Update ()
	{
		// Pause
		if (PauseManager.Instance.IsPaused) {
			return;
		}
		
		if (m_IsHintDisplayed) 
		{
			m_CurrentDisplayedDuration -= Time.deltaTime;
			if(m_CurrentDisplayedDuration <= 0.0f)
			{
				HideHint();
			}
		}
	}
	
	protected override void OnDestroy ()
	{
		if (m_TouchBlocker != null) {
			m_TouchBlocker.UnregisterObserver(this);
		}
		
		base.OnDestroy ();
	}
	
	/// <summary>
	/// Displays the hint.
	/// </summary>
	/// <param name="specialOrder">Special order to display.</param>
	/// <param name="requests">Requests to pulse.</param>
	/// <param name="onHiddenDelegate">Called once the hint is hidden.</param>
	public virtual void DisplayHint (SpecialOrder specialOrder, List<SpecialOrderRequest> requests, InterpolationAnimation.InterpolationCompleteDelegate onHiddenDelegate)
	{
		if (m_TouchBlocker != null) {
			m_TouchBlocker.gameObject.SetActive(true);
		}

		// The list is copied so later changes to the caller's list do not alter which requests
		// pulse.
		m_Requests = new List<SpecialOrderRequest>(requests);
		m_OnHiddenDelegate = onHiddenDelegate;
		
		// instanciate new special order item
		if (m_SpecialOrderItem != null) {
			Destroy(m_SpecialOrderItem.gameObject);
		}
		m_SpecialOrderItem = RecipeAssetsLoader.LoadAssetItem<SpecialOrderItem>("SpecialOrderItem", string.Empty);
		m_SpecialOrderItem.UpdateItem(specialOrder, false);
		
		m_SpecialOrderItem.transform.parent = transform;
		m_SpecialOrderItem.transform.localScale = Vector3.one;
		
		// The card starts just above the top edge of the orthographic view: the top y is
		// orthographicSize, plus the card's pivot-to-bottom distance. For example, size 5 with a
		// pivot 1.2 above the bottom gives y = 6.2.
		float bottomYPosition = GetBottomPosition(m_SpecialOrderItem.gameObject);

		Vector3 position = m_SpecialOrderItem.transform.position;
		position.y = CameraManager.Instance.MainCamera.orthographicSize + (m_SpecialOrderItem.transform.position.y - bottomYPosition);
		position.z = m_DisplayedAnchor.position.z;
		m_SpecialOrderItem.transform.position = position;

		InterpolationAnimation animation = InterpolationAnimation.InterpolateObject(m_SpecialOrderItem.gameObject, 
		                                                                            m_DisplayedAnchor.position, 
		                                                                            m_SpecialOrderItem.transform.eulerAngles, 
		                                                                            m_SpecialOrderItem.transform.localScale, 
		                                                                            SPECIAL_ORDER_DISPLAY_DURATION,
		                                                                            InterpolationAnimation.EaseInOutType.Quad,
		                                                                            OnHintDisplayed,
		                                                                            true);
		// Anchor and start positions are world space, so the tween must not run in local space.
		animation._IsLocal = false;
		animation.StartAnimation();
	}

	/// <summary>
	/// Call when receiving a notification from observed objects.
	/// </summary>
	/// <param name="aSubject">A source.</param>
	/// <param name="aArgs">Notification information.</param>
	public override void OnNotify (ISubject aSubject, object aArgs)
	{
		base.OnNotify (aSubject, aArgs);
		
		// Touches only close the hint after it has fully slid in, so taps during the entry
		// animation are ignored.
		if(m_IsHintDisplayed && m_TouchBlocker.IsFired(aSubject, aArgs))
		{
			HideHint();
		}
	}

	/// <summary>
	/// Called when the hint is displayed.
	/// </summary>
	/// <param name="animatedObj">Animated object.</param>
	private void OnHintDisplayed (GameObject animatedObj)
	{
		StartPulseRequest();
		
		// The countdown starts only when the slide-in ends, so the hint stays on screen 3 s plus
		// the 0.5 s entry.
		m_CurrentDisplayedDuration = MIN_DISPLAYED_DURATION;
		m_IsHintDisplayed = true;
	}
	
	/// <summary>
	/// Hides the hint.
	/// </summary>
	private void HideHint ()
	{
		m_IsHintDisplayed = false;

		//reset displayed for next time
		m_CurrentDisplayedDuration = 0.0f;
		
		StopPulsingRequest ();
		
		float bottomYPosition = GetBottomPosition(m_SpecialOrderItem.gameObject);
		
		Vector3 position = m_SpecialOrderItem.transform.position;
		// Slides back out to the same off-screen height it entered from.
		position.y = CameraManager.Instance.MainCamera.orthographicSize + (m_SpecialOrderItem.transform.position.y - bottomYPosition);
		position.z = m_DisplayedAnchor.position.z;
		
		InterpolationAnimation animation = InterpolationAnimation.InterpolateObject(m_SpecialOrderItem.gameObject, 
		                                                                            position, 
		                                                                            m_SpecialOrderItem.transform.eulerAngles, 
		                                                                            m_SpecialOrderItem.transform.localScale, 
		                                                                            SPECIAL_ORDER_DISPLAY_DURATION,
		                                                                            InterpolationAnimation.EaseInOutType.Quad,
										                                            OnHintHidden,
		                                                                            true);
		animation._IsLocal = false;
		animation.StartAnimation();
	}
	
	/// <summary>
	/// Called when the hint is hidden.
	/// </summary>
	/// <param name="animatedObj">Animated object.</param>
	private void OnHintHidden (GameObject animatedObj)
	{
		// The touch blocker stays active until the exit tween finishes, which blocks input for the
		// whole slide-out.
		if (m_TouchBlocker != null) {
			m_TouchBlocker.gameObject.SetActive(false);
		}

		if(m_OnHiddenDelegate != null)
		{
			m_OnHiddenDelegate.Invoke(animatedObj);
		}
	}

	/// <summary>
	/// Starts the pulse request.
	/// </summary>
	private void StartPulseRequest ()
	{
		if (m_SpecialOrderItem != null && m_Requests != null) {
			foreach (SpecialOrderRequest request in m_Requests) {
				m_SpecialOrderItem.StartPulsingRequest (request);
			}
		}
	}
	
	/// <summary>
	/// Stops the pulsing request.
	/// </summary>
	private void StopPulsingRequest ()
	{
		if (m_SpecialOrderItem != null) {
			m_SpecialOrderItem.StopPulsingRequest();
		}
	}

	/// <summary>
	/// Gets the bottom position of the object.
	/// </summary>
	/// <returns>The bottom position.</returns>
	/// <param name="obj">Object.</param>
	private float GetBottomPosition (GameObject obj)
	{
		// set the default to max value because we want to find the bottom, so two iterations later we find to lowest position.
		float result = float.MaxValue;
		
		// With no renderers this returns float.MaxValue, which puts the card at an extreme height.
		foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer>()) 
		{
			// if the current position is lower then the resulting position, that means that we need to update the bottom position.
			if (renderer.bounds.min.y < result)
			{
				result = renderer.bounds.min.y;
			}
		}
		
		return result;
	} // GetBottomPosition
}

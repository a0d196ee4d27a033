/*
 * Runs the lunchbox opening scene before eating. OnBegin hides the bus when arriving from the main
 * menu, sets the clock and character, and creates the lunch box. It then hands
 * PlaceLunchBoxAtBench to the character's animation event and plays the bench animation with
 * DelayZoom as its callback. PlaceLunchBoxAtBench tweens the small lunch box onto the bench.
 * DelayZoom waits a second, then ZoomToLunchBox fades and moves the large shape while growing the
 * small box. When the shape's scale tween completes, OpenLunchBox runs and finally StartEndPhase
 * marks the state done, leading to EATING_STATE.
 */
using UnityEngine;
using System.Collections;

public class SchoolYardLunchboxOpeningState : SchoolYardState
{
	private readonly Vector3 LUNCH_BOX_SHAPE_CENTER_OFFSET = new Vector3(-34, 489f, -2.0f);
	private readonly Vector3 LUNCH_BOX_HELD_FINAL_SCALE = new Vector3(13,13,1);
	private readonly Vector3 LUNCH_BOX_BENCH_TOP_SCALE = new Vector3(1,1,1);
	private readonly Vector3 LUNCH_BOX_SHAPE_BENCH_OFFSET = new Vector3(0,-57.9f,0);
	
	/// <summary>
	/// Holds the view key that FlowManager.FromViewKey is compared against to detect arrival from
	/// the main menu.
	/// </summary>
	private const string CAFETERIA = "MAIN_MENU";
	private const float TO_BENCH_TOP_TWEEN_DURATION = 0.2f;
	
	private const float DELAY_BEFORE_ZOOM_TO_LUNCH_BOX = 1.0f;
	private const float ZOOM_IN_ON_LUNCH_BOX_DURATION = 1.0f;
	
    [SerializeField]
    private string			m_AnimationEventName = string.Empty;
    [SerializeField]
    private float			m_AnimationEventFireTime = 0.0f;
	
	private const float AFTER_LUNCH_ROTATION = -233;
	
	public override void OnBegin()
	{
		// Turn off (or disable) bus before anything; and only if starting from cafe
		if (FlowManager.Instance.FromViewKey.Equals(CAFETERIA))
		{
			m_SchoolYardContext.Bus.gameObject.SetActive(false);
		}
		
		base.OnBegin();
		
		m_SchoolYardContext.JoeyRatAnimation.gameObject.SetActive(true);
		m_SchoolYardContext.Clock.SetMinuteHandRotationAngle(AFTER_LUNCH_ROTATION);
		m_SchoolYardContext.Clock.ShowAnimationEnd();
		m_SchoolYardContext.CreateLunchBox();
		// PlaceLunchBoxAtBench is passed along with the serialized event name and fire time set in
		// the inspector.
		m_SchoolYardContext.NorleRia.CurrentAnimationEvent(m_AnimationEventName, m_AnimationEventFireTime, PlaceLunchBoxAtBench);
		// DelayZoom matches the callback's single object parameter and ignores it.
		m_SchoolYardContext.NorleRia.Play("sit on bench with lunchbox", DelayZoom);
	}
	
	public override void OnEnd()
	{
		base.OnEnd();
	}

	public override void UpdateState()
	{
		base.UpdateState();
	}
	
	/// <summary>
	/// The next state is fixed; this state never branches.
	/// </summary>
	public override string GetNextStateId()
	{
		return eSchoolYardStateId.EATING_STATE;
	}
	
	private void PlaceLunchBoxAtBench()
	{
		AudioManager.Instance.PlaySFX("SchoolYard/SELNEREN_SFX_SitOnBench");
		
		// Alignment is switched off, when the component is present, before the tweens below take
		// over the small box's transform.
		AlignWithTarget alignJoeyLunchBox = m_SchoolYardContext.m_SmallSelneRen.GetComponent<AlignWithTarget>();
		if (null != alignJoeyLunchBox)
		{
			alignJoeyLunchBox.m_ActiveAlign = false;
		}
		
		// Three 0.2 second tweens run together on the small box: a move to the bench anchor's
		// world position, a local rotation back to zero, and a local scale to one. The scale tween
		// calls SetMaskSize on each update.
		Hashtable animationParams = new Hashtable();
		
		animationParams.Add("position", m_SchoolYardContext.LunchBoxBenchAnchor.transform.position);
		animationParams.Add("time", TO_BENCH_TOP_TWEEN_DURATION);
		iTween.MoveTo(m_SchoolYardContext.m_SmallSelneRen.gameObject, animationParams);
		
		animationParams = new Hashtable();
		animationParams.Add("rotation", Quaternion.identity.eulerAngles);
		animationParams.Add("islocal", true);
		animationParams.Add("time", TO_BENCH_TOP_TWEEN_DURATION);
		iTween.RotateTo(m_SchoolYardContext.m_SmallSelneRen.gameObject, animationParams);

		animationParams = new Hashtable();
		animationParams.Add("scale", LUNCH_BOX_BENCH_TOP_SCALE);
		animationParams.Add("islocal", true);
		animationParams.Add("time", TO_BENCH_TOP_TWEEN_DURATION);
		animationParams.Add("onupdatetarget", m_SchoolYardContext.m_SmallSelneRen.gameObject);
		animationParams.Add("onupdate", "SetMaskSize");
		iTween.ScaleTo(m_SchoolYardContext.m_SmallSelneRen.gameObject, animationParams);
		
		// The shape is placed at once rather than tweened: with the anchor at (100, 200) it lands
		// at (100, 142.1), keeping its own z.
		m_SchoolYardContext.m_LunchBoxShape.transform.position = new Vector3(m_SchoolYardContext.LunchBoxBenchAnchor.transform.position.x + LUNCH_BOX_SHAPE_BENCH_OFFSET.x, m_SchoolYardContext.LunchBoxBenchAnchor.transform.position.y + LUNCH_BOX_SHAPE_BENCH_OFFSET.y, m_SchoolYardContext.m_LunchBoxShape.transform.position.z);
	}
	
	private void DelayZoom(object parameter)
	{		
		StartCoroutine(DelayBeforeZoom());
	}
	
	private IEnumerator DelayBeforeZoom()
	{
		// WaitForSeconds uses scaled time, so the one second delay stretches or stops with
		// Time.timeScale.
		yield return new WaitForSeconds(DELAY_BEFORE_ZOOM_TO_LUNCH_BOX);
		
		ZoomToLunchBox();
	}
	
	private void ZoomToLunchBox()
	{		
		// Without a lunch box shape nothing is tweened, so OpenLunchBox and StartEndPhase are
		// never reached along this path.
		if (null != m_SchoolYardContext.m_LunchBoxShape)
		{
			Hashtable animationParams = new Hashtable();
			animationParams.Add("alpha", 0);
			animationParams.Add("time",0.5f);
			iTween.FadeFrom(m_SchoolYardContext.m_LunchBoxShape.LunchboxAnimation.gameObject, animationParams);
	
			m_SchoolYardContext.m_LunchBoxShape.gameObject.SetActive(true);
			
			// iTween calls TurnOffSmallLunchBox by name on this object once the one second fade
			// ends, so renaming that private method breaks it without a compile error.
			animationParams = new Hashtable();
			animationParams.Add("alpha", 0);
			animationParams.Add("oncompletetarget", gameObject);
			animationParams.Add("oncomplete", "TurnOffSmallLunchBox");
			animationParams.Add("time", ZOOM_IN_ON_LUNCH_BOX_DURATION);
			iTween.FadeTo(m_SchoolYardContext.m_SmallSelneRen.gameObject, animationParams);
			
			animationParams = new Hashtable();
			animationParams.Add("alpha", 0);
			animationParams.Add("time", ZOOM_IN_ON_LUNCH_BOX_DURATION);
			iTween.FadeFrom(m_SchoolYardContext.EatingBackgroundOverlay, animationParams);
			m_SchoolYardContext.EatingBackgroundOverlay.SetActive(true);
	
			// The shape slides to the local origin, keeping its current local z.
			animationParams = new Hashtable();
			animationParams.Add("position", new Vector3(0, 0, m_SchoolYardContext.m_LunchBoxShape.transform.localPosition.z));
			animationParams.Add("islocal", true);
			animationParams.Add("time", ZOOM_IN_ON_LUNCH_BOX_DURATION);
			iTween.MoveTo(m_SchoolYardContext.m_LunchBoxShape.gameObject, animationParams);
			
			animationParams = new Hashtable();
			animationParams.Add("position", LUNCH_BOX_SHAPE_CENTER_OFFSET);
			animationParams.Add("islocal", true);
			animationParams.Add("time", ZOOM_IN_ON_LUNCH_BOX_DURATION);
			iTween.MoveTo(m_SchoolYardContext.m_SmallSelneRen.gameObject, animationParams);
			
			// This tween's completion calls OpenLunchBox by name. Its update drives SetMaskSize on
			// the shape's textures object.
			animationParams = new Hashtable();
			animationParams.Add("scale", new Vector3(1,1,1));
			animationParams.Add("time", ZOOM_IN_ON_LUNCH_BOX_DURATION);
			animationParams.Add("oncompletetarget", this.gameObject);
			animationParams.Add("oncomplete", "OpenLunchBox");
			animationParams.Add("onupdatetarget", m_SchoolYardContext.m_LunchBoxShape.SelneRenTextures.gameObject);
			animationParams.Add("onupdate", "SetMaskSize");
			iTween.ScaleTo(m_SchoolYardContext.m_LunchBoxShape.gameObject, animationParams);
			
			// The small box grows to (13, 13, 1) over the same second it moves to the center
			// offset, calling its own SetMaskSize on each update.
			animationParams = new Hashtable();
			animationParams.Add("scale", LUNCH_BOX_HELD_FINAL_SCALE);
			animationParams.Add("time", ZOOM_IN_ON_LUNCH_BOX_DURATION);
			animationParams.Add("onupdatetarget", m_SchoolYardContext.m_SmallSelneRen.gameObject);
			animationParams.Add("onupdate", "SetMaskSize");
			iTween.ScaleTo(m_SchoolYardContext.m_SmallSelneRen.gameObject, animationParams);
		}
	}
	
	private void TurnOffSmallLunchBox()
	{
		m_SchoolYardContext.m_SmallSelneRen.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// The textures' current scaling parent is saved in the context before being replaced by the
	/// shape's mask transform. The opening animation then drives SetMaskSize and ends by calling
	/// StartEndPhase.
	/// </summary>
	private void OpenLunchBox()
	{
		m_SchoolYardContext.m_OldMaskScalingTransform = m_SchoolYardContext.m_LunchBoxShape.SelneRenTextures.m_ScalingParent;
		m_SchoolYardContext.m_LunchBoxShape.SelneRenTextures.m_ScalingParent = m_SchoolYardContext.m_LunchBoxShape.MaskScalingTransform;
		m_SchoolYardContext.m_LunchBoxShape.OpenLunchbox(() => StartEndPhase(), m_SchoolYardContext.m_LunchBoxShape.SelneRenTextures.SetMaskSize);
	}
}

/*
 * Blender driven by a single UI button: a press starts blending, and a release, fire or cancel
 * stops it. While it is blending and not paused, each Update moves m_BlendingSpeed a fixed
 * fraction of the way toward 1, so the speed ramps up smoothly. Reset loads the duration and
 * timeout from configuration, with defaults of 4.5 and 8.0.
 */
using UnityEngine;

public class AutomaticBlender : BlenderBase
{
	public UIButton m_BlendingButton = null;
	
	protected override void Update()
	{
		base.Update ();
		
		if (PauseManager.Instance.IsPaused)
		{
			return;
		}
		
		if(m_CurrentState == eState.BLENDING || m_CurrentState == eState.BLENDING_ENOUGH)
		{
			m_BlendingSpeed = Mathf.Lerp(m_BlendingSpeed,1.0f,ACCERATING_LOW_PASS_FILTER_FACTOR);
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		m_BlendingButton = null;
	}
	
	public override void EnableAppliance(bool enabled)
	{
		base.EnableAppliance(enabled);
		
		m_BlendingButton.SetEnabled(enabled);
	}
	
	public override void Reset()
    {
        base.Reset();
        m_BlendDuration = ConfigurationManager.Instance.GetFloatValue("AutomaticBlenderDuration", 4.5f);
		m_BlendTimeOut = ConfigurationManager.Instance.GetFloatValue("AutomaticBlenderTimeOut", 8.0f);
    }

	#region IObserver implementation
	public override void OnNotify(ISubject aSubject, object aArgs)
	{
		base.OnNotify(aSubject, aArgs);

		// The press check runs first, so a notification that matches IsDown never reaches the stop
		// branch.
		if (m_BlendingButton.IsDown (aSubject, aArgs))
		{
			OnBlend();
		}
		else if ( m_BlendingButton.IsFired (aSubject, aArgs) || m_BlendingButton.IsCanceled (aSubject, aArgs) || m_BlendingButton.IsUp (aSubject, aArgs))
		{
			OnStopBlend();
		}
	}
	#endregion
}

using UnityEngine;

/// <summary>
/// Hint was changed to pulse on it's own.
/// Attach to hint object in prefab.
/// </summary>
public class PulsingHintAnimation : HintAnimation
{
	[SerializeField]
	protected Animation m_Animation;

	protected override void Awake()
	{
		base.Awake();
		// The hint duration follows the pulse clip, so m_Animation must be assigned before Awake.
		m_AnimationDuration = m_Animation.clip.length;
	}

	protected override void HideItems()
	{
		base.HideItems();
		m_Animation.Stop();
		m_Animation.gameObject.SetActive(false);
	}

	protected override void ShowItems()
	{
		base.ShowItems();
		m_Animation.gameObject.SetActive(true);
		m_Animation.Play();
	}
}

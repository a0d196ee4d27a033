/*
 * Powder tool that, for as long as the add state lasts, fires up to m_NbOfDrops sparkle-and-sound
 * drops on a timer: the first after m_FirstDropTime and the rest m_TimeBetweenDrops apart.
 */
using UnityEngine;

public class PowderAnimation : GenericDropIngredientAnimation
{
    public AudioClip m_AddPowderSFX;
    public int m_NbOfDrops = 1;
    public float m_FirstDropTime;
    public float m_TimeBetweenDrops;
    
    [SerializeField]
    protected SparkleManager m_Sparkles;

    protected float m_Timer;
    protected bool m_IsPouring;
    protected int m_CurrentDropIndex;
    
	#region Unity Methods
	protected override void Update()
	{
	    base.Update();

		if (PauseManager.Instance.IsPaused) {
			return;
		}
		
		// At most one drop fires per frame; e.g. a first time of 0.5 and a gap of 0.2 give drops
		// at about 0.5, 0.7 and 0.9 s.
		if (m_IsPouring && m_CurrentDropIndex < m_NbOfDrops) {
			if ((m_CurrentDropIndex == 0 && m_Timer >= m_FirstDropTime) ||
                (m_CurrentDropIndex > 0 && m_Timer >= m_TimeBetweenDrops)) {
				DropPowder();
			}
			m_Timer += Time.deltaTime;
		}
	}
	#endregion
	
	#region PowderAnimation Methods
	protected virtual void DropPowder()
	{
		// Subtracting the interval keeps leftover time, so later drops stay on schedule.
		m_Timer -= m_CurrentDropIndex == 0 ? m_FirstDropTime : m_TimeBetweenDrops;
		m_CurrentDropIndex++;
		
		if (m_Sparkles != null) {
			m_Sparkles.Play();
		}
		
		 AudioManager.Instance.PlaySFX(m_AddPowderSFX);
	}
	#endregion
	
	#region IngredientAnimation Methods
	protected override void OnAddAnimationStarted()
	{
		base.OnAddAnimationStarted();
		
		m_Timer = 0f;
		m_CurrentDropIndex = 0;
		m_IsPouring = true;
	}

	protected override void OnAddAnimationEnded()
	{
		base.OnAddAnimationEnded();
		
		// Any drops not yet fired are skipped once the add state ends.
		m_IsPouring = false;
	}
	#endregion
}

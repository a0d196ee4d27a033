using UnityEngine;
using System.Collections;
using TelraTia.Extensions;

public class RevealAnimation : MonoBehaviour 
{	

	public GameObject m_AnimationRoot;
	public GameObject m_ParticleSystemRoot;

	public float m_AnimationDelay;	
	public float m_RevealDelay;
	public enum eAnimationType
	{
		ANIMATION,
		PARTICLE_SYSTEM,
	}
	
	[SerializeField]
	private eAnimationType m_AnimationType = eAnimationType.PARTICLE_SYSTEM;
	public eAnimationType AnimationType
	{
		get
		{
			return m_AnimationType;
		}
		set
		{
			m_AnimationType = value;
			// Changing the type builds a fresh effect instance right away; an instance of the
			// other type is left in place.
			InstantiateReveal();
		}
	}


	// Magic Number
	// We create the root animation at the root so we are sure it is on top of everything
	// We might be able to via editor but there are some changes that it will no be able to reconfigurate
	// if something happen to the editor variables
	private static readonly Vector3 ANIMATION_RELATIVE_POSITION = new Vector3(0.0f,0.0f,-100.0f);

	public GameObject m_ObjectToReveal;

	private Animation m_Animation;
	private ParticleSystem m_ParticleSystem;
	
	public void Awake()
	{		
		// Negative delays are clamped to zero before the first reveal can use them.
		if (m_AnimationDelay < 0)
			m_AnimationDelay = 0;
		
		if (m_RevealDelay < 0)
			m_RevealDelay = 0;

		InstantiateReveal();
	}
	
	public void Reveal()
	{
		this.StartStoppableCoroutine(PlayAnimation(),true);
	}

		
	private IEnumerator PlayAnimation()
	{				
		yield return new WaitForSeconds(m_AnimationDelay);

		switch (m_AnimationType)
		{
		case eAnimationType.ANIMATION:
				// A missing effect for the chosen type is skipped, but the object is still
				// revealed after the reveal delay.
				if (m_Animation != null) m_Animation.Play();
				break;
			
		case eAnimationType.PARTICLE_SYSTEM:
				if (m_ParticleSystem != null)m_ParticleSystem.Play();
				break;
		}
						
		yield return new WaitForSeconds(m_RevealDelay);

		// m_ObjectToReveal must be assigned before Reveal, as the gallery does when loading a
		// slot.
		m_ObjectToReveal.SetActive(true);				
	}

	private void InstantiateReveal()
	{	
		if (m_AnimationType == eAnimationType.PARTICLE_SYSTEM && m_ParticleSystemRoot != null)
		{
			// The new effect is created before the old one of the same type is destroyed, so the
			// reference is replaced, not leaked.
			var go = Instantiate(m_ParticleSystemRoot) as GameObject;
			go.transform.parent = transform;
			go.transform.localPosition = ANIMATION_RELATIVE_POSITION;
			if (m_ParticleSystem != null)
			{
				GameObject.Destroy(m_ParticleSystem.gameObject);
				m_ParticleSystem = null;
			}
			m_ParticleSystem = go.GetComponent<ParticleSystem>();
		}
		else if (m_AnimationType == eAnimationType.ANIMATION && m_AnimationRoot != null)
		{
			var go = Instantiate(m_AnimationRoot) as GameObject;
			go.transform.parent = transform;
			go.transform.localPosition = ANIMATION_RELATIVE_POSITION;
			if (m_Animation != null)
			{
				GameObject.Destroy(m_Animation.gameObject);
				m_Animation = null;
			}
			m_Animation = go.GetComponent<Animation>();
		}
			
	}
}

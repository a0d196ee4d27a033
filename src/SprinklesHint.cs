/*
 * Attaches a particle hint to a hidden renderer and plays or stops it on request. Start loads the
 * particle prefab, sizes it to the renderer's bounds and sets emission from the area, so
 * StartAnimation and StopAnimation depend on Start having already run.
 */
using UnityEngine;
using TelraTia.Extensions;

[RequireComponent(typeof(Renderer))]
public class SprinklesHint : MonoBehaviour
{
	public const string PARTICLES_HINT_PREFAB 	= "Prefabs/GameScene/Sprinkles/SprinklesHint";
	public const float EMISSION_RATIO 			= 9.206068e-05f;
	public const float MIN_EMISSION				= 3f;
	
	public static readonly Vector3 LOCAL_POSITION = new Vector3(0f, 0f, -4f);
	
	private ParticleSystem 	m_ParticleHint;
		
	protected void Start()
	{
		// The renderer itself is made fully transparent; only the particles show the hint.
		SetAlpha(0f);
		
		m_ParticleHint = (Instantiate(Resources.Load(PARTICLES_HINT_PREFAB)) as GameObject).GetComponent<ParticleSystem>();
		m_ParticleHint.transform.parent = this.transform;
		m_ParticleHint.transform.localPosition = LOCAL_POSITION;
		m_ParticleHint.transform.SetLossyScale(this.renderer.bounds.size);

		float bounds = this.renderer.bounds.size.x * this.renderer.bounds.size.y;
		// Emission grows with the renderer's area but never falls below MIN_EMISSION, so a tiny
		// area still emits 3.
		m_ParticleHint.emissionRate = Mathf.Max(MIN_EMISSION, bounds * EMISSION_RATIO);
		m_ParticleHint.Stop();
	}
	
	public void StartAnimation()
	{	
		m_ParticleHint.gameObject.SetActive(true);
		// Clearing existing particles before playing stops leftovers from an earlier run from
		// reappearing.
		m_ParticleHint.SetParticles(new ParticleSystem.Particle[0], 0);
		m_ParticleHint.Play();
	}
	
	public void StopAnimation()
	{
		m_ParticleHint.Stop();
		m_ParticleHint.gameObject.SetActive(false);
	}
	
	protected void SetAlpha(float alpha)
	{
		Color color = this.renderer.material.color;
		color.a = alpha;
		this.renderer.material.color = color;
	}
}

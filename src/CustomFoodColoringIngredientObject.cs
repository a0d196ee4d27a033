/*
 * Makes each finished food-coloring drop splash spawn a copy of a splash particle system at the
 * drop's position, and aims drops 45 units higher than the anchor they are given. Spawned
 * particles are kept in a list and destroyed together with this object.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomFoodColoringIngredientObject : FoodColoringIngredientObject 
{
	static readonly Vector3 DROP_OFFSET_Y = new Vector3(0, 45, 0);

	public ParticleSystem m_SplashParticle;

	List<ParticleSystem> m_Particles = new List<ParticleSystem>();

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		// Walks the list from the end. Entries already destroyed elsewhere compare equal to null
		// in Unity, so they are skipped.
		for(int i = m_Particles.Count - 1; i > -1; --i)
		{
			if(m_Particles[i] != null)
			{
				Destroy(m_Particles[i].gameObject);
			}
		}
	}

	protected override void OnDropSplashEnded (GameObject drop)
	{
		ParticleSystem splash = Instantiate(m_SplashParticle) as ParticleSystem;
		splash.gameObject.transform.position = drop.transform.position;
		// The clone is parented to this object's parent, not to this object, so destroying this
		// object would not remove it. The list is what lets OnDestroy clean it up.
		splash.gameObject.transform.parent = gameObject.transform.parent;
		splash.gameObject.transform.rotation = m_SplashParticle.gameObject.transform.rotation;
		splash.gameObject.SetActive(true);
		m_Particles.Add(splash);

		base.OnDropSplashEnded (drop);
	}


	
	protected override InterpolationAnimation InterpolateObject (BudgeSprite dropClone, Vector3 anchor)
	{
		// Example: an anchor at (10, 0, 0) reaches the base interpolation as (10, 45, 0).
		return base.InterpolateObject (dropClone, anchor + DROP_OFFSET_Y);
	}
}

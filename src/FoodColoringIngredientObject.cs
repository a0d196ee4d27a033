/*
 * Spawns a falling drop each time this tappable ingredient is tapped, and tracks the drops until
 * they finish or are stopped. On a tap, DisplaySplash clones the hidden m_Drop template, adds the
 * clone to m_Drops and animates it toward the current bowl. When the animation ends,
 * OnDropSplashEnded removes and destroys the clone and notifies SplashEnded. StopSplash destroys
 * whatever drops are still in flight. The object enters ADD_INGREDIENTS when it is displayed, and
 * it leaves that state when all ingredients are tapped or when the recipe step changes while it is
 * still adding.
 */
using UnityEngine;
using System.Collections.Generic;

public class FoodColoringIngredientObject : TappableIngredientObject {

	#region Members

	public enum eEvents{
		SplashEnded,
		AllIngredientsTapped
	}

	private const float DROP_DURATION = 0.5f;
	private const float DROP_OFFSET = -50f;

	public BudgeSprite m_Drop;
	public BudgeSprite m_Splash;

	/// <summary>
	/// Holds the live drop clones; the m_Drop template itself is never added.
	/// </summary>
	protected List<GameObject> m_Drops = new List<GameObject>();

	#endregion

	#region Unity methods

	/// <summary>
	/// The templates start hidden; only the clones made in DisplaySplash are shown.
	/// </summary>
	protected virtual void Awake(){
		if(m_Drop != null){
			m_Drop.gameObject.SetActive(false);
		}
		if(m_Splash != null){
			m_Splash.gameObject.SetActive(false);
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		m_Drop = null;
		m_Splash = null;
	}
	
	#endregion

	#region Public methods

	public virtual void StopSplash(){
		// Stops each clone's InterpolationAnimation before destroying it, skips entries whose
		// objects are already gone, and clears the list afterwards.
		for(int i=m_Drops.Count-1; i>=0; i--){
			GameObject o = m_Drops[i];
			if(o != null){
				InterpolationAnimation anim = o.GetComponentInChildren<InterpolationAnimation>();
				if(anim != null){
					anim.StopAnimation(true);
				}
				Destroy(o);
			}
		}

		m_Drops.Clear();
	}

	#endregion
	
	public override void OnItemDisplayed()
	{
		base.OnItemDisplayed();
		m_CurrentState = eIngredientObjectState.ADD_INGREDIENTS;
	}
	
	#region Callbacks

	protected override void OnTap ()
	{
		base.OnTap ();
		DisplaySplash();
	}

	protected override void OnAllIngredientTapped ()
    {
        // Deactivates the object and advances its state before observers hear
        // AllIngredientsTapped.
        IsActive = false;
        UpdateToNextState();
        NotifyObservers(eEvents.AllIngredientsTapped);
    }

	#endregion

	#region Drop splash logic
	
	protected virtual void DisplaySplash(){
		BudgeSprite dropClone = Instantiate(m_Drop) as BudgeSprite;
		dropClone.transform.position = m_Drop.transform.position;
		dropClone.transform.eulerAngles = m_Drop.transform.eulerAngles;
		dropClone.transform.localScale = m_Drop.transform.localScale;
		dropClone.gameObject.SetActive(true);

		m_Drops.Add(dropClone.gameObject);

        // The bowl is the entry in BowlsInRecipe keyed by the current recipe step's
        // RecipeStepBowl(string.Empty).
        Bowl bowl = RecipeManager.Instance.BowlsInRecipe[RecipeManager.Instance.GetCurrentRecipeStep().RecipeStepBowl(string.Empty)] as Bowl;

        Vector3 anchor = bowl.BowlContentController.CurrentBowlContent.transform.position;
        // The target keeps the bowl content's y and z but takes its x from the bowl's
        // add-ingredient anchor shifted by DROP_OFFSET; e.g. an anchor x of 400 with content at
        // (380, 120, 0) gives (350, 120, 0).
        anchor = new Vector3(bowl.m_AddIngredientAnchor.position.x + DROP_OFFSET,anchor.y, anchor.z);

		InterpolationAnimation interpolation = InterpolateObject(dropClone, anchor);
		// The target is a world position, so the animation must not run in local space.
		interpolation._IsLocal = false;
		interpolation.StartAnimation();
	}

	/// <summary>
	/// Moves the clone to anchor over DROP_DURATION with expo easing, keeps its rotation and scale,
	/// and calls OnDropSplashEnded with the clone when it is done.
	/// </summary>
	protected virtual InterpolationAnimation InterpolateObject(BudgeSprite dropClone, Vector3 anchor){
		return InterpolationAnimation.InterpolateObject(dropClone.gameObject, anchor, dropClone.transform.eulerAngles,
		                                                dropClone.transform.localScale, DROP_DURATION, InterpolationAnimation.EaseInOutType.Expo,
		                                                OnDropSplashEnded, true);
	}

	protected virtual void OnDropSplashEnded(GameObject drop){
		if(m_Drops.Contains(drop)){
			m_Drops.Remove(drop);
		}
		Destroy(drop);
        NotifyObservers(eEvents.SplashEnded);
	}

	public override void OnStepChange ()
	{
		base.OnStepChange();
        // On a step change, only an object still waiting in ADD_INGREDIENTS is closed out here.
        if (m_CurrentState == IngredientObject.eIngredientObjectState.ADD_INGREDIENTS) {
            IsActive = false;
            UpdateToNextState();
        }
    }

	#endregion

}

/*
 * Moves the sandwich recipe item off screen, strips it down, then brings it back before the step
 * ends. On view open, the original position is cached and iTween moves the sandwich to the
 * off-screen anchor. On arrival, its duplicated content is removed, masks are applied, the top
 * bread pieces and three cocktail picks are destroyed, and the bottom pick is tilted. It then
 * moves back to the cached position, and only then does the base open logic run and the step
 * finish. If no Sandwich is found, none of this runs.
 */
using UnityEngine;

public class SandwichSplitStepView<T> : RecipeStepView<T> where T : SandwichSplitRecipeStep 
{
	#region Members
	
	private const string SANDWICH_RECIPE_ITEM_NAME = "Sandwich";

	private const float SANDWICH_MOVE_TIME = 1.5f;
	
	[SerializeField]
	private Transform m_OffScreenAnchor;

	private Vector3 m_OriginalPosition;

	/// <summary>
	/// Applied through Transform.Rotate, so this adds 15 degrees to the pick's current Z rotation
	/// instead of setting an absolute angle.
	/// </summary>
	private static readonly Vector3 COCKTAIL_PICK_ROTATION = new Vector3(0, 0, 15);
	
	#endregion
	
	#region Protected Methods
	
	protected override void OnViewOpened()
	{
		Sandwich sandwichRecipItem = RecipeManager.Instance.GetRecipeItem(SANDWICH_RECIPE_ITEM_NAME) as Sandwich;
		if(sandwichRecipItem != null)
		{
			m_OriginalPosition = sandwichRecipItem.transform.position;
			// iTween finds the completion callback by method name on gameObject and passes the
			// sandwich to it, so renaming OnSandwichRemovedFromScreen breaks the chain.
			iTween.MoveTo(sandwichRecipItem.gameObject,iTween.Hash( "position", m_OffScreenAnchor.position, "time", SANDWICH_MOVE_TIME, "easetype", iTween.EaseType.easeInOutQuad,  "oncomplete", "OnSandwichRemovedFromScreen",  "oncompletetarget", gameObject,  "oncompleteparams", sandwichRecipItem));
		}
	}
	
	#endregion
	
	#region Private Methods

	private void OnSandwichRemovedFromScreen(Sandwich sandwich)
	{
		if(sandwich != null)
		{
			sandwich.DestroyDuplicatedContent();
			sandwich.ApplySandwichMasks(true);
			DestroyExtraSandwichPieces(sandwich);
			RotateCocktailPick(sandwich, COCKTAIL_PICK_ROTATION);
			MoveSandwichBack(sandwich);
		}
	}

	private void DestroyExtraSandwichPieces(Sandwich sandwich)
	{
		if(sandwich != null)
		{
			Destroy (sandwich.TopBreadSlice.Top.gameObject);
			Destroy(sandwich.TopBreadSlice.Left.gameObject);
			Destroy(sandwich.TopBreadSlice.Right.gameObject);
			Destroy (sandwich.CocktailPicks.CocktailPickTop);
			Destroy (sandwich.CocktailPicks.CocktailPickLeft);
			Destroy (sandwich.CocktailPicks.CocktailPickRight);	
		}
	}

	private void MoveSandwichBack(Sandwich sandwich)
	{
		iTween.MoveTo(sandwich.gameObject,iTween.Hash( "position", m_OriginalPosition, "time", SANDWICH_MOVE_TIME, "easetype", iTween.EaseType.easeInOutQuad,  "oncomplete", "OnSandwichReturnedToScreen",  "oncompletetarget", gameObject,  "oncompleteparams", sandwich));
	}

	private void RotateCocktailPick(Sandwich sandwich, Vector3 rotation)
	{
		sandwich.CocktailPicks.CocktailPickBottom.transform.Rotate(rotation);
	}

	private void OnSandwichReturnedToScreen()
	{
		// Deferred until the sandwich is back, so the base open logic runs after the whole move
		// sequence.
		base.OnViewOpened ();
		OnStepFinish ();
	}
	#endregion
}

/*
 * Drives the eating screen. On load it reads the food name from the view parameters, puts that
 * food's image on the renderer's material, spawns the food's props, enables the eating canvas and
 * builds the evaluation checkpoints. When the canvas evaluation reports completion, the payoff
 * animation plays, and then the food textures are deleted and the main-menu action is triggered
 * with a full-cycle flag. The recipe button instead triggers "CLOSE" without that flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class EatingView : View 
{
	#region Members

	private const float DELAY = 1.5f;

	[SerializeField]
	private UIButton m_RecipeButton;

	[SerializeField]
	private Renderer m_FoodRenderer;

	[SerializeField]
	private CanvasEvaluation m_CanvasEvaluation;

	[SerializeField]
	private ConfettiMaker m_ConfettiMaker;

	[SerializeField]
	private EatingCanvas m_EatingCanvas;

	[SerializeField]
	private SingleAnimationWrapper m_PayoffAnimation;

	[SerializeField]
	private LunchBoxEatingObjectLoader m_ObjectLoader;

	private string m_CurrentFood;
	#endregion

	#region Unity methods
	protected override void Awake()
	{
		base.Awake();
		//Needed in case game has not been launched by FlowManager (scene directly launched for testing purpose)
		if(FlowManager.IsInstanceNull)
		{
			// Only reached when no FlowManager exists. In that case the view always shows the
			// sandwich image.
			m_CurrentFood = "Sandwich";
			Texture recipeScreenshot = GenericFunctions.LoadTexture(GameConstants.DIRECTORY_OF_FOOD_EATING_IMAGES, m_CurrentFood);
			m_FoodRenderer.material.SetTexture("_SrcTex", recipeScreenshot);
		}
		
	}
	#endregion

	#region Overriden methods
	public override void OnViewLoaded (Dictionary<string, object> parameters)
	{
		base.OnViewLoaded (parameters);
		// Without the food key nothing is loaded. m_CurrentFood then keeps the Awake fallback, or
		// stays null when a FlowManager exists.
		if(parameters.ContainsKey(GameConstants.FOOD_KEY))
		{
			m_CurrentFood = parameters[GameConstants.FOOD_KEY].ToString();
			Texture recipeScreenshot = GenericFunctions.LoadTexture(GameConstants.DIRECTORY_OF_FOOD_EATING_IMAGES, m_CurrentFood);
			// Props are spawned from the same food name that selects the image, so the name must
			// match both the image file and a recipe known to the object loader.
			m_ObjectLoader.LoadAssetsFor(m_CurrentFood);
			m_FoodRenderer.material.SetTexture("_SrcTex", recipeScreenshot);
			m_EatingCanvas.Enable(m_FoodRenderer.gameObject);
			m_CanvasEvaluation.GenerateReadableTextureCheckpoints();
		}
		
	}

	private void StartPayOff()
	{
		if(m_PayoffAnimation != null)
		{
			// Play receives NextFlowStep as its completion callback and "GO_TO_MAIN_MENU" as that
			// callback's argument. Without an animation, the same step runs at once.
			m_PayoffAnimation.Play(NextFlowStep, null, "GO_TO_MAIN_MENU");
		}
		else
		{
			NextFlowStep("GO_TO_MAIN_MENU");
		}
		
	}

	private void BackToMainMenu()
	{
		FlowManager.Instance.TriggerAction("GO_TO_MAIN_MENU");
	}
	#endregion
	#region Observer
	public override void OnNotify (ISubject subject, object args)
	{
		base.OnNotify (subject, args);
		if(subject is CanvasEvaluation && (subject as CanvasEvaluation).IsCompleted)
		{
			StartPayOff();
		}
		if(m_RecipeButton.IsFired(subject, args))
		{
			// The recipe button goes through the same NextFlowStep, so the textures are deleted on
			// this path too.
			NextFlowStep("CLOSE");
		}
	}
	#endregion

	private void NextFlowStep(object parameter = null)
	{
		// Textures are deleted before any transition. A parameter that is not a string still
		// deletes them but triggers no flow action.
		GenericFunctions.DeleteTextures(m_CurrentFood);
		if(parameter is string)
		{
			// The return to the main menu ends the whole loop: the cafeteria reads it as a full cycle.
			Dictionary<string, object> flowParameters = "GO_TO_MAIN_MENU".Equals(parameter) ? new Dictionary<string, object> { { GameConstants.FULL_CYCLE_KEY, true } } : null;
			FlowManager.Instance.TriggerAction(parameter as string, flowParameters);
		}
	}

}

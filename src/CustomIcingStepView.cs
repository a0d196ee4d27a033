/*
 * Drives the custom icing step by tracking RevealingCanvas progress. The step counts as revealed
 * once the canvases' average percentage passes 80 percent. It then shows a Next button or, with
 * the step's AutoCompleteAndFinish flag, fills every canvas and finishes on the next touch
 * release. For the Cupcake recipe it first zooms the cupcake with iTween before the base opening
 * sequence. When the SelectPaidToolAutomatically configuration value is on, it loads an appliance
 * itself and keeps the buttons' checkmarks matching that choice. The non-generic class fixes the
 * step type to CustomIcingRecipeStep.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Custom icing step view.
/// </summary>
public class CustomIcingStepView : CustomIcingStepView <CustomIcingRecipeStep>
{
	#region Constructor
	public CustomIcingStepView()
	{
		
	}
	#endregion
}

/// <summary>
/// Custom icing step view.
/// </summary>
public class CustomIcingStepView <T> : IcingStepView <CustomIcingRecipeStep> where T : CustomIcingRecipeStep {
	private const string AUTO_SELECT_UPGRADE_CONFIGURATION_KEY = "SelectPaidToolAutomatically";
	/// <summary>
	/// A strict threshold on the average of all canvas percentages, used only when the step does
	/// not complete on all canvases filled.
	/// </summary>
	private const float COMPLETION_PERCENTAGE = 0.80f;

	#region Fields

	private bool m_IsRevealingCompleted;
	/// <summary>
	/// Guards OnCanvasTouchEnded so that OnStepFinish is called at most once by that path for this
	/// view instance.
	/// </summary>
	private bool m_IsGoingToNextStep = false;

	private List<GameObject> m_ZoomInTargets = new List<GameObject>();

	#endregion



	#region Constructor
	public CustomIcingStepView()
	{
		
	}
	#endregion

	#region Methods
	protected override void Reset()
	{
		base.Reset ();

		m_IsRevealingCompleted = false;
	}

	protected override void OnStepViewLoaded(Dictionary <string, System.Object> parameters)
	{
		base.OnStepViewLoaded(parameters);

		if(RecipeManager.Instance.LastRecipeName == "Cupcake")
		{
			Transform baseTransform = RecipeManager.Instance.GetRecipeItem("Cupcake").transform;
			// The zoom target is the child named Cupcake inside the Cupcake recipe item;
			// StartOpeningSequence zooms only when this list is non-empty.
			m_ZoomInTargets.Add(baseTransform.FindChild("Cupcake").gameObject);
		}
	}

	protected override void StartOpeningSequence()
	{
		if(RecipeManager.Instance.LastRecipeName == "Cupcake" && m_ZoomInTargets.Count > 0)
		{
			StartZoomIn();
		}
		else
		{
			base.StartOpeningSequence();
		}
	}

	protected override void SelectNextApplianceToolIfUnlocked(ApplianceTool appliance)
	{
		// The base next-tool selection runs only when the SelectPaidToolAutomatically
		// configuration value is false or absent, since the lookup defaults to false.
		if(!ConfigurationManager.Instance.GetBoolValue(AUTO_SELECT_UPGRADE_CONFIGURATION_KEY, false))
		{
			base.SelectNextApplianceToolIfUnlocked(appliance);
		}
	}
	#endregion

	#region Events Delegates
	protected override void CheckCompletion () {
		if(!m_RecipeStep.CompleteOnAllCanvasFilled)
		{
			// Averages the canvases: 0.9 and 0.75 give 0.825, which is above 0.80, so revealing
			// completes. With no canvases, 0f/0 is NaN and the comparison is false.
			float conpletionPercentage = 0f;
			foreach(RevealingCanvas canvasRevealing in m_Canvas)
			{
				conpletionPercentage += canvasRevealing.m_Evaluation.Percentage;
			}
			
			conpletionPercentage /= m_Canvas.Length;
			
			if(conpletionPercentage > COMPLETION_PERCENTAGE)
			{
				OnRevealingCompleted();
			}
		}
		else
		{
			base.CheckCompletion();
		}
	}
	
	protected override void OnRevealingCompleted () {
		// Marks completion for OnCanvasTouchEnded; with AutoCompleteAndFinish set, no Next button
		// appears and finishing waits for the next touch release.
		m_IsRevealingCompleted = true;
		if(!m_RecipeStep.AutoCompleteAndFinish)
		{
			ShowNextButton();
		}
	}
	
	protected override void OnCanvasTouchEnded (RevealingCanvas canvas) {
		base.OnCanvasTouchEnded (canvas);

		if(m_RecipeStep.AutoCompleteAndFinish && m_IsRevealingCompleted)
		{
			foreach(RevealingCanvas currentCanvas in m_Canvas)
			{
				currentCanvas.Fill();
			}

			if(!m_IsGoingToNextStep)
			{
				m_IsGoingToNextStep = true;
				OnStepFinish();
			}
		}
	}

	protected override void LoadApplianceMenu()
	{
		if(RecipeManager.Instance.LastRecipeName == "Cupcake")
		{
			// The last appliance entry is treated as the upgrade and the first as the standard, so
			// the list needs at least one entry. With [a, b], b unlocked and
			// SelectUpgradeAutomatically true, b is loaded; otherwise a is.
			string upgradedFosting = m_RecipeStep.Appliances[m_RecipeStep.Appliances.Count - 1];
			string standard = m_RecipeStep.Appliances[0];

			bool autoLoadUnlockedAppliance = ConfigurationManager.Instance.GetBoolValue(AUTO_SELECT_UPGRADE_CONFIGURATION_KEY, false);
			bool CanLoadUnlockedAppliance = LockableItem.IsItemUnlocked(upgradedFosting);

			if(autoLoadUnlockedAppliance)
			{
				AutoLoadAppliance(CanLoadUnlockedAppliance && m_RecipeStep.SelectUpgradeAutomatically ? upgradedFosting : standard);
			}
			else
			{
				base.LoadApplianceMenu();
			}
		}
		else
		{
			base.LoadApplianceMenu();
		}
	}

	protected override void OnStepFinish()
	{
		// Filling before base.OnStepFinish means every canvas is complete whenever the step is
		// left with AutoCompleteOnNext set.
		if(m_RecipeStep.AutoCompleteOnNext)
		{
			foreach(RevealingCanvas currentCanvas in m_Canvas)
			{
				currentCanvas.Fill();
			}
		}

		base.OnStepFinish();
	}
	#endregion

	#region Private Method
	private void StartZoomIn()
	{
		for(int i = 0; i < m_ZoomInTargets.Count; ++i) 
		{
			// Only the first target gets the completion callback, so OnZoomInDone and the base
			// opening sequence run once even with several targets.
			iTween.MoveTo(m_ZoomInTargets[i], CreateMoveTweenHash(m_ZoomInTargets[i].transform.position, i == 0));
			iTween.ScaleTo(m_ZoomInTargets[i], CreateScaleTweenHash());
		}
	}

	private Hashtable CreateMoveTweenHash(Vector3 originalPosition, bool addCompleteCallback = false)
	{
		Hashtable moveHashTable = new Hashtable();
		moveHashTable.Add("position", originalPosition + GameConstants.CUPCAKE_POSITION_OFFSET);
		moveHashTable.Add("easetype", iTween.EaseType.easeInOutQuad);
		moveHashTable.Add("time", 1.0f);
		if(addCompleteCallback)
		{
			// iTween calls this method by name on the view's GameObject when the move ends.
			moveHashTable.Add("oncomplete", "OnZoomInDone");
			moveHashTable.Add("oncompletetarget", gameObject);
		}
		return moveHashTable;
	}
	
	private Hashtable CreateScaleTweenHash()
	{
		Hashtable hash = new Hashtable();
		hash.Add("scale", GameConstants.CUPCAKE_SIZE_ZOOMED_IN);
		hash.Add("easetype", iTween.EaseType.easeInOutQuad);
		hash.Add("time", 1.0f);
		return hash;
	}
	
	private void OnZoomInDone()
	{
		base.StartOpeningSequence();
	}

	private void AutoLoadAppliance(string applianceName)
	{
		string applianceType = m_RecipeStep.ApplianceType;
		
		// The choice is recorded in the recipe only when both names are non-empty and the type has
		// no entry yet, so an earlier selection is kept. The tool is loaded and the checkmarks are
		// updated either way.
		if(!string.IsNullOrEmpty(applianceName) &&
		   !string.IsNullOrEmpty(applianceType) &&
		   !RecipeManager.Instance.Recipe.SelectedAppliances.ContainsKey(applianceType))
		{
			RecipeManager.Instance.Recipe.SelectedAppliances.Add(applianceType, applianceName);
		}
		
		ApplianceTool appliance = LoadApplianceTool(applianceName);
		InitAppliance(appliance);
		
		UpdatedSelectedVisual(applianceName);
	}
	
	private void UpdatedSelectedVisual(string selectedApplianceName)
	{
		// Shows the checkmark on the button whose appliance name matches and hides the rest;
		// buttons without a CheckmarkExtended are skipped.
		foreach (ApplianceButton applianceButton in m_ApplianceButtons)
		{
			CheckmarkExtended checkmark = applianceButton.gameObject.GetComponent<CheckmarkExtended>();
			if (checkmark != null)
			{
				if(selectedApplianceName == applianceButton.m_ApplianceName)
				{
					checkmark.Show();
				}
				else
				{
					checkmark.Hide();
				}
			}
		}
	}
	
	public override void OnNotify(ISubject subject, object args)
	{
		base.OnNotify(subject, args);
		// After the base handling, a button press moves the checkmark to the pressed appliance.
		if(subject is ApplianceButton && (int)args == (int)ApplianceButton.ObservedEvents.BUTTON_PRESSED)
		{
			UpdatedSelectedVisual((subject as ApplianceButton).m_ApplianceName);
		}
	}
	#endregion
}

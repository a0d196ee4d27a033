/*
 * Runs a revealing step, in which the player paints canvases on a target recipe item with a tool.
 * Loading hides the next button, finds the item by its tag and places it at the scene anchor.
 * Starting the step finds the item's canvases, applies the tool's brush, builds checkpoints and
 * starts hints. It also enables drawing, unless drawing waits for a tray selection, and lays out
 * appliance buttons when several appliances exist. Notifications from canvases and buttons then
 * drive sound, tool swaps, color tracking and completion checks. Completion shows the next button.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Closes the generic view over the base RevealingRecipeStep type.
/// </summary>
public class RevealingStepView : RevealingStepView<RevealingRecipeStep>
{
}

public class RevealingStepView<T> : RecipeStepView<T>, IBakingTrayListener where T : RevealingRecipeStep
{
    /// <summary>
    /// Vertical gap, in anchor units, between stacked appliance buttons.
    /// </summary>
    protected const float PADDING_BETWEEN_BUTTONS = 50f;

    protected const float BUTTON_PLACEMENT_DURATION = 1f;

    [SerializeField]
    protected AudioClip m_LoopSFXStart = null;

    [SerializeField]
    protected AudioClip m_LoopSFXLoop = null;

    [SerializeField]
    protected AudioClip m_LoopSFXEnd = null;

    /// <summary>
    /// When above 0, colors are read from evaluation point values instead of using
    /// m_CurrentRevealColor.
    /// </summary>
    [SerializeField]
    protected float m_PercentageConsideredColorUsed = 0f;

    /// <summary>
    /// When true, canvases stay disabled at step start until a tray item is tapped.
    /// </summary>
    [SerializeField]
    protected bool m_SetBrushOnContainerSelectionOnly = false;

    protected RevealingCanvas[] m_Canvas = null;

    protected RevealingTool m_RevealingTool = null;

    protected RecipeItem m_TargetItem = null;

    [SerializeField]
    protected float m_PaddingBetweenButtonPhone = 100f;

    [SerializeField]
    protected Vector3 m_PhoneButtonScale = new Vector3(0.8f, 0.8f, 1f);

    [SerializeField]
    protected bool m_ScaleButtonsForPhone = true;

    protected string m_ItemTag = "RevealingObject";

    protected string m_CurrentRevealColor = string.Empty;

    protected List<ApplianceButton> m_ApplianceButtons = new List<ApplianceButton>();

    protected List<InterpolationAnimation> m_ApplianceButtonAnimations = new List<InterpolationAnimation>();

    protected float m_CompletionThreshold = 1f;

    protected RevealingSceneSetup CustomSceneSetup
    {
        get
        {
            return base.SceneSetup as RevealingSceneSetup;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (m_Canvas != null)
        {
            foreach (RevealingCanvas revealingCanvas in m_Canvas)
            {
                if (revealingCanvas != null)
                {
                    // Undoes the registrations made in FindCanvas.
                    revealingCanvas.UnregisterObserver(this);
                }
            }
            m_Canvas = null;
        }
        m_ApplianceButtons.Clear();
        m_ApplianceButtons = null;
        m_ApplianceButtonAnimations.Clear();
        m_ApplianceButtonAnimations = null;
    }

    protected override void OnStepStarted()
    {
        base.OnStepStarted();
        FindCanvas();
        SetRevealingMode();
        GenerateCheckpoints();
        if (!m_SetBrushOnContainerSelectionOnly)
        {
            SetCanvasEnabled(true);
        }
        // A single appliance gets no buttons, since there is nothing to switch between.
        if (RecipeManager.Instance.GetCurrentRecipeStep().Appliances.Count > 1)
        {
            LoadAndPlaceButtons();
        }
        StartCanvasHint();
        if (m_TrayController != null)
        {
            m_TrayController.OpenTray();
        }
    }

    protected override void OnStepViewLoaded(Dictionary<string, object> parameters = null)
    {
        base.OnStepViewLoaded(parameters);
        HideNextButton();
        // A configuration value named "completionThreshold" overrides the step's own threshold
        // when it is present.
        m_CompletionThreshold = ConfigurationManager.Instance.GetFloatValue("completionThreshold", m_RecipeStep.CompletionThreshold);
        // The target item is the step component tagged "RevealingObject".
        m_TargetItem = RecipeManager.Instance.GetRecipeItem(RecipeManager.Instance.GetCurrentRecipeStep().RetrieveComponentIDByTag(m_ItemTag));
        if (CustomSceneSetup != null)
        {
            Transform recipeItemAnchor = CustomSceneSetup.m_RecipeItemAnchor;
            RegisterRecipeItem(m_TargetItem, recipeItemAnchor.position, recipeItemAnchor.localScale, true, true);
        }
    }

    protected override void LoadTray()
    {
        base.LoadTray();
        if (m_TrayController != null)
        {
            // Routes tray taps to OnItemTouchTap and the other tray callbacks below.
            m_TrayController.TrayListener = this;
        }
    }

    protected override void InitAppliance(ApplianceTool revealingTool)
    {
        m_RevealingTool = revealingTool as RevealingTool;
        // The tool is placed before the base initialization runs.
        PlaceTool();
        base.InitAppliance(revealingTool);
    }

    protected virtual void PlaceTool()
    {
        if (m_RevealingTool != null)
        {
            // The tool is parented to this view with a zeroed position and rotation; only its
            // visual is moved to the anchor.
            m_RevealingTool.transform.parent = base.transform;
            m_RevealingTool.transform.localPosition = Vector3.zero;
            m_RevealingTool.transform.localEulerAngles = Vector3.zero;
            if (CustomSceneSetup != null)
            {
                m_RevealingTool.m_ToolVisual.transform.position = CustomSceneSetup.m_ToolAnchor.transform.position;
            }
            RegisterRecipeItem(m_RevealingTool, (base.SceneSetup as RevealingSceneSetup).m_ToolAnchor.position, (base.SceneSetup as RevealingSceneSetup).m_ToolAnchor.localScale, true, true);
        }
    }

    protected virtual void LoadAndPlaceButtons()
    {
        List<string> appliances = RecipeManager.Instance.GetCurrentRecipeStep().Appliances;
        BoxCollider applianceButtonsAnchor = CustomSceneSetup.m_ApplianceButtonsAnchor;
        // Splits the anchor height evenly after the gaps. Height 600 with 3 appliances gives (600
        // − 2 × 50) / 3 ≈ 166.67 per slot.
        float slotHeight = (applianceButtonsAnchor.size.y - PADDING_BETWEEN_BUTTONS * (float)(appliances.Count - 1)) / (float)appliances.Count;
        for (int i = 0; i < appliances.Count; i++)
        {
            ApplianceButton applianceButton = RecipeAssetsLoader.LoadAssetItem<ApplianceButton>(appliances[i], string.Empty);
            if (applianceButton != null)
            {
                applianceButton.transform.parent = applianceButtonsAnchor.transform;
                m_ApplianceButtons.Add(applianceButton);
                applianceButton.RegisterObserver(this);
                applianceButton.Init(appliances[i]);
                float buttonX = applianceButtonsAnchor.transform.position.x;
                float buttonY = applianceButtonsAnchor.bounds.max.y - slotHeight / 2f;
                float z = applianceButtonsAnchor.transform.position.z;
                // The first button is centered half a slot below the anchor's top; each later one
                // sits a slot plus a gap lower, 216.67 units in that example.
                buttonY -= (float)i * (slotHeight + PADDING_BETWEEN_BUTTONS);
                Vector3 size = applianceButton.GetComponent<BoxCollider>().bounds.size;
                // The same factor scales x and y, so each button keeps its aspect ratio while its
                // height matches the slot.
                float scaleX = applianceButton.transform.localScale.x * slotHeight / size.y;
                float scaleY = applianceButton.transform.localScale.y * slotHeight / size.y;
                InterpolationAnimation interpolationAnimation = InterpolationAnimation.InterpolateObject(applianceButton.gameObject, new Vector3(buttonX, buttonY, z), Vector3.zero, new Vector3(scaleX, scaleY, 1f), BUTTON_PLACEMENT_DURATION, InterpolationAnimation.EaseInOutType.Quad, null, true);
                // Targets are world positions, so the animation runs in world space over one
                // second with quad easing.
                interpolationAnimation._IsLocal = false;
                interpolationAnimation.StartAnimation();
                m_ApplianceButtonAnimations.Add(interpolationAnimation);
            }
        }
        if (m_ApplianceButtons != null && m_ApplianceButtons.Count > 0)
        {
            foreach (ApplianceButton button in m_ApplianceButtons)
            {
                // Marks only the button for the tool currently loaded.
                button.SetSelected(button.m_ApplianceName == m_RevealingTool.ItemID);
            }
        }
    }

    protected virtual void ClearCanvas()
    {
        foreach (RevealingCanvas revealingCanvas in m_Canvas)
        {
            // Going back wipes paint to transparent, resets evaluation progress and blocks drawing
            // until it is enabled again.
            revealingCanvas.Clear(Color.clear);
            revealingCanvas.Evaluation.Reset();
            revealingCanvas.IsEnabled = false;
        }
    }

    protected virtual void GenerateCheckpoints()
    {
        foreach (RevealingCanvas revealingCanvas in m_Canvas)
        {
            revealingCanvas.Evaluation.GenerateCheckpoints();
        }
    }

    protected virtual void StartCanvasHint()
    {
        foreach (RevealingCanvas revealingCanvas in m_Canvas)
        {
            revealingCanvas.StartHint();
        }
    }

    protected virtual void StopCanvasHint(bool force = false)
    {
        foreach (RevealingCanvas revealingCanvas in m_Canvas)
        {
            // Without force this loop changes nothing, so hints keep running.
            if (force)
            {
                revealingCanvas.StopHint();
            }
        }
    }

    protected virtual void SetCanvasEnabled(bool isEnabled)
    {
        foreach (RevealingCanvas revealingCanvas in m_Canvas)
        {
            revealingCanvas.IsEnabled = isEnabled;
        }
    }

    protected virtual void FindCanvas()
    {
        if (string.IsNullOrEmpty(m_RecipeStep.CanvasParent))
        {
            // Includes inactive canvases; the named-parent branch below does not.
            m_Canvas = m_TargetItem.GetComponentsInChildren<RevealingCanvas>(true);
            foreach (RevealingCanvas revealingCanvas in m_Canvas)
            {
                if (revealingCanvas != null)
                {
                    revealingCanvas.RegisterObserver(this);
                }
            }
            return;
        }
        if (m_TargetItem != null)
        {
            Transform transform = BakingUtils.FindTransformInHierarchy(m_TargetItem.transform, m_RecipeStep.CanvasParent);
            // If the named child is not found, m_Canvas keeps whatever it held before.
            if (transform != null)
            {
                m_Canvas = transform.gameObject.GetComponentsInChildren<RevealingCanvas>();
                for (int j = 0; j < m_Canvas.Length; j++)
                {
                    if (m_Canvas[j] != null)
                    {
                        m_Canvas[j].RegisterObserver(this);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hook for subclasses to set the stroke color from the selected tray item; it does nothing
    /// here.
    /// </summary>
    protected virtual void SetCanvasColor(ScrollDataItem scrollDataItem)
    {
    }

    protected virtual void OnRevealingCompleted()
    {
        ShowNextButton();
    }

    protected virtual void SetRevealingMode()
    {
        foreach (RevealingCanvas revealingCanvas in m_Canvas)
        {
            // Raw tool scales are passed on; each canvas resizes them for its own size and scale.
            revealingCanvas.SetBrushScale(m_RevealingTool.m_InLineBrushScale, m_RevealingTool.m_OutLineBrushScale);
            revealingCanvas.BrushTexture = m_RevealingTool.m_BrushTexture;
        }
    }

    protected override void OnStepChanged()
    {
        // The exit side is chosen before the base step change runs.
        SetRevealingToolExitPath();
        base.OnStepChanged();
        StopCanvasHint(true);
        SetCanvasEnabled(false);
        foreach (InterpolationAnimation applianceButtonAnimation in m_ApplianceButtonAnimations)
        {
            if (applianceButtonAnimation != null)
            {
                applianceButtonAnimation.StopAnimation(true);
            }
        }
    }

    protected override void OnPreviousStep()
    {
        base.OnPreviousStep();
        ClearCanvas();
    }

    protected virtual void SetTool(string applianceName)
    {
        // Loads the named tool when no tool is loaded or a different one is loaded.
        if (m_RevealingTool == null || applianceName != m_RevealingTool.ItemID)
        {
            if (m_RevealingTool != null)
            {
                UnregisterRecipeItem(m_RevealingTool);
                // The old tool is destroyed at once so that the new one does not overlap it.
                Object.DestroyImmediate(m_RevealingTool.gameObject);
            }
            // The cast leaves the tool null if the loaded tool is not a revealing tool.
            m_RevealingTool = LoadApplianceTool(applianceName) as RevealingTool;
            PlaceTool();
            SetRevealingMode();
        }
        if (m_ApplianceButtons != null)
        {
            foreach (ApplianceButton applianceButton in m_ApplianceButtons)
            {
                // Button selection is updated even when the tool did not change.
                applianceButton.SetSelected(applianceButton.m_ApplianceName == applianceName);
            }
        }
    }

    protected virtual void CheckCompletion()
    {
        int completedCount = 0;
        foreach (RevealingCanvas revealingCanvas in m_Canvas)
        {
            if (revealingCanvas.Evaluation.IsCompleted)
            {
                completedCount++;
            }
        }
        // With 3 canvases and 2 complete, a must-fill-all step is not complete, while any other
        // step is already complete.
        if (m_RecipeStep.CompleteOnAllCanvasFilled && completedCount == m_Canvas.Length)
        {
            OnRevealingCompleted();
        }
        else if (!m_RecipeStep.CompleteOnAllCanvasFilled && completedCount >= 1)
        {
            OnRevealingCompleted();
        }
    }

    protected virtual void OnCanvasTouched(RevealingCanvas canvas)
    {
        PausePrompt();
        if (null != m_LoopSFXLoop)
        {
            // Looping sound runs only when a loop clip is set; OnNotify stops it under the same
            // "Revealing" key when the touch ends.
            AudioManager.Instance.PlayLoopingSFX("Revealing", m_LoopSFXStart, m_LoopSFXLoop, m_LoopSFXEnd, 1f, false);
        }
    }

    protected virtual void OnCanvasTouchEnded(RevealingCanvas canvas)
    {
        // Colors are recorded once the stroke ends, not while it is drawn.
        EvaluateColors(canvas);
        ResumePrompt();
    }

    protected override void OnItemDisplayStarted()
    {
        base.OnItemDisplayStarted();
        FindCanvas();
        // New canvases start blank and disabled; the currently selected tray item's color and
        // highlight are applied again.
        ClearCanvas();
        if (m_TrayController != null)
        {
            ScrollItemController scrollItemController = m_TrayController.TrayDataController.m_ScrollItemController;
            ScrollDataItem selectedComponent = scrollItemController.GetSelectedComponent();
            if (selectedComponent != null)
            {
                SetCanvasColor(selectedComponent);
                m_TrayController.HighlightItem(selectedComponent.m_ItemId);
            }
        }
    }

    protected virtual void SetRevealingToolExitPath()
    {
        // A tool at or left of x = 0 leaves from the left side.
        m_RevealingTool.DisplayFromLeftSide = m_RevealingTool.m_ToolVisual.position.x <= 0f;
    }

    protected virtual void EvaluateColors(RevealingCanvas canvas)
    {
        if (m_PercentageConsideredColorUsed > 0f)
        {
            // Added items are rebuilt from scratch after each stroke, so only colors currently
            // above the threshold count.
            ClearAddedItems();
            Dictionary<object, float> pointValues = canvas.m_Evaluation.GetPointValues();
            foreach (KeyValuePair<object, float> item in pointValues)
            {
                string colorKey = item.Key.ToString();
                // With a threshold of 0.2 and values red 0.5 and blue 0.1, only red is added.
                if (!m_RecipeStep.AddedItems.ContainsKey(colorKey) && pointValues[colorKey] > m_PercentageConsideredColorUsed)
                {
                    AddItem(colorKey, 1f);
                }
            }
        }
        else
        {
            // Without a threshold, the current reveal color is added after each stroke.
            AddItem(m_CurrentRevealColor, 1f);
        }
    }

    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);
        if (subject is ApplianceButton && (ApplianceButton.ApplianceButtonState)args == ApplianceButton.ApplianceButtonState.TAP)
        {
            SetTool(((ApplianceButton)subject).m_ApplianceName);
        }
        if (subject is RevealingCanvas)
        {
            // A canvas passes its evaluation as args when it relays evaluation progress, so this
            // branch is the completion path.
            if (args is CanvasEvaluation)
            {
                CheckCompletion();
            }
            else if (args is TouchableComponent.TouchableComponentState && (TouchableComponent.TouchableComponentState)args == TouchableComponent.TouchableComponentState.TouchBegan)
            {
                OnCanvasTouched((RevealingCanvas)subject);
            }
            else if (args is TouchableComponent.TouchableComponentState && (TouchableComponent.TouchableComponentState)args == TouchableComponent.TouchableComponentState.TouchEnded)
            {
                if (null != m_LoopSFXLoop)
                {
                    AudioManager.Instance.StopLoopingSFX("Revealing", false);
                }
                OnCanvasTouchEnded((RevealingCanvas)subject);
            }
        }
    }

    public virtual void OnItemTouchTap(ItemContainer itemContainer)
    {
        SetCanvasColor(itemContainer.ScrollDataItem);
        // Picking a tray item is what enables drawing when m_SetBrushOnContainerSelectionOnly is
        // set.
        SetCanvasEnabled(true);
    }

    public virtual void OnItemTouchDrag(ItemContainer itemContainer)
    {
    }

    public virtual void OnItemTouchDrop(ItemContainer itemContainer)
    {
    }
}

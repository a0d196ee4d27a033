/*
 * Recipe step view in which the player paints sprinkles onto SprinklesCanvas objects. When items
 * display, the canvases are found, registered for touch notifications, initialised and cleared.
 * Tapping a tray item either picks a brush or clears everything. Touching a canvas records the
 * current item as added, pauses the prompt and starts a looping sound, which stops on release. The
 * scene setup's scale multiplies every brush scale, and m_SetBrushOnContainerSelectionOnly keeps
 * the canvases disabled until an item is tapped.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SprinklesStepView<T>: RecipeStepView<T>, IBakingTrayListener 
where T : SprinklesRecipeStep
{
#region Data
/// <summary>
/// Tray item id that clears the canvases instead of choosing a brush.
/// </summary>
private const string CLEAR_BUTTON_ITEMID = "Clear";
/// <summary>
/// Component tag used to look up this step's sprinkle recipe item.
/// </summary>
private const string ITEM_TAG = "SprinkleObject";

public AudioClip m_LoopSFXStart;
public AudioClip m_LoopSFXLoop;
public AudioClip m_LoopSFXEnd;
protected RecipeItem m_SprinkleItem; 
protected SprinklesCanvas[] m_Canvas;
protected string m_CurrentSprinklesItem;
[SerializeField]
protected bool m_SetBrushOnContainerSelectionOnly;  
/// <summary>
/// Multiplies every brush scale; it stays 1 until LoadSceneSetups sets it.
/// </summary>
private float m_CanvasScale = 1f;
#endregion
#region Get
protected SprinklesSceneSetup CustomSceneSetup
{ 
get { return SceneSetup as SprinklesSceneSetup; }
}
#endregion
#region Load and unload objects
protected override void OnDestroy()
{
base.OnDestroy();

// Unregisters from the canvases found by FindCanvas, skipping any that were destroyed.
if (m_Canvas != null)
{
for (int i = 0; i < m_Canvas.Length; ++i)
{
if (m_Canvas[i] != null)
{
m_Canvas[i].UnregisterObserver(this);
}
}
m_Canvas = null;
}
}

protected override void LoadSceneSetups()
{
base.LoadSceneSetups();
SprinklesSceneSetup sprinkleSceneSetup = m_SceneSetups[m_RecipeStep.SceneSetupIndex] as SprinklesSceneSetup;
m_CanvasScale = sprinkleSceneSetup.InitScale();
}	
#endregion
#region Input
public virtual void OnItemTouchTap(ItemContainer itemContainer)
{
if (itemContainer.ScrollDataItem.m_ItemId == CLEAR_BUTTON_ITEMID)
{
ClearCanvas();
ClearAddedItems();
// ClearCanvas also disabled the canvases, so no brush is active until another item is tapped.
m_CurrentSprinklesItem = string.Empty;
}
else
{
SetCurrentSprinklesItem(itemContainer.ScrollDataItem);
}
}

public virtual void OnItemTouchDrag(ItemContainer itemContainer)
{
}

public virtual void OnItemTouchDrop(ItemContainer itemContainer)	
{
}

protected virtual void StartCanvasHint()
{
foreach (SprinklesCanvas canvas in m_Canvas)
{
canvas.StartHint();
}
}

protected virtual void StopCanvasHint()
{
foreach (SprinklesCanvas canvas in m_Canvas)
{
canvas.StopHint();
}
}
#endregion
#region Display
protected override void OnStepStarted()
{
base.OnStepStarted();

if (!m_SetBrushOnContainerSelectionOnly)
SetCanvasEnabled(true);

ShowNextButton();
m_TrayController.OpenTray();
StartCanvasHint();
}


protected override void OnStepViewLoaded(Dictionary<string, object> parameters)
{
base.OnStepViewLoaded(parameters);
// The item is found through the current step's component with ITEM_TAG and is registered at the
// dessert anchor's position and scale.
m_SprinkleItem = RecipeManager.Instance.GetRecipeItem(RecipeManager.Instance.GetCurrentRecipeStep().RetrieveComponentIDByTag(ITEM_TAG));
if (CustomSceneSetup != null && m_SprinkleItem != null)
{
Transform dessertAnchor = CustomSceneSetup.m_DessertAnchor;
if (dessertAnchor != null)
{
RegisterRecipeItem(m_SprinkleItem, dessertAnchor.position, dessertAnchor.localScale);
}
}
}

protected override void LoadTray()
{
base.LoadTray();
if (m_TrayController != null)
{
m_TrayController.TrayListener = this;
}
}

protected override void OnItemDisplayStarted()
{
base.OnItemDisplayStarted();
FindCanvas();
// ClearCanvas disables the canvases. With the selection-only flag off, setting the brush below
// enables them again.
ClearCanvas();

if (!m_SetBrushOnContainerSelectionOnly)
SetCurrentSprinklesItem(m_TrayController.TrayDataController.m_ScrollItemController.GetSelectedComponent());

m_TrayController.HighlightItem(m_TrayController.TrayDataController.m_ScrollItemController.GetSelectedComponent().m_ItemId);
}

protected virtual void ClearCanvas()
{
foreach (SprinklesCanvas canvas in m_Canvas)
{
canvas.Clear();
canvas.IsEnabled = false;
}
}

protected virtual void SetCanvasEnabled(bool isEnabled)
{
foreach (SprinklesCanvas canvas in m_Canvas)
{
canvas.IsEnabled = isEnabled;
}		
}

protected virtual void FindCanvas()
{
if (string.IsNullOrEmpty(m_RecipeStep.CanvasParent))
{
// With no parent name given, every SprinklesCanvas in the scene is used.
m_Canvas = (SprinklesCanvas[])GameObject.FindObjectsOfType(typeof(SprinklesCanvas));
foreach (SprinklesCanvas canvas in m_Canvas)
{
if (canvas != null)
{
canvas.RegisterObserver(this);
}
}
}
else if (m_SprinkleItem != null)
{
// Otherwise only canvases under the named transform inside the sprinkle item are used. If neither
// branch runs, m_Canvas keeps its previous value.
Transform canvasParent = BakingUtils.FindTransformInHierarchy(m_SprinkleItem.transform, m_RecipeStep.CanvasParent);
m_Canvas = canvasParent.gameObject.GetComponentsInChildren<SprinklesCanvas>();
for (int i = 0; i < m_Canvas.Length; i ++)
{
if (m_Canvas[i] != null)
{
m_Canvas[i].RegisterObserver(this);
}
}
}
SetMasks();
}

protected override void OnStepChanged()
{
base.OnStepChanged();
SetCanvasEnabled(false);
StopCanvasHint();
}

protected override void OnPreviousStep()
{
base.OnPreviousStep();
ClearCanvas();
}
#endregion

#region Notifications
protected virtual void OnCanvasTouched (SprinklesCanvas canvas)
{
// AddedItems is keyed by item id, so only the first touch with each item adds it.
if (!m_RecipeStep.AddedItems.ContainsKey(m_CurrentSprinklesItem))
AddItem(m_CurrentSprinklesItem);

if (null != m_LoopSFXLoop)
AudioManager.Instance.PlayLoopingSFX("Sprinkles", 
m_LoopSFXStart, 
m_LoopSFXLoop, 
m_LoopSFXEnd);
}
#endregion
#region Masks
protected void SetMasks()
{
if (m_Canvas != null)
{
#region LINQ Cleanup
m_Canvas.ToList<SprinklesCanvas>().ForEach(delegate(SprinklesCanvas sprinkleCanvas)
{
sprinkleCanvas.Initialize();
});
#endregion
}
}
#endregion

public override void OnNotify(ISubject subject, object args)
{
base.OnNotify(subject, args);
// Touched pauses the prompt and starts painting feedback; OffTouched resumes the prompt and stops
// the loop sound.
if (subject as SprinklesCanvas && args is TouchableComponent.TouchableComponentState)
{
if ((TouchableComponent.TouchableComponentState)args == TouchableComponent.TouchableComponentState.Touched)
{
PausePrompt();
OnCanvasTouched((SprinklesCanvas)subject);
}
else if ((TouchableComponent.TouchableComponentState)args == TouchableComponent.TouchableComponentState.OffTouched)
{
ResumePrompt();

if (null != m_LoopSFXLoop)
AudioManager.Instance.StopLoopingSFX("Sprinkles");
}
}
}

protected void SetCurrentSprinklesItem(ScrollDataItem sprinklesDataItem)
{
// Selections made before FindCanvas has run are ignored.
if (m_Canvas != null)
{
foreach (SprinklesCanvas canvas in m_Canvas)
{
float brushScale = (sprinklesDataItem as SprinklesDataItem).m_BrushScale;
// For example, a brush scale of 0.5 with a canvas scale of 2 gives a pixel-perfect scale of 1.
brushScale *= m_CanvasScale;
canvas.BrushTexture = (sprinklesDataItem as SprinklesDataItem).m_BrushTexture;
canvas.SetPixelPerfectBrushScale(brushScale);
}
// OnCanvasTouched adds this id to the step's items.
m_CurrentSprinklesItem = sprinklesDataItem.m_ItemId;
SetCanvasEnabled(true);
}
}
}

/*
 * Step view for icing, with the non-generic class fixing the generic one to IcingRecipeStep. When
 * the appliance is initialized, it reads the selected tray item and gives the brush that item's
 * inline colour. It also gives every canvas the item's inline and outline colours and makes the
 * item's id the canvases' evaluation checkpoint. A touch starting on a canvas sends a start event
 * carrying the current tool kind, and a touch ending sends a stop event with no payload.
 */
using UnityEngine;

public class IcingStepView : IcingStepView<IcingRecipeStep>
{
}

public class IcingStepView<T> : RevealingStepView<T>, IBakingTrayListener where T : IcingRecipeStep
{
	public const string EVENT_ICING_START = "ICING_START";
	public const string EVENT_ICING_STOP = "ICING_STOP";

	#region  Initialization & Destruction

	protected override void Start()
	{
		base.Start();
		// The item tag is set after base Start has run.
		m_ItemTag = "IcingObject";
	}
	#endregion

	protected override void InitAppliance(ApplianceTool revealingTool)
	{
		if(m_TrayController != null)
		{
			ScrollItemController tool = m_TrayController.TrayDataController.m_ScrollItemController;
			ScrollDataItem scrollDataItem = tool.GetSelectedComponent();
			
			// Colours are applied only when a tray item is selected, and the item is cast to
			// IcingScrollDataItem. The colouring runs before base initialization.
			if (scrollDataItem != null)
	        {
				((IcingTool)revealingTool).SetBrushColor((scrollDataItem as IcingScrollDataItem).m_InlineColor, false);

				SetCanvasColor(scrollDataItem);
			}
		}
		
		base.InitAppliance(revealingTool);
	}

	protected override void SetCanvasColor(ScrollDataItem scrollDataItem)
	{
		base.SetCanvasColor(scrollDataItem);
		
		Color inlineColor = (scrollDataItem as IcingScrollDataItem).m_InlineColor;
		Color outlineColor = (scrollDataItem as IcingScrollDataItem).m_OutlineColor;
		
		// The reveal colour and each canvas checkpoint both take the item's id.
		m_CurrentRevealColor = scrollDataItem.m_ItemId;
		
		foreach(RevealingCanvas revealingCanvas in m_Canvas)
		{
			revealingCanvas.SetColors(inlineColor, outlineColor);
			revealingCanvas.CurrentEvaluationCheckpointID = (scrollDataItem as IcingScrollDataItem).ItemId;
		}
		
		if(m_RevealingTool != null)
		{
			((IcingTool)m_RevealingTool).SetBrushColor(inlineColor);
		}
	}
	
	#region S-A-S Callbacks
	protected override void OnCanvasTouched(RevealingCanvas canvas)
	{
		base.OnCanvasTouched(canvas);
		SendEvent(EVENT_ICING_START, ((IcingTool)m_RevealingTool).m_IcingTool);
	}

	protected override void OnCanvasTouchEnded(RevealingCanvas canvas)
	{
		base.OnCanvasTouchEnded(canvas);
		SendEvent(EVENT_ICING_STOP, null);
	}
	#endregion
}

/*
 * Moves an optional brush marker to follow touches on the canvas. The marker is shown and placed
 * when a touch begins, kept under the finger as it moves, and hidden when the touch ends, each
 * only while the canvas is enabled.
 */
using UnityEngine;

public class BrushVisualCanvas : TouchableCanvas
{
	public Transform BrushVisual { get; set; }

	public override bool OnTouchBegan(TouchEvent evt)
	{
		if (BrushVisual != null && IsEnabled)
		{
			BrushVisual.gameObject.SetActive(true);
			UpdateBrushPosition(evt);
		}
		return base.OnTouchBegan(evt);
	}

	public override void OnTouchMoved(TouchEvent evt)
	{
		base.OnTouchMoved(evt);
		UpdateBrushPosition(evt);
	}

	public override void OnTouchEnded(TouchEvent evt)
	{
		base.OnTouchEnded(evt);
		if (BrushVisual != null && IsEnabled)
		{
			BrushVisual.gameObject.SetActive(false);
		}
	}

	protected virtual void UpdateBrushPosition(TouchEvent evt)
	{
		if (BrushVisual != null && IsEnabled)
		{
			Vector3 position = CameraManager.Instance.MainCamera.ScreenToWorldPoint(evt.position);
			// Keeps the brush's own depth, so only its screen-plane position follows the touch.
			position.z = BrushVisual.position.z;
			BrushVisual.position = position;
		}
	}
}

/*
 * Copies the texture and texture scale of the linked custom icing canvas's auto-fill material into
 * the sprinkles canvas.
 */
using UnityEngine;

public class CustomSprinklesCanvas : SprinklesCanvas
{
	public override void Initialize()
	{
		CustomIcingCanvas icingCanvas = m_IcingCanvas as CustomIcingCanvas;
		
		if (icingCanvas != null)
		{
			SetIcingTexture(icingCanvas.AutoFillCanvas.material.mainTexture, icingCanvas.AutoFillCanvas.material.mainTextureScale);
		}
	}
}

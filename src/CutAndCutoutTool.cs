/*
 * Recipe item for the cutout tool, exposing its touch controller and an optional looping hint.
 */
using UnityEngine;

public class CutAndCutoutTool : RecipeItem
{
	[SerializeField]
	private TouchController m_TouchController;

	[SerializeField]
	private HintAnimation m_Hint;

	public TouchController TouchController => m_TouchController;

	/// <summary>
	/// Turning on activates the hint and then starts it; turning off stops it and then deactivates
	/// it. Without a hint this does nothing.
	/// </summary>
	public void ToggleHint(bool isActive)
	{
		if (m_Hint != null)
		{
			if (isActive)
			{
				m_Hint.gameObject.SetActive(value: true);
				m_Hint.StartAnimation();
				return;
			}
			m_Hint.StopAnimation();
			m_Hint.gameObject.SetActive(value: false);
		}
	}
}

/*
 * Shows or hides every configured main-menu panel together with the more-apps button, and hides
 * that button immediately when the controller is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainMenuUIController : Observer
{
	private const string GO_TO_SETTINGS = "GO_TO_SETTINGS";

	[SerializeField]
	private List<UIPanel> m_Panels = new List<UIPanel>();

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// The null check lets destruction go ahead when no manager instance exists.
		if (!MoreAppsManager.IsInstanceNull)
		{
			MoreAppsManager.Instance.HideMoreAppsButtonImmediately();
		}
	}

	public void Show()
	{
		foreach (UIPanel panel in m_Panels)
		{
			panel.Show();
		}
		MoreAppsManager.Instance.ShowMoreAppsButton("MainMenu", "Prefabs/MoreApps/MoreAppsButtonTopLeft");
	}

	public void Hide()
	{
		foreach (UIPanel panel in m_Panels)
		{
			panel.Hide();
		}
		MoreAppsManager.Instance.HideMoreAppsButton();
	}
}

/*
 * Tints a dessert's assets from a bowl's average colour. Copy finds the bowl named by m_CopyFromID
 * among the recipe's bowls and passes its average tint to UpdateDessertColor. That method stores
 * the chosen colour as the single entry of DessertColors and writes it into each listed asset's
 * material.
 */
using UnityEngine;
using System.Collections.Generic;

public class Dessert : RecipeItem
{
	public List<BudgeSprite> m_AssetsAffectedByAverageColor = new List<BudgeSprite>();
	public Color m_DefaultColor = Color.white;
	public float m_LightenAmount = 0.1f;
	public float m_DarkenAmount = 0.1f;
	public bool m_UseDefaultColor;
	public Color m_CrumbsColor = Color.white;
	public AssembleController m_AssembleController;

	protected List<Color> m_DessertColors = new List<Color>();

	/// <summary>
	/// Gives white when the colour list is null or empty, e.g. before UpdateDessertColor has run.
	/// </summary>
	public virtual Color DessertMainColor { get { return m_DessertColors != null && m_DessertColors.Count > 0 ? m_DessertColors[0] : Color.white; } }
	public virtual List<Color> DessertColors { get { return m_DessertColors; } }

	public AssembleController AssembleController
	{
		get { return m_AssembleController;}
		set { m_AssembleController = value; }
	}

	protected  override void OnDestroy()
	{
		base.OnDestroy();
		if(m_AssetsAffectedByAverageColor != null)
		{
			m_AssetsAffectedByAverageColor.Clear();
			m_AssetsAffectedByAverageColor = null;
		}
	}

	public override void Copy()
	{
		// With an empty ID or one not among the recipe's bowls, nothing changes and the earlier
		// colours stay.
		if (!string.IsNullOrEmpty(m_CopyFromID) && RecipeManager.Instance.BowlsInRecipe.ContainsKey(m_CopyFromID))
		{
			Bowl bowlToCopy = RecipeManager.Instance.BowlsInRecipe[m_CopyFromID] as Bowl;
			UpdateDessertColor(bowlToCopy.GetAverageTint());
		}
	}

	public virtual void UpdateDessertColor(Color averageColor)
	{
		Color tintToApply = averageColor;
		// The default colour replaces the average only when enabled and the recipe has no food
		// colouring, so any food colouring still shows through.
		if (m_UseDefaultColor && !RecipeManager.Instance.ContainsFoodColoring())
		{
			m_DessertColors = new List<Color>() { m_DefaultColor };
			tintToApply = m_DefaultColor;
		}
		else
		{
			m_DessertColors = new List<Color>() { averageColor };
		}

		foreach (var asset in m_AssetsAffectedByAverageColor)
		{
			{
				// Assets without a renderer or material are skipped; materials lacking both
				// properties are left untouched.
				if (asset.renderer != null && asset.renderer.material != null)
				{
					// Materials with _BaseColor get the tint plus a lightened highlight and a
					// darkened outline (0.1 each by default); materials with only _Color get the
					// plain tint.
					if (asset.renderer.material.HasProperty("_BaseColor"))
					{
						asset.renderer.material.SetColor("_BaseColor", tintToApply);
						asset.renderer.material.SetColor("_HighlightColor", tintToApply.Lighten(m_LightenAmount));
						asset.renderer.material.SetColor("_OutlineColor", tintToApply.Darken(m_DarkenAmount));

					}
					else if (asset.renderer.material.HasProperty("_Color"))
					{
						asset.renderer.material.SetColor("_Color", tintToApply);
					}
				}
			}
		}
	}
}

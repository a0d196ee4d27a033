/*
 * Recipe step for sprinkles that reads an optional canvas parent name and shows its instruction
 * only once the step has added items.
 */
using System;
using System.Security;
using UnityEngine;

public class SprinklesRecipeStep : RecipeStep
{
	public const string CANVAS_PARENT_KEY = "canvasParent";
	
	protected string m_CanvasParent;
	
	public string CanvasParent 
	{ 
		get
		{
			return m_CanvasParent;
		}
	}
	
	public SprinklesRecipeStep(SecurityElement child)
		:base(child)
	{
	}

	public override string GetInstruction()
	{
		string stringToPresent = string.Empty;
		if(m_AddedItems.Count > 0)
		{
			// The base instruction is made bold and formatted with an empty argument list; with no
			// added items the result stays empty.
			stringToPresent = string.Format(RecipeStep.SetTextToBold(base.GetInstruction()), new object[] { });
		}
		return stringToPresent;
	}

	protected override void LoadStep (SecurityElement child)
	{
		base.LoadStep (child);
		// Without the attribute the canvas parent stays null.
		if(child.Attributes != null && child.Attributes.ContainsKey(CANVAS_PARENT_KEY))
		{
			m_CanvasParent = child.Attribute(CANVAS_PARENT_KEY);
		}
	}
}

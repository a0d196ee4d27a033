/*
 * Scroll item that turns its item id into a colour palette and tints its sprites with it.
 * ApplyColor derives a colour name from m_ItemId and looks it up in GameConstants.GAME_COLORS. It
 * uses the match to fill the main, highlight, base and outline colours, plus the inherited inline
 * and outline colours. It then switches each sprite in m_SpritesToTint to m_ColorShader and writes
 * those colours. Start runs it unless m_ApplyColorOnStart is off, and IsDataInitialized reports
 * that it has run.
 */
using UnityEngine;

public class ColorScrollDataItem : IcingScrollDataItem
{
	private const string FOOD_COLORING = "FoodColoring";

	public enum eNailPolishType
	{
		MATTE,
		GLITTER,
		HEART
	}

	[SerializeField]
	private eNailPolishType m_NailPolishType;

	public BudgeSprite[] m_SpritesToTint;

	public string m_ColorShader = "Budge Studios/GiftBoxColouring";

	[SerializeField]
	private bool m_ApplyColorOnStart = true;

	protected bool m_IsDataInitialized;

	protected Color m_MainColor = Color.white;

	protected Color m_ShaderHighlightColor = Color.white;

	protected Color m_ShaderBaseColor = Color.gray;

	protected Color m_ShaderOutlineColor = Color.black;

	public eNailPolishType NailPolishType
	{
		get
		{
			return m_NailPolishType;
		}
	}

	public Color MainColor
	{
		get
		{
			return m_MainColor;
		}
	}

	public Color ShaderHighlightColor
	{
		get
		{
			return m_ShaderHighlightColor;
		}
	}

	public Color ShaderBaseColor
	{
		get
		{
			return m_ShaderBaseColor;
		}
	}

	public Color ShaderOutlineColor
	{
		get
		{
			return m_ShaderOutlineColor;
		}
	}

	public bool IsDataInitialized
	{
		get
		{
			return m_IsDataInitialized;
		}
	}

    protected virtual void Start()
    {
        if (m_ApplyColorOnStart)
        {
            ApplyColor();
        }
    }

	public virtual void ApplyColor(string color = "")
	{

        string colorName = m_ItemId;

        // Cuts everything from "Glitter" onward, so an id like PinkGlitter becomes Pink.
        if (m_ItemId.Contains("Glitter"))
        {
            colorName = m_ItemId.Substring(0, m_ItemId.IndexOf("Glitter"));
        }
        // Drops the first FOOD_COLORING.Length characters, so FoodColoringBlue becomes Blue; the
        // id is expected to start with the prefix.
        if (m_ItemId.Contains(FOOD_COLORING))
        {
            colorName = m_ItemId.Substring(FOOD_COLORING.Length, m_ItemId.Length - FOOD_COLORING.Length);
        }

        // With no matching palette the earlier colours stay (white, gray and black by default),
        // yet sprites are still tinted and the item is still marked initialized.
        if (GameConstants.GAME_COLORS.ContainsKey(colorName))
        {
            ColorPalette colorPalette = GameConstants.GAME_COLORS[colorName];
            m_MainColor = colorPalette.m_ColourBase;
            m_ShaderHighlightColor = colorPalette.m_ColourHighlight;
            m_ShaderBaseColor = colorPalette.m_ColourBase;
            m_ShaderOutlineColor = colorPalette.m_ColourOutline;
            m_InlineColor = colorPalette.m_ColourBase;
            m_OutlineColor = colorPalette.m_ColourBase;
        }
		if (m_ToBeDisplayed != null)
		{
			Shader shader = Shader.Find(m_ColorShader);
			foreach (BudgeSprite budgeSprite in m_SpritesToTint)
			{
				budgeSprite.renderer.material.shader = shader;
				// Shaders without the three-colour properties get only _Color, set to the base
				// colour.
				if (budgeSprite.renderer.material.HasProperty("_BaseColor"))
				{
					budgeSprite.renderer.material.SetColor("_HighlightColor", m_ShaderHighlightColor);
					budgeSprite.renderer.material.SetColor("_BaseColor", m_ShaderBaseColor);
					budgeSprite.renderer.material.SetColor("_OutlineColor", m_ShaderOutlineColor);
				}
				else
				{
					budgeSprite.renderer.material.SetColor("_Color", m_ShaderBaseColor);
				}
			}
		}
		m_IsDataInitialized = true;
	}
}

/*
 * Builds a bread slice's look from four edge pieces, a set of cut masks and two overlays.
 * SetBreadType loads the sprite and mask atlases for a bread type, switches every piece to that
 * type's sprites and moves each mask to its position in the per-type table. The 1-based mask
 * numbers used by GetBreadMask, ToggleCutMaskVisibility, SetOverlayPositions and SetMaskPosition
 * all map to m_Masks index number minus one. SetOverlayPositions and SetMaskPosition do nothing
 * until a type has been stored by SetBreadType.
 */
using UnityEngine;
using System.Collections.Generic;

public class BreadSlice : MonoBehaviour
{
	public const string BOTTOM_BREAD_SUFFIX = "Bottom";
	public const string RIGHT_BREAD_SUFFIX = "Right";
	public const string TOP_BREAD_SUFFIX = "Top";
	public const string LEFT_BREAD_SUFFIX = "Left";
	public const string BREAD_ASSET_PATH = "SpriteCollections/Ingredients/Bread/";

	public const string LEFT_OVERLAY = "left";
	public const string RIGHT_OVERLAY = "right";
	/// <summary>
	/// Each bread type maps to four local positions, applied to masks 1 to 4 in order; masks past
	/// the fourth keep their position.
	/// </summary>
	public static readonly Dictionary<string, Vector3[]> BREAD_OVERLAY_POSITIONS = new Dictionary<string, Vector3[]>() {
		{ "BrownBread" ,		new Vector3[] { new Vector3(5.5f, 23f, -0.001f), new Vector3(1.5f, 20f, -0.001f), new Vector3(-113f, -52f, -0.001f), new Vector3(118.5f, 92f, -0.001f) } },
		{ "CashewBread" , 		new Vector3[] { new Vector3(4f, 23.5f, -0.001f), new Vector3(0.7f, 21f, -0.001f), new Vector3(-114f, -51f, -0.001f), new Vector3(115.8f, 93.4f, -0.001f) } },
		{ "CheeseBread" , 		new Vector3[] { new Vector3(1.5f, 24.7f, -0.001f), new Vector3(-1.4f, 19.8f, -0.001f), new Vector3(-114.8f, -50.4f, -0.001f), new Vector3(114.9f, 92.3f, -0.001f) } },
		{ "MultigrainBread" , 	new Vector3[] { new Vector3(5f, 23f, -0.001f), new Vector3(1.1f, 19f, -0.001f), new Vector3(-112.6f, -53.3f, -0.001f), new Vector3(117.2f, 90.7f, -0.001f) } },
		{ "NutBread" , 			new Vector3[] { new Vector3(6f, 23f, -0.001f), new Vector3(3.3f, 21f, -0.001f), new Vector3(-113.1f, -51.3f, -0.001f), new Vector3(118.2f, 92.4f, -0.001f) } },
		{ "OliveBread" , 		new Vector3[] { new Vector3(4.5f, 24f, -0.001f), new Vector3(2f, 21f, -0.001f), new Vector3(-114.8f, -51.9f, -0.001f), new Vector3(116.8f, 92.7f, -0.001f) } },
		{ "PumpkinBread" , 		new Vector3[] { new Vector3(5.5f, 23f, -0.001f), new Vector3(1f, 20.5f, -0.001f), new Vector3(-113f, -51.2f, -0.001f), new Vector3(117f, 92f, -0.001f) } },
		{ "SunflowerBread" , 	new Vector3[] { new Vector3(4.5f, 23.5f, -0.001f), new Vector3(1f, 20.5f, -0.001f), new Vector3(-112f, -51f, -0.001f), new Vector3(115.7f, 93f, -0.001f) } },
		{ "SwirlBread" , 		new Vector3[] { new Vector3(5f, 21.9f, -0.001f), new Vector3(0.5f, 19.4f, -0.001f), new Vector3(-114.5f, -52.8f, -0.001f), new Vector3(116.7f, 90.5f, -0.001f) } },
		{ "WhiteBread" , 		new Vector3[] { new Vector3(5.6f, 23f, -0.001f), new Vector3(2.1f, 19.4f, -0.001f), new Vector3(-111.9f, -51.5f, -0.001f), new Vector3(117.2f, 91.5f, -0.001f) } }
	};

	[SerializeField]
	protected BudgeSprite m_BottomPiece;
	[SerializeField]
	protected BudgeSprite m_LeftPiece;
	[SerializeField]
	protected BudgeSprite m_RightPiece;
	[SerializeField]
	protected BudgeSprite m_TopPiece;
	[SerializeField]
	protected BudgeSprite[] m_Masks;
	[SerializeField]
	protected BudgeSprite m_OverlayLeft;
	[SerializeField]
	protected BudgeSprite m_OverlayRight;

	/// <summary>
	/// Stays empty until SetBreadType finds the base atlas component, and SetMaskPosition and
	/// SetOverlayPositions return early while it is empty.
	/// </summary>
	protected string m_BreadType = string.Empty;

	public BudgeSprite Bottom { get { return m_BottomPiece; } }
	public BudgeSprite Left { get { return m_LeftPiece; } }
	public BudgeSprite Right { get { return m_RightPiece; } }
	public BudgeSprite Top { get { return m_TopPiece; } }

	public Renderer OverlayLeft
	{
		get
		{
			if (m_OverlayLeft != null)
			{
				return m_OverlayLeft.renderer;
			}
			else
			{
				return null;
			}
		}
	}

	public Renderer OverlayRight
	{
		get
		{
			if (m_OverlayRight != null)
			{
				return m_OverlayRight.renderer;
			}
			else
			{
				return null;
			}
		}
	}

	/// <summary>
	/// Sets all the sprites on the bread to the breadType given.  Do not include the side or position within the name, e.g.:
	/// BrownBread not BrownBreadTop
	/// </summary>
	/// <param name="breadType"></param>
	public virtual void SetBreadType(string breadType)
	{
		// For "BrownBread" this path is
		// "SpriteCollections/Ingredients/Bread/BrownBread/BrownBreadData", and the mask path below
		// is ".../Bread/BrownBreadMasks/BrownBreadMasksData".
		GameObject breadBase = Resources.Load(BREAD_ASSET_PATH + breadType + "/" + breadType + "Data") as GameObject;
		GameObject breadMask = Resources.Load(BREAD_ASSET_PATH + breadType + "Masks/" + breadType + "MasksData") as GameObject;

		// If either prefab fails to load, nothing changes and the previous type stays in place.
		if (breadBase != null && breadMask != null)
		{
			BudgeSpriteAtlasData breadBaseData = breadBase.GetComponent<BudgeSpriteAtlasData>();
			if (breadBaseData != null)
			{
				// Stored before the mask loop because SetMaskPosition reads it to pick the
				// position table.
				m_BreadType = breadType;
				m_TopPiece.AtlasData = breadBaseData;
				m_TopPiece.SwitchSprite(breadType + TOP_BREAD_SUFFIX);
				m_BottomPiece.AtlasData = breadBaseData;
				m_BottomPiece.SwitchSprite(breadType + BOTTOM_BREAD_SUFFIX);
				m_LeftPiece.AtlasData = breadBaseData;
				m_LeftPiece.SwitchSprite(breadType + LEFT_BREAD_SUFFIX);
				m_RightPiece.AtlasData = breadBaseData;
				m_RightPiece.SwitchSprite(breadType + RIGHT_BREAD_SUFFIX);

			}
			// The mask atlas is handled even when the base atlas component is missing, in which
			// case m_BreadType keeps its earlier value.
			BudgeSpriteAtlasData breadMaskData = breadMask.GetComponent<BudgeSpriteAtlasData>();
			if (breadMaskData != null)
			{
				for (int i = 0; i < m_Masks.Length; i++)
				{
					int spriteNumber = i + 1;
					// For i = 0 on "BrownBread" this gives "BrownBreadMask0001".
					string currentMask = breadType + "Mask000" + spriteNumber;
					if (GenericFunctions.SpriteExistsInAtlasData(breadMaskData, currentMask))
					{
						m_Masks[i].AtlasData = breadMaskData;
						m_Masks[i].SwitchSprite(currentMask);
						m_Masks[i].renderer.material.shader = Shader.Find("Budge Studios/World Space Mask");
					}
					else
					{
						// A mask with no matching sprite loses its atlas but is still repositioned
						// below.
						m_Masks[i].AtlasData = null;
					}

					SetMaskPosition(spriteNumber, m_Masks[i].transform);
				}
			}
		}
	}

	/// <summary>
	/// Returns a reference to the desired mask GameObject, or null if it does not exist.  The first mask number is 1, NOT 0!  So 0 will return null
	/// </summary>
	/// <param name="maskNumber"></param>
	/// <returns></returns>
	public GameObject GetBreadMask(int maskNumber)
	{
		// Numbers outside 1 to m_Masks.Length, including 0 and negatives, give null.
		if (maskNumber > 0 && maskNumber <= m_Masks.Length)
		{
			return m_Masks[maskNumber - 1].gameObject;
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// This sets the active state of any number of mask prefab children.  
	/// </summary>
	/// <param name="visible"></param>
	/// <param name="maskNumbers">The first mask number is 1, [0] will do nothing</param>
	public void ToggleCutMaskVisibility(bool visible, params int[] maskNumbers)
	{
		for (int i = 0; i < maskNumbers.Length; i++)
		{
			// Numbers that GetBreadMask rejects are skipped, so a bad entry does not stop the
			// rest.
			if (GetBreadMask(maskNumbers[i]) != null)
			{
				GetBreadMask(maskNumbers[i]).SetActive(visible);
			}
		}
	}

	/// <summary>
	/// This enables or disables one or both of the "fill" planes on the bread
	/// </summary>
	/// <param name="visible"></param>
	/// <param name="overlay">LEFT RIGHT or BOTH</param>
	public void ToggleOverlayMaskVisibility(bool visible, string overlay = "BOTH")
	{
		// Both overlays must be assigned, or neither is changed.
		if (m_OverlayLeft == null || m_OverlayRight == null)
		{
			return;
		}

		// The match is case-sensitive against "left" and "right"; any other string, including the
		// default "BOTH", toggles both overlays.
		if (overlay.CompareTo(LEFT_OVERLAY) == 0)
		{
			m_OverlayLeft.gameObject.SetActive(visible);
		}
		else if (overlay.CompareTo(RIGHT_OVERLAY) == 0)
		{
			m_OverlayRight.gameObject.SetActive(visible);
		}
		else
		{
			m_OverlayLeft.gameObject.SetActive(visible);
			m_OverlayRight.gameObject.SetActive(visible);
		}
	}

	/// <summary>
	/// Only the overlays get shaders here: the left one a width clip and the right one a height
	/// clip. Mask shaders are set in SetBreadType.
	/// </summary>
	public void SetShadersForMasksAndOverlays()
	{
		/// Overlays
		if (m_OverlayLeft != null)
		{
			m_OverlayLeft.renderer.material.shader = Shader.Find("Budge Studios/Clip Width");
		}
		if (m_OverlayRight != null)
		{
			m_OverlayRight.renderer.material.shader = Shader.Find("Budge Studios/Clip Height");
		}
	}

	public void SetOverlayPositions(int referenceMaskID, Transform overlayToReposition)
	{
		if (string.IsNullOrEmpty(m_BreadType) || overlayToReposition == null)
		{
			return;
		}

		if (referenceMaskID > 0 && referenceMaskID <= m_Masks.Length)
		{
			Vector3 pos = m_Masks[referenceMaskID - 1].transform.position;
			// Takes the mask's world x and y but keeps the overlay's own z, so its depth order
			// does not change.
			overlayToReposition.position = new Vector3(pos.x, pos.y, overlayToReposition.position.z); 
		}
	}

	protected void SetMaskPosition(int maskID, Transform mask)
	{
		if (string.IsNullOrEmpty(m_BreadType) || mask == null)
		{
			return;
		}

		if (BREAD_OVERLAY_POSITIONS.ContainsKey(m_BreadType))
		{
			Vector3[] maskPositions = BREAD_OVERLAY_POSITIONS[m_BreadType];
			// The ID is 1-based, so ID 1 takes maskPositions[0].
			if (maskID > 0 && maskID <= maskPositions.Length)
			{
				mask.localPosition = maskPositions[maskID - 1];
			}
		}
	}
}

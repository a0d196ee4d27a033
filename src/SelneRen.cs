/*
 * Sizes the world-space masks on a lunchbox's surface renderers to fit a chosen lunchbox design in
 * a chosen scene. A static table gives a base mask size for each design and scene pair; that size
 * is multiplied by the scaling parent's local x and y scale and passed, with a mask texture and an
 * anchor, to each WorldSpaceMask. The glitter renderer's material instead receives the surface
 * mask texture. Sizing runs in Awake and again whenever SetMaskSize is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelneRen : MonoBehaviour
{
	public Transform 							m_ScalingParent;

	public enum eLunchBoxMask
	{
		lunchBox1,
		lunchBox2,
		lunchBox3,
		lunchBox4,
		lunchBox5,
		lunchBox6,
	}

	public enum eMaskType
	{
		schoolRoom,
		cafeteria,
		eating,
		creating,
	}
	
	public eMaskType 							m_MaskType;
	
	[SerializeField] private eLunchBoxMask 		m_LunchBoxType;
	[SerializeField] private Renderer 			m_SurfaceTexture;

	[SerializeField] private Renderer 			m_SurfaceTextureStickers;
	[SerializeField] private Transform 			m_SurfaceTextureAnchor;

	[SerializeField] private Renderer 			m_GlitterTexture;
	[SerializeField] private Texture2D 			m_LunchBoxSurfaceMask;
	[SerializeField] private Texture2D 			m_LunchBoxSurfaceStickerMask;
	private WorldSpaceMask 						m_SurfaceWorldSpaceMask;
	private WorldSpaceMask 						m_SurfaceStickerWorldSpaceMask;
	
	/// <summary>
	/// All 24 design and scene pairs are filled in, so lookups with defined enum values never miss.
	/// Example: lunchBox1 in the cafeteria with a scaling parent at local scale (0.5, 0.5) gives a
	/// mask size of (102.235, 84.355). lunchBox2 and lunchBox6 share their eating and creating
	/// sizes.
	/// </summary>
	private static Dictionary<eLunchBoxMask, Dictionary<eMaskType, Vector2>> m_SurfaceMaskScales = 
		new Dictionary<eLunchBoxMask, Dictionary<eMaskType, Vector2>>()
	{
		{	                                            // each lunchbox type has its own mask scale
			eLunchBoxMask.lunchBox1, new Dictionary<eMaskType, Vector2>()
			{
				{ eMaskType.schoolRoom, new Vector2(74f, 61f) }, 		// mask type to scales
				{ eMaskType.cafeteria, new Vector2(204.47f, 168.71f) },
				{ eMaskType.eating, new Vector2(1025f, 760f) },
				{ eMaskType.creating, new Vector2(850f, 641f) }
			}
			
		},
		{	
			eLunchBoxMask.lunchBox2, new Dictionary<eMaskType, Vector2>()
			{
				{ eMaskType.schoolRoom, new Vector2(81.2f, 68.05f) },
				{ eMaskType.cafeteria, new Vector2(222f, 189f) },
				{ eMaskType.eating, new Vector2(1028.5f, 794.84f) },
				{ eMaskType.creating, new Vector2(768.7f, 579.2f) }
			}
		},
		{	
			eLunchBoxMask.lunchBox3, new Dictionary<eMaskType, Vector2>()
			{
				{ eMaskType.schoolRoom, new Vector2(73f, 60f) },
				{ eMaskType.cafeteria, new Vector2(199.1f, 162.9f) },
				{ eMaskType.eating, new Vector2(1013.94f, 764.48f) },
				{ eMaskType.creating, new Vector2(854.3f, 647f) }
			}
		},
		{	
			eLunchBoxMask.lunchBox4, new Dictionary<eMaskType, Vector2>()
			{
				{ eMaskType.schoolRoom, new Vector2(88.6f, 70.8f) },
				{ eMaskType.cafeteria, new Vector2(241.4f, 192.3f) },
				{ eMaskType.eating, new Vector2(1023.5f, 767.5f) },
				{ eMaskType.creating, new Vector2(839.2f, 627.4f) }
			}
		},
		{	
			eLunchBoxMask.lunchBox5, new Dictionary<eMaskType, Vector2>()
			{
				{ eMaskType.schoolRoom, new Vector2(89f, 60f) },
				{ eMaskType.cafeteria, new Vector2(243.3f, 170.5f) },
				{ eMaskType.eating, new Vector2(1135.22f, 847.4f) },
				{ eMaskType.creating, new Vector2(794.7f, 598.8f) }
			}
		},
		{	
			eLunchBoxMask.lunchBox6, new Dictionary<eMaskType, Vector2>()
			{
				{ eMaskType.schoolRoom, new Vector2(79f, 67f) },
				{ eMaskType.cafeteria, new Vector2(216.94f, 183.7f) },
				{ eMaskType.eating, new Vector2(1028.5f, 794.84f) },
				{ eMaskType.creating, new Vector2(768.7f, 579.2f) }
			}
		}
	};
	
	public Renderer SurfaceTexture
	{
		get { return m_SurfaceTexture; }
	}
	
	public Renderer SurfaceTextureStickers
	{
		get { return m_SurfaceTextureStickers; }
	}
	
	public Renderer GlitterTexture
	{
		get { return m_GlitterTexture; }
	}
	
	void Awake() 
	{
		// m_SurfaceTexture must be assigned; the stickers renderer is optional, and its mask is
		// looked up only when it is present.
		m_SurfaceWorldSpaceMask = m_SurfaceTexture.GetComponent<WorldSpaceMask>();

		if (null != m_SurfaceTextureStickers)
		{
			m_SurfaceStickerWorldSpaceMask = m_SurfaceTextureStickers.GetComponent<WorldSpaceMask>();
		}

		SetMaskSize();
	}
	
	/// <summary>
	/// Reads m_MaskType and the scaling parent's scale at call time, so call it again after
	/// changing either.
	/// </summary>
	public void SetMaskSize()
	{
		SetSurfaceMaskSize();
		SetGlitterMaskSize();
	}
	
	private void SetSurfaceMaskSize()
	{
		// Without a WorldSpaceMask on the surface renderer, neither the surface mask nor the
		// sticker mask is set.
		if (null != m_SurfaceWorldSpaceMask)
		{
			Transform maskAnchor = m_SurfaceTextureAnchor == null ? m_SurfaceTexture.transform : m_SurfaceTextureAnchor;

			// Only m_ScalingParent's own localScale is used, so scaling on its parents does not
			// change the mask size.
			m_SurfaceWorldSpaceMask.SetMask(maskAnchor, m_LunchBoxSurfaceMask,
				Vector2.Scale(m_SurfaceMaskScales[m_LunchBoxType][m_MaskType], new Vector2(m_ScalingParent.localScale.x, m_ScalingParent.localScale.y)));

			if (null != m_SurfaceStickerWorldSpaceMask)
			{
				// Stickers share the surface anchor and size, differing only in their mask
				// texture.
				m_SurfaceStickerWorldSpaceMask.SetMask(maskAnchor, m_LunchBoxSurfaceStickerMask,
					Vector2.Scale(m_SurfaceMaskScales[m_LunchBoxType][m_MaskType], new Vector2(m_ScalingParent.localScale.x, m_ScalingParent.localScale.y)));
			}
		}
	}
	
	private void SetGlitterMaskSize()
	{
		if (null != m_GlitterTexture)
		{
			// Reading Renderer.material gives this renderer its own material instance, so the
			// texture change does not reach other renderers sharing the original material.
			m_GlitterTexture.material.SetTexture("_SrcTex", m_LunchBoxSurfaceMask);
		}
	}
}

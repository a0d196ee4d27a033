/*
 * Runs a sandwich dessert through its assembly stages and then a two-cut slicing phase by showing
 * and hiding child objects for each stage. UpdateState moves one step at a time from EMPTY_PLATE
 * through BREAD_SLICE, SANDWICH and COCKTAIL_PICKS to SLICING, and each step turns on one more
 * part. During slicing, OnNotify takes section events from a SandwichSlicingSequence. On the first
 * section start, the ingredient layer is copied into left and right duplicates, world-space masks
 * are applied and the bottom layers are pushed back in z. On every section start, z depths are
 * read from two-entry arrays indexed by m_SliceCount, and cut and overlay masks are toggled.
 * SetBreadSprites finds the overlay masks and the bottom bread slice that these slicing steps
 * later use.
 */
using UnityEngine;

public class Sandwich : Dessert
{
	/// <summary>
	/// Declaration order is not the order of play: UpdateState puts COCKTAIL_PICKS before SLICING.
	/// UpdateState also uses the count of names (5) to bound its index check.
	/// </summary>
	private enum eState
	{
		EMPTY_PLATE = 0,
		BREAD_SLICE,
		SANDWICH,
		SLICING,
		COCKTAIL_PICKS,
	}
	
	/// <summary>
	/// Local z that the first cut gives to the ingredient layer, the spread, both bread bottoms and
	/// the bottom cocktail pick.
	/// </summary>
	private const float SLICING_BOTTOM_DEPTH = -30f;
	private const string BOTTOM_BREAD_ANCHOR_TYPE = "BottomBreadAnchor";
	private const string COCKTAIL_PICK_ASSEMBLING_TYPE = "CocktailPick";
	private const string PESTO_MASK_PATH = "Textures/Masks/PestoMask";
	private const string WORLD_SPACE_MASK_PATH = "Textures/Masks/SandwichMask";
	private const string WORLD_SPACE_MASK_RIGHT_PATH = "Textures/Masks/SandwichMaskRight";
	private const string WORLD_SPACE_MASK_LEFT_PATH = "Textures/Masks/SandwichMaskLeft";
	private const string SANDWICH_CONTENT_DUPLICATE_RIGHT = "DuplicatedContentRight";
	private const string SANDWICH_CONTENT_DUPLICATE_LEFT = "DuplicatedContentLeft";
	private readonly Vector2 WORLD_SPACE_MASK_SIZE = new Vector2( 1024f, 768f );
	private readonly Vector3 TOP_SLICE_OFFSET_FROM_ASSEMBLED_ANCHOR = new Vector3( 0f, 210f, 0f );
	/// <summary>
	/// Each depth array has two entries, indexed by m_SliceCount at section start, so index 0 is
	/// the first cut and 1 the second. For example, the top bread left half goes to z -10 on the
	/// first cut and 0 on the second, while the right half goes to 1, then -10.
	/// </summary>
	private readonly float[] TOP_BREAD_LEFT_SLICE_DEPTHS = new float[] { -10.0f, 0.0f };
	private readonly float[] TOP_BREAD_RIGHT_SLICE_DEPTHS = new float[] { 1.0f, -10.0f };
	private readonly float[] BOTTOM_BREAD_LEFT_SLICE_DEPTHS = new float[] { -10.0f, 0.0f };
	private readonly float[] BOTTOM_BREAD_RIGHT_SLICE_DEPTHS = new float[] { 0.0f, -10.0f };
	private readonly float[] COCKTAIL_PICK_LEFT_SLICE_DEPTHS = new float[] { -10.0f, 1.0f };
	private readonly float[] COCKTAIL_PICK_RIGHT_SLICE_DEPTHS = new float[] { 1.5f, -10.0f };
	private readonly float[] BOTTOM_BREAD_LEFT_CONTENT_DEPTHS = new float[] { -15.0f, -1.0f };
	private readonly float[] BOTTOM_BREAD_RIGHT_CONTENT_DEPTHS = new float[] { -1.0f, -15.0f };

	[SerializeField]
	private BreadSlice m_BottomBreadSlice;
	[SerializeField]
	private BreadSlice m_TopBreadSlice;
	[SerializeField]
	private SandwichCocktailPicks m_CocktailPicks;
	[SerializeField]
	private GameObject m_Slicing;
	[SerializeField]
	private GameObject m_Spread;
	[SerializeField]
	private Transform m_WorldSpaceMaskAnchor;

	public BreadSlice TopBreadSlice
	{
		get { return m_TopBreadSlice; }
	}

	public SandwichCocktailPicks CocktailPicks
	{
		get { return m_CocktailPicks; }
	}
	
	private eState m_CurrentState;
	/// <summary>
	/// Counts finished slice sections. It is raised only on SECTION_FINISHED and Reset never clears
	/// it, so at a section start it equals the number of cuts already done.
	/// </summary>
	private int m_SliceCount;
	private BudgeSprite m_OverlayMask1;
	private BudgeSprite m_OverlayMask2;
	/// <summary>
	/// Set on the first section start and never cleared, which stops Reset from returning the
	/// dessert to EMPTY_PLATE.
	/// </summary>
	private bool m_SlicingStarted;
	private InterpolationAnimation m_SlideInAnimation;
	private InterpolationAnimation.InterpolationCompleteDelegate m_OnSlideInComplete;
	private GameObject m_ContentDuplicateRight;
	private GameObject m_ContentDuplicateLeft;
	
	private void Awake()
	{
		// Reset puts the dessert in EMPTY_PLATE, so the top slice, picks, spread and slicing rig
		// are hidden from the start.
		Reset();
	}

	public override void Reset()
	{
		base.Reset();
		
		// Only the slice section for the next cut is reset: count 0 resets section 01, count 1
		// resets section 02, and from 2 upward neither is reset.
		if ( m_SliceCount == 0 )
		{
			SandwichSliceSection sandwichSliceSection = m_Slicing.transform.FindChild( "SliceSections/SliceSection01" ).GetComponent<SandwichSliceSection>();
			sandwichSliceSection.Reset();
		}
		else if ( m_SliceCount == 1 )
		{
			SandwichSliceSection sandwichSliceSection = m_Slicing.transform.FindChild( "SliceSections/SliceSection02" ).GetComponent<SandwichSliceSection>();
			sandwichSliceSection.Reset();
		}

		if ( m_SlicingStarted == false )
		{
			SetState( eState.EMPTY_PLATE );
		}
	}

	public override void OnNotify( ISubject subject, System.Object args )
	{
		base.OnNotify( subject, args );

		// Only slicing events from a SandwichSlicingSequence are handled here; anything else is
		// left to the base class.
		if ( (subject as SandwichSlicingSequence != null) &&
			(args is SlicingSequence.eSlicingEvent) )
		{
			switch ( (SlicingSequence.eSlicingEvent) args )
			{
				case SlicingSequence.eSlicingEvent.SECTION_STARTED:
					m_SlicingStarted = true;
					OnSlicingSequenceSectionStarted();
					break;
				case SlicingSequence.eSlicingEvent.SECTION_FINISHED:
					m_SliceCount++;
					break;
			}
		}
	}

	/// <summary>
	/// Turns on every world-space mask, inactive ones included, whose direct parent holds an
	/// IngredientLayer, or every mask when includeBread is true. Each mask is anchored to
	/// m_WorldSpaceMaskAnchor with size 1024x768 and starts at alpha 0. Afterwards the pesto mask
	/// is bound as _MaskTex on the spread's canvases.
	/// </summary>
	public void ApplySandwichMasks( bool includeBread = false )
	{
		WorldSpaceMask[] worldSpaceMasks = gameObject.GetComponentsInChildren<WorldSpaceMask>( true );
		Texture2D maskTex = Resources.Load( WORLD_SPACE_MASK_PATH ) as Texture2D;
		Texture2D maskTexRight = Resources.Load(WORLD_SPACE_MASK_RIGHT_PATH) as Texture2D;
		Texture2D maskTexLeft = Resources.Load(WORLD_SPACE_MASK_LEFT_PATH) as Texture2D; 
		foreach (WorldSpaceMask mask in worldSpaceMasks)
		{
			if ( IsUnderIngredientLayer( mask ) || includeBread )
			{
				mask.IsActive = true;	
				// DuplicateContent gives the copies these names, so masks inside each copy get the
				// texture for their side and all others get the shared mask.
				if ( HasParent( mask.transform, SANDWICH_CONTENT_DUPLICATE_RIGHT ) )
				{
					mask.SetMask( m_WorldSpaceMaskAnchor, maskTexRight, WORLD_SPACE_MASK_SIZE );
				}
				else if (HasParent( mask.transform, SANDWICH_CONTENT_DUPLICATE_LEFT ) )
				{
					mask.SetMask( m_WorldSpaceMaskAnchor, maskTexLeft, WORLD_SPACE_MASK_SIZE );
				}
				else
				{
					mask.SetMask( m_WorldSpaceMaskAnchor, maskTex, WORLD_SPACE_MASK_SIZE );
				}
				mask.SetAlpha( 0f );
			}
		}

		// No includeInactive argument here, so only active canvases under the spread receive the
		// pesto mask.
		RevealingCanvas[] revealingCanvases = m_Spread.GetComponentsInChildren<RevealingCanvas>();
		foreach( RevealingCanvas revealingCanvas in revealingCanvases )
		{
			Texture pestoMask = Resources.Load(PESTO_MASK_PATH) as Texture;
			revealingCanvas.m_Renderer.material.SetTexture( "_MaskTex", pestoMask );
		}
	}

	/// <summary>
	/// Points every cocktail pick's height clipper back at its assembled anchor. Nothing happens
	/// when there are no picks.
	/// </summary>
	public void ResetCocktailPickHeightClippers()
	{
		if ( m_CocktailPicks != null )
		{
			UpdateCocktailPickHeightClippers( m_CocktailPicks.gameObject );
		}
	}

	/// <summary>
	/// Sets up the bread type and the two slicing overlays. Prefix P loads
	/// "SpriteCollections/Ingredients/Bread/PMasks/PMasksData" and shows sprites "PMask0001" and
	/// "PMask0002". It also finds the bottom slice and hands its right and left overlays to slice
	/// sections 01 and 02.
	/// </summary>
	public void SetBreadSprites( string breadPrefix )
	{
		if ( m_TopBreadSlice != null )
		{
			m_TopBreadSlice.SetBreadType( breadPrefix );
			// Cut masks 3 and 4 on the top slice stay hidden until the first cut shows them.
			m_TopBreadSlice.ToggleCutMaskVisibility( false, 3, 4 );
		}
		
		GameObject breadCatalogueAsset = Resources.Load(string.Format( "SpriteCollections/Ingredients/Bread/{0}Masks/{1}MasksData", breadPrefix, breadPrefix )) as GameObject;
		// The overlays are looked up even when the atlas fails to load, because SetOverlayMasks
		// later toggles m_OverlayMask2.
		m_OverlayMask1 = m_Slicing.transform.FindChild( "SliceSections/SliceSection01/Overlay" ).GetComponent<BudgeSprite>();
		m_OverlayMask2 = m_Slicing.transform.FindChild( "SliceSections/SliceSection02/Overlay" ).GetComponent<BudgeSprite>();
		if ( breadCatalogueAsset != null )
		{
			BudgeSpriteAtlasData bakedSpriteData = ( BudgeSpriteAtlasData ) breadCatalogueAsset.GetComponent<BudgeSpriteAtlasData>();
			if ( bakedSpriteData != null )
			{
				m_OverlayMask1.AtlasData = bakedSpriteData;
				m_OverlayMask1.SwitchSprite( breadPrefix + "Mask0001" );
				// The first section's overlay clips by height and the second section's overlay
				// clips by width.
				m_OverlayMask1.renderer.material.shader = Shader.Find( "Budge Studios/Clip Height" );
				m_OverlayMask2.AtlasData = bakedSpriteData;
				m_OverlayMask2.SwitchSprite( breadPrefix + "Mask0002" );
				m_OverlayMask2.renderer.material.shader = Shader.Find( "Budge Studios/Clip Width" );

				m_TopBreadSlice.SetOverlayPositions( 1, m_OverlayMask1.transform );
				m_TopBreadSlice.SetOverlayPositions( 2, m_OverlayMask2.transform );
			}
		}

		// Null when no RecipeItemAnchor of type BottomBreadAnchor exists. In that case the
		// sections keep their current second overlay layers.
		m_BottomBreadSlice = GetBottomBreadSlice();
		
		if ( m_BottomBreadSlice != null )
		{
			m_BottomBreadSlice.ToggleCutMaskVisibility(false, 3);
			m_BottomBreadSlice.SetShadersForMasksAndOverlays();
			var sliceSection01 = m_Slicing.transform.FindChild( "SliceSections/SliceSection01" ).GetComponent<SandwichSliceSection>();
			sliceSection01.SecondOverlayLayer = m_BottomBreadSlice.OverlayRight;
			var sliceSection02 = m_Slicing.transform.FindChild( "SliceSections/SliceSection02" ).GetComponent<SandwichSliceSection>();
			sliceSection02.SecondOverlayLayer = m_BottomBreadSlice.OverlayLeft;
		}
	}

	/// <summary>
	/// The index is only checked for range: past 4, a warning is logged and nothing changes. The
	/// next state always comes from m_CurrentState, so each valid call advances one step, and once
	/// in SLICING the switch has no case and the state stays put.
	/// </summary>
	public override void UpdateState( int stateIndex = 0 )
	{
		if ( stateIndex > System.Enum.GetNames( typeof(eState) ).Length - 1 )
		{
			Debug.LogWarning( string.Format( "Invalid state index ({0}).", stateIndex ), gameObject );
			return;
		}

		base.UpdateState( stateIndex );
		
		switch ( m_CurrentState )
		{
		case eState.EMPTY_PLATE:
			SetState( eState.BREAD_SLICE );
			break;
		case eState.BREAD_SLICE:
			SetState( eState.SANDWICH );
			break;
		case eState.SANDWICH:
			SetState( eState.COCKTAIL_PICKS );
			break;
		case eState.COCKTAIL_PICKS:
			SetState( eState.SLICING );
			break;
		}
	}

	/// <summary>
	/// Slides the top slice over 1 second with quad easing to its assembled anchor's local position
	/// plus 210 on y, or to the local origin when it has no AssembleController. Rotation and scale
	/// are kept. The caller's delegate is stored and called from OnSlideInComplete.
	/// </summary>
	public void PlaceTopBreadSlice( InterpolationAnimation.InterpolationCompleteDelegate onTopSlicePlacedDelegate)
	{
		m_OnSlideInComplete = onTopSlicePlacedDelegate;
		Vector3 targetPosition = Vector3.zero;
		if ( m_TopBreadSlice.GetComponent<AssembleController>() != null )
		{
			targetPosition = m_TopBreadSlice.GetComponent<AssembleController>().AssembledAnchor.transform.localPosition + TOP_SLICE_OFFSET_FROM_ASSEMBLED_ANCHOR;
		}
		m_SlideInAnimation = InterpolationAnimation.InterpolateObject( m_TopBreadSlice.gameObject, targetPosition, m_TopBreadSlice.transform.localEulerAngles, m_TopBreadSlice.transform.localScale, 1f, InterpolationAnimation.EaseInOutType.Quad, new InterpolationAnimation.InterpolationCompleteDelegate( OnSlideInComplete ), true );
		// Local mode is needed because the target is a local position.
		m_SlideInAnimation._IsLocal = true;
		m_SlideInAnimation.StartAnimation();
	}

	public void StopBreadAssemblingInactivityAnimation()
	{
		if ( m_TopBreadSlice.GetComponent<HoverAnimation>() != null )
		{
			m_TopBreadSlice.GetComponent<HoverAnimation>().StopHovering();
		}
	}

	/// <summary>
	/// Fields are set to null after Destroy so a later first cut builds fresh copies instead of
	/// referring to destroyed ones.
	/// </summary>
	public void DestroyDuplicatedContent()
	{
		if ( m_ContentDuplicateRight != null )
		{
			Destroy( m_ContentDuplicateRight );
			m_ContentDuplicateRight = null;
		}
		if ( m_ContentDuplicateLeft != null )
		{
			Destroy( m_ContentDuplicateLeft );
			m_ContentDuplicateLeft = null;
		}
	}

	private BreadSlice GetBottomBreadSlice()
	{
		RecipeItemAnchor[] recipeItemAnchors = gameObject.GetComponentsInChildren<RecipeItemAnchor>();
		foreach( RecipeItemAnchor recipeItemAnchor in recipeItemAnchors )
		{
			if ( recipeItemAnchor.AnchorType == BOTTOM_BREAD_ANCHOR_TYPE )
			{
				return recipeItemAnchor.GetComponentInChildren<BreadSlice>();
			}
		}

		return null;
	}

	/// <summary>
	/// Looks only at the immediate parent, so a mask nested deeper under an IngredientLayer does
	/// not count.
	/// </summary>
	private bool IsUnderIngredientLayer( WorldSpaceMask worldSpaceMask )
	{
		if ( worldSpaceMask != null )
		{
			Transform parent = worldSpaceMask.transform.parent;
			if ( parent != null)
			{
				return ( parent.GetComponent<IngredientLayer>() != null );
			}
		}
		return false;
	}

	private void OnSlicingSequenceSectionStarted()
	{
		// First cut only. The content is duplicated before masks are applied, so
		// ApplySandwichMasks finds the masks inside the copies and gives them side textures. The
		// bottom layers are then pushed back to z -30.
		if ( m_SliceCount == 0 )
		{
			DuplicateContent();
			ApplySandwichMasks();
			SetBottomQuarterDepth( SLICING_BOTTOM_DEPTH );
		}

		if ( m_BottomBreadSlice != null )
		{
			if ( m_BottomBreadSlice.Left != null)
			{
				SetDepth( m_BottomBreadSlice.Left.transform, BOTTOM_BREAD_LEFT_SLICE_DEPTHS[ m_SliceCount ], true );
			}
			if ( m_BottomBreadSlice.Right != null)
			{
				SetDepth( m_BottomBreadSlice.Right.transform, BOTTOM_BREAD_RIGHT_SLICE_DEPTHS[ m_SliceCount ], true );
			}
		}
		// The top slice halves and the left and right picks are used without null checks, unlike
		// the bottom slice.
		SetDepth( m_TopBreadSlice.Right.transform, TOP_BREAD_RIGHT_SLICE_DEPTHS[ m_SliceCount ], true );
		SetDepth( m_CocktailPicks.CocktailPickRight.transform, COCKTAIL_PICK_RIGHT_SLICE_DEPTHS[ m_SliceCount ], true );
		SetDepth( m_TopBreadSlice.Left.transform, TOP_BREAD_LEFT_SLICE_DEPTHS[ m_SliceCount ], true );
		SetDepth( m_CocktailPicks.CocktailPickLeft.transform, COCKTAIL_PICK_LEFT_SLICE_DEPTHS[ m_SliceCount ], true );

		// Right and left copies are pushed in opposite directions. On the first cut the right copy
		// goes to z -1 and the left copy to -15; on the second cut they swap.
		if ( m_ContentDuplicateRight != null )
		{
			SetDepth( m_ContentDuplicateRight.transform, BOTTOM_BREAD_RIGHT_CONTENT_DEPTHS[ m_SliceCount ], true );
		}
		if ( m_ContentDuplicateLeft != null )
		{
			SetDepth( m_ContentDuplicateLeft.transform, BOTTOM_BREAD_LEFT_CONTENT_DEPTHS[ m_SliceCount], true );
		}

		SetOverlayMasks();
	}

	private void SetOverlayMasks()
	{
		// First cut: hide the second overlay, swap the top slice from cut masks 1 and 2 to 3 and
		// 4, show both bottom overlays and switch the bottom slice from cut masks 1 and 2 to 3.
		// Second cut: bring the second overlay back and hide those later cut masks. With a count
		// of 2 or more, nothing changes.
		if ( m_SliceCount == 0 )
		{
			if ( m_OverlayMask2 != null )
			{
				m_OverlayMask2.gameObject.SetActive( false );
			}
			if ( m_TopBreadSlice != null )
			{
				m_TopBreadSlice.ToggleCutMaskVisibility( false, 1, 2 );
				m_TopBreadSlice.ToggleCutMaskVisibility( true, 3, 4 );
			}
			if ( m_BottomBreadSlice != null )
			{
				m_BottomBreadSlice.ToggleOverlayMaskVisibility( true, "BOTH" );
				m_BottomBreadSlice.ToggleCutMaskVisibility( false, 1, 2 );
				m_BottomBreadSlice.ToggleCutMaskVisibility( true, 3 );
			}
		}
		else if ( m_SliceCount == 1 )
		{
			if ( m_OverlayMask2 != null )
			{
				m_OverlayMask2.gameObject.SetActive( true );
			}
			if ( m_TopBreadSlice != null )
			{
				m_TopBreadSlice.ToggleCutMaskVisibility( false, 3, 4 );
			}
			if ( m_BottomBreadSlice != null )
			{
				m_BottomBreadSlice.ToggleCutMaskVisibility(false, 3);
			}
		}
	}

	private void SetAssemblablesActive( GameObject rootGameObject, bool enabled )
	{
		// Includes inactive children, so it can enable or disable controllers on objects that are
		// currently hidden.
		AssembleController[] assembleControllers = rootGameObject.GetComponentsInChildren<AssembleController>( true );
		foreach ( AssembleController assembleController in assembleControllers )
		{
			assembleController.enabled = enabled;
		}
	}

	private void SetBottomQuarterDepth( float depth )
	{
		SandwichContentController sandwichContentController = gameObject.GetComponent<SandwichContentController>();
		if ( sandwichContentController != null && sandwichContentController.IngredientLayer != null  )
		{
			SetDepth( sandwichContentController.IngredientLayer, depth, true );
		}
		
		SetDepth( m_Spread.transform, depth, true );
		
		if (m_BottomBreadSlice != null && m_BottomBreadSlice.Bottom != null)
		{
			SetDepth( m_BottomBreadSlice.Bottom.transform, depth, true );
		}
		
		if ( m_TopBreadSlice != null && m_TopBreadSlice.Bottom != null )
		{
			SetDepth( m_TopBreadSlice.Bottom.transform, depth, true );
		}
		
		SetDepth( m_CocktailPicks.CocktailPickBottom.transform, depth, true );
	}

	/// <summary>
	/// Only z is replaced; x and y are kept, in local or world space depending on isLocal.
	/// </summary>
	private void SetDepth( Transform targetTransform, float depth, bool isLocal = false )
	{
		if ( !isLocal ){
			Vector3 pos = targetTransform.position;
			pos.z = depth;
			targetTransform.position = pos;
		} else {
			Vector3 pos = targetTransform.localPosition;
			pos.z = depth;
			targetTransform.localPosition = pos;
		}
	}

	private void SetState( eState state )
	{
		m_CurrentState = state;
		
		// Only EMPTY_PLATE hides parts; every other state just turns one more part on. A state
		// therefore shows correctly only when reached in order from EMPTY_PLATE.
		switch( m_CurrentState )
		{
		case eState.EMPTY_PLATE:
			m_TopBreadSlice.gameObject.SetActive( false );
			m_CocktailPicks.gameObject.SetActive( false );
			m_Slicing.SetActive( false );
			m_Spread.SetActive( false );
			// Assembling on the top slice stays off until its slide-in finishes and
			// OnSlideInComplete turns it back on.
			SetAssemblablesActive( m_TopBreadSlice.gameObject, false );
			SetAssemblablesActive( m_CocktailPicks.gameObject, false );
			break;
		case eState.BREAD_SLICE:
			m_Spread.SetActive( true );
			break;
		case eState.SANDWICH:
			m_TopBreadSlice.gameObject.SetActive( true );
			break;
		case eState.SLICING:
			m_Slicing.SetActive( true );
			break;
		case eState.COCKTAIL_PICKS:
			m_CocktailPicks.gameObject.SetActive( true );
			SetAssemblablesActive( m_CocktailPicks.gameObject, true );
			UpdateCocktailPickHeightClippers( m_CocktailPicks.gameObject );
			break;
		}
	}

	/// <summary>
	/// Scans inactive objects too. For each controller whose AssemblingType is CocktailPick, the
	/// first height clipper in its object or children is anchored to that controller's assembled
	/// anchor.
	/// </summary>
	private void UpdateCocktailPickHeightClippers( GameObject rootGameObject )
	{
		AssembleController[] assembleControllers = rootGameObject.GetComponentsInChildren<AssembleController>( true );
		foreach ( AssembleController assembleController in assembleControllers )
		{
			if ( assembleController.AssemblingType == COCKTAIL_PICK_ASSEMBLING_TYPE )
			{
				CocktailPickHeightClipper cocktailPickHeightClipper = assembleController.gameObject.GetComponentInChildren<CocktailPickHeightClipper>();
				if ( cocktailPickHeightClipper != null )
				{
					cocktailPickHeightClipper.Anchor = assembleController.AssembledAnchor.transform;
				}
			}
		}
	}

	private void OnSlideInComplete(GameObject animatedObject)
	{
		// Assembling is enabled before the hover starts and before the caller's delegate runs, so
		// the caller sees a slice that can already be assembled.
		SetAssemblablesActive( m_TopBreadSlice.gameObject, true );
		if ( m_TopBreadSlice.GetComponent<HoverAnimation>() != null )
		{
			m_TopBreadSlice.GetComponent<HoverAnimation>().StartHovering( true );
		}
		if (m_OnSlideInComplete != null)
		{
			m_OnSlideInComplete( animatedObject );
		}
	}

	/// <summary>
	/// Makes two clones of the ingredient layer under the same parent, with local position,
	/// rotation and scale reset so they overlay each other. Renderers on active children are forced
	/// on. The clones' names are what HasParent and ApplySandwichMasks use to tell the sides apart.
	/// </summary>
	private void DuplicateContent()
	{
		SandwichContentController sandwichContentController = gameObject.GetComponent<SandwichContentController>();
		if ( sandwichContentController != null && sandwichContentController.IngredientLayer != null  )
		{
			m_ContentDuplicateRight = Instantiate( sandwichContentController.IngredientLayer.gameObject ) as GameObject;
			m_ContentDuplicateLeft = Instantiate( sandwichContentController.IngredientLayer.gameObject ) as GameObject;
			m_ContentDuplicateRight.name = SANDWICH_CONTENT_DUPLICATE_RIGHT;
			m_ContentDuplicateLeft.name = SANDWICH_CONTENT_DUPLICATE_LEFT;
			m_ContentDuplicateRight.transform.parent = sandwichContentController.IngredientLayer.parent;
			m_ContentDuplicateRight.transform.localPosition = Vector3.zero;
			m_ContentDuplicateRight.transform.localEulerAngles = Vector3.zero;
			m_ContentDuplicateRight.transform.localScale = Vector3.one;
			m_ContentDuplicateLeft.transform.parent = sandwichContentController.IngredientLayer.parent;
			m_ContentDuplicateLeft.transform.localPosition = Vector3.zero;
			m_ContentDuplicateLeft.transform.localEulerAngles = Vector3.zero;
			m_ContentDuplicateLeft.transform.localScale = Vector3.one;
			Renderer[] renderers = m_ContentDuplicateRight.GetComponentsInChildren< Renderer >();
			foreach( Renderer renderer in renderers )
			{
				renderer.enabled = true;
			}
			renderers = m_ContentDuplicateLeft.GetComponentsInChildren<Renderer>();
			foreach( Renderer renderer in renderers )
			{
				renderer.enabled = true;
			}
		}
	}

	/// <summary>
	/// Walks up from the direct parent to the root comparing names exactly; the child's own name is
	/// never checked. Returns false for a null child or an empty name.
	/// </summary>
	private bool HasParent( Transform child, string parentName )
	{
		if ( child != null && !string.IsNullOrEmpty( parentName ) )
		{
			while ( child.parent != null ) 
			{
				if ( child.parent.name.CompareTo( parentName ) == 0 )
				{
					return true;
				}
				child = child.parent;
			}
		}
		return false;
	}
}

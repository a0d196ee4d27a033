using UnityEngine;

using System.Security;
using System.Globalization;

/// <summary>
/// Concrete implem of RecipeStep for the topping add step, adding a new type
/// ! MANDATORY !: Setup your tag in tag manager
/// </summary>
public class DecoratingRecipeStep : RecipeStep
{
	/// <summary>
	/// Default name of the object bounding where decorative items can be dropped
	/// </summary>
	public const string DECORATIVE_TARGET_NAME = "DecorativeAnchor";

	// TAGS to grab additional info
	
	/// <summary>
	/// TAG under which the decorative item can be found. It could be Stickers, Glitters, ...
	/// This will be used to create a category of stickers to show up on the tray.
	/// </summary>
	protected const string DECORATIVE_TYPE_TAG = "decorativeType";

	/// <summary>
	/// TAG under which a bounding object can be found in the game.  Bounding object will determine where
	/// stickers can be dropped on stage.
	/// </summary>
	protected const string BOUNDING_OBJECT_TAG = "boundingObject";
	
	/// <summary>
	/// TAG under which a default anchor can be found if the player taps on an item.  This allows the developer
	/// to lock the anchor correctly without having to write new code for every filter added to the DecoratingSceneSetup.
	/// DecoratingSceneSetup includes an option to transform the transform of the default anchor to match.
	/// </summary>
	protected const string DEFAULT_ANCHOR_TAG = "defaultAnchor";
	
	/// <summary>
	/// TAG to show "Next" button once minimum number of decorations have been placed on stage
	/// </summary>
	protected const string MIN_REQUIRED_TAG = "minRequired";
	
	/// <summary>
	/// TAG for initializing the LossyScale for stickers as they spawn.
	/// </summary>
	protected const string STICKER_START_SCALE = "stickerStartScale";
	
	/// <summary>
	/// TAG for initializing the LossyScale for stickers as they are dragged.
	/// </summary>
	protected const string STICKER_DRAG_SCALE = "dragScale";
	
	/// <summary>
	/// TAG for initializing the maximum LossyScale of a sticker.
	/// </summary>
	protected const string STICKER_MAX_SCALE = "maxStickerScale";
	
	#region Location info of stored assets
	/// <summary>
	/// Defaults to 0 when the attribute is missing or not an integer, so Next shows with no
	/// decorations placed.
	/// </summary>
	protected int m_MinRequiredDecorations;
	protected string m_DecorativeType = "Default";
	protected string m_BoundingObject = DECORATIVE_TARGET_NAME;
	protected string m_DefaultAnchor = string.Empty;
	/// <summary>
	/// -1 means the attribute was not set; DecoratingStepView checks for exactly -1 before falling
	/// back.
	/// </summary>
	protected float m_StickerStartScale = -1.0f;
	protected float m_DragScale = -1.0f;
	protected float m_StickerMaxScale = -1.0f;
	#endregion
	
	#region Getters and Setters
	/// <summary>
	/// Gets the type of the decorative on stage.
	/// This affects what layerMask the collisions will be evaluated on.
	/// Set to the TAG defined in DECORATIVE_TYPE_TAG in your CheckoutRecipe.xml
	/// </summary>
	/// <value>
	/// The type of the decorative.
	/// </value>
	public string DecorativeType
	{
		get { return m_DecorativeType; }
	}
	
	/// <summary>
	/// Gets the name of the Bounding Object.
	/// This object will be used to determine where stickers can be placed.
	/// Set to the TAG defined in BOUNDING_OBJECT_TAG in your CheckoutRecipe.xml
	/// </summary>
	/// <value>
	/// The name of the Bounding Object.
	/// </value>
	public string BoundingObject
	{
		get { return m_BoundingObject; }
	}
	
	/// <summary>
	/// Gets the name of the Default Anchor.
	/// This object is used to dispaly decoratives placed on the surface when the player taps instead of dragging.
	/// Set to the TAG defined in DEFAULT_ANCHOR_TAG in your CheckoutRecipe.xml
	/// </summary>
	/// <value>
	/// The name of the Default Anchor.
	/// </value>
	public string DefaultAnchor
	{
		get { return m_DefaultAnchor; }
	}
	
	/// <summary>
	/// Gets the min required decorations to show the Next button
	/// </summary>
	/// <value>
	/// Min required decorations.
	/// </value>
	public int MinRequiredDecorations
	{
		get { return m_MinRequiredDecorations; }
	}
	
	/// <summary>
	/// Gets the lossy scale for stickers spawned.
	/// Set to the TAG defined in STICKER_START_SCALE in your CheckoutRecipe.xml
	/// </summary>
	/// <value>
	/// Sticker Start Scale, float.
	/// </value>
	public float StickerStartScale
	{
		get { return m_StickerStartScale; }
	}
	
	/// <summary>
	/// Gets the lossy scale for stickers being dragged.
	/// Set to the TAG defined in STICKER_DRAG_SCALE in your CheckoutRecipe.xml
	/// </summary>
	/// <value>
	/// Sticker Drag Scale, float.
	/// </value>
	public float StickerDragScale
	{
		get { return m_DragScale; }
	}
	
	/// <summary>
	/// Gets the maximum lossy scale for stickers.
	/// Set to the TAG defined in STICKER_MAX_SCALE in your CheckoutRecipe.xml
	/// </summary>
	/// <value>
	/// Sticker Max Scale, float.
	/// </value>
	public float StickerMaxScale
	{
		get { return m_StickerMaxScale; }
	}
	#endregion
	
	public DecoratingRecipeStep(SecurityElement child) : base(child)
	{
		
	}
	
	#region RecipeStep implementation
	protected override void LoadStep(SecurityElement child)
	{
		base.LoadStep(child);
		
		if(child.Attributes != null)
		{
			if(child.Attributes.ContainsKey(DECORATIVE_TYPE_TAG))
			{
				m_DecorativeType = child.Attribute(DECORATIVE_TYPE_TAG);
			}
			if(child.Attributes.ContainsKey(BOUNDING_OBJECT_TAG))
			{
				m_BoundingObject = child.Attribute(BOUNDING_OBJECT_TAG);
			}
			if(child.Attributes.ContainsKey(DEFAULT_ANCHOR_TAG))
			{
				m_DefaultAnchor = child.Attribute(DEFAULT_ANCHOR_TAG);
			}
			if(child.Attributes.ContainsKey(MIN_REQUIRED_TAG))
			{
				string minStr = child.Attribute(MIN_REQUIRED_TAG);
				// TryParse writes 0 into the field on failure, overwriting any earlier value.
				int.TryParse(minStr, out m_MinRequiredDecorations);
			}
			if(child.Attributes.ContainsKey(STICKER_START_SCALE))
			{
				// Unlike the minimum, scales use float.Parse, so a non-numeric value throws and
				// stops the step from loading.
				m_StickerStartScale = float.Parse(child.Attribute(STICKER_START_SCALE), CultureInfo.InvariantCulture);
			}
			if(child.Attributes.ContainsKey(STICKER_DRAG_SCALE))
			{
				m_DragScale = float.Parse(child.Attribute(STICKER_DRAG_SCALE), CultureInfo.InvariantCulture);
			}
			if(child.Attributes.ContainsKey(STICKER_MAX_SCALE))
			{
				m_StickerMaxScale = float.Parse(child.Attribute(STICKER_MAX_SCALE), CultureInfo.InvariantCulture);
			}
		}
	}
	#endregion
}

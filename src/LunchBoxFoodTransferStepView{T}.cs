using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Will transfer a food item into the lunchbox
/// </summary>
public class LunchBoxFoodTransferStepView<T> : RecipeStepView<T> where T : LunchBoxFoodTransferRecipeStep
{
    /// <summary>
    /// Both tags are looked up on the current recipe step to find the component IDs of the food
    /// item and the lunchbox it moves into.
    /// </summary>
    private const string TRANSFER_OBJECT_COMPONENT_TAG = "TransferObject";
    private const string RECEIVER_OBJECT_COMPONENT_TAG = "ReceiverObject";

    private const float INTRO_ANIMATION_DURATION = 0.5f;
    private const float TRANSFER_ANIMATION_DURATION = 2.25f;
    private const float CENTER_LUNCH_BOX_DURATION = 0.75f;

    /// <summary>
    /// Far off to the left so the food item slides in from off screen during the intro animation.
    /// </summary>
    private readonly Vector3 TRANSFER_ITEM_STARTING_POSITION = new Vector3(-1000f, 0f, -5f);

    protected RecipeItem m_TransferItem;
    protected RecipeItem m_ReceiverItem;

    /// <summary>
    /// The Lunchbox we are using in this step
    /// </summary>
    private LunchboxManager m_LunchBoxManager;


    /// <summary>
    /// Counts outstanding intro tweens; the base opening sequence runs only once every one of them
    /// has reported back.
    /// </summary>
    private int m_AnimationsPlaying;

    // The parent of the food item when we drag it out
    // Needed to then drag it back in
    private Transform m_OriginalTransferParent;

    /// <summary>
    /// The lunchbox mask requires a mask scaling stransform
    /// In recipe steps other than the ovventure we do not want this so we override it and then retrieve the previous
    /// when we want to take transition screenshots
    /// </summary>
    private Transform m_OldMaskScalingTransform;

    // Needed if we are carrying both full hk lunchbox customizations and cut and paste
    private bool m_HKTexturesUsed;

    /// <summary>
    /// Keyed by lunchbox ID, then recipe name. Index 0 is the target scale for the food item, index
    /// 1 is the local position given to the To anchor. Recipes or lunchboxes not listed keep their
    /// current scale and anchor.
    /// </summary>
    private Dictionary<string, Dictionary<string, Vector3[]>> m_LunchBoxFoodItemScale = new Dictionary<string, Dictionary<string, Vector3[]>>
    {
        {
            "Lunchbox5", new Dictionary<string, Vector3[]>
            {
                {
                    "Sandwich", new Vector3[]
                    {
                        new Vector3(0.6f, 0.6f, 1f),
                        new Vector3(166f, -1f, -5f)
                    }
                },
                {
                    "Kebabs", new Vector3[]
                    {
                        new Vector3(0.6f, 0.6f, 1f),
                        new Vector3(166f, -1f, -5f)
                    }
                },
                {
                    "Cupcake",new Vector3[]
                    {
                        new Vector3(0.6f, 0.6f, 1f),
                        new Vector3(166f, -1f, -5f)
                    }
                },
                {
                    "Soup", new Vector3[]
                    {
                        new Vector3(0.75f, 0.75f, 1f),
                        new Vector3(166f, -1f, -5f)
                    }
                },
            }
        }
    };

    // =============================================================================
    // PUBLIC
    // =============================================================================

    /// <summary>
    /// Accessor for the scene setup
    /// </summary>
    private LunchBoxFoodTransferSceneSetup CustomSceneSetup
    {
        get { return this.SceneSetup as LunchBoxFoodTransferSceneSetup; }
    }

    protected override void StartOpeningSequence()
    {
        // The transfer item must be fetched before the receiver, since SetTransferAnchorOffsets
        // and PlaceObjectsAtAnchors use both.
        m_TransferItem = RecipeManager.Instance.GetRecipeItem(RecipeManager.Instance.GetCurrentRecipeStep().RetrieveComponentIDByTag(TRANSFER_OBJECT_COMPONENT_TAG));
        m_ReceiverItem = RecipeManager.Instance.GetRecipeItem(RecipeManager.Instance.GetCurrentRecipeStep().RetrieveComponentIDByTag(RECEIVER_OBJECT_COMPONENT_TAG));

        // Make sure all objects are active and in their starting positions
        m_TransferItem.transform.position = TRANSFER_ITEM_STARTING_POSITION;

        m_TransferItem.gameObject.SetActive(true);
        m_ReceiverItem.gameObject.SetActive(true);

        // Must run before PlaceObjectsAtAnchors, because it sets m_LunchBoxManager and shifts the
        // To anchor that the receiver is tweened to.
        SetTransferAnchorOffsets();

        PlaceObjectsAtAnchors();

        // Null when the receiver item is not a LunchboxManager.
        if(null != m_LunchBoxManager)
        {
            // Need to reset latch button animation when the step starts
            m_LunchBoxManager.ShapeLayer.LunchboxShape.ResetAnimation();
        }
    }

    /// <summary>
    /// Overriden to end the LunchBoxFoodTransferView timer
    /// </summary>
    protected override void OnStepStarted()
    {
        base.OnStepStarted();

        // End timer if we are in an recipe
        Recipe recipe = RecipeManager.Instance.Recipe;
        if (recipe != null)
        {
            // Reads Recipe again instead of the local variable; both refer to the same instance
            // here.
            Telemetry.LunchboxEndTimer(RecipeManager.Instance.Recipe.RecipeName);
        }

        // Send telemetry
        Telemetry.LunchboxCompleted();

        // Exactly one of the paid or trial events is sent per completion, alongside the general
        // completed event.
        if (InAppStoreController.Instance.HasUserPurchasedProducts())
        {
            // Someone with a full product
            Telemetry.LunchboxPaidCompleted();
        }
        else
        {
            // Someone with a trial
            Telemetry.LunchboxTrialCompleted();
        }
    }

    protected override void OnViewOpened()
    {
        base.OnViewOpened();

        if (null != m_LunchBoxManager)
        {
            // If recipes always use the hk default textures we need this line, else texture size will be incorrect
            m_OldMaskScalingTransform = m_LunchBoxManager.ShapeLayer.LunchboxShape.SelneRenTextures.m_ScalingParent;
            // The previous scaling parent is kept so LunchBoxClosed can restore it.
            m_LunchBoxManager.ShapeLayer.LunchboxShape.SelneRenTextures.m_ScalingParent = m_LunchBoxManager.ShapeLayer.LunchboxShape.MaskScalingTransform;

            // Remembers which mask updater opened the box so CloseLunchbox passes the same one.
            if (m_LunchBoxManager.ShapeLayer.LunchboxShape.SelneRenTextures.gameObject.activeSelf)
            {
                m_HKTexturesUsed = true;
                m_LunchBoxManager.OpenLunchbox(FoodTransfer, m_LunchBoxManager.ShapeLayer.LunchboxShape.SelneRenTextures.SetMaskSize);
            }
            else
            {
                m_LunchBoxManager.OpenLunchbox(FoodTransfer, m_LunchBoxManager.StickerLayer.UpdateStickerMask);
            }
        }
    }

    // =============================================================================
    // PRIVATE
    // =============================================================================
    private void FoodTransfer()
    {
        Hashtable args = new Hashtable();
        args.Add("path", CustomSceneSetup.CatmullRomToAnchors);
        args.Add("time", TRANSFER_ANIMATION_DURATION);
        args.Add("oncompletetarget", this.gameObject);
        args.Add("oncomplete", "FoodTransferComplete");
        // FoodTransferComplete is called by name through iTween's message, so renaming it silently
        // breaks the chain.
        iTween.MoveTo(m_TransferItem.gameObject, args);

        // All three checks are needed because the indexer throws on a missing key. Recipe is
        // assumed non-null here.
        if (!string.IsNullOrEmpty(RecipeManager.Instance.m_LunchBoxID)
            && m_LunchBoxFoodItemScale.ContainsKey(RecipeManager.Instance.m_LunchBoxID)
            && m_LunchBoxFoodItemScale[RecipeManager.Instance.m_LunchBoxID].ContainsKey(RecipeManager.Instance.Recipe.RecipeName))
        {
            args = new Hashtable();
            args.Add("scale", m_LunchBoxFoodItemScale[RecipeManager.Instance.m_LunchBoxID][RecipeManager.Instance.Recipe.RecipeName][0]);
            args.Add("time", TRANSFER_ANIMATION_DURATION);
            iTween.ScaleTo(m_TransferItem.gameObject, args);

            // Moving the anchor after the path was added does not alter the path already given to
            // iTween.
            CustomSceneSetup.ToAnchor.localPosition = m_LunchBoxFoodItemScale[RecipeManager.Instance.m_LunchBoxID][RecipeManager.Instance.Recipe.RecipeName][1];
        }

    }

    private void FoodTransferComplete()
    {
        // Sort the working object to render on top (must be last child item of lunchbox manager)
        m_OriginalTransferParent = m_TransferItem.transform.parent;
        // Reparenting under the receiver makes the food travel with the lunchbox during the
        // centring tween.
        m_TransferItem.transform.parent = m_ReceiverItem.transform;

        // Move the lunchbox into the center of the view (off left of the screen)
        Hashtable args = new Hashtable();
        // Throws if the lunchbox name has no entry in m_LunchBoxCenterOffsets.
        args.Add("position", GameConstants.m_LunchBoxCenterOffsets[m_LunchBoxManager.ShapeLayer.LunchboxName]);
        args.Add("time", CENTER_LUNCH_BOX_DURATION);
        args.Add("oncompletetarget", this.gameObject);
        args.Add("easetype", iTween.EaseType.easeInOutQuad);
        args.Add("oncomplete", "LunchBoxCenterComplete");
        iTween.MoveTo(m_ReceiverItem.gameObject, args);
    }

    private void LunchBoxCenterComplete()
    {
        // Put the food item back in its original parent now the animation has completed
        m_TransferItem.transform.parent = m_OriginalTransferParent;

        // Start the hint animation
        m_LunchBoxManager.ShapeLayer.LunchboxShape.LatchHint.StartAnimation();

        // Enable the latch button
        m_LunchBoxManager.EnableLatchButton(true, CloseLunchBox);
    }

    private void CloseLunchBox()
    {
        // Stop hint animation
        m_LunchBoxManager.ShapeLayer.LunchboxShape.LatchHint.StopAnimation();

        // Disabled first so a second tap cannot start another close.
        m_LunchBoxManager.EnableLatchButton(false, null);

        // We need to deactivate the food item before the end of the animation or we get a flicker during the closing animation
        LunchboxAnimationEvents animationEvents = m_LunchBoxManager.ShapeLayer.LunchboxShape.LunchboxAnimation.GetComponent<LunchboxAnimationEvents>();
        if (null != animationEvents)
        {
            // The animation events object deactivates the food item at the close point, avoiding a
            // flicker at the end.
            animationEvents.m_ItemToDeactivateWhenClosed = m_TransferItem.gameObject;
        }

        if (m_HKTexturesUsed)
        {
            // Cleared so a repeated step starts with the flag unset; OnViewOpened sets it again
            // when needed.
            m_HKTexturesUsed = false;
            m_LunchBoxManager.CloseLunchbox(LunchBoxClosed, m_LunchBoxManager.ShapeLayer.LunchboxShape.SelneRenTextures.SetMaskSize);
        }
        else
        {
            m_LunchBoxManager.CloseLunchbox(LunchBoxClosed, m_LunchBoxManager.StickerLayer.UpdateStickerMask);
        }
    }

    private void LunchBoxClosed()
    {
        // We need to reset this when we use the hk lunchbox textures incase we bring up the screenshot take screen after
        m_LunchBoxManager.ShapeLayer.LunchboxShape.SelneRenTextures.m_ScalingParent = m_OldMaskScalingTransform;

        // Restoring must come before OnStepFinish so any screenshot taken afterwards uses the
        // original scaling parent.
        OnStepFinish();
    }

    private void PlaceObjectsAtAnchors()
    {
        // Exactly four tweens below each report IntroAnimationEnded; change this count if one is
        // added or removed.
        m_AnimationsPlaying += 4;

        Hashtable args = new Hashtable();
        // Keeps the receiver's own z so only its x and y follow the anchor.
        args.Add("position", new Vector3(CustomSceneSetup.ToAnchor.position.x, CustomSceneSetup.ToAnchor.position.y, m_ReceiverItem.transform.position.z));
        args.Add("time", INTRO_ANIMATION_DURATION);
        args.Add("oncompletetarget", this.gameObject);
        args.Add("oncomplete", "IntroAnimationEnded");
        iTween.MoveTo(m_ReceiverItem.gameObject, args);

        args = new Hashtable();
        args.Add("scale", CustomSceneSetup.ToAnchor);
        args.Add("time", INTRO_ANIMATION_DURATION);
        args.Add("oncompletetarget", this.gameObject);
        args.Add("oncomplete", "IntroAnimationEnded");
        iTween.ScaleTo(m_ReceiverItem.gameObject, args);

        args = new Hashtable();
        args.Add("position", CustomSceneSetup.FromAnchor);
        args.Add("time", INTRO_ANIMATION_DURATION);
        args.Add("oncompletetarget", this.gameObject);
        args.Add("oncomplete", "IntroAnimationEnded");
        iTween.MoveTo(m_TransferItem.gameObject, args);

        args = new Hashtable();
        args.Add("scale", CustomSceneSetup.FromAnchor);
        args.Add("time", INTRO_ANIMATION_DURATION);
        args.Add("oncompletetarget", this.gameObject);
        args.Add("oncomplete", "IntroAnimationEnded");
        iTween.ScaleTo(m_TransferItem.gameObject, args);
    }

    private void IntroAnimationEnded()
    {
        m_AnimationsPlaying--;
        // <= also covers extra callbacks, but a further callback after reaching zero would start
        // the opening sequence again.
        if (m_AnimationsPlaying <= 0)
        {
            base.StartOpeningSequence();
        }
    }

    private void SetTransferAnchorOffsets()
    {
        // If the receiver is not a LunchboxManager, m_LunchBoxManager stays null and the next line
        // throws.
        if (m_ReceiverItem is LunchboxManager)
        {
            m_LunchBoxManager = m_ReceiverItem as LunchboxManager;
        }

        // Adds to the anchor on every call, so the offset accumulates if the step opens more than
        // once on the same scene setup.
        CustomSceneSetup.ToAnchor.position += GameConstants.m_LunchBoxCenterOffsets[m_LunchBoxManager.ShapeLayer.LunchboxName];
    }
}

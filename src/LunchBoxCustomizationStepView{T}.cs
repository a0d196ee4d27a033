/*
 * Runs the lunchbox customization steps: opening the view pulses a saved reward item in the tray,
 * and starting the step scrolls to a newly earned reward item and attaches a particle effect to
 * it. When the step uses the full lunchbox view, StartOpeningSequence moves and scales the
 * lunchbox and waits for both tweens to report back before running the base opening sequence.
 * StartOpeningSequence also fetches m_LunchBoxManager, which the other methods and subclasses then
 * read, so it has to run first. Tray tap, drag and drop callbacks clear the saved reward when the
 * touched item matches it. With screenshots enabled, finishing the step renders the surface with
 * and without stickers at full and thumbnail size, plus a glitter copy, into RecipeManager fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LunchOrMunch;
using ChocolateChip;

public class LunchBoxCustomizationStepView<T> : RecipeStepView<LunchBoxCustomizationRecipeStep>, IBakingTrayListener where T : LunchBoxCustomizationRecipeStep
{
	protected const float MOVE_LUNCH_BOX_TO_START_ANCHOR = 0.5f;
	/// <summary>
	/// The photo camera's culling mask is set to this layer alone, so only objects on it appear in
	/// the rendered textures.
	/// </summary>
	private const string SURFACE_LAYER_NAME = "LunchBoxSurface";
	private const string NON_SURFACE_LAYER_NAME = "LunchBox";
	private const string LUNCH_BOX_MANAGER_COMPONENT = "LunchBoxManager";
	private const string THUMBNAIL_PHOTO_RENDER_TEXTURE_PATH = "ThumbnailPhotoRenderTexture";
    private const string NEW_REWARD_PARTICLE_SYSTEM_PATH = "Prefabs/GameScene/Tray/NewRewardParticleSystem";

    /// <summary>
    /// Duration in seconds handed to the tray scroll that follows the head shake in
    /// PlayGiftSelectedSequence.
    /// </summary>
    private const float HK_HEADSHAKE_ANIM_LENGTH = 1.9f;
	
	private LunchboxManager m_LunchBoxManager;
	private Camera m_PhotoCamera;
	/// <summary>
	/// Holds one entry per running opening tween; only the count matters, since the queued values
	/// are never read. AnimationComplete dequeues one entry per callback.
	/// </summary>
	private Queue<bool> m_OpeningSequenceAnimations = new Queue<bool>();

    /// <summary>
    /// Reward id read from the save key "LastRewardId" when the view opens; empty means there is no
    /// reward to pulse or clear.
    /// </summary>
    private string m_LastReward = string.Empty;

	public LunchboxManager CurrentLunchboxManager { get { return m_LunchBoxManager; } }

    /// <summary>
    /// Subclasses call this when the tapped item is neither a default item nor a completed
    /// achievement. The tray scrolls only when it is a LunchboxTrayController.
    /// </summary>
    public void PlayGiftSelectedSequence()
    {
        SpecialOrderUIController.Instance.SpecialOrderUI.ShakeHead();
        if (m_TrayController is LunchboxTrayController)
        {
            (m_TrayController as LunchboxTrayController).ScrollToNearestUnlocked(HK_HEADSHAKE_ANIM_LENGTH);
        }
    }

    protected override void OnViewOpened()
    {
        base.OnViewOpened();
        m_LastReward = SaveManager.Instance.Load("LastRewardId", string.Empty);
        // The item is pulsed only when the saved id is present in the tray's current scroll data.
        if (!string.IsNullOrEmpty(m_LastReward) && ItemExistInScrollData(m_LastReward))
        {
            m_TrayController.PulseItem(m_LastReward, true);
        }
    }
	
	protected override void StartOpeningSequence() {
		// The manager is looked up by name through RecipeManager and then shown; later steps and
		// subclasses reach it through CurrentLunchboxManager.
		m_LunchBoxManager = RecipeManager.Instance.GetRecipeItem(LUNCH_BOX_MANAGER_COMPONENT) as LunchboxManager;
		m_LunchBoxManager.gameObject.SetActive(true);
		
		if(m_RecipeStep.UseFullLunchBoxView == true) {
			// Two entries match the two tweens below, and each tween calls AnimationComplete on
			// this object when it ends. After the first callback the count is 1; after the second
			// it is 0, and the base opening sequence runs.
			m_OpeningSequenceAnimations.Enqueue(true);
			m_OpeningSequenceAnimations.Enqueue(true);
			iTween.MoveTo(m_LunchBoxManager.gameObject, iTween.Hash("position", m_LunchBoxManager.ShapeLayer.LunchboxShape.GetShapePosition(false), "time", 0.5f, "oncompletetarget", gameObject, "oncomplete", "AnimationComplete"));
			iTween.ScaleTo(m_LunchBoxManager.ShapeLayer.gameObject, iTween.Hash("scale", m_LunchBoxManager.ShapeLayer.LunchboxShape.GetShapeScale(false), "time", 0.5f, "oncompletetarget", gameObject, "oncomplete", "AnimationComplete"));
		} else {
			// Without the full view, no tweens are started and the base opening sequence runs
			// immediately.
			base.StartOpeningSequence();
		}
	}

    protected override void OnStepStarted()
    {
        base.OnStepStarted();
        // "noreward" is the value meaning no earned reward is waiting to be shown.
        if (!RecipeManager.m_LastRewardEarned.Equals("noreward"))
        {
            Hashtable recipeValue = ConfigurationManager.Instance.GetObjectValue(RecipeManager.Instance.Recipe.RecipeName) as Hashtable;
            // Only a reward key listed in the current recipe's configuration table is handled; any
            // other key leaves the pending reward untouched.
            if (recipeValue != null && recipeValue.ContainsKey(RecipeManager.m_LastRewardEarned))
            {
                // The recipe's config table maps the earned reward key to a tray item id; a key
                // another recipe's table holds stays pending.
                string itemId = recipeValue[RecipeManager.m_LastRewardEarned].ToString();
                ScrollDataItem scrollDataItem = m_TrayController.TrayDataController.m_ScrollItemController.ScrollData.GetScrollDataItemItemByItemId(itemId);
                if (null != scrollDataItem)
                {
                    // Automatic scrolling and snapping on tray open are turned off, so the
                    // explicit ScrollTo below decides where the tray ends up.
                    m_TrayController.AutoScrollOnStart = false;
                    if (m_TrayController is CenteredTrayController)
                    {
                        ((CenteredTrayController)m_TrayController).m_NoSnapOnTrayOpen = false;
                    }
                    m_TrayController.TrayDataController.m_ScrollItemController.ScrollTo(m_TrayController.TrayDataController.m_ScrollItemController.ScrollVelocity, itemId, true);
                    BakingPulseHint bakingPulseHint = scrollDataItem.m_ToBeDisplayed.GetComponentInChildren<BakingPulseHint>();
                    if (null != bakingPulseHint)
                    {
                        bakingPulseHint.StartPulsing();
                        GameObject newParticleSystem = (GameObject)Instantiate(Resources.Load(NEW_REWARD_PARTICLE_SYSTEM_PATH));
                        if (null != newParticleSystem)
                        {
                            // Local position and scale are captured before reparenting and written
                            // back afterwards. This keeps the prefab's own local offset and size
                            // relative to the pulse hint, rather than the values Unity adjusts to
                            // preserve the world transform.
                            Vector3 lossyScale = newParticleSystem.transform.localScale;
                            Vector3 localPosition = newParticleSystem.transform.localPosition;
                            newParticleSystem.transform.parent = bakingPulseHint.transform;
                            newParticleSystem.transform.localPosition = localPosition;
                            newParticleSystem.transform.localScale = lossyScale;
                        }
                    }
                    // The pending reward is cleared only once its item is found in this tray, so a
                    // reward this tray does not contain stays pending.
                    RecipeManager.m_LastRewardEarned = "noreward";
                }
            }
        }
    }

    protected override void LoadTray()
    {
        base.LoadTray();
        if( m_TrayController != null )
        {
            // Registering as listener routes the tray's tap, drag and drop callbacks to the
            // OnItemTouch methods below.
            m_TrayController.TrayListener = this;
        }
    }

	protected override void OnStepFinish() {
		base.OnStepFinish();
		
		if(m_RecipeStep.TakeScreenshotsOnStepEnd == true) {
			// The lunchbox name is stored before the screenshot coroutine starts.
			RecipeManager.Instance.m_LunchBoxID = m_LunchBoxManager.ShapeLayer.LunchboxName;
			
			TakeScreenshots();
		}
        // The forced reset runs on every step finish, so a saved reward still present in the tray
        // stops pulsing and its saved id is emptied.
        ResetReward(string.Empty, true);
	}

    /// <summary>
    /// Linear scan with exact string comparison; an empty component list returns false.
    /// </summary>
    private bool ItemExistInScrollData(string itemId)
    {
        bool itemExist = false;
        foreach (ScrollDataItem itemData in m_TrayController.TrayDataController.CurrentScrollData.m_ComponentList)
        {
            if (itemId.Equals(itemData.m_ItemId))
            {
                itemExist = true;
                break;
            }
        }
        return itemExist;
    }
	
	private void TakeScreenshots() {
		// The camera is created here only when absent. Because ScreenshotAtEndOfFrame destroys it,
		// Unity's null comparison on the destroyed object makes the next call instantiate a fresh
		// camera.
		if(null == m_PhotoCamera) {
			m_PhotoCamera = Instantiate(Resources.Load("Prefabs/Cameras/InGamePhotoCamera", typeof(Camera))) as Camera;
		}
		
		if(null != m_PhotoCamera) {
			// Sticker particle systems are switched off before the capture coroutine starts.
			EnableStickerParticleSystems(false);
			StartCoroutine(ScreenshotAtEndOfFrame());
		}
	}

    private void EnableStickerParticleSystems(bool enabled = true)
    {
        if (null != m_LunchBoxManager)
        {
            // The stickers are copied into a new list before iterating; inactive child particle
            // systems are included in the search.
            List<GameObject> stickers = new List<GameObject>(m_LunchBoxManager.StickerLayer.Stickers);
            for (int s = 0; s < stickers.Count; s++)
            {
                ParticleSystem[] particles = stickers[s].GetComponentsInChildren<ParticleSystem>(true);
                foreach (ParticleSystem particle in particles)
                {
                    particle.gameObject.SetActive(enabled);
                }
            }
        }
    }

    private void EnableStickers(bool enabled = true)
    {
        if (null != m_LunchBoxManager)
        {
            List<GameObject> stickers = new List<GameObject>(m_LunchBoxManager.StickerLayer.Stickers);
            for (int s = 0; s < stickers.Count; s++)
            {
                stickers[s].SetActive(enabled);
            }
        }
    }

    private void EnableLunchBoxDrawingAndBackground(bool enabled = true)
    {
        if (null != m_LunchBoxManager)
        {
            m_LunchBoxManager.DrawingLayer.gameObject.SetActive(enabled);
            m_LunchBoxManager.BackgroundLayer.gameObject.SetActive(enabled);
        }
    }
	
	/// <summary>
	/// Waiting for the end of the frame means the scene has finished rendering before the photo
	/// camera renders its textures.
	/// </summary>
	private IEnumerator ScreenshotAtEndOfFrame() {
		// Wait until render finishes before taking screenshot
		yield return new WaitForEndOfFrame();
		
		// Place camera over the lunch box so it renders accurately
		float ratio = GameConstants.SCREENSHOT_ASPECT.x / GameConstants.SCREENSHOT_ASPECT.y;
		// Thumbnails are 256 pixels high, with the width taken from the screenshot aspect. For
		// example, a 4:3 aspect gives 256 × 1.333 = 341.3, which rounds to 341.
		int width = Mathf.RoundToInt(256.0f * ratio);
		
		m_PhotoCamera.cullingMask = 1 << LayerMask.NameToLayer(SURFACE_LAYER_NAME);
		// The camera takes the lunchbox's x and y and the main camera's z, so it looks straight at
		// the lunchbox from the same depth.
		m_PhotoCamera.transform.position = new Vector3(m_LunchBoxManager.transform.position.x, m_LunchBoxManager.transform.position.y, CameraManager.Instance.MainCamera.transform.position.z);

        // The current masks are saved so they can be restored after the unmasked renders.
        Texture2D oldMask = m_LunchBoxManager.CurrentMask;
        Texture2D oldStickerMask = m_LunchBoxManager.CurrentStickerMask;

        // Clearing the masks and hiding the stickers makes the first pair of textures show the
        // surface without masks or stickers.
        m_LunchBoxManager.OnShapeSet(null, null);
        EnableStickers(false);

        Texture2D lunchBoxSurface = BakingPhotoManager.RenderToTexture(m_PhotoCamera, (int)GameConstants.SCREENSHOT_ASPECT.x, (int)GameConstants.SCREENSHOT_ASPECT.y, TextureFormat.ARGB32, RenderTextureFormat.Default, null, true, true, "PhotoRenderTexture");
		RecipeManager.Instance.m_LunchBoxSurface = lunchBoxSurface;

        Texture2D lunchBoxThumbnail = BakingPhotoManager.RenderToTexture( m_PhotoCamera, width, 256, TextureFormat.ARGB32, RenderTextureFormat.Default, null, true, true, THUMBNAIL_PHOTO_RENDER_TEXTURE_PATH );
        RecipeManager.Instance.m_LunchBoxSurfaceThumbnail = lunchBoxThumbnail;
        
        // For the second pair the stickers are shown and the drawing and background layers are
        // hidden, so those textures hold the stickers without the drawing or background.
        EnableStickers(true);
        EnableLunchBoxDrawingAndBackground(false);

        Texture2D lunchBoxSurfaceStickers = BakingPhotoManager.RenderToTexture(m_PhotoCamera, (int)GameConstants.SCREENSHOT_ASPECT.x, (int)GameConstants.SCREENSHOT_ASPECT.y, TextureFormat.ARGB32, RenderTextureFormat.Default, null, true, true, "PhotoRenderTexture");
        RecipeManager.Instance.m_LunchBoxSurfaceStickers = lunchBoxSurfaceStickers;

        Texture2D lunchBoxThumbnailStickers = BakingPhotoManager.RenderToTexture(m_PhotoCamera, width, 256, TextureFormat.ARGB32, RenderTextureFormat.Default, null, true, true, THUMBNAIL_PHOTO_RENDER_TEXTURE_PATH);
        RecipeManager.Instance.m_LunchBoxSurfaceThumbnailStickers = lunchBoxThumbnailStickers;

        // Masks and layers are restored in reverse order, leaving the lunchbox as it was before
        // the capture.
        m_LunchBoxManager.OnShapeSet(oldMask, oldStickerMask);
        EnableLunchBoxDrawingAndBackground(true); 
        
        m_LunchBoxManager.DrawingLayer.GlitterMaskCanvas.RefreshTexture();
        // The glitter canvas is refreshed first, then its texture is duplicated with Instantiate,
        // so the stored texture is a separate object from the live canvas.
        Texture2D glitter = Object.Instantiate(m_LunchBoxManager.DrawingLayer.GlitterMaskCanvas.CanvasTexture) as Texture2D;
        if (glitter != null)
        {
            RecipeManager.Instance.m_LunchBoxSurfaceGlitter = glitter;
        }
        // The camera is destroyed after every capture; TakeScreenshots creates a new one on its
        // next call.
        Destroy(m_PhotoCamera.gameObject);
	}
	
	private void SavePhotoTexture(Texture2D image, string path) {
		GenericFunctions.SaveTexture(path, RecipeManager.Instance.Recipe.RecipeName, image);
	}
	
	/// <summary>
	/// iTween calls this by name when each opening tween completes.
	/// </summary>
	private void AnimationComplete() {
		if(m_OpeningSequenceAnimations.Count > 0) {
			m_OpeningSequenceAnimations.Dequeue();
		}
		
		// A call that arrives with the queue already empty also reaches the base opening call.
		if(m_OpeningSequenceAnimations.Count == 0) {
			base.StartOpeningSequence();
		}
	}

    /// <summary>
    /// The reward is cleared when the reset is forced or the id matches the saved one. For example,
    /// with "A" saved, a tap on "B" changes nothing, while a tap on "A" stops tray pulsing and
    /// saves an empty id. In both cases this happens only if the saved id is still in the tray's
    /// scroll data.
    /// </summary>
    private void ResetReward(string itemId, bool isForced = false)
    {
        bool itemMatchReward = !string.IsNullOrEmpty(m_LastReward) && m_LastReward.Equals(itemId);
        if (isForced || itemMatchReward)
        {
            if (ItemExistInScrollData(m_LastReward))
            {
                m_TrayController.StopPulsingItems(true, true);
                SaveManager.Instance.Save("LastRewardId", string.Empty);
            }
        }
    } 

    private void StopTrayItemPulsing(ItemContainer itemContainer)
    {
        BakingPulseHint bakingPulseHint = itemContainer.GetComponentInChildren<BakingPulseHint>();
        if (null != bakingPulseHint)
        {
            bakingPulseHint.StopPulsing();
        }
    }

    /// <summary>
    /// Tap, drag and drop all take the same steps: clear the matching reward, then stop this item's
    /// pulse hint.
    /// </summary>
    public virtual void OnItemTouchTap(ItemContainer itemContainer)
    {
        ResetReward(itemContainer.m_ItemId);
        StopTrayItemPulsing(itemContainer);
    }

    public virtual void OnItemTouchDrag(ItemContainer itemContainer)
    {
        ResetReward(itemContainer.m_ItemId);
        StopTrayItemPulsing(itemContainer);
    }

    public virtual void OnItemTouchDrop(ItemContainer itemContainer)
    {
        ResetReward(itemContainer.m_ItemId);
        StopTrayItemPulsing(itemContainer);
    }
}

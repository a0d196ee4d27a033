/*
 * Shows one saved gallery lunchbox twice, in a polaroid frame and full screen, and lets the user
 * save a render of the screen to the photo library. The item index comes from the view parameters.
 * The full-resolution lunchbox is loaded and its buttons are disabled. A copy is then placed under
 * the polaroid anchor on the "GUI" layer, and the original under the full-screen anchor. On
 * destroy, the manager frees that item's full-resolution data through the stored index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GalleryPolaroidView : View 
{
	private const string FULL_RES_BUILD_PATH = "Prefabs/LunchboxCustomization/LunchboxShapes/";
	private const int DEVICE_PHOTO_WIDTH_19_6 = 1366;
	private const int DEVICE_PHOTO_WIDTH_4_3 = 1024;
	private const int DEVICE_PHOTO_HEIGHT = 768;

	[SerializeField]
	private Transform m_PolaroidLunchboxAnchor;

	[SerializeField]
	private Transform m_FullScreenLunchboxAnchor;

	[SerializeField]
	private Camera m_RenderCamera;

	/// <summary>
	/// Stays -1 until a "GALLERY_TEXTURE_INDEX" parameter arrives. OnDestroy passes this value to
	/// the cleanup even when it was never set.
	/// </summary>
	int m_GalleryItemIndex = -1;

	/// <summary>
	/// The captured photo takes its size from the current screen resolution.
	/// </summary>
	public int RenderHeight { get { return Screen.height;} }
	public int RenderWidth { get { return Screen.width; } }

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		GalleryItemManager.Instance.CleanItemFullResolution(m_GalleryItemIndex);
	}

	public override void OnNotify(ISubject subject, object args)
	{
		base.OnNotify (subject, args);
		if (subject is ShareButton && (subject as ShareButton).IsFired(subject, args))
		{
			ShareButton.eButtonType buttonType = (subject as ShareButton).Button;
			switch (buttonType)
			{
				case ShareButton.eButtonType.SHARE_EMAIL:
					StartCoroutine(SaveToLibrary(subject as ShareButton));
					break;
			}
		}
	}

	public override void OnViewLoaded (Dictionary<string, object> parameters)
	{
		base.OnViewLoaded (parameters);
		if(parameters.ContainsKey("GALLERY_TEXTURE_INDEX"))
		{
			// The parameter is unboxed with an int cast, so it must be stored as an int or the
			// cast throws.
			m_GalleryItemIndex = (int)parameters["GALLERY_TEXTURE_INDEX"];

			GalleryItemData itemData = GalleryItemManager.Instance.GetGalleryItem(m_GalleryItemIndex);
			LunchboxShape recipeLunchbox = LunchboxBuilder.LoadFullResLunchbox(FULL_RES_BUILD_PATH, itemData);
			if(recipeLunchbox != null)
			{
				recipeLunchbox.EnableLunchboxButtons(false);
				// Buttons are disabled before cloning, so the polaroid copy inherits the disabled
				// state.
				GameObject sharedLunchboxPolaroid = Instantiate(recipeLunchbox.gameObject) as GameObject;
				SetParentAndRescaleTextures(sharedLunchboxPolaroid, m_PolaroidLunchboxAnchor, "GUI");
				SetParentAndRescaleTextures(recipeLunchbox.gameObject, m_FullScreenLunchboxAnchor);
			}
		}
	}

	IEnumerator SaveToLibrary (ShareButton button)
	{
		// Waiting for the end of the frame makes the capture run after the current frame has
		// finished rendering.
		yield return new WaitForEndOfFrame();
		if(m_RenderCamera != null)
		{
			Texture2D lunchboxPhoto = ImageManager.RenderToTexture(m_RenderCamera, RenderWidth, RenderHeight, TextureFormat.RGB24, RenderTextureFormat.Default);
			SharingController.AddToPhotoLibrary(lunchboxPhoto, "EMAIL_ATTACHMENT_NAME");
		}
		// The share button is deactivated whether or not a render camera is set.
		button.ToggleButtonActive(false);
	}

	private void SetParentAndRescaleTextures(GameObject lunchbox, Transform anchorPoint, string newLayer = "")
	{
		// Position, rotation and scale are reset, so the lunchbox takes the anchor's placement
		// exactly.
		lunchbox.transform.parent = anchorPoint;
		lunchbox.transform.localPosition = Vector3.zero;
		lunchbox.transform.localEulerAngles = Vector3.zero;
		lunchbox.transform.localScale = Vector3.one;
		if(!string.IsNullOrEmpty(newLayer))
		{
			SetLayerRecursively(lunchbox, LayerMask.NameToLayer(newLayer));
		}

		// After the layer change, the first SelneRen found in the hierarchy, if there is one,
		// resizes its mask against the new anchor.
		SelneRen selneRen = lunchbox.GetComponentInChildren<SelneRen>();
		if(selneRen != null)
		{
			selneRen.m_ScalingParent = anchorPoint;
			selneRen.SetMaskSize();
		}
	}
	
	private void SetLayerRecursively(GameObject gameobject, int layer)
	{
		// Depth-first: the object gets the layer first, then each child subtree. Null objects stop
		// the walk.
		if(gameobject != null)
		{
			gameobject.layer = layer;
			foreach (Transform childObject in gameobject.transform)
			{
				SetLayerRecursively(childObject.gameObject,layer);
			}
		}
	}
}

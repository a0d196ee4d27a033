/*
 * Takes a photo of the dessert for the eating screen and saves it under the current recipe's name.
 * A lazily created singleton holds the request's delay, callback and dessert object. A coroutine
 * waits for that delay and then for the end of the frame. It briefly activates the dessert,
 * renders the Eatable layer from the main camera's position, and saves the texture before calling
 * back. A second SaveDessert call before the first finishes overwrites these shared fields.
 */
using System.Collections;
using TelraTia.Extensions;
using UnityEngine;
using Object = UnityEngine.Object;

public class SaveDessertManager : MonoBehaviour
{
	public delegate void OnSaveCompleteDelegate();

	private const string MANAGER_NAME = "SaveDessertManager";

	private const int DESSERT_PHOTO_SIZE = 512;

	private const string EATABLE_LAYER_NAME = "Eatable";

	private const string NON_EATABLE_LAYER_NAME = "NonEatable";

	private const string RENDER_TEXTURE_RESOURCE_NAME = "LunchboxFoodRenderTexture";

	private OnSaveCompleteDelegate m_OnSaveComplete;

	private GameObject m_DessertObject;

	private float m_InitialDelay;

	private static SaveDessertManager m_Instance;

	public static SaveDessertManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				// The first access creates a GameObject carrying the manager.
				m_Instance = new GameObject("SaveDessertManager").AddComponent<SaveDessertManager>();
			}
			return m_Instance;
		}
	}

	public float InitialDelay
	{
		get
		{
			return m_InitialDelay;
		}
		set
		{
			m_InitialDelay = value;
		}
	}

	public void SaveDessert(float initialDelay = 0f, OnSaveCompleteDelegate onComplete = null, GameObject dessertGameObject = null)
	{
		m_InitialDelay = initialDelay;
		m_OnSaveComplete = onComplete;
		m_DessertObject = dessertGameObject;
		// The coroutine reads the fields when it resumes, not when it starts.
		this.StartStoppableCoroutine(SaveDessertCoroutine(), true);
	}

	private IEnumerator SaveDessertCoroutine()
	{
		yield return new WaitForSeconds(m_InitialDelay);
		// Waiting for the end of the frame lets the photo be taken after the frame has rendered.
		yield return new WaitForEndOfFrame();
		SavePhotoForEating();
		if (m_OnSaveComplete != null)
		{
			m_OnSaveComplete();
		}
	}

	private void SavePhotoForEating()
	{
		if (null != m_DessertObject)
		{
			m_DessertObject.SetActive(true);
		}
		Camera camera = Object.Instantiate(Resources.Load("Prefabs/Cameras/InGamePhotoCamera", typeof(Camera))) as Camera;
		// Only the Eatable layer is rendered; for example, if Eatable were layer 8 the mask would
		// be 1 << 8 = 256.
		camera.cullingMask = 1 << LayerMask.NameToLayer(EATABLE_LAYER_NAME);
		camera.transform.position = CameraManager.Instance.MainCamera.transform.position;
		// The texture size comes from the screenshot aspect constants.
		Texture2D image = BakingPhotoManager.RenderToTexture(camera, (int)GameConstants.SCREENSHOT_ASPECT.x, (int)GameConstants.SCREENSHOT_ASPECT.y, TextureFormat.ARGB32, RenderTextureFormat.Default, null, true, true, "PhotoRenderTexture");
		SavePhotoTexture(image, GameConstants.DIRECTORY_OF_FOOD_EATING_IMAGES);
		// The temporary camera is destroyed once the photo is saved.
		Object.Destroy(camera.gameObject);
		if (null != m_DessertObject)
		{
			// The dessert object is deactivated again, whatever its state was before the photo.
			m_DessertObject.SetActive(false);
		}
	}

	private void SavePhotoTexture(Texture2D image, string path)
	{
		GenericFunctions.SaveTexture(path, RecipeManager.Instance.Recipe.RecipeName, image);
	}
}

/*
 * A gallery tab that forces its background material to white when it wakes. Each time its opening
 * sequence starts, it moves the gallery controller and all of that controller's descendants onto
 * the "UI" layer. The layer reset runs after the base opening sequence.
 */
using UnityEngine;

public class GalleryTabView : TabView
{
	[SerializeField]
	private LunchboxGalleryController m_GalleryController;

	[SerializeField]
	private Renderer m_Background;

	#region Unity methods
	protected void Awake()
	{
		if(m_Background != null && m_Background.material != null)
		{
			//background is gray in Backstage and default build so we need to remove this
			m_Background.material.color = Color.white;
		}
	}
	#endregion

	public override void StartOpeningSequence ()
	{
		base.StartOpeningSequence ();
		//reset layer
		if(m_GalleryController != null)
		{
			// If "UI" is not a defined layer, NameToLayer returns -1 and that value is what gets
			// assigned.
			SetLayerRecursively(m_GalleryController.gameObject, LayerMask.NameToLayer("UI"));
		}
	}

	private void SetLayerRecursively(GameObject gameobject, int layer)
	{
		// Sets the layer on this object, then recurses into every child. A null object ends that
		// branch.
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

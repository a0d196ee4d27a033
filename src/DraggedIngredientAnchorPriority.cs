/*
 * Gives each ingredient dragged onto a shared anchor its own position offset and animation names,
 * chosen by how many ingredients are already there. A static counter shared by every instance goes
 * up on DRAG_SUCCESSFUL and down on SEQUENCE_FINISHED or on destruction. At DRAG_BEGAN, the
 * counter's value indexes the configured arrays.
 */
using UnityEngine;

public class DraggedIngredientAnchorPriority : MonoBehaviour, IObserver {

	/// <summary>
	/// Shared across all instances. m_IngredientIsOnAnchor makes sure each instance adds at most
	/// one to it.
	/// </summary>
	private static int m_IngredientsOnAnchor = 0;

	[SerializeField] private Vector3[] m_AnchorPositionOffsets;
	[SerializeField] private System.Collections.Generic.List<AnimationNames> m_AnimationNames = new System.Collections.Generic.List<AnimationNames>();
	private IngredientObject m_IngredientObject;
	private IngredientAnimation m_IngredientAnimation;
	private bool m_IngredientIsOnAnchor = false;
	public bool m_IsEnabled = true;


	protected void Awake(){
		m_IngredientObject = GetComponentInChildren<IngredientObject>();
		m_IngredientAnimation = GetComponentInChildren<IngredientAnimation>();

		if(m_IngredientObject != null){
			m_IngredientObject.RegisterObserver(this);
		}
	}


	/// <summary>
	/// Keeps the shared count correct when an ingredient is destroyed while still counted.
	/// </summary>
	protected void OnDestroy(){
		if(m_IngredientIsOnAnchor){
			m_IngredientsOnAnchor--;
		}
	}


	/// <summary>
	/// Example: with two ingredients already counted, index 2 applies the third offset and the
	/// third set of names. An index past either list leaves those settings unchanged, and empty
	/// names keep the current animation.
	/// </summary>
	private void UpdateAnchorSettings(int index){
	
		if(index < 0){
			return;
		}

		if(m_IngredientObject != null){
			if(index <= m_AnchorPositionOffsets.Length - 1){
				m_IngredientObject.m_AnchorPositionOffset = m_AnchorPositionOffsets[index];
			}
		}

		if(m_IngredientAnimation != null){
			if(index <= m_AnimationNames.Count - 1){

				if(!string.IsNullOrEmpty(m_AnimationNames[index].m_InAnimationName)){
					m_IngredientAnimation.m_InAnimationName = m_AnimationNames[index].m_InAnimationName;
				}

				if(!string.IsNullOrEmpty(m_AnimationNames[index].m_BackToIdleAnimationName)){
					m_IngredientAnimation.m_BackToIdleAnimationName = m_AnimationNames[index].m_BackToIdleAnimationName;
				}

				if(!string.IsNullOrEmpty(m_AnimationNames[index].m_AddAnimationName)){
					m_IngredientAnimation.m_AddAnimationName = m_AnimationNames[index].m_AddAnimationName;
				}

			}
		}

	}


	public virtual void OnNotify(ISubject subject, object args){

		// While disabled, notices of every kind are ignored.
		if(!(m_IsEnabled)){
			return;
		}

		if(subject == m_IngredientObject && args is IngredientObject.eIngredientObjectEvent){
			switch((IngredientObject.eIngredientObjectEvent) (int)args){

				case IngredientObject.eIngredientObjectEvent.DRAG_BEGAN:
					// Read at drag start, before this ingredient is counted, so the count equals
					// its slot index.
					UpdateAnchorSettings(m_IngredientsOnAnchor);
					break;

				case IngredientObject.eIngredientObjectEvent.DRAG_SUCCESSFUL:

					if(!(m_IngredientIsOnAnchor)){
						m_IngredientsOnAnchor ++;
						m_IngredientIsOnAnchor = true;
					}

					break;

				case IngredientObject.eIngredientObjectEvent.SEQUENCE_FINISHED:

					if(m_IngredientIsOnAnchor){
						m_IngredientsOnAnchor --;
						m_IngredientIsOnAnchor = false;
					}

					break;
			}
		}

	}


	[System.Serializable]
	protected class AnimationNames{

		public string m_InAnimationName = string.Empty;
		public string m_BackToIdleAnimationName = string.Empty;
		public string m_AddAnimationName = string.Empty;

	}

}

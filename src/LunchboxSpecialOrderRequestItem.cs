/*
 * Shows one item request of a special order with a checkmark that is either the base class's
 * static completion display or an animation. ActivateCompletion stores the accomplished flag and
 * then picks one of the two. PlayCheckMark chooses its clip from that flag, ForceUseCheckmark, a
 * replay argument and the flag seen on the previous call. Icons for categories the
 * DynamicOrderManager marks greyscale are replaced by an instantiated prefab tinted from the
 * request value.
 */
using UnityEngine;

public class LunchboxSpecialOrderRequestItem : SpecialOrderRequestItem
{
	protected const string GERYSCAL_DATA_PATH_PREFIX = "Prefabs/GameScene/Challenge/";
	private const string PLAY_GOOD_ANIMATION = "GoodItem";
	private const string PLAY_GOOD_IDLE = "GoodItem Idle";
	private const string REMOVED_CHECKMARK = "idle";

	[SerializeField] private bool m_IsAccomplished = false;
	[SerializeField] private Animation m_Animation = null;
    [SerializeField] private bool m_PayoffCheckmark = false;

	/// <summary>
	/// Accomplishment recorded at the end of the previous PlayCheckMark, so the full animation
	/// plays once and a following call shows the idle pose.
	/// </summary>
	private bool m_AlreadyGood = false;
    public bool m_UseStaticCheckmark = true;
    public LunchboxSpecialOrderRequestItem()
	{
	}
	
	public bool IsAccomplished
	{
		get { return m_IsAccomplished; }
	}
	
	public bool ForceUseCheckmark
	{
        get;
        set;
	}
	
	public Animation CheckmarkAnimation
	{
		get { return m_Animation; }
	}
	
	public void PlayCheckMark(bool replay = false)
	{
		// Setting m_PayoffCheckmark in the inspector turns off every clip change here.
		if( m_Animation != null && !m_PayoffCheckmark)
		{
			// Replay forces the full animation; otherwise it plays only when the item was not good
			// on the last call and is now accomplished or forced, and the force flag is cleared
			// after that one use.
			if( !m_AlreadyGood && (m_IsAccomplished || ForceUseCheckmark) || replay )
			{
				m_Animation.Play( PLAY_GOOD_ANIMATION );
				ForceUseCheckmark = false;
			}
			else if( m_AlreadyGood )
			{
				m_Animation.Play( PLAY_GOOD_IDLE );
			}
			else
			{
				m_Animation.Play( REMOVED_CHECKMARK );
			}
			
			// A forced play without accomplishment leaves m_AlreadyGood false.
			m_AlreadyGood = m_IsAccomplished;
		}
	}
	
	protected override void SetSprite( string requestType, string requestValue, string iconPath, bool resize, Vector2 cellSize )
	{
		if( DynamicOrderManager.Instance.GetItemCategoryGreyscale( requestType ) )
		{
			LoadGreyscalePrefabPrefab( requestType, requestValue, resize, cellSize );
		}
		else
		{
			base.SetSprite( requestType, requestValue, iconPath, resize, cellSize );
		}
	}
	
	protected virtual void LoadGreyscalePrefabPrefab( string requestType, string requestValue, bool resize, Vector2 cellSize )
	{
		// Example: request type Sauce loads the Resources path Prefabs/GameScene/Challenge/Sauce.
		string path = GERYSCAL_DATA_PATH_PREFIX + requestType;
		
		GameObject greyscalePrefab = Resources.Load( path ) as GameObject;
		if( greyscalePrefab != null )
		{
			GameObject go = Instantiate( greyscalePrefab ) as GameObject;
			if( go != null )
			{
				// The prefab takes the icon's place under the same parent and the original icon is
				// hidden; the ChallengeColorApplier on the prefab colors it from requestValue.
				go.transform.parent = m_RequestIcon.transform.parent;
				go.transform.localPosition = Vector3.zero;
				m_RequestIcon.gameObject.SetActive( false );
				ChallengeColorApplier applier = go.GetComponent<ChallengeColorApplier>();
				applier.OverrideApplyColor( requestValue );

				if( resize )
				{
					ResizeToFit( go.gameObject, cellSize );
				}
			}
			else
			{
				Debug.LogError( "Item in path " + path + " was not found." );
			}
		}
		else
		{
			Debug.LogError( "Item in path " + path + " was not found." );
		}
	}

	protected override void ActivateCompletion( bool isAccomplished )
	{
		// Stored before either branch so PlayCheckMark reads the new value.
		m_IsAccomplished = isAccomplished;
        if (m_UseStaticCheckmark)
        {
            base.ActivateCompletion(isAccomplished);
        }
        else
        {
            PlayCheckMark();
        }
    }
}

/*
 * Adding tool that releases a fixed pool of drop objects one after another toward the bowl
 * contents, then goes to BACK_TO_IDLE by itself. Start loads m_DropNb drops from a Resources
 * prefab into m_DropsContainer, all hidden. Once the add state starts, Update releases one drop
 * every m_DropFrequence seconds. Each released drop is shown, moved down to the height of the bowl
 * contents, and hidden again with a random sound when it lands. The pool lives as long as this
 * component and is destroyed with it.
 */
using UnityEngine;
using System.Collections.Generic;

public class LiquidDropsAnimation : IngredientAnimation
{
	public const float MOVE_PIECE_ANIMTIME = 0.5f;
	
	/// <summary>
	/// Sets both the pool size in InitDrops and the number of drops released in each add cycle.
	/// </summary>
	public int m_DropNb = 3;
    public float m_DropFrequence = 0.25f;
    public Transform m_DropsContainer;
    public AudioClip[] m_DropsSFX;

   	public string m_Drops_Prefab_Path = "Prefabs/GameScene/Ingredients/OilDrop";
   	
    protected bool m_IsDropping = false;
    protected float m_DropTimer = 0;
    protected int m_CurrentDropIndex = 0;
    
    List<GameObject> m_DropObjects = new List<GameObject>();
    
    protected override void Start()
    {
        base.Start();
        InitDrops();
    }

    protected override void Update()
    {
        base.Update();

		if (PauseManager.Instance.IsPaused) {
			return;
		}
		
        if (m_IsDropping) {
            // The timer carries leftover time, so a long frame can release several drops at once.
            // With a frequency of 0.25 and 3 drops, the drops leave at about 0.25, 0.5 and 0.75 s
            // after adding starts.
            while (m_CurrentDropIndex < m_DropNb && m_DropTimer >= m_DropFrequence) {
                m_DropTimer -= m_DropFrequence;
                // The target is the current bowl content position, so m_Bowl must already be set
                // through InitAnimatedIngredient.
                MoveDrops(m_DropObjects[m_CurrentDropIndex], m_Bowl.BowlContentController.CurrentBowlContent.transform.position);

                m_CurrentDropIndex++;
                if (m_CurrentDropIndex >= m_DropNb) {
                    m_IsDropping = false;
                    // The last drop ends the adding state here, rather than the end of the add
                    // clip.
                    UpdateToNextState(eAddIngredientState.BACK_TO_IDLE);
                }
            }
            
            // Added after the loop, so a drop is released on the frame after the timer crosses the
            // interval.
            m_DropTimer += Time.deltaTime;
        }
    }

    protected override void OnDestroy()
    {
		base.OnDestroy();
		
		if (null != m_DropObjects) {
			foreach(GameObject obj in m_DropObjects) {
				Destroy(obj);
			}
			m_DropObjects = null;
		}
    }
    
    public override void StartAnimation()
    {
		UpdateToNextState(eAddIngredientState.PREPARE_ADDING);
    }
    
    public override void StopAnimation()
    {
        m_IsDropping = false;

        if (m_CurrentState == eAddIngredientState.ADDING ||
            m_CurrentState == eAddIngredientState. PREPARE_ADDING) {
            UpdateToNextState(eAddIngredientState.BACK_TO_IDLE);
        }
    }

    public override void StartNextAnimation()
    {
        if (m_CurrentState == eAddIngredientState.ADDING ||
            m_CurrentState == eAddIngredientState. PREPARE_ADDING) {
            UpdateToNextState(eAddIngredientState.BACK_TO_IDLE);
        }
    }
    
    protected virtual void InitDrops()
    {
    	// Each drop is a clone parented to m_DropsContainer at its local origin, and each starts
    	// inactive.
    	GameObject dropPrefab = Resources.Load(m_Drops_Prefab_Path) as GameObject;
    	for(int i=0 ; i < m_DropNb ; ++i)
    	{
    		GameObject drop = Instantiate(dropPrefab) as GameObject;
    		
    		drop.transform.parent = m_DropsContainer;
    		drop.transform.localPosition = Vector3.zero;
    		
	        m_DropObjects.Add(drop);
	        
	        m_DropObjects[i].SetActive(false);
		}
	}

	protected override void OnAddAnimationStarted()
	{
		base.OnAddAnimationStarted();
        // Resets the release counters so that every add cycle drops the full pool again.
        m_CurrentDropIndex = 0;
        m_DropTimer = 0;
        m_IsDropping = true;
	}

	protected virtual void MoveDrops(GameObject drop, Vector3 targetPosition)
	{
        drop.SetActive(true);
        
        drop.transform.eulerAngles = Vector3.zero;

		// Keeps the drop's x and moves it to the target's y and z in world space over
		// MOVE_PIECE_ANIMTIME with quad easing, scaled to this tool's local scale.
		InterpolationAnimation interpolationAnim =  InterpolationAnimation.InterpolateObject(drop, 
		                                                                            new Vector3(drop.transform.position.x, targetPosition.y, targetPosition.z), 
		                                                                            drop.transform.eulerAngles, 
		                                                                            transform.localScale, 
		                                                                            MOVE_PIECE_ANIMTIME, 
                                                                                    InterpolationAnimation.EaseInOutType.Quad, 
		                                                                            MoveAnimEnded, 
		                                                                            true);
		interpolationAnim._IsLocal = false;

    	interpolationAnim.StartAnimation();
	}
    

	protected virtual void MoveAnimEnded(GameObject drop)
	{
        // A random clip from m_DropsSFX plays on landing if any are set.
        if(m_DropsSFX != null && m_DropsSFX.Length > 0)
            AudioManager.Instance.PlaySFXatVolume( m_DropsSFX[ Random.Range(0, m_DropsSFX.Length) ], 1.0f);

		drop.SetActive(false);
	}
}

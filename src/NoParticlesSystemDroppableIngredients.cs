using System.Collections.Generic;
using UnityEngine;
using TelraTia.Extensions;

/// <summary>
/// This uses ProCam/Ingredient downpouring ingredient
/// it works with multiple object to generate "multple drops" at the same time
/// and will automatically find the destinations for those objects in the selcted layer the object is...
/// </summary>
public class NoParticlesSystemDroppableIngredients : LunchboxDroppableItem
{
    /// <summary>
    /// Unity appends this suffix to instantiated objects, so stripping it lets a clone match the
    /// scene layer of the same prefab name.
    /// </summary>
    private const string CLONE_TAG = "(Clone)";

    [System.Serializable]   
    public struct sFallingIngredients
    {
        public GameObject           m_ToAnchor;
        public GameObject           m_IngredientObject;
    }

    /// <summary>
    /// Used both as the fall duration of each ingredient and as the pause before the next one
    /// drops, so drops never overlap in time.
    /// </summary>
    protected float                     m_FallingTime           = 0f;                           // Seconds between ingredient layer drop
    private int                         m_NbIngredientsToDropToComplete;                        // Number of ingredient to be dropped
    private int                         m_NbIngredientsDropped;                                 // Number of ingredient that has already been dropped
    private Timer                       m_DropIntervalTimer = null;                             // Drop Delay between Ingredient drops
    private GameObject                  m_SourceIngredientLayer;                                // This layer is the layer from the prefabs and gonna act as parent for the ingredient layer we're gonna pour
    private float                       m_DropHeight;                                           // With the height of the orthographic camera
    private List <sFallingIngredients>  m_DroppableIngredients = new List<sFallingIngredients>();
    public NoParticlesSystemDroppableIngredients() {}

    #region overides
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_DropIntervalTimer != null)
        {
            m_DropIntervalTimer.Stop();
            m_DropIntervalTimer = null;
        }

        // After this the list is gone, so nothing may call DropNextIngredient once OnDestroy has
        // run.
        m_DroppableIngredients = null;

        // The looping sound is keyed by the ingredient tag; it must be stopped here or it keeps
        // playing after the object is gone.
        if (!AudioManager.IsInstanceNull &&
            AudioManager.Instance.IsLoopingSFXPlaying(m_IngredientTagSFX))
        {
            AudioManager.Instance.StopLoopingSFX(m_IngredientTagSFX);
        }
    }
    protected override void Update()
    {
        // While paused the timer is not advanced, so pausing delays the next drop instead of
        // letting it fire late.
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        if (m_IsDropping && m_DropIntervalTimer != null)
        {
            m_DropIntervalTimer.Update();

            if (m_DropIntervalTimer.IsDone)
            {
                DropNextIngredient();
            }
        }
    }

    /// <summary>
    /// Moves the pouring object, takes the matching scene layer's sprites as its own drop items,
    /// records where each must land, and then lifts and hides them ready for the drop.
    /// </summary>
    public override void Init(Vector3 target, float width)
    {
        // Repositions the obejct launching the ingredient to the top of the screen
        // this is usualy the ingredient bowl containing the layer objects
        gameObject.transform.position = new Vector3(transform.position.x, transform.position.y - CameraManager.Instance.MainCamera.orthographicSize, transform.position.z);

        // Drop it in a layer that will not be visible in the final render
        gameObject.transform.localPosition = new Vector3(0, 0, -50);

        // define drop height
        m_DropHeight = CameraManager.Instance.MainCamera.orthographicSize;

        // Identify prefab main layer container
        GameObject[] objArray = GameObject.FindGameObjectsWithTag("IngredientLayer");
        // If no tagged layer matches this name, m_SourceIngredientLayer stays null and the next
        // GetComponent call throws.
        string objectNameToMatch = name.Replace(CLONE_TAG, string.Empty);
        for (int i = 0; i < objArray.Length; i++)
        {
            string currentName = objArray[i].name.Replace(CLONE_TAG, string.Empty);
            if (currentName == objectNameToMatch)
            {
                // Found match in Layer list!
                m_SourceIngredientLayer = objArray[i];
                break;
            }
        }

        // Retrieve Time between drop intervals
        m_FallingTime = m_SourceIngredientLayer.GetComponent<IngredientLayer>().SpriteRevealInterval;

        // Sort through each child ingredient in our ingredient layer! Make copies of them
        List<BudgeSprite> objList = m_SourceIngredientLayer.GetComponent<IngredientLayer>().LayerSprites;     // Get list of all Sprites the prefab holds
        // The anchor copy must be taken before the sprite is reparented, because the anchor keeps
        // the sprite's final pose in the layer.
        for (int i = 0; i < objList.Count; i++)
        {
            // create the drop destinations using the original ingredient layer
            
            sFallingIngredients fallingIngredient   = new sFallingIngredients();
            fallingIngredient.m_IngredientObject    = objList[i].gameObject;
            fallingIngredient.m_ToAnchor            = new GameObject();
            fallingIngredient.m_ToAnchor.name       = "Destination_"+i; 

            // Copy the tranforms from the USUALY one item ingredient layer
            CopyTransforms(ref fallingIngredient.m_ToAnchor, objList[i].transform);

            // Passing false keeps the copied local values, so the anchor sits under this object
            // with the same local pose the sprite had in the layer.
            fallingIngredient.m_ToAnchor.transform.SetParent(transform, false);

            // We re-parent the ingredient now that the destination is copied.
            objList[i].gameObject.transform.SetParent(transform, false);

            // Add refernces to our Drop Zone Array
            m_DroppableIngredients.Add(fallingIngredient);
        }

        // Hide After Copy
        for (int i = 0; i < m_DroppableIngredients.Count; i++)
        {
            sFallingIngredients iFallingIngredient = m_DroppableIngredients[i];
            iFallingIngredient.m_IngredientObject.GetComponent<Renderer>().enabled = true;
            m_DroppableIngredients[i] = iFallingIngredient;

            // Reposition the ingredient before the drop!
            // Take into account that we are repositioning using their Local transform, but since we are messing with their first depth we are using tranforms
            m_DroppableIngredients[i].m_IngredientObject.transform.position = new Vector3(
                m_DroppableIngredients[i].m_IngredientObject.transform.position.x,
                m_DroppableIngredients[i].m_IngredientObject.transform.position.y + m_DropHeight,
                m_DroppableIngredients[i].m_IngredientObject.transform.position.z);

            // randomize their starting rotation!
            Quaternion rotQuaternion = m_DroppableIngredients[i].m_IngredientObject.transform.rotation;
            // Only Z is randomised, from 0 to 270 degrees; the fall eases toward the anchor's
            // rotation, so each piece spins as it lands.
            rotQuaternion.eulerAngles = new Vector3(0, 0, Random.Range(0f, 270f));
            m_DroppableIngredients[i].m_IngredientObject.transform.rotation = rotQuaternion;

            // The renderer is enabled but the object is inactive, so nothing shows until
            // DropNextIngredient activates it.
            m_DroppableIngredients[i].m_IngredientObject.SetActive(false);
        }

        // For an empty layer this is 0, so the first drop call returns at once and OnDropCompleted
        // never fires.
        m_NbIngredientsToDropToComplete = m_DroppableIngredients.Count;
    }

    /// <summary>
    /// Drops the first ingredient right away instead of waiting one interval, then starts the loop
    /// sound if one is set.
    /// </summary>
    public override void StartDropping()
    {
        if (!m_IsDropping)
        {
            m_IsDropping = true;
            DropNextIngredient();

            // Start looping sfx
            if (m_DropSFX != null)
            {
                if (!AudioManager.Instance.IsLoopingSFXPlaying(m_IngredientTagSFX))
                {
                    AudioManager.Instance.PlayLoopingSFX(m_IngredientTagSFX, m_DropSFX);
                }
            }
        }
        else
        {
            Debug.Log("Trying to Start dropping ingredients but it's already been started");
        }
    }

    #endregion

    #region public_methods
    /// <summary>
    /// Dropped count is also the index of the next item, so it must go up only after that item's
    /// animation has been started.
    /// </summary>
    public virtual void DropNextIngredient()
    {
        // all our ingredients have been droped from the start.
        if (m_NbIngredientsToDropToComplete == m_NbIngredientsDropped)
        {
            return;
        }

        // Activate Ingredient for Animation!
        m_DroppableIngredients[m_NbIngredientsDropped].m_IngredientObject.SetActive(true);

        // We start the pouring animations of the next ingredient child
        InterpolationAnimation.InterpolateObject(
            m_DroppableIngredients[m_NbIngredientsDropped].m_IngredientObject,
            m_DroppableIngredients[m_NbIngredientsDropped].m_ToAnchor.transform.position,
            m_DroppableIngredients[m_NbIngredientsDropped].m_ToAnchor.transform.rotation.eulerAngles,
            m_DroppableIngredients[m_NbIngredientsDropped].m_ToAnchor.transform.localScale,
            m_FallingTime,
            InterpolationAnimation.EaseInOutType.Linear,
            OnDropInterpolationCompleted,
            true)
            .StartAnimation();

        m_NbIngredientsDropped++;

        // Check to see if we already are pausing / waiting for the next vegetable animations
        if (m_DropIntervalTimer == null)
        {
            // We create the interval timer between each ingredient
            m_DropIntervalTimer = new Timer(m_FallingTime);
            m_DropIntervalTimer.Start();
        }
        else
        {
            // Each drop resets the full interval, so the gap is always m_FallingTime counted from
            // the last drop.
            m_DropIntervalTimer.Restart();
        }
    }
    /// <summary>
    /// Hands the landed ingredient back to the scene layer so it stays after this dropper is gone.
    /// </summary>
    public virtual void OnDropInterpolationCompleted(GameObject currentGameObject)
    {
        // Parent the current Ingredient to our layer index, since we move the ingredient to be accessible via tranforms
        currentGameObject.transform.SetParent(m_SourceIngredientLayer.transform, false);

        // Undoes the -50 Z depth given in Init so the ingredient shows in the final render.
        Vector3 a = currentGameObject.transform.localPosition + new Vector3(0.0f, 0.0f, 50.0f);
        currentGameObject.transform.localPosition = a;

        // Check to continue dropping
        if (m_NbIngredientsDropped == m_NbIngredientsToDropToComplete)
        {
            Invoke("OnDropCompleted", 0.5f);
        }
    }

    public override void StopDropping()
    {
        if (m_DropIntervalTimer != null)
        {
            // The timer is paused, not cleared, so a later StartDropping goes on from the same
            // index.
            m_DropIntervalTimer.Pause();
        }

        m_IsDropping = false;

        // Stop Looping
        if (AudioManager.Instance.IsLoopingSFXPlaying(m_IngredientTagSFX))
        {
            AudioManager.Instance.StopLoopingSFX(m_IngredientTagSFX);
        }
    }
#endregion

#region protected_methods
    protected override void OnDropCompleted()
    {
        //Trigger on Drop Complete
        base.OnDropCompleted();
        // Calls the cleanup directly to stop the timer and sound; the GameObject itself stays
        // alive.
        OnDestroy();
    }

    protected override void SetParticleSystemWidth(float maxWidth)
    {
        //Not needed for Layer Ingreddient, only for Item Lunch Dropping 
    }

    /// <summary>
    /// Copy the transforms from the source Layer into a destination
    /// it handles scaling when the Source gameObject has a different TRS value
    /// </summary>
    protected virtual void CopyTransforms(ref GameObject Destination, Transform Source)
    {
        Destination.transform.position = Source.position;
        Destination.transform.localPosition = Source.localPosition;
        Destination.transform.SetLossyScale(Source.lossyScale);
        Destination.transform.localScale = Source.localScale;
        Destination.transform.rotation = Source.rotation;
    }

#endregion

}

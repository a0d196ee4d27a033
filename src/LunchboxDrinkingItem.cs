using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Generic class that deals with the lunchbox items for a drinking action (i.e. soup)
/// Counts on a DynamicLiquidMixture to have a reference of how far the drinking has gone
/// </summary>
public class LunchboxDrinkingItem : SubjectObserver
{
    // Bowl heights:
    protected const float RATIO_FOR_TOPPINGS_TO_FADE = .25f;    // At what ratio the toppings will start to fade away from the bowl
    protected const float RATIO_TO_CONSIDER_FINISHED = 0f;      // At what ratio the drinking will be considered done

    protected const float NORMAL_DRINKING_SPEED = .35f;         // Default speed at which the bowl is emptied

    protected const string DRINKING_LOOPING_SFX = "Drinking";
    #region Exposed Variables

    [SerializeField]
    private DynamicLiquidMixture m_BowlMixture;                 // Reference to the mixture to modify as the player drinks
    [SerializeField]
    private Transform m_ToppingsAnchor;                         // GameObject to which all sprites that are under ToppingsBowl will be attached.
    [SerializeField]
    private ThermosBowl m_ThermosBowl;                          // Reference to the thermos lid. Used to set up the liquid color.

    [SerializeField]
    private AudioClip m_DrinkingSFXLoop;

    [SerializeField]
    private AudioClip m_SlurpSFX;

    #endregion

    #region Private Variables

    [HideInInspector]
    public string m_RecipeName = string.Empty;

    private bool m_IsDrinking;                                  // The player is drinking the bowl's content.
    private bool m_DrinkIsFinished;
    private float m_DrinkSpeed = NORMAL_DRINKING_SPEED;

    private float m_DrinkLoopTimer;

    private List<BudgeSprite> m_ToppingSprites = new List<BudgeSprite>();     // The list of all toppings in this object, to the effect when draining.
    private Color m_LiquidColor = Color.white;                  // The color tint of the bowl's liquid once set from wherever (i.e. final recipe screen)

    private bool m_SlurpSFXPlayed;

    private bool m_AllowDrinking;
    #endregion

    #region Public Methods

    //***********************
    // PROPERTIES
    //***********************
    public bool IsCompleted
    {
        get { return m_DrinkIsFinished; }
    }

    public Color LiquidColor
    {
        get { return m_LiquidColor; }
    }

    public Transform ToppingsAnchor
    {
        get { return m_ToppingsAnchor; }
    }

    public float CompleteRatio
    {
        get { return m_BowlMixture.CurrentMixtureRatio; }
    }

    public ThermosBowl SoupThermos
    {
        get { return m_ThermosBowl; }
    }

    // ************************
    // UNITY METHODS
    // ************************
    private void Update()
    {
        // While paused neither drinking nor the sound loop timer advances.
        if (PauseManager.Instance.IsPaused) return;

        if (m_IsDrinking)
        {
            // Drink!
            Drink();
        }
        // Keep track of the looping timer for the DrinkingSFXLoop
        if (null != m_DrinkingSFXLoop)
        {
            // The timer keeps counting even while not drinking, so the first touch after a pause
            // plays the loop straight away.
            m_DrinkLoopTimer += Time.deltaTime;
        }
    }

    /// <summary>
    /// Only the finished flag is cleared; the mixture ratio, topping alpha and slurp flag keep
    /// their values.
    /// </summary>
    public void Reset()
    {
        m_DrinkIsFinished = false;
    }
        

    /// <summary>
    /// Sets up all the toppings in this soup! This method is to be called when the customization is done
    /// </summary>
    public void SetToppings()
    {
        m_ToppingSprites.Clear();
        // Passing true includes inactive children, so toppings hidden now still fade when they are
        // shown later.
        BudgeSprite[] toppingsSprites = m_ToppingsAnchor.GetComponentsInChildren<BudgeSprite>(true);    // Need to make sure all possible elements are inside the list.
        foreach (BudgeSprite sprite in toppingsSprites)
        {
            m_ToppingSprites.Add(sprite);
        }
    }

    /// <summary>
    /// Sets up the color of the bowl's liquid body. This should be call right at the gallery, to see the changes in real time!
    /// </summary>
    /// <param name="liquidColor">Liquid color our liquid will have.</param>
    public void ColorBowlLiquid(Color liquidColor)
    {
        m_LiquidColor = liquidColor;
        // The colour is stored even without a mixture, so LiquidColor still reports it.
        if (m_BowlMixture != null)
            m_BowlMixture.UpdateContentAverageTint(1f, 0f, liquidColor);
    }

    /// <summary>
    /// Only touch began and touch ended from a BakingTouchableObject start or stop drinking; other
    /// states are ignored.
    /// </summary>
    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);
        // check if it's a button
        if (subject is BakingTouchableObject && args is TouchableComponent.TouchableComponentState)
        {
            // button press/release notification
            switch ((TouchableComponent.TouchableComponentState)args)
            {
                // Start Drinking!
                case TouchableComponent.TouchableComponentState.TouchBegan:
                    OnDrinkingElementTouched();
                    break;
                case TouchableComponent.TouchableComponentState.TouchEnded:
                    OnDrinkingElementReleased();
                    break;
                default:
                    break;
            }
        }
    }

    public void EnableDrinking(bool enableDrinking = true)
    {
        m_AllowDrinking = enableDrinking;
    }
    #endregion

    #region Private Methods
    private void OnDrinkingElementTouched()
    {
        // A touch is ignored until EnableDrinking has been called and after the bowl is finished;
        // releasing always stops drinking.
        if (m_DrinkIsFinished || !m_AllowDrinking) return;

        m_IsDrinking = true;
    }

    private void OnDrinkingElementReleased()
    {
        m_IsDrinking = false;
    }

    private void Drink()
    {
        if (m_DrinkIsFinished || m_BowlMixture == null) return;

        // Make sure we are playing the drinking SFX while drinking
        if (null != m_DrinkingSFXLoop 
            && m_DrinkLoopTimer >= m_DrinkingSFXLoop.length)
        {
            m_DrinkLoopTimer =  0f;
            AudioManager.Instance.PlaySFX(m_DrinkingSFXLoop);
        }

        // Each frame lowers the ratio by speed times frame time; at the default 0.35 per second a
        // full bowl (1.0) empties in about 2.9 seconds of holding.
        float ratio = m_BowlMixture.CurrentMixtureRatio - m_DrinkSpeed * Time.deltaTime;
        m_BowlMixture.SetMixtureRatio(ratio);

        // Once the liquid level is below RATIO_FOR_TOPPINGS_TO_FADE, we will fade toppings
        if (ratio <= RATIO_FOR_TOPPINGS_TO_FADE)
        {
            foreach (BudgeSprite attachmentSprite in m_ToppingSprites)
            {
                Color spriteColor = attachmentSprite.color;
                // Alpha is scaled so it reaches 1 at the fade threshold: ratio 0.25 gives alpha
                // 1.0, 0.125 gives 0.5, 0 gives 0. The factor 4 assumes RATIO_FOR_TOPPINGS_TO_FADE
                // stays at 0.25.
                spriteColor.a = ratio * 4f;
                attachmentSprite.color = spriteColor;
            }
        }

        // Notify our observers as we drink it off
        NotifyObservers();                                                                      

        // Check if we are done!
        if (m_BowlMixture.CurrentMixtureRatio <= 0f)
        {
            OnDrinkingFinished();
        }
    }

    private void OnDrinkingFinished()
    {
        m_DrinkIsFinished = true;

        AudioManager.Instance.StopLoopingSFX(DRINKING_LOOPING_SFX, false);
        // The flag keeps the slurp to one play per object, even after Reset clears the finished
        // state.
        if( (null != m_SlurpSFX) && (false == m_SlurpSFXPlayed))
        {
            AudioManager.Instance.PlaySFX(m_SlurpSFX);
            m_SlurpSFXPlayed = true;
        }

        NotifyObservers();
    }
    #endregion
}

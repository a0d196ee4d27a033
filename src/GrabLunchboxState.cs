/*
 * Plays the grab-lunch-and-go animation, then sends the game to the schoolyard, through a loading
 * screen when one is required. Init puts either the selected gallery lunchbox or the last one
 * created on the counter anchor and switches the audio. Timed animation events first move the
 * lunchbox onto m_LunchboxAnchor and then hide both.
 */
using UnityEngine;

public class GrabLunchboxState : CafeteriaState
{
    private const string LUNCHBOX_PATH = "Prefabs/Cafeteria/";

    [SerializeField]
    private GameObject m_LunchboxAnchor = null;
    [SerializeField]
    private GameObject m_ArmAnchor = null;
    [SerializeField]
    private GameObject m_CounterAnchor = null; 

    private GameObject m_Lunchbox = null;


    public override void Init()
    {
        base.Init();

        // An index of 0 or more loads that gallery lunchbox; a negative index falls back to the
        // last lunchbox created.
        m_Lunchbox = RecipeManager.m_GalleryItemIndex >= 0 ? 
            LunchboxBuilder.LoadLunchboxByIndex(LUNCHBOX_PATH,m_CounterAnchor,RecipeManager.m_GalleryItemIndex).gameObject : 
            LunchboxBuilder.LoadLastLunchboxCreated(LUNCHBOX_PATH,m_CounterAnchor).gameObject; 

        AudioManager.Instance.SetMusicAsLooping(false);
        AudioManager.Instance.StopLoopingSFX("LoopingTag",true);
        AudioManager.Instance.PlayMusic("SELNEREN_IG_JINGLE_PickingUpAtCafetaria");
        AudioManager.Instance.PlaySFX("Cafeteria/SELNEREN_CAF_SFX_FootstepsAfterGift",false,0.0f);
    }

    public override void OnBegin()
    {
        base.OnBegin();        

        // Only the 0.9 event is registered here. Swap registers the 1.2 event, so the hide always
        // follows the swap.
        m_CafeteriaContext.NorleRiaAnimation.CurrentAnimationEvent("GrabLunchAndGo",0.9f,Swap);
        m_CafeteriaContext.NorleRiaAnimation.Play("GrabLunchAndGo",StartEndPhase);
    }

    public override void OnEnd()
    {
        base.OnEnd();

        if (GenericFunctions.ShowLoadingScreen())
        {
            FlowManager.Instance.TriggerAction("GO_TO_SCHOOL_YARD_LOADING");
        }
        else 
        {
            FlowManager.Instance.TriggerAction("GO_TO_SCHOOL_YARD");

        }
    }

    private void Swap()
    {
        m_Lunchbox.transform.parent = m_LunchboxAnchor.transform;
        m_CafeteriaContext.NorleRiaAnimation.CurrentAnimationEvent("GrabLunchAndGo",1.2f,Disable);
    }

    private void Disable()
    {
        m_LunchboxAnchor.SetActive(false);
        m_Lunchbox.SetActive(false);
    }
}

/*
 * Runs the spoon transfer step. On load it fetches the receiver and the giver bowl-and-spoon by
 * component tag, places both at the scene setup anchors and links the giver to the receiver. When
 * the view opens it starts the giver, initialises the receiver and shows the drag prompt. From
 * then on the giver's events drive the view: the prompt pauses while dragging and resumes on
 * return to idle, and the step finishes when the giver's sequence ends.
 */
using UnityEngine;
public class SpoonTransferStepView : SpoonTransferStepView<SpoonTransferRecipeStep>
{

}

public class SpoonTransferStepView<T> : RecipeStepView<T> where T : SpoonTransferRecipeStep
{
    public enum eStepPromptEvents
    {
        Drag,
    }

    protected const string RECEIVER_TAG = "ReceiverObject";
    protected const string GIVER_TAG = "GiverObject";
    protected const string DRAG = "Drag";
    protected RecipeItem m_Receiver;
    protected BowlAndSpoon m_Giver;
    protected SpoonTransferSceneSetup CustomSceneSetup
    {
        get
        {
            return this.SceneSetup as SpoonTransferSceneSetup;
        }
    }

    [SerializeField]
    private bool m_GiverBowlSpawnFromLeft;
    protected override void OnDestroy()
    {
        base.OnDestroy();
        this.m_Receiver = null;
        this.m_Giver = null;
    }

    public override void LoadStep()
    {
        base.LoadStep();
        this.m_Receiver = RecipeManager.Instance.GetRecipeItem(RecipeManager.Instance.GetCurrentRecipeStep().RetrieveComponentIDByTag("ReceiverObject"));
        // Vector3.Scale multiplies per axis: an item scale of (1, 1, 1) with an anchor scale of
        // (0.8, 0.8, 1) gives (0.8, 0.8, 1).
        this.RegisterRecipeItem(this.m_Receiver, this.CustomSceneSetup.m_ReceiverAnchor.position, Vector3.Scale(this.m_Receiver.transform.localScale, this.CustomSceneSetup.m_ReceiverAnchor.localScale), !this.m_GiverBowlSpawnFromLeft, true);
        this.m_Giver = (BowlAndSpoon)RecipeManager.Instance.GetRecipeItem(RecipeManager.Instance.GetCurrentRecipeStep().RetrieveComponentIDByTag("GiverObject"));
        this.RegisterRecipeItem(this.m_Giver, this.CustomSceneSetup.m_GiverAnchor.position, Vector3.Scale(this.m_Giver.transform.localScale, this.CustomSceneSetup.m_GiverAnchor.localScale), this.m_GiverBowlSpawnFromLeft, true);
        this.m_Giver.m_Spoon.gameObject.SetActive(true);
        this.m_Giver.RegisterObserver(this);
        // The receiver must implement ISpoonTransferReceiver and the giver must be a BowlAndSpoon,
        // or these casts throw.
        this.m_Giver.Init((ISpoonTransferReceiver)this.m_Receiver);
    }

    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);
        if (subject == this.m_Giver && args is BowlAndSpoon.eObjectEvent)
        {
            switch ((BowlAndSpoon.eObjectEvent)args)
            {
            case BowlAndSpoon.eObjectEvent.SEQUENCE_FINISHED:
                base.OnStepFinish();
                break;
            case BowlAndSpoon.eObjectEvent.BACK_TO_IDLE:
                this.ResumePrompt();
                break;
            case BowlAndSpoon.eObjectEvent.DRAG_BEGAN:
                this.PausePrompt();
                break;
            }
        }
    }

    protected override void OnViewOpened()
    {
        base.OnViewOpened();
        // Uses the items set in LoadStep, so that must have run first.
        this.m_Giver.Begin();
        ((ISpoonTransferReceiver)this.m_Receiver).Init();
        // Matches the DRAG constant.
        this.m_RecipeStep.CurrentPromptKey = "Drag";
        this.ResumePrompt();
    }
}

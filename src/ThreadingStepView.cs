/*
 * Runs the step where items are threaded onto a skewer. On load it places the skewer item at the
 * scene anchor, wires its ThreadingController to the ThreadController on the same object and
 * observes that ThreadController. When the step starts it opens the tray, rebuilds the curves,
 * lets the threading controller observe the tray's scroll items, subscribes to controller events
 * and sizes objects from the scroll data. Adds and removals update item counts, every event
 * refreshes the Next button, and ThreadController notifications are resent as
 * THREAD_CONTROLLER_EVENT.
 */
using System.Collections.Generic;
using UnityEngine;
public class ThreadingStepView : ThreadingStepView<ThreadingRecipeStep> { }
public class ThreadingStepView<T> : RecipeStepView<T> where T : ThreadingRecipeStep
{
    protected const string SKEWER_RECIPE_ITEM_TAG = "Skewer";
    public const string THREAD_CONTROLLER_EVENT = "THREAD_CONTROLLER_EVENT";
    public const string ON_VIEW_LOADED = "ON_VIEW_LOADED";
    protected RecipeItem m_SkewerItem;
    protected ThreadingController m_ThreadingController;
    protected ThreadingSceneSetup CustomSceneSetup
    {
        get
        {
            return this.SceneSetup as ThreadingSceneSetup;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        this.UnregisterDelegates();
    }

    protected override void OnStepViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnStepViewLoaded(parameters);
        RecipeStep currentRecipeStep = RecipeManager.Instance.GetCurrentRecipeStep();

        string recipeItemIdForTag = currentRecipeStep.RetrieveComponentIDByTag("Skewer");
        this.m_SkewerItem = RecipeManager.Instance.GetRecipeItem(recipeItemIdForTag);
        if (this.m_SkewerItem != null)
        {
            // Unlike the spoon step, the anchor's localScale is used as the scale directly, not
            // multiplied by the item's own.
            this.RegisterRecipeItem(this.m_SkewerItem, this.CustomSceneSetup.SkewerAnchor.position, this.CustomSceneSetup.SkewerAnchor.localScale, true, true);
            this.m_ThreadingController = this.m_SkewerItem.GetComponent<ThreadingController>();
            // Both controllers come from the skewer object; afterwards the ThreadingController
            // reaches thread state through this property.
            this.m_ThreadingController.ThreadController = this.m_SkewerItem.GetComponent<ThreadController>();
        }
        // Registers only when a skewer and its threading controller were found.
        if (this.m_ThreadingController != null)
        {
            this.m_ThreadingController.ThreadController.RegisterObserver(this);
        }
        // Sent whether or not a skewer was found.
        this.SendEvent("ON_VIEW_LOADED", null);
    }

    protected override void OnStepChanged()
    {
        base.OnStepChanged();
        // Disables touch on every threadable object of every lace, so nothing on the skewer can be
        // touched once the step changes.
        List<ThreadingLace>.Enumerator laceEnumerator = this.m_ThreadingController.ThreadController.ThreadingLaces.GetEnumerator();
        while (laceEnumerator.MoveNext())
        {
            ThreadingLace lace = laceEnumerator.Current;
            List<ThreadableObject>.Enumerator objectEnumerator = lace.ThreadableObjects.GetEnumerator();
            while (objectEnumerator.MoveNext())
            {
                ThreadableObject threadableObject = objectEnumerator.Current;
                threadableObject.DisableTouchableComponent();
            }
        }
    }

    protected override void OnStepStarted()
    {
        base.OnStepStarted();
        if (this.m_TrayController != null)
        {
            this.m_TrayController.OpenTray();
        }
        if (this.m_ThreadingController != null)
        {
            this.m_ThreadingController.ThreadController.RebuildCurves();
            this.m_TrayController.TrayDataController.m_ScrollItemController.RegisterObserver(this.m_ThreadingController);
            this.RegisterDelegates();
        }
        this.m_ThreadingController.CalculateMaxThreadableObjectWidth(this.m_TrayController.TrayDataController.m_ScrollItemController.ScrollData);
    }

    protected virtual void OnThreadingObjectAdded(ThreadableObject threadableObject)
    {
        // Clears a static flag on DraggableItemContainer that all containers share, then counts
        // one more of this item.
        DraggableItemContainer.m_ThreadableActive = false;
        this.AddItem(threadableObject.ItemId, 1f);
        this.UpdateNextButtonState();
    }

    protected virtual void OnThreadingObjectRemoved(ThreadableObject threadableObject)
    {
        // Lowers this item's count by 1, the reverse of OnThreadingObjectAdded.
        this.RemoveItem(threadableObject.ItemId, 1f);
        this.UpdateNextButtonState();
    }

    protected virtual void RegisterDelegates()
    {
        // The five ThreadingController events only refresh the Next button; counts change only
        // through the two ThreadController events below.
        this.m_ThreadingController.m_OnThreadableObjectCreation += new ThreadingController.ThreadingEventDelegate(this.UpdateNextButtonState);
        this.m_ThreadingController.m_OnThreadableObjectDeletion += new ThreadingController.ThreadingEventDelegate(this.UpdateNextButtonState);
        this.m_ThreadingController.m_OnThreadableObjectInsertion += new ThreadingController.ThreadingEventDelegate(this.UpdateNextButtonState);
        this.m_ThreadingController.m_OnThreadingLaceFull += new ThreadingController.ThreadingEventDelegate(this.UpdateNextButtonState);
        this.m_ThreadingController.m_OnThreadingLaceNotFull += new ThreadingController.ThreadingEventDelegate(this.UpdateNextButtonState);
        this.m_ThreadingController.ThreadController.m_OnThreadableObjectAdded += new ThreadController.ThreadLaceEventDelegate(this.OnThreadingObjectAdded);
        this.m_ThreadingController.ThreadController.m_OnThreadableObjectRemoved += new ThreadController.ThreadLaceEventDelegate(this.OnThreadingObjectRemoved);
    }

    protected virtual void UnregisterDelegates()
    {
        // Removing a newly made delegate works because delegate removal matches on target and
        // method, not on the instance.
        this.m_ThreadingController.m_OnThreadableObjectCreation -= new ThreadingController.ThreadingEventDelegate(this.UpdateNextButtonState);
        this.m_ThreadingController.m_OnThreadableObjectDeletion -= new ThreadingController.ThreadingEventDelegate(this.UpdateNextButtonState);
        this.m_ThreadingController.m_OnThreadableObjectInsertion -= new ThreadingController.ThreadingEventDelegate(this.UpdateNextButtonState);
        this.m_ThreadingController.m_OnThreadingLaceFull -= new ThreadingController.ThreadingEventDelegate(this.UpdateNextButtonState);
        this.m_ThreadingController.m_OnThreadingLaceNotFull -= new ThreadingController.ThreadingEventDelegate(this.UpdateNextButtonState);
        if (this.m_ThreadingController.ThreadController != null)
        {
            this.m_ThreadingController.ThreadController.m_OnThreadableObjectAdded -= new ThreadController.ThreadLaceEventDelegate(this.OnThreadingObjectAdded);
            this.m_ThreadingController.ThreadController.m_OnThreadableObjectRemoved -= new ThreadController.ThreadLaceEventDelegate(this.OnThreadingObjectRemoved);
        }
    }

    protected virtual void UpdateNextButtonState()
    {
        // Next is shown only while the lace is full and hidden again as soon as it is not.
        if (this.m_ThreadingController.ThreadController.ThreadingLaceIsFull)
        {
            this.ShowNextButton();
        }
        else
        {
            this.HideNextButton();
        }
    }

    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);
        if (subject is ThreadController)
        {
            // Forwards the raw args, which ThreadingStepListener sorts into thread events or
            // thread states.
            this.SendEvent("THREAD_CONTROLLER_EVENT", args);
        }
    }
}

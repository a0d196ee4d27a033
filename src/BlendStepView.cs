/*
 * Runs the blend step: it places the blender bowl, places whichever blender base the player picks,
 * fits the two together, and reacts to the base's state changes. The view observes both the bowl
 * and the base. When the base reports IDLE, the bowl is animated onto the base's anchor. After
 * that the cap drops on if the step has a lid, and the base is then enabled. SUCCESS finishes the
 * step, FAILED clears the blend timer, and BLENDING pauses the prompt. Switching bases carries the
 * blend timer over to the new base.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlendStepView : BlendStepView<BlendRecipeStep>
{
    
}

public class BlendStepView<T> : RecipeStepView<T> where T : BlendRecipeStep
{
    /// <summary>
    /// Number of OnItemMoved calls needed before the bowl counts as mounted.
    /// </summary>
    protected const int BLENDER_PARTS_COUNT = 2;
    protected const float BLENDER_PARTS_MOVE_DURATION = 1;
    protected const float BLENDER_CAPS_START_OFFSET = 50;
    [SerializeField]
    protected float m_BlenderPartsMoveDuration = BLENDER_PARTS_MOVE_DURATION;

    public const string BLEND_FAILED_EVENT = "BlendFailed";
    public const string BLEND_SUCCESS_EVENT = "BlendSuccess";

    protected const float BLENDER_CONTAINER_MOVE_DELAY = 1.5f;

    [SerializeField]
    protected bool m_MoveBlenderBowlToBase = true;
    [SerializeField]
    protected Transform m_BlenderBaseAnchor = null;
    protected BlenderBase m_CurrentBlenderBase = null;
    protected Bowl m_Blender = null;

    protected InterpolationAnimation m_MountBlenderOnBaseAnimation = null;

    /// <summary>
    /// Counts OnItemMoved calls and is cleared in OnMountCompleted.
    /// </summary>
    protected int m_ItemInPlace = 0;

    private bool m_HasLid = false;
    private bool m_BlenderAnimationHasResetOnce = false;

    /// <summary>
    /// Holds the previous base's blend timer across a base swap so OnReadyToBlend can hand it to
    /// the new base.
    /// </summary>
    private float m_BlendTimer = 0;

    public BlendStepView()
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        m_BlenderBaseAnchor = null;

        if (m_CurrentBlenderBase != null)
        {
            m_CurrentBlenderBase.UnregisterObserver(this);
        }

        if (m_Blender != null)
        {
            m_Blender.UnregisterObserver(this);
        }
    }

    protected override void OnStepViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnStepViewLoaded(parameters);

        m_Blender  = RecipeManager.Instance.GetRecipeItem<Bowl>(RecipeManager.Instance.GetCurrentRecipeStep().RecipeStepBowl(string.Empty), BakingEnums.eComponentTypes.BOWL);
        if (m_Blender != null)
        {
            // Uses the scene's bowl anchor when one is set; otherwise the bowl's own transform,
            // which keeps its current position and scale.
            Transform attachedBowlAnchor = (SceneSetup as BlendSceneSetup).BowlAnchor != null ? (SceneSetup as BlendSceneSetup).BowlAnchor : m_Blender.transform;
            RegisterRecipeItem(m_Blender, attachedBowlAnchor.position, attachedBowlAnchor.localScale,
                                SceneSetup != null ? !(SceneSetup as BlendSceneSetup).MoveBlenderBaseFromLeftSide : false, true);
            m_Blender.RegisterObserver(this);
        }

        m_HasLid = ((BlendRecipeStep)m_RecipeStep).HasLid;
    }

    protected override void OnStepChanged()
    {
        base.OnStepChanged();
        //Adjusting values at step changing
        if (m_MountBlenderOnBaseAnimation != null)
        {
            // The same field also holds the cap animation, so this stops whichever mount animation
            // is still running.
            m_MountBlenderOnBaseAnimation.StopAnimation(true);
            
        }

        (m_Blender.BowlContentController as BlenderContentController).OnStepChanged();
    }

    protected override void StartClosingSequence()
    {
        m_Blender.transform.parent = null;

        base.StartClosingSequence();
    }

    protected override void InitAppliance(ApplianceTool appliance)
    {
        // The bowl may be parented under the old base's anchor (see OnMountCompleted). It is moved
        // back under this view first, so destroying the base doesn't destroy the bowl with it.
        if (m_CurrentBlenderBase != null)
        {
            m_Blender.transform.parent = (transform);
            GameObject.Destroy(m_CurrentBlenderBase.gameObject);
        }

        //fix for the different from base to base.
        if (!m_BlenderAnimationHasResetOnce)
        {
            (m_Blender.BowlContentController as BlenderContentController).ResetBlendingStep();
            m_BlenderAnimationHasResetOnce = true;
        }

        m_CurrentBlenderBase = appliance as BlenderBase;
        if (m_CurrentBlenderBase == null)
        {
            Debug.LogError("m_CurrentBlenderBase is null.", gameObject);
            return;
        }

        m_CurrentBlenderBase.RegisterObserver(this);

        //Referring to prompt for the notification prompt
        m_RecipeStep.CurrentPromptKey = m_CurrentBlenderBase.GetType().ToString();

        // The new base stays disabled and hidden until it has been positioned and the bowl is
        // mounted; OnReadyToBlend enables it.
        m_CurrentBlenderBase.EnableAppliance(false);
        m_CurrentBlenderBase.gameObject.SetActive(false);

        if (m_BlenderBaseAnchor != null)
        {
            RegisterRecipeItem(m_CurrentBlenderBase, m_BlenderBaseAnchor.position, m_BlenderBaseAnchor.localScale,
                               SceneSetup != null ? (SceneSetup as BlendSceneSetup).MoveBlenderBaseFromLeftSide : true, true);
        }

        m_ItemPositionner.DisplaySingleItem(m_CurrentBlenderBase, null);

		if (!m_HasLid)
			m_CurrentBlenderBase.m_BlenderCap.SetActive(false);
        
        // Lifts the cap BLENDER_CAPS_START_OFFSET units above its anchor so the mount animation
        // can drop it into place; for example, an anchor at y = 2 puts the cap at y = 52.
        m_CurrentBlenderBase.m_BlenderCap.transform.position = new Vector3(m_CurrentBlenderBase.m_CapAnchor.position.x, m_CurrentBlenderBase.m_CapAnchor.position.y + BLENDER_CAPS_START_OFFSET, m_CurrentBlenderBase.m_CapAnchor.position.z); 
            
		InitializeApplianceToolSelectionButton(appliance);

        base.InitAppliance(appliance);
    }

    protected override void ReplaceAppliance(ApplianceTool appliance)
    {
        base.ReplaceAppliance(appliance);

        // Reads the outgoing base's timer before InitAppliance swaps in the new base.
        m_BlendTimer = m_CurrentBlenderBase.m_BlendTimer;

        InitAppliance(appliance);
        Bowl _blender = m_Blender;
        BlenderContentController controller = _blender.BowlContentController as BlenderContentController;

        if(!m_BlenderAnimationHasResetOnce)
        {
            controller.Reset();
            controller.ResetBlendingStep();
            m_Blender.Reset();
            m_BlenderAnimationHasResetOnce = true;
        }
        
        
    }

    protected virtual void OnSuccess()
    {
        SendEvent(BLEND_SUCCESS_EVENT);

        PausePrompt();
        OnStepFinish();
    }

    protected virtual void OnFailed()
    {
        // Clears both the view's copy and the base's copy, so a later base swap doesn't carry the
        // failed progress over.
        m_BlendTimer = 0;
        m_CurrentBlenderBase.m_BlendTimer = 0;
    }


    protected override void OnPreviousStep()
    {
        base.OnPreviousStep();

        (m_Blender.BowlContentController as BlenderContentController).ResetBlendingStep();

        if (m_CurrentBlenderBase != null)
        {
            m_CurrentBlenderBase.Reset();
        }
    }

    protected virtual void MountBlenderOnBase()
    {
        Vector3 anchorPos = m_CurrentBlenderBase.m_BlenderAnchor.position;

        // Moves the bowl to the anchor's world position (_IsLocal is false) at its current scale,
        // then calls OnItemMoved when done.
        m_MountBlenderOnBaseAnimation = InterpolationAnimation.InterpolateObject(m_Blender.gameObject, anchorPos, Vector3.zero,
                                        m_Blender.transform.localScale, m_BlenderPartsMoveDuration,
                                        InterpolationAnimation.EaseInOutType.Quad, OnItemMoved, true);
        m_MountBlenderOnBaseAnimation._IsLocal = false;
        m_MountBlenderOnBaseAnimation.StartAnimation();

        m_Blender.DesactivateShadow();
    }

    protected virtual void OnItemMoved(GameObject animatedObject)
    {
        m_ItemInPlace++;

        // Example: on IDLE with the bowl moving, OnNotify's direct call makes the count 1 and the
        // end of the animation makes it 2, which triggers the mount. Without the move, both calls
        // happen at once.
        if (m_ItemInPlace == BLENDER_PARTS_COUNT)
        {
            OnMountCompleted(null);
        }
    }

    protected virtual void OnMountCompleted(GameObject animatedObject)
    {
        m_ItemInPlace = 0;

        // Parenting the bowl to the base's anchor with a zero local offset makes it follow the
        // base from here on.
        m_Blender.gameObject.transform.parent = m_CurrentBlenderBase.m_BlenderAnchor;
        m_Blender.transform.localPosition = Vector3.zero;

		// Without a lid, the cap was hidden in InitAppliance, so the step goes straight to ready.
		if (m_HasLid)
        {
		    Vector3 anchorCapPos = m_CurrentBlenderBase.m_CapAnchor.position;

		    m_MountBlenderOnBaseAnimation = InterpolationAnimation.InterpolateObject(m_CurrentBlenderBase.m_BlenderCap, anchorCapPos, Vector3.zero,
		                                    Vector3.one, m_BlenderPartsMoveDuration,
		                                    InterpolationAnimation.EaseInOutType.Quad, this.OnReadyToBlend, true);
		    m_MountBlenderOnBaseAnimation._IsLocal = false;
		    m_MountBlenderOnBaseAnimation.StartAnimation();
		}
		else
		{
			OnReadyToBlend(null);
		}
    }

    private void OnReadyToBlend(GameObject animatedObject)
    {
        m_CurrentBlenderBase.EnableAppliance(true);

		// The saved timer is applied only once the first blending reset has happened in
		// InitAppliance.
		if (m_BlenderAnimationHasResetOnce)
		{
			m_CurrentBlenderBase.m_BlendTimer = m_BlendTimer;
		}

        ResumePrompt();
    }

    public override void OnNotify(ISubject aSubject, object aArgs)
    {

        base.OnNotify(aSubject, aArgs);

        if (aSubject is BlenderBase && aArgs is BlenderBase.eState)
        {
            BlenderBase.eState _blendingState = (BlenderBase.eState)aArgs;

            switch (_blendingState)
            {
                case BlenderBase.eState.IDLE:
                    {

                        if (m_MoveBlenderBowlToBase)
                        {
                            MountBlenderOnBase();
                        }
                        else
                        {
                            OnItemMoved(m_Blender.gameObject);
                        }
						// This call always runs and supplies one of the two counts OnItemMoved
						// needs.
						OnItemMoved(null);

                    }
                    break;

                case BlenderBase.eState.SUCCESS:
                    {
                        OnSuccess();
                    }
                    break;

                case BlenderBase.eState.BLENDING:
                    {
                        PausePrompt();
                    }
                    break;

                case BlenderBase.eState.FAILED:
                    {
                        OnFailed();
                        // OnFailed runs first, so the timers are zero before the failure event
                        // goes out.
                        SendEvent(BLEND_FAILED_EVENT);
                    }
                    break;
            }
        }
    }
}

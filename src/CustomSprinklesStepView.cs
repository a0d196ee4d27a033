/*
 * Adds a cupcake-specific motion around the sprinkles step. When the last recipe is "Cupcake", the
 * cupcake child object is collected on load. Before the normal opening sequence it slides
 * sideways, and before the normal closing sequence it slides down while scaling back. iTween
 * drives the motion, and each base sequence starts only from the completion callback of the first
 * target, so the base opening or closing waits for the animation. Other recipes, or a load that
 * found no target, go straight to the base sequences.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class CustomSprinklesStepView : CustomSprinklesStepView<SprinklesRecipeStep>
{

}

public class CustomSprinklesStepView<T> : SprinklesStepView<T> where T : SprinklesRecipeStep
{
    /// <summary>
    /// Filled only in OnStepViewLoaded; a non-empty list is what switches opening and closing to
    /// the tweened versions.
    /// </summary>
    private List<GameObject> m_ZoomOutTargets = new List<GameObject>();
    private Vector3 m_HorizontalTween = Vector3.zero;
    private Vector3 m_VerticalTween = Vector3.zero;

    protected override void Awake()
    {
        base.Awake();
        // Each offset vector keeps one axis (horizontal only x, vertical only y), so a move tween
        // shifts a target along a single axis.
        this.m_HorizontalTween.x = GameConstants.CUPCAKE_POSITION_OFFSET.x;
        this.m_VerticalTween.y = GameConstants.CUPCAKE_POSITION_OFFSET.y;
    }

    protected override void OnStepViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnStepViewLoaded(parameters);
        if (RecipeManager.Instance.LastRecipeName == "Cupcake")
        {
            Transform cupcakeItem = RecipeManager.Instance.GetRecipeItem("Cupcake").transform;

            this.m_ZoomOutTargets.Add(cupcakeItem.FindChild("Cupcake").gameObject);
        }
    }

    protected override void StartOpeningSequence()
    {
        if (RecipeManager.Instance.LastRecipeName == "Cupcake" && this.m_ZoomOutTargets.Count > 0)
        {
            this.StartReposition();
        }
        else
        {
            base.StartOpeningSequence();
        }
    }

    protected override void StartClosingSequence()
    {
        if (RecipeManager.Instance.LastRecipeName == "Cupcake" && this.m_ZoomOutTargets.Count > 0)
        {
            this.StartZoomOut();
        }
        else
        {
            base.StartClosingSequence();
        }
    }

    private void StartReposition()
    {
        for (int i = 0; i < this.m_ZoomOutTargets.Count; i++)
        {
            // Only the first target carries the completion callback, so OnRepositionDone runs once
            // however many targets there are.
            iTween.MoveTo(this.m_ZoomOutTargets[i], this.CreateMoveTweenHash(this.m_ZoomOutTargets[i].transform.position, this.m_HorizontalTween, i == 0, "OnRepositionDone"));
        }
    }

    private void StartZoomOut()
    {
        for (int i = 0; i < this.m_ZoomOutTargets.Count; i++)
        {
            iTween.MoveTo(this.m_ZoomOutTargets[i], this.CreateMoveTweenHash(this.m_ZoomOutTargets[i].transform.position, this.m_VerticalTween, false, string.Empty));
            // The move has no callback. The 1 second scale outlasts the 0.25 second move, so the
            // scale's callback on the first target starts the base closing sequence.
            iTween.ScaleTo(this.m_ZoomOutTargets[i], this.CreateScaleTweenHash(i == 0, "OnZoomOutDone"));
        }
    }

    private Hashtable CreateMoveTweenHash(Vector3 originalPosition, Vector3 newPosition, bool addCompleteCallback = false, string onComplete = "")
    {
        Hashtable hashtable = new Hashtable();
        // The destination is the current position minus the offset: a target at (2, 1, 0) with an
        // x offset of 0.5 ends the reposition at (1.5, 1, 0).
        hashtable.Add("position", originalPosition - newPosition);
        hashtable.Add("easetype", iTween.EaseType.easeInOutQuad);
        hashtable.Add("time", 0.25f);
        if (addCompleteCallback)
        {
            hashtable.Add("oncomplete", onComplete);
            hashtable.Add("oncompletetarget", base.gameObject);
        }
        return hashtable;
    }

    private Hashtable CreateScaleTweenHash(bool addCompleteCallback = false, string onComplete = "")
    {
        Hashtable hashtable = new Hashtable();
        hashtable.Add("scale", GameConstants.CUPCAKE_SIZE_ORIGINAL);
        hashtable.Add("easetype", iTween.EaseType.easeInOutQuad);
        hashtable.Add("time", 1f);
        if (addCompleteCallback)
        {
            hashtable.Add("oncomplete", onComplete);
            hashtable.Add("oncompletetarget", base.gameObject);
        }
        return hashtable;
    }

    /// <summary>
    /// iTween invokes this by name as the oncomplete on this view's game object, so its name must
    /// match the string passed in StartReposition.
    /// </summary>
    private void OnRepositionDone()
    {
        base.StartOpeningSequence();
    }

    private void OnZoomOutDone()
    {
        base.StartClosingSequence();
    }
}

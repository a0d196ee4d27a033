/*
 * Animates a checkmark that slides in from off screen while growing from zero scale, plays one of
 * its animations, then slides back out while shrinking and calls an optional callback. iTween
 * calls OnShowTransitionComplete by name, which plays the animation and starts a timer for its
 * length. The timer, ticked in Update, runs HideTransition, and its completion fires and clears
 * the callback. A later Show replaces a callback that has not yet fired.
 */
using UnityEngine;
using System.Collections;

public class LunchboxCheckmark : Checkmark
{
	/// <summary>
	/// These strings must match the handler method names below, since iTween finds the oncomplete
	/// handler on the oncompletetarget object by name.
	/// </summary>
	private const string ON_HIDE_CALLBACK_NAME = "OnHideTransitionComplete";
	private const string ON_SHOW_CALLBACK_NAME = "OnShowTransitionComplete";

	[SerializeField]
	private Animation m_Animation;

	[SerializeField]
	private string[] m_AnimationNames;
	
	[SerializeField]
	private float m_TransitionAnimationDuration = 0.5f;

	[SerializeField]
	private iTween.EaseType m_MoveEaseType = iTween.EaseType.linear;

	[SerializeField]
	private iTween.EaseType m_ScaleEaseType = iTween.EaseType.easeOutSine;

	private Timer m_AnimationTimer = new Timer(0.0f);

	/// <summary>
	/// Shows the checkmark.
	/// </summary>
	/// <param name="onCheckMarkDisappeared">Optional callback to notify that this check mark disappeared.</param>
	public override void Show(OnCheckMarkDisappeared onCheckMarkDisappeared = null)
	{
		m_OnCheckMarkDisappeared = onCheckMarkDisappeared;
		
		ShowTransition();

		if (m_CheckmarkSFX != null)
		{
			AudioManager.Instance.PlaySFX(m_CheckmarkSFX, 1.3f);
		}
	}

	protected override void Update()
	{
		m_AnimationTimer.Update();
	}

	private Bounds GetCombinedRendererBounds()
	{		
		// Calculate the combined renderer bounds so we now the actual size of this object
		var renderers = GetComponentsInChildren<Renderer>();

		// Starting from the first renderer's bounds rather than a default Bounds keeps the world
		// origin out of the union.
		Bounds combinedBounds = renderers[0].bounds; // Initialize it so we don't start from 0,0,0

		foreach (var renderer in renderers)
		{
			if (renderer != null && renderer != renderers[0])
			{
				combinedBounds.Encapsulate(renderer.bounds);
			}
		}

		return combinedBounds;
	}
	
	private Vector3 GetHiddenPosition()
	{
		Bounds combinedBounds = GetCombinedRendererBounds();

		Vector3 position = transform.position;
		// Places the object past the screen width and height by half its combined size; for a 1024
		// by 768 screen and extents 50 by 40 that gives 1074, 808.
		position.x = Screen.width + combinedBounds.extents.x;
		position.y = Screen.height + combinedBounds.extents.y;

		return position;
	}

	private void HideTransition()
	{
		Vector3 position = GetHiddenPosition();

		Hashtable moveArgs = new Hashtable();
		moveArgs.Add("easetype", m_MoveEaseType);
		moveArgs.Add("position", position);
		moveArgs.Add("time", m_TransitionAnimationDuration);
		moveArgs.Add("oncomplete", ON_HIDE_CALLBACK_NAME);
		moveArgs.Add("oncompletetarget", gameObject);

		Hashtable scaleArgs = new Hashtable();
		scaleArgs.Add("easetype", m_ScaleEaseType);
		scaleArgs.Add("scale", new Vector3(0.0f, 0.0f, 1.0f));
		scaleArgs.Add("time", m_TransitionAnimationDuration);
		
		// Stopping running tweens first keeps a move or scale left over from the show from
		// competing with the hide.
		iTween.Stop(gameObject);
		iTween.MoveTo(gameObject, moveArgs);
		iTween.ScaleTo(gameObject, scaleArgs);
	}

	private void ShowTransition()
	{		
		// Starts at the hidden position and zero scale, so the in tween moves to the origin,
		// keeping z, and grows to full size.
		transform.position = GetHiddenPosition();
		transform.localScale = Vector3.zero;
		
		Hashtable moveArgs = new Hashtable();
		moveArgs.Add("easetype", m_MoveEaseType);
		moveArgs.Add("position", new Vector3(0.0f, 0.0f, transform.position.z));
		moveArgs.Add("time", m_TransitionAnimationDuration);
		moveArgs.Add("oncomplete", ON_SHOW_CALLBACK_NAME);
		moveArgs.Add("oncompletetarget", gameObject);
		
		Hashtable scaleArgs = new Hashtable();
		scaleArgs.Add("easetype", m_ScaleEaseType);
		scaleArgs.Add("scale", Vector3.one);
		scaleArgs.Add("time", m_TransitionAnimationDuration);

		iTween.Stop(gameObject);
		iTween.MoveTo(gameObject, moveArgs);
		iTween.ScaleTo(gameObject, scaleArgs);
	}

	private void OnHideTransitionComplete()
	{
		if (m_OnCheckMarkDisappeared != null)
		{
			m_OnCheckMarkDisappeared();
		}
		// Cleared after firing, so the callback runs at most once per Show.
		m_OnCheckMarkDisappeared = null;
	}

	private void OnShowTransitionComplete()
	{		
		PlayAnimation();

		m_IsShowing = true;
		m_IsFading = false;
		m_Timer = 1.0f;
		SetAlpha(1.0f);
	}

	private void PlayAnimation()
	{
		if (m_Animation == null)
		{
			Debug.LogError("m_Animation is null.", gameObject);
			return;
		}

		float animationLength = 0.0f;
		if (m_AnimationNames != null && m_AnimationNames.Length > 0)
		{	
			// Random.Range with int bounds excludes the maximum, so any of the names can be
			// picked.
			string animationName = m_AnimationNames[Random.Range(0, m_AnimationNames.Length)];
			animationLength = m_Animation[animationName].clip.length;
			m_Animation.Play(animationName);
		}
		else
		{
			animationLength = m_Animation.clip.length;
			m_Animation.Play();
		}

		m_AnimationTimer.m_OnDone = HideTransition;
		m_AnimationTimer.Start(animationLength);
	}
}

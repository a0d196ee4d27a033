/*
 * Runs a kebab recipe through seven stages, from sticks to complete, moving on one stage per valid
 * UpdateState call and stopping at COMPLETE. UpdateState first runs the current stage's exit hook,
 * then SetState runs the new stage's entry hook. The end of threading gathers the threaded pieces
 * for the icing callback; yoghurt and sprinkles size the skewers' canvas colliders to the camera
 * view; freezing hides the plate; candies enables the assemble controllers that Reset disabled;
 * completion moves the skewers to a fixed position.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class Kebabs : Dessert
{
	[SerializeField] protected Transform m_BottomSkewer; // reference to bottom skewer
	[SerializeField] protected Transform m_TopSkewer; // reference to top skewer
	[SerializeField] protected Transform m_PlateAnchor; // skewer plate.
	[SerializeField] protected Transform m_Skewers; // reference to skewers.
	
	/// <summary>
	/// Local position the skewers are moved to when the recipe completes.
	/// </summary>
	private static readonly Vector3 SKEWERS_POSITION = new Vector3(0, 55f, -1f); // reset skewer position.

	/// <summary>
	/// Filled when threading finishes and used when the yoghurt stage ends; it is empty before
	/// then.
	/// </summary>
	private List<KebabThreadableObject> m_Threadables = new List<KebabThreadableObject>();
	private eState m_CurrentState;

	// State enum
	private enum eState
	{
		STICKS,
		THREADING,
		YOGHURT,
		SPRINKLES,
		FREEZING,
		CANDIES,
		COMPLETE
	}

	private void Awake()
	{
		Reset();
	}

	public override void Reset()
	{
		base.Reset();
		SetState(eState.STICKS);
		SetAssemblablesActive(gameObject, false); // If there are any candies on the skewers they will be disabled out of the box.
	}

	public override void UpdateState (int stateIndex = 0)
	{
		// Only the upper bound is checked, so with seven states an index of 7 or more logs a
		// warning and changes nothing. The next stage comes from m_CurrentState, not from the
		// index.
		if (stateIndex > System.Enum.GetNames(typeof(eState)).Length - 1)
		{
			Debug.LogWarning(string.Format("Invalid state index ({0}).", stateIndex), gameObject);
			return;
		}

		base.UpdateState(stateIndex);

		switch (m_CurrentState)
		{
			case eState.STICKS:
				SetState(eState.THREADING);
				break;
			case eState.THREADING:
				OnThreadingFinished();
				SetState(eState.YOGHURT);
				break;
			case eState.YOGHURT:
				OnYoghurtFinished();
				SetState(eState.SPRINKLES);
				break;
			case eState.SPRINKLES:
				OnSprinklesFinished();
				SetState(eState.FREEZING);
				break;
			case eState.FREEZING:
				OnFreezingFinished();
				SetState(eState.CANDIES);
				break;
			// COMPLETE has no case, so later calls keep the kebab complete.
			case eState.CANDIES:
				OnCandiesFinished();
				SetState(eState.COMPLETE);
				break;
		}
	}

	// Simple switch statement
	private void SetState(eState state)
	{
		m_CurrentState = state;

		switch (m_CurrentState)
		{
			case eState.STICKS:
				OnRecipeStarted();
				break;
			case eState.THREADING:
				OnThreadingStarted();
				break;
			case eState.YOGHURT:
				OnYoghurtStarted();
				break;
			case eState.SPRINKLES:
				OnSprinklesStarted();
				break;
			case eState.FREEZING:
				OnFreezingStarted();
				break;
			case eState.CANDIES:
				OnCandiesStarted();
				break;
			case eState.COMPLETE:
				OnRecipeComplete();
				break;
		}
	}

	private void OnRecipeStarted()
	{

	}

	private void OnThreadingStarted()
	{
	}

	private void OnThreadingFinished()
	{
        m_Threadables.Clear();

        // Pieces are collected from the children at this moment, skipping inactive ones, so only
        // pieces already under the kebab when threading ends get the later icing callback.
        KebabThreadableObject[] threadableObjects = GetComponentsInChildren<KebabThreadableObject>();

        m_Threadables.AddRange(threadableObjects);

        m_Threadables.ForEach(kebabItem => kebabItem.OnThreadingFinished());
	}

	private void OnFreezingStarted()
	{
		if (m_PlateAnchor != null)
        {
			m_PlateAnchor.gameObject.SetActive(false);
        }
	}

	private void OnFreezingFinished()
	{
		if (m_PlateAnchor != null)
		{
			m_PlateAnchor.gameObject.SetActive(true);
		}
	}

	private void OnYoghurtStarted()
	{
		ScaleCanvasColliders();
	}

	private void OnYoghurtFinished()
	{
		m_Threadables.ForEach(kebabItem => kebabItem.OnIcingFinished());
	}

	private void OnSprinklesStarted()
	{
		ScaleCanvasColliders();
	}

	private void OnCandiesStarted()
	{
		SetAssemblablesActive(gameObject, true);
	}

	private void OnCandiesFinished()
	{

	}

	private void OnSprinklesFinished()
	{
	}

	private void OnRecipeComplete()
	{
		m_Skewers.localPosition = SKEWERS_POSITION;
	}

	private void ScaleCanvasCollider(Canvas canvas, Vector3 colliderSize)
	{
        BoxCollider boxCollider = canvas.GetComponent<BoxCollider>();

        // Dividing by the canvas's world scale makes the collider's world size match the given
        // size; a 15-unit-wide view with lossyScale.x of 3 gives a local width of 5. The center is
        // the world origin in the canvas's local space, so the collider is centred on the origin.
        boxCollider.size = new Vector3(colliderSize.x / canvas.transform.lossyScale.x, colliderSize.y / canvas.transform.lossyScale.y, 0f);
        boxCollider.center = canvas.transform.InverseTransformPoint(Vector3.zero);
	}

	private void ScaleCanvasColliders()
	{
        ScaleCanvasColliders(m_BottomSkewer);
        ScaleCanvasColliders(m_TopSkewer);
	}

	private void ScaleCanvasColliders(Transform stick)
	{
		Vector3 colliderSize = Vector3.zero;
        // The orthographic view is twice orthographicSize tall and that height times aspect wide;
        // size 5 with aspect 1.5 gives 10 tall by 15 wide.
        colliderSize.y = CameraManager.Instance.MainCamera.orthographicSize * 2f;
        colliderSize.x = colliderSize.y * CameraManager.Instance.MainCamera.aspect;

		// IcingCanvas
        List < IcingCanvas > icingCanvasList = stick.GetComponentsInChildren<IcingCanvas>().ToList();

        icingCanvasList.ForEach(canvas =>
            {
                ScaleCanvasCollider(canvas, colliderSize);
            }
        );

        List < SprinklesCanvas > sprinklesCanvasList = stick.GetComponentsInChildren<SprinklesCanvas>().ToList();

        sprinklesCanvasList.ForEach(canvas =>
            {
                ScaleCanvasCollider(canvas, colliderSize);
            }
        );
	}

	private void SetAssemblablesActive(GameObject rootGameObject, bool enabled)
	{
		// Get a list of all the AssembleControllers and their inheritants.
		AssembleController[] controllers = rootGameObject.GetComponentsInChildren<AssembleController>(true);
		
		foreach (AssembleController controller in controllers)
		{
			controller.enabled = enabled;
			
			BoxCollider boxCollider = controller.gameObject.GetComponent<BoxCollider>();
			boxCollider.enabled = enabled;
			
			BakingTouchableObject touchableObject = controller.gameObject.GetComponent<BakingTouchableObject>();
			touchableObject.IsActive = enabled;
		}
	}
}

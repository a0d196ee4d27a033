using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Context of the school yard states: the yard's characters and scenery shared by the states, the
/// view parameters, the id of the state the machine came from, and the lunchbox brought from the
/// cafeteria (a small one carried to the bench and the full size one that opens for lunch).
/// </summary>
public class SchoolYardContext : Context
{
	/// <summary>
	/// The school bus: plays its one clip and calls back with a parameter at a time of it.
	/// </summary>
	public class SchoolBus : HKAnimator
	{
		[SerializeField]
		private string m_BusAnimationName = "bus";

		public new Animation m_Animation
		{
			get { return base.m_Animation; }
		}

		public void Play()
		{
			Play(m_BusAnimationName);
		}

		public void CurrentAnimationEvent(string animationName, float animationEventFireTime, AnimationEndCallback animationEventCallback)
		{
			CurrentAnimationEvent(animationName, animationEventFireTime, () => animationEventCallback(null));
		}
	}

	/// <summary>
	/// The yard clock, on its minute hand: turns the hand to its set angle and calls back at the end.
	/// </summary>
	public class SchoolClock : AnimateZAxisRotation
	{
		public void Play(RotationCompleteDelegate onClockStruck)
		{
			Animate(onClockStruck);
		}

		public void SetMinuteHandRotationAngle(float angle)
		{
			RotationAngle = angle;
		}
	}

	private const string SMALL_LUNCHBOX_BUILD_PATH = "Prefabs/Cafeteria/";
	private const string LUNCHBOX_SHAPE_BUILD_PATH = "Prefabs/LunchboxCustomization/LunchboxShapes/";

	/// <summary>
	/// Local positions of the two cloud layers while the camera looks at the sky.
	/// </summary>
	public readonly Vector3 FIRST_LEVEL_SKY_POSITION = new Vector3(0f, 650f, 0f);
	public readonly Vector3 SECOND_LEVEL_SKY_POSITION = new Vector3(0f, 750f, 0f);

	[SerializeField] private HKAnimator m_NorleRia = null;
	[SerializeField] private HKAnimator m_JoeyRatAnimation = null;
	[SerializeField] private SchoolBus m_Bus = null;
	[SerializeField] private SchoolClock m_Clock = null;
	[SerializeField] private GameObject m_SkyRenderer = null;
	[SerializeField] private GameObject m_FirstSkyLevel = null;
	[SerializeField] private GameObject m_SecondSkyLevel = null;
	[SerializeField] private GameObject m_EatingBackgroundOverlay = null;
	[SerializeField] private GameObject m_LunchBoxBenchAnchor = null;

	/// <summary>
	/// The hand the small lunchbox follows until it is put on the bench.
	/// </summary>
	[SerializeField] private Transform m_LunchBoxHandAnchor = null;

	/// <summary>
	/// Where the full size lunchbox waits, hidden and at m_LunchBoxShapeStartScale, for the zoom.
	/// </summary>
	[SerializeField] private Transform m_LunchBoxShapeAnchor = null;
	[SerializeField] private Vector3 m_LunchBoxShapeStartScale = new Vector3(0.08f, 0.08f, 1f);

	public LunchboxShape m_LunchBoxShape;
	public SelneRen m_SmallSelneRen;
	public Transform m_OldMaskScalingTransform;

	private Dictionary<string, object> m_ViewParameters = new Dictionary<string, object>();
	private State m_TrackedState;
	private string m_PreviousStateId;

	public Dictionary<string, object> ViewParameters
	{
		get { return m_ViewParameters; }
		set { m_ViewParameters = (value != null) ? value : new Dictionary<string, object>(); }
	}

	/// <summary>
	/// Id of the state the machine was in before the current one (already right while the new
	/// state begins).
	/// </summary>
	public string PreviousStateId
	{
		get
		{
			if (CurrentState != m_TrackedState && m_TrackedState != null)
			{
				return m_TrackedState.StateId;
			}
			return m_PreviousStateId;
		}
	}

	public HKAnimator NorleRia { get { return m_NorleRia; } }
	public HKAnimator JoeyRatAnimation { get { return m_JoeyRatAnimation; } }
	public SchoolBus Bus { get { return m_Bus; } }
	public SchoolClock Clock { get { return m_Clock; } }
	public GameObject SkyRenderer { get { return m_SkyRenderer; } }
	public GameObject FirstSkyLevel { get { return m_FirstSkyLevel; } }
	public GameObject SecondSkyLevel { get { return m_SecondSkyLevel; } }
	public GameObject EatingBackgroundOverlay { get { return m_EatingBackgroundOverlay; } }
	public GameObject LunchBoxBenchAnchor { get { return m_LunchBoxBenchAnchor; } }

	public new void SetCurrentState(string stateId)
	{
		TrackState();
		base.SetCurrentState(stateId);
		TrackState();
	}

	protected override void Update()
	{
		TrackState();
		base.Update();
		TrackState();
	}

	/// <summary>
	/// Builds the lunchbox chosen in the cafeteria (RecipeManager.m_GalleryItemIndex, or the newest
	/// of the gallery): the small one follows the hand, the full size one waits hidden for the zoom.
	/// </summary>
	public void CreateLunchBox()
	{
		DestroyLunchBox();

		int galleryItemIndex = RecipeManager.m_GalleryItemIndex >= 0 ? RecipeManager.m_GalleryItemIndex : GalleryItemManager.Instance.GalleryItems.Count - 1;

		m_SmallSelneRen = LunchboxBuilder.LoadLunchboxByIndex(SMALL_LUNCHBOX_BUILD_PATH, gameObject, galleryItemIndex);
		if (m_SmallSelneRen != null)
		{
			if (m_LunchBoxHandAnchor != null)
			{
				AlignWithTarget align = m_SmallSelneRen.GetComponent<AlignWithTarget>();
				if (align == null)
				{
					align = m_SmallSelneRen.gameObject.AddComponent<AlignWithTarget>();
				}
				align.m_Target = m_LunchBoxHandAnchor;
				align.m_ActiveAlign = true;
				m_SmallSelneRen.transform.position = new Vector3(m_LunchBoxHandAnchor.position.x, m_LunchBoxHandAnchor.position.y, m_SmallSelneRen.transform.position.z);
			}
			m_SmallSelneRen.m_ScalingParent = m_SmallSelneRen.transform;
			m_SmallSelneRen.m_MaskType = SelneRen.eMaskType.schoolRoom;
			m_SmallSelneRen.SetMaskSize();
		}

		if (galleryItemIndex >= 0)
		{
			m_LunchBoxShape = LunchboxBuilder.LoadFullResLunchbox(LUNCHBOX_SHAPE_BUILD_PATH, GalleryItemManager.Instance.GetGalleryItem(galleryItemIndex));
		}
		if (m_LunchBoxShape != null)
		{
			m_LunchBoxShape.transform.parent = (m_LunchBoxShapeAnchor != null) ? m_LunchBoxShapeAnchor : transform;
			m_LunchBoxShape.transform.localPosition = Vector3.zero;
			m_LunchBoxShape.transform.localScale = m_LunchBoxShapeStartScale;
			m_LunchBoxShape.SelneRenTextures.m_ScalingParent = m_LunchBoxShape.transform;
			m_LunchBoxShape.EnableAndScaleTextures(SelneRen.eMaskType.eating);
			m_LunchBoxShape.gameObject.SetActive(false);
		}
	}

	private void DestroyLunchBox()
	{
		if (m_SmallSelneRen != null)
		{
			Destroy(m_SmallSelneRen.gameObject);
		}
		if (m_LunchBoxShape != null)
		{
			Destroy(m_LunchBoxShape.gameObject);
		}
		m_SmallSelneRen = null;
		m_LunchBoxShape = null;
		m_OldMaskScalingTransform = null;
	}

	/// <summary>
	/// Remembers the state the machine leaves, whichever way it is switched.
	/// </summary>
	private void TrackState()
	{
		if (CurrentState != m_TrackedState)
		{
			if (m_TrackedState != null)
			{
				m_PreviousStateId = m_TrackedState.StateId;
			}
			m_TrackedState = CurrentState;
		}
	}
}

/*
 * Drives a blender with a crank. CrankingBehaviour notifications start blending when the crank
 * turns in its configured direction and stop it otherwise. Each unpaused frame while blending, the
 * crank's angle change is converted to turns per second, clamped, and low-pass filtered into
 * m_BlendingSpeed. The unclamped value drives the handle animation's speed and direction. A
 * circular hint is shown while the appliance is enabled and idle, and hidden during blending.
 */
using UnityEngine;

public class ManualBlender : BlenderBase {
	protected const string HANDLE_ANIMATION_NAME = "handle_rotation";
	protected const float DEFAULT_HANDLE_ROTATION_SPEED = 1f;

	#region Variables

	public CrankingBehaviour m_CrankingBehaviour;
	public Animation m_HandleAnimation;
	public string m_HandleAnimationName = HANDLE_ANIMATION_NAME;
	public float m_HandleRotationSpeed = DEFAULT_HANDLE_ROTATION_SPEED;
	/// <summary>
	/// Swaps which end the clip starts from and the sign of its speed for each crank direction.
	/// </summary>
	public bool m_InvertedHandleAnimation = false;

	/// <summary>
	/// Loaded on the first PlayHint call and reused after that.
	/// </summary>
	private CircularHintAnimation m_Hint;

	#endregion

	protected override void Update() {
		base.Update();

		if (PauseManager.Instance.IsPaused)
			return;
		
		if (m_CurrentState == eState.BLENDING || m_CurrentState == eState.BLENDING_ENOUGH) {
            // An 18° change in a 0.05 s frame at speed 1 gives 18/360/0.05 = 1 turn per second. A
            // negative change clamps to 0 for blending but still reaches UpdateHandle with its
            // sign.
            float currentHandleSpeed = m_CrankingBehaviour.LastDeltaAngle()/360f * this.m_HandleRotationSpeed / Time.deltaTime;
			float clampedSpeed = Mathf.Clamp(currentHandleSpeed, 0, 1);
			m_BlendingSpeed = Mathf.Lerp(m_BlendingSpeed, clampedSpeed, ACCERATING_LOW_PASS_FILTER_FACTOR);

            UpdateHandle (currentHandleSpeed);

		} else {
            // Outside the blending states the clip speed is set to 0, which freezes the handle
            // where it is.
            UpdateHandle(0);
        }
    }

    protected override void OnDestroy() {
		base.OnDestroy();
		this.m_CrankingBehaviour = null; 
		this.m_HandleAnimation = null;
	}

	/// <summary>
	/// Enabling also enables the crank and shows the hint; disabling hides the hint.
	/// </summary>
	public override void EnableAppliance (bool enabled) {
		base.EnableAppliance(enabled);
		m_CrankingBehaviour.SetEnable(enabled);
		PlayHint(enabled);
	}

	public override void Reset() {
		base.Reset();
		
		// 7 and 12 are passed as the default values for these configuration keys.
		this.m_BlendDuration = ConfigurationManager.Instance.GetFloatValue("ManualBlenderDuration", 7f);
		this.m_BlendTimeOut = ConfigurationManager.Instance.GetFloatValue("ManualBlenderTimeOut", 12f);
	}
	
	protected override void OnBlend() {
		base.OnBlend();
		PlayHint(false);
	}

	protected override void	OnStopBlend() {
		base.OnStopBlend();

		// The hint returns only if the base class leaves the state at STOPPED.
		if (m_CurrentState == eState.STOPPED) {
			PlayHint(true);
		}
	}

	/// <summary>
	/// A clip starts only when it is not playing and the speed is positive. It is rewound to its
	/// start or end so that a negative speed plays it backwards from the end. For example,
	/// non-inverted with COUNTER_CLOCKWISE sets time to the clip length and speed to -handleSpeed.
	/// </summary>
	private void UpdateHandle(float handleSpeed) {
		if(m_HandleAnimation != null) {

			if(m_HandleAnimation[m_HandleAnimationName] == null) {
				Debug.LogError(string.Format("m_HandleAnimation is missing clip: {0}", m_HandleAnimationName));
			}

			if(!m_HandleAnimation.IsPlaying(m_HandleAnimationName) && handleSpeed > 0) {
				if(m_InvertedHandleAnimation) {
					switch (m_CrankingBehaviour.m_RotationDirection) {
					case CrankingBehaviour.eRotationDirection.CLOCKWISE:
						m_HandleAnimation[m_HandleAnimationName].time = m_HandleAnimation[m_HandleAnimationName].length;
						break;
					case CrankingBehaviour.eRotationDirection.COUNTER_CLOCKWISE:
						m_HandleAnimation[m_HandleAnimationName].time = 0;
						break;
					}
				} else {
					switch (m_CrankingBehaviour.m_RotationDirection) {
						case CrankingBehaviour.eRotationDirection.CLOCKWISE:
							m_HandleAnimation[m_HandleAnimationName].time = 0;
							break;
						case CrankingBehaviour.eRotationDirection.COUNTER_CLOCKWISE:
							m_HandleAnimation[m_HandleAnimationName].time = m_HandleAnimation[m_HandleAnimationName].length;
							break;
					}
				}
				
				m_HandleAnimation.Play(m_HandleAnimationName);
			}

			if(m_InvertedHandleAnimation) {
				switch (m_CrankingBehaviour.m_RotationDirection) {
				case CrankingBehaviour.eRotationDirection.CLOCKWISE:
					m_HandleAnimation[m_HandleAnimationName].speed = -handleSpeed;
					break;
				case CrankingBehaviour.eRotationDirection.COUNTER_CLOCKWISE:
					m_HandleAnimation[m_HandleAnimationName].speed = handleSpeed;
					break;
				}
			} else {
				switch (m_CrankingBehaviour.m_RotationDirection) {
				case CrankingBehaviour.eRotationDirection.CLOCKWISE:
					m_HandleAnimation[m_HandleAnimationName].speed = handleSpeed;
					break;
				case CrankingBehaviour.eRotationDirection.COUNTER_CLOCKWISE:
					m_HandleAnimation[m_HandleAnimationName].speed = -handleSpeed;
					break;
				}
			}
		}
	}

	private void PlayHint(bool play) {
		if(m_Hint == null) {
			m_Hint = RecipeAssetsLoader.LoadAssetItem<CircularHintAnimation>("CircularHint", "Hints/");
		}
		
		if(m_Hint != null) {
			// Reparented and moved to the crank centre on every call, so the hint follows the
			// blender.
			m_Hint.transform.parent = transform;
			m_Hint.transform.position = m_CrankingBehaviour.m_CenterPositionAnchor.position;

			if (play) {
				m_Hint.StartAnimation();
			}
			else {
				m_Hint.StopAnimation();
			}
		}
	}

	#region NOTIFIER METHODS

	public override void OnNotify (ISubject subject, object args) {
		base.OnNotify(subject, args);

		// Turning in the configured direction calls OnBlend, turning the other way calls
		// OnStopBlend, and STOPPED always stops blending.
		if ((subject is CrankingBehaviour) && (args is CrankingBehaviour.eStates)) {
			switch ((CrankingBehaviour.eStates)args) {
                case CrankingBehaviour.eStates.MOVING_CLOCKWISE:
                    {
                        if (m_CrankingBehaviour.m_RotationDirection == CrankingBehaviour.eRotationDirection.CLOCKWISE) {
                            OnBlend();
                        } else {
                            OnStopBlend();
                        }
                    }
                    break;
                case CrankingBehaviour.eStates.MOVING_COUNTER_CLOCKWISE:
                    {
                        if (m_CrankingBehaviour.m_RotationDirection == CrankingBehaviour.eRotationDirection.COUNTER_CLOCKWISE) {
                            OnBlend();
                        } else {
                            OnStopBlend();
                        }
                    }
                    break;
                case CrankingBehaviour.eStates.STOPPED:
                    OnStopBlend();
                    break;
			}
		}
	}

	#endregion
}

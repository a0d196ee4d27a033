/*
 * Drives how a mixing bowl's contents look: liquid, powder and mixed-powder volumes, a rotating
 * liquid vortex, an egg layer and tinted mixture layers. Mix sets a target stirring velocity and
 * the powder mixing ratio. Each unpaused Update eases a smoothed velocity toward that target,
 * rotates the vortex and egg layers by it, and maps its speed to vortex opacity and powder shake.
 * UpdateContentAverageTint sets the volume ratios and the mix color, which SetColors spreads to
 * every tintable layer. StopMixing halts at once, while StopMixingSlowly only zeroes the target so
 * the speed decays.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Used by Mixing Bowl
/// </summary>
public class ScalableMixture : BowlContent
{
	/// <summary>
	/// Time constant for smoothing the stirring velocity; StopMixingSlowly swaps in the shorter
	/// value below so the stir winds down faster.
	/// </summary>
	public const float LOW_PASS_KERNEL_WIDTH_IN_SECONDS = 2.0f;
	public const float LOW_PASS_KERNEL_WIDTH_IN_SECONDS_ON_STOP = 0.5f;
	/// <summary>
	/// A smoothed speed at or below MIN gives zero vortex opacity and shake, and MAX or more gives
	/// full; e.g. speed 120 gives (120-40)/160 = 0.5.
	/// </summary>
	public const float MIN_VORTEX_VELOCITY_THRESHOLD = 40.0f;
	public const float MAX_VORTEX_VELOCITY_THRESHOLD = 200.0f;
	public const string EGG_INGREDIENT_NAME = "Egg";
	protected const float HALF_RATIO = 0.5f;

	public MixtureLayer m_LiquidVortex;

	public MixtureLayer m_EggLayer;

	/// <summary>
	/// Layers that SetColors tints; filled in Awake from child MixtureLayers and updated as special
	/// ingredients come and go.
	/// </summary>
	protected List<MixtureLayer> m_Layers = new List<MixtureLayer>();
	public Volume m_LiquidVolume;
	public Volume m_PowderVolume;
	public Volume m_MixedPowderVolume;



	protected Color m_MixColor;

	protected float m_PowderMixingRatio;

	/// <summary>
	/// Liquid level raised by a melting ingredient while stirring; SetLiquidVolumeRatio ignores
	/// incoming ratios that are not above it.
	/// </summary>
	protected float m_LiquidRatioCausedBySpecialIngredient;

	protected bool m_ContainsMeltingIngredientUnmelt;

	protected float m_VortexOpacity;

	protected float m_ShakeIntensity;

	protected Vector3 m_ShakePositionTarget;

	protected float m_LowPassFilterFactor = LOW_PASS_KERNEL_WIDTH_IN_SECONDS;

	private float SHAKE_POSITION_FACTOR = 3.0f;
	private float SHAKE_MOVEMENT_FACTOR = 40.0f;

	protected float m_LowPassValue;

	protected float m_TargetVelocity;

	protected bool m_VortexEnabled;

	public Color MixColor
	{
		get { return m_MixColor; }
		set
		{
			m_MixColor = value;
			SetColors(m_MixColor);
		}
	}

	public bool VortexEnabled
	{
		get
		{
			return m_VortexEnabled;
		}
		set
		{
			 m_VortexEnabled = value;
		}
	}

	public virtual float VortexOpacity
	{
		get
		{
			return m_VortexOpacity;
		}
		set
		{
			// The stored opacity only changes when at least one of the two layers exists; it is
			// clamped to 0..1 and scaled by the mix color's alpha.
			if (m_LiquidVortex != null)
			{ 
				m_VortexOpacity = Mathf.Clamp01(value);
				Color currentColor = m_LiquidVortex.Tint;
				currentColor.a = m_VortexOpacity * m_MixColor.a;
				m_LiquidVortex.Tint = currentColor;
			}

			if (m_EggLayer != null)
			{
				m_VortexOpacity = Mathf.Clamp01(value);
				// The egg layer keeps the egg ingredient's own color from the recipe data and
				// takes only its alpha from the vortex opacity.
				m_EggLayer.Tint = RecipeManager.Instance.Ingredients [EGG_INGREDIENT_NAME].Tint;
				m_EggLayer.Tint = new Color (m_EggLayer.Tint.r, m_EggLayer.Tint.g, m_EggLayer.Tint.b, m_VortexOpacity * m_MixColor.a);
			}
		}
	}

	public virtual float ShakeIntensity
	{
		get
		{
			return m_ShakeIntensity;
		}
		set
		{
			m_ShakeIntensity = Mathf.Clamp01(value);
		}
	}

	public bool EggLayerEnabled
	{
		set
		{
			EnableEggLayer(value);
		}
	}

	public bool ContainsMeltingIngredientUnmelt
	{
		get
		{
			return m_ContainsMeltingIngredientUnmelt;
		}
		set
		{
			m_ContainsMeltingIngredientUnmelt = value;
		}
	}

	protected virtual void Awake()
	{
		m_Layers = new List<MixtureLayer>(GetComponentsInChildren<MixtureLayer>());
	}

	protected virtual void Update()
	{
		if(PauseManager.Instance.IsPaused)
		{
			return;
		}

		// Smoothing step: at 60 fps with the 2-second kernel, each frame closes about 1/120 of the
		// gap to the target.
		m_LowPassValue = Mathf.Lerp(m_LowPassValue, m_TargetVelocity, Time.deltaTime / m_LowPassFilterFactor);

		// Increments the angle and updates the positions
		RotateBy(m_LowPassValue * Time.deltaTime);

		if (m_VortexEnabled)
		{
			VortexOpacity = Mathf.Clamp01((Mathf.Abs(m_LowPassValue) - MIN_VORTEX_VELOCITY_THRESHOLD) / (MAX_VORTEX_VELOCITY_THRESHOLD - MIN_VORTEX_VELOCITY_THRESHOLD));

			if (m_LiquidVolume.Ratio > 0.0f)
			{
				EnableLiquidVortex();
			}

			// Powder shrinks from full while the mixed-powder volume grows, both driven by
			// m_PowderMixingRatio.
			if (m_PowderVolume.Ratio > 0.0f)
			{
				EnableMixedPowder();
				UpdatePowderVolumeScaling();

				UpdateMixedPowderVolumeScaling();
				ShakeIntensity = Mathf.Clamp01((Mathf.Abs(m_LowPassValue) - MIN_VORTEX_VELOCITY_THRESHOLD) / (MAX_VORTEX_VELOCITY_THRESHOLD - MIN_VORTEX_VELOCITY_THRESHOLD));
				if (m_MixedPowderVolume != null)
				{
					ShakeMixedPowderVolume();
				}
			}
			// When the speed falls to the minimum threshold, opacity reaches zero and the vortex
			// turns off, so later frames take the hiding branch.
			if(VortexOpacity == 0)
			{
				m_VortexEnabled = false;
			}
		}
		else
		{
			VortexOpacity = 0;
			DisableLiquidVortex();
		}
	}

	protected virtual void EnableLiquidVortex()
	{
		if (m_LiquidVortex != null && !m_LiquidVortex.renderer.enabled)
		{
			m_LiquidVortex.renderer.enabled = true;
		}
	}

	protected virtual void DisableLiquidVortex()
	{
		if (m_LiquidVortex != null && m_LiquidVortex.renderer.enabled)
		{
			m_LiquidVortex.renderer.enabled = false;
		}
	}

	protected virtual void EnableMixedPowder()
	{
		if (m_MixedPowderVolume != null && !m_MixedPowderVolume.m_Volume.renderer.enabled)
		{
			m_MixedPowderVolume.m_Volume.renderer.enabled = true;
		}
	}

	protected virtual void EnableEggLayer(bool enable)
	{
		if (m_EggLayer != null)
		{
			m_EggLayer.renderer.enabled = enable;
		}
	}

	protected virtual void UpdatePowderVolumeScaling()
	{
		if (m_PowderVolume != null && m_PowderVolume.m_Volume != null)
		{
			// The cap falls from the full x scale to 0 as the ratio goes from 0 to 1; e.g. full x
			// 10 at ratio 0.3 gives x 7. The same amount is subtracted from y, and the volume is
			// only ever shrunk here.
			float valueToSubtract = Mathf.Lerp(0, m_PowderVolume.m_Full.localScale.x, m_PowderMixingRatio);
			if (m_PowderVolume.m_Volume.localScale.x > m_PowderVolume.m_Full.localScale.x - valueToSubtract)
			{
				m_PowderVolume.m_Volume.localScale = new Vector3(m_PowderVolume.m_Full.localScale.x - valueToSubtract, m_PowderVolume.m_Full.localScale.y - valueToSubtract, 1);
			}
		}
	}

	protected virtual void UpdateMixedPowderVolumeScaling()
	{
		if (m_MixedPowderVolume != null)
		{
			m_MixedPowderVolume.m_Volume.localScale = Vector3.Lerp(m_MixedPowderVolume.m_Empty.localScale, m_MixedPowderVolume.m_Full.localScale, m_PowderMixingRatio);
		}
	}

	/// <summary>
	/// While shaking, the volume moves toward a random target at a speed scaled by intensity. Once
	/// it is within one unit, or no target exists yet (zero vector), a new target is picked within
	/// radius intensity*3 of the rest point, at the rest depth. With no shake it snaps back to
	/// rest.
	/// </summary>
	protected virtual void ShakeMixedPowderVolume()
	{
		if (ShakeIntensity > 0.0f)
		{
			if (m_ShakePositionTarget != Vector3.zero &&
				Vector3.Distance(m_ShakePositionTarget, m_MixedPowderVolume.m_Volume.position) > 1.0f)
			{
				m_MixedPowderVolume.m_Volume.position = Vector3.MoveTowards(m_MixedPowderVolume.m_Volume.position, m_ShakePositionTarget , ShakeIntensity * SHAKE_MOVEMENT_FACTOR * Time.deltaTime);
			}
			else
			{
				Vector3 standardPosition = Vector3.Lerp(m_MixedPowderVolume.m_Empty.position, m_MixedPowderVolume.m_Full.position, m_PowderMixingRatio);
				m_ShakePositionTarget = standardPosition + Random.insideUnitSphere * (ShakeIntensity * SHAKE_POSITION_FACTOR);
				m_ShakePositionTarget = new Vector3(m_ShakePositionTarget.x, m_ShakePositionTarget.y, standardPosition.z);
			}
		}
		else
		{
			m_MixedPowderVolume.m_Volume.position = Vector3.Lerp(m_MixedPowderVolume.m_Empty.position, m_MixedPowderVolume.m_Full.position, m_PowderMixingRatio);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (m_Layers != null)
		{
			m_Layers.Clear();
			m_Layers = null;
		}
		m_PowderVolume = null;
		m_MixedPowderVolume = null;
		m_LiquidVolume = null;
		m_LiquidVortex = null;
		m_EggLayer = null;
	}

	/// <summary>
	/// Liquid is chosen whenever an unmelted melting ingredient is present or there is no
	/// mixed-powder volume; otherwise the fuller volume wins, and ties go to liquid.
	/// </summary>
	public virtual Volume GetHighestContentVolumeBetweenLiquidAndMixedPowder()
	{
		if (m_MixedPowderVolume != null)
		{
			if (ContainsMeltingIngredientUnmelt)
			{
				return m_LiquidVolume;
			}

			return m_LiquidVolume.Ratio >= m_MixedPowderVolume.Ratio ? m_LiquidVolume : m_MixedPowderVolume;
		}
		return m_LiquidVolume;
	}

	public virtual float GetHighestRatioBetweenLiquidAndMixedPowder()
	{
		if (m_MixedPowderVolume != null && m_MixedPowderVolume.Ratio > m_LiquidVolume.Ratio)
		{
			// Reports the actual scale set by UpdateMixedPowderVolumeScaling relative to full,
			// rather than the stored ratio.
			return m_MixedPowderVolume.m_Volume.localScale.x / m_MixedPowderVolume.m_Full.localScale.x;
		}
		
		return m_LiquidVolume.Ratio;
	}

	public virtual float GetHighestContentVolumeScale()
	{
		// Takes the largest local x scale among child Volumes; with none found, Mathf.Max returns
		// 0.
		Volume[] volumeComponents = gameObject.GetComponentsInChildren<Volume>();
		float[] volumeScale = new float[volumeComponents.Length];
		for (int i = 0; i < volumeComponents.Length; ++i)
		{
			volumeScale[i] = volumeComponents[i].m_Volume.transform.localScale.x;
		}
		return Mathf.Max(volumeScale);
	}

	/// <summary>
	/// Half the widest rendered bounds among child volumes, skipping any without a transform or
	/// renderer; 0 if none qualify.
	/// </summary>
	public virtual float GetHighestVolumeSize()
	{
		Volume[] volumeComponents = gameObject.GetComponentsInChildren<Volume>();
		float halfVolumeWidth = 0;
		for (int i = 0; i < volumeComponents.Length; ++i)
		{
			if (volumeComponents[i].m_Volume != null && volumeComponents[i].m_Volume.renderer != null)
			{
				halfVolumeWidth = Mathf.Max(halfVolumeWidth, volumeComponents[i].m_Volume.renderer.bounds.size.x / 2);
			}
		}
		return halfVolumeWidth;
	}

	#region Override Methods
	/// <summary>
	/// Hides both rotating layers and clears opacity; StopMixing then disables the vortex so Update
	/// keeps it hidden.
	/// </summary>
	public override void Reset()
	{
		base.Reset();

		// Reset vortex layer opacity
		if (m_LiquidVortex != null)
		{
			m_LiquidVortex.renderer.enabled = false;
		}

		// Reset Egg layer
		if (m_EggLayer != null)
		{
			m_EggLayer.renderer.enabled = false;
		}

		VortexOpacity = 0.0f;

		StopMixing();
	}

	public override void OnSpecialIngredientAdded(SpecialIngredient specialIngredient)
	{
		base.OnSpecialIngredientAdded(specialIngredient);
		if (!m_Layers.Contains(specialIngredient))
		{
			m_Layers.Add(specialIngredient);
		}
	}

	public override void OnSpecialIngredientRemoved(SpecialIngredient specialIngredient)
	{
		base.OnSpecialIngredientRemoved(specialIngredient);
		if (m_Layers.Contains(specialIngredient))
		{
			m_Layers.Remove(specialIngredient);
		}
	}
	#endregion

	#region API
	public virtual void StopMixingSlowly()
	{
		// Rotation continues briefly while the 0.5-second kernel eases the speed to zero, and the
		// vortex fades until it disables itself.
		m_LowPassFilterFactor = LOW_PASS_KERNEL_WIDTH_IN_SECONDS_ON_STOP;
		this.m_TargetVelocity = 0.0f;
	}

	public virtual void StopMixing()
	{
		// Zeroing the smoothed speed too stops rotation on the very next frame.
		m_LowPassValue = 0.0f;
		m_TargetVelocity = 0.0f;
		VortexEnabled = false;
	}

	/// <summary>
	/// Mix the specified velocity, deltaAngle and ratio.
	/// </summary>
	public virtual void Mix(float velocity, float deltaAngle, float ratio)
	{
		// Restores the 2-second kernel in case StopMixingSlowly shortened it.
		m_LowPassFilterFactor = LOW_PASS_KERNEL_WIDTH_IN_SECONDS;

		VortexEnabled = true;

		m_TargetVelocity = velocity;

		// Flagging volumes as mixed makes Volume.UpdateRatio leave their transforms alone, so the
		// scaling methods here take over.
		m_PowderVolume.IsMixedVolume = true;

		if (m_MixedPowderVolume != null)
		{
			m_MixedPowderVolume.IsMixedVolume = true;
		}

		// With no powder, the previous mixing ratio is kept.
		if (m_PowderVolume.Ratio > 0.0f)
		{
			m_PowderMixingRatio = ratio;
		}

		UpdateMixingRatioForMeltingIngredient(deltaAngle, ratio); 
	}

	public override void UpdateContentAverageTint(float liquidRatio, float powderRatio, Color averageTint)
	{
		SetLiquidVolumeRatio(liquidRatio);

		// Apply transparency according to incoming ratio
		Color colorToPaint = averageTint;
		// Alpha ramps with the ratio and is full from 0.2 upward; e.g. ratio 0.1 halves the tint's
		// alpha.
		colorToPaint.a *= Mathf.Clamp01(m_LiquidVolume.Ratio / 0.2f);

		MixColor = colorToPaint;
		
		if (m_PowderVolume != null)
		{
			m_PowderVolume.Ratio = powderRatio;
			
			if (m_MixedPowderVolume != null)
			{
				m_MixedPowderVolume.Ratio = powderRatio;
			}
			
			colorToPaint = averageTint; 
			colorToPaint.a *= Mathf.Clamp01(m_PowderVolume.Ratio / 0.2f); 
			
			// Powder color wins when powder exceeds liquid, or when a melting ingredient holds
			// liquid above the incoming ratio and powder exceeds that held level.
			if((powderRatio > liquidRatio) || (m_LiquidRatioCausedBySpecialIngredient > liquidRatio && powderRatio > m_LiquidRatioCausedBySpecialIngredient))
			{ 		
				MixColor = colorToPaint;
				MixtureLayer powderLayer = m_PowderVolume.GetComponentInChildren<MixtureLayer>();
				if(powderLayer != null)
				{
					powderLayer.Tint = colorToPaint;
				}
				
				// Apply new values per mixed powder volume, except when liquid it's being added
				if (m_MixedPowderVolume != null)
				{
					MixtureLayer mixedPowderLayer = m_MixedPowderVolume.GetComponentInChildren<MixtureLayer>();
					if(mixedPowderLayer != null)
					{
						mixedPowderLayer.Tint = colorToPaint;
					}
				}
			}
		}
	}

	protected virtual void SetLiquidVolumeRatio(float ratio)
	{
		// An incoming ratio of 0 never passes this test, because the held level is never below
		// zero.
		if (ratio > m_LiquidRatioCausedBySpecialIngredient)
		{ // Apply ratio only if was modified by a ratio but still is lower
			m_LiquidVolume.Ratio = ratio;
		}
	}

	protected virtual void SetColors(Color color)
	{
		foreach (MixtureLayer layer in m_Layers)
		{ 
			if(layer.m_CanTintChange)
			{
				// A positive m_LightnessAmount lightens by that amount; zero or a negative value
				// darkens by its magnitude.
				if (layer.m_LightnessAmount > 0)
				{
					layer.Tint = color.Lighten(layer.m_LightnessAmount);
				}
				else
				{
					layer.Tint = color.Darken(Mathf.Abs(layer.m_LightnessAmount));
				}
			}
		}
	}
	#endregion

	protected virtual void UpdateMixingRatioForMeltingIngredient(float deltaAngle, float ratio)
	{
		// Stirring can only raise the liquid level here. The level is recorded so that later tint
		// updates cannot lower it.
		if(ContainsMeltingIngredientUnmelt && m_LiquidVolume != null && ContainsMeltingIngredientUnmelt && ratio > m_LiquidVolume.Ratio) 
		{
			m_LiquidRatioCausedBySpecialIngredient = ratio;
			m_LiquidVolume.Ratio = ratio;
		}
	}

	protected virtual void RotateBy(float angle)
	{
		if(m_LiquidVortex != null)
		{
			// m_RotationScale lets each layer spin at its own rate for the same stir angle.
			m_LiquidVortex.transform.localEulerAngles += new Vector3(0.0f , 0.0f , angle * m_LiquidVortex.m_RotationScale);
		}

		if(m_EggLayer != null)
		{
			m_EggLayer.transform.localEulerAngles += new Vector3(0.0f , 0.0f , angle * m_EggLayer.m_RotationScale);
		}
	}
}

/*
 * Oven variant of the mixture that passes rising, coloring and color reset to its
 * RisingPowderVolume, which CopyPowderVolumeToRisingVolume first seeds from the powder volume.
 */
using UnityEngine;

public class ScalableMixtureInOven : ScalableMixture
{
	public RisingPowderVolume m_RisingPowderVolume;
	
	public virtual void CopyPowderVolumeToRisingVolume()
	{
		m_RisingPowderVolume.CopyFrom(m_PowderVolume);
	}
	
	public virtual void UpdateRising(float Ratio)
	{
		m_RisingPowderVolume.UpdateRising(Ratio);
	}
	
	public virtual void SetColor(Color newColor, float changeTime)
	{
		m_RisingPowderVolume.SetColor(newColor, changeTime);
	}
	
	public virtual void ResetColor()
	{
		m_RisingPowderVolume.ResetColor();
	}
}

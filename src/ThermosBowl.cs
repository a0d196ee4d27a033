/*
 * A bowl whose thermos sprites follow the selected item. SwitchSprite always records the id. For
 * ids containing "Thermos" it enables the sprites and the optional shadow, then selects sprites by
 * the number left after the prefix. Awake hides the hint at once with a zero-duration fade.
 */
using UnityEngine;

public class ThermosBowl : Bowl
{
	private const string THERMOS_PREFIX = "Thermos";
	
	private const string FRONT = "Front";
	private const string BACK = "Back";
	
	[SerializeField]
	protected BudgeSprite	m_ThermosFrontSprite;
	[SerializeField]
	protected BudgeSprite	m_ThermosTopSprite;
	[SerializeField]
	protected Renderer		m_ShadowSprite;
	
	private string m_CurrentThermosID = "Thermos1";
	public string ThermosID
	{
		get { return m_CurrentThermosID; }
	}
	
	protected override void Awake()
	{
		base.Awake();
		if (null != BowlTransferController.m_HintAnimation)
		{
			iTween.FadeTo(BowlTransferController.m_HintAnimation.gameObject, 0.0f, 0.0f);	
		}
	}
	
	public void SwitchSprite(string itemID)
	{
        m_CurrentThermosID = itemID;
		if (itemID.Contains(THERMOS_PREFIX))
		{
			m_ThermosFrontSprite.renderer.enabled = true;
			m_ThermosTopSprite.renderer.enabled = true;
            if (null != m_ShadowSprite)
            {
                m_ShadowSprite.enabled = true;
            }
			
			// For "Thermos2" the number is 2, giving "ThermosFront2" and "ThermosBack2". A
			// remainder that is not an integer makes int.Parse throw.
			int itemIndex = int.Parse(itemID.Replace(THERMOS_PREFIX, string.Empty));
			m_ThermosFrontSprite.SwitchSprite(THERMOS_PREFIX + FRONT + itemIndex);
			m_ThermosTopSprite.SwitchSprite(THERMOS_PREFIX + BACK + itemIndex);
		}
	}
}

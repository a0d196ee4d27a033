/*
 * Drives a cupcake through three display stages: an empty plate, then the icing canvas and cupcake
 * sprites shown, then sprinkles shown. Awake and Reset return it to the first stage, and each
 * valid UpdateState call moves it on one stage until sprinkles. Copy loads muffin cup sprites from
 * Resources, using the cup prefix of the plate whose ID the base class leaves in m_CopyFromID.
 */
using UnityEngine;

public class Cupcake : Dessert
{
	private const string CUPS_ASSET_PATH = "SpriteCollections/Dessert/Cupcake/MuffinCups/";
	private const string BACK = "Back";
	private const string FRONT = "Front";
	
	[SerializeField] private IcingCanvas m_Icing;
	[SerializeField] private SprinklesCanvas m_Sprinkles;
	[SerializeField] private GameObject m_CupcakeSprites;
	[SerializeField] private BudgeSprite m_CupsFront;
	[SerializeField] private BudgeSprite m_CupsBack;
	
	private eState m_CurrentState;
	private enum eState
	{
		EMPTY_PLATE,
		ICING,
		SPRINKLES
	}

	private void Awake()
	{
		Reset();
	}
	
	public override void Reset()
	{
		base.Reset();
		
		SetState(eState.EMPTY_PLATE);
	}
	
	public override void UpdateState(int stateIndex = 0)
	{
		// Only the upper bound is checked, so with three states an index of 3 or more logs a
		// warning and changes nothing. The index is then only passed to the base; the next stage
		// comes from m_CurrentState.
		if (stateIndex > System.Enum.GetNames(typeof(eState)).Length - 1)
		{
			Debug.LogWarning(string.Format("Invalid state index ({0}).", stateIndex), gameObject);
			return;
		}
		
		base.UpdateState(stateIndex);

		// SPRINKLES has no case, so further calls leave the cupcake in its last stage.
		switch (m_CurrentState)
		{
			case eState.EMPTY_PLATE:
				SetState(eState.ICING);
				break;
			case eState.ICING:
				SetState(eState.SPRINKLES);
				break;
		}
	}
	
	public override void Copy()
	{
		base.Copy();
		
		if (!string.IsNullOrEmpty(m_CopyFromID) && RecipeManager.Instance.BowlsInRecipe.ContainsKey(m_CopyFromID))
		{
			MuffinPlate muffinPlate = RecipeManager.Instance.BowlsInRecipe[m_CopyFromID] as MuffinPlate;
			string muffinCupPrefix = muffinPlate.MuffinCupPrefix;
			
			// The prefix appears twice in the path; for a prefix P this loads
			// "SpriteCollections/Dessert/Cupcake/MuffinCups/P/PData". A missing asset or a missing
			// atlas component leaves the current cup sprites unchanged.
			GameObject dataGo = Resources.Load(CUPS_ASSET_PATH + muffinCupPrefix + "/" + muffinCupPrefix + "Data") as GameObject;
			
			if (dataGo != null)
			{
				BudgeSpriteAtlasData data = dataGo.GetComponent<BudgeSpriteAtlasData>();
				
				if (data != null)
				{
					m_CupsBack.AtlasData = data;
					// Sprite names are the prefix plus "Back" or "Front", looked up in the loaded
					// atlas data.
					m_CupsBack.SwitchSprite(muffinCupPrefix + BACK);
					
					m_CupsFront.AtlasData = data;
					m_CupsFront.SwitchSprite(muffinCupPrefix + FRONT);
				}
			}
		}
	}
	
	private void SetState(eState state)
	{
		m_CurrentState = state;
		
		switch (m_CurrentState)
		{
			case eState.EMPTY_PLATE:
				m_Icing.IsEnabled = false;
				m_Icing.m_Renderer.enabled = false;
				m_Sprinkles.m_Renderer.enabled = false;
				m_CupcakeSprites.SetActive(false);
				break;
			case eState.ICING:
				m_Icing.IsEnabled = true;
				m_Icing.m_Renderer.enabled = true;
				m_CupcakeSprites.SetActive(true);
				break;
			// Stages only add visibility: entering SPRINKLES keeps the icing shown, and only
			// EMPTY_PLATE hides everything.
			case eState.SPRINKLES:
				m_Sprinkles.m_Renderer.enabled = true;
				break;
		}
	}
}

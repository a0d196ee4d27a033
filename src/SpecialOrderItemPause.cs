/*
 * Fills the pause-screen view of a special order: a localized title, request icons laid out on an
 * anchor set chosen by request count, and an optional recipe card sprite. UpdateItem stores the
 * order and resets separators to "+". For orders with more than one request it shows the request
 * containers and lets the base class fill them, while single-request orders hide them.
 * LoadCorrectFood looks up orders by recipe name in SpecialOrderManager and feeds them to
 * UpdateItem.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class SpecialOrderItemPause : SpecialOrderItem
{
    protected const string MAIN_MENU = "MainMenu";
    protected const string SPRITE_DATA_PATH_PREFIX = "SpriteCollections/Tray/CustomizationIcons/";

    [SerializeField] protected TextMesh m_RequestName = null;
    [SerializeField] protected TextMesh m_RequestType = null;
    [SerializeField] protected BudgeSprite m_RecipeCard = null;

    [SerializeField] protected List<GameObject> m_ItemRewardAnchors = new List<GameObject>();
    public SpecialOrderItemPause()
    {
    }

    public void LoadCorrectFood(string food)
    {
        // ToList takes a snapshot of the manager's orders; every matching order is applied in
        // turn, so the last match is what stays shown.
        List<SpecialOrder> orders = SpecialOrderManager.Instance.SpecialOrders.ToList();

        foreach (SpecialOrder order in orders)
        {
            if (order.Recipe.CompareTo(food) == 0)
            {
                UpdateItem(order, false);
            }
        }
    }

    public void UpdateItem(SpecialOrder specialOrder, bool updateStar, bool showButton)
    {
        UpdateItem(specialOrder, updateStar);
    }
    
    public override void UpdateItem( SpecialOrder specialOrder, bool updateStar )
    {
        m_SpecialOrder = specialOrder;
        m_RequestSeparators.ForEach (seperator => {
            seperator.GetComponent<TextMesh> ().text = "+";
        });

		if (m_SpecialOrder != null) {
			if (m_RequestName != null) {
				
				// An empty localized string falls back to a built-in format; {0} gets a fixed
				// literal and {1} the spaced recipe name.
				string text = LocalizationManager.Instance.GetLocalizedString( "CHALLENGE_REQUEST_POPUP_TITLE" );
				if( text == string.Empty )
				{
					text = "{0}\n {1} Order";
				}

				m_RequestName.text = String.Format (text, "NorleRia", AddSpacesToCamelCase (specialOrder.Recipe));
			}
			
			if( m_RequestType != null )
			{
            }
		}

		// A count of 1 hides every request container and skips the base fill.
		if( specialOrder.Requests.Count > 1 )
		{
			SwapActiveObjects (true);
			base.UpdateItem (specialOrder, updateStar);
		} else {
			SwapActiveObjects(false);
		}

		// The anchor set is indexed by request count minus one, e.g. 3 requests use
		// m_ItemRewardAnchors[2]; an order with no requests has no valid index.
		UpdateChallengePosition (specialOrder, m_ItemRewardAnchors [specialOrder.Requests.Count - 1]);
		
        // if we have a special recipe card meant for this recipe
        if (m_RecipeCard != null)
        {
            // The sprite name is RecipeCard followed by the raw recipe name.
            m_RecipeCard.SwitchSprite("RecipeCard" + specialOrder.Recipe);
        }
    }
    
    protected override void UpdateRequest( int index, SpecialOrderRequest request, Vector2 cellSize, bool resize )
    {
        // Resizing is turned off whatever the caller asks, as UpdateChallengePosition later sets
        // each container's scale from its anchor.
        base.UpdateRequest( index, request, cellSize, false );
    }

	private void UpdateChallengePosition( SpecialOrder specialOrder, GameObject anchors, bool active = true) {

		int anchorTracker = 0;
		// Children of the anchor object map in order onto m_RequestContainers, copying world
		// position and local scale; there must be no more children than containers.
		foreach (Transform anchor in anchors.transform) {
			m_RequestContainers [anchorTracker].gameObject.transform.position = anchor.transform.position;
			m_RequestContainers [anchorTracker++].gameObject.transform.localScale = anchor.transform.localScale;
		}
	}

	private void SwapActiveObjects(bool active) {
		foreach (SpecialOrderRequestItem request in m_RequestContainers) {
			request.gameObject.SetActive (active);
		}
	}

	private string AddSpacesToCamelCase(string recipeName) {
		
		// Example: ChickenSoup becomes Chicken Soup and BLT becomes B L T; a space goes before an
		// uppercase letter or non-letter that follows a letter.
		bool hadUppercase = false;
		string correctString = string.Empty;
		
		for (int index = 0; index < recipeName.Length; index++) {
			if ( index > 0 && hadUppercase) {
				if (!Char.IsLetter (recipeName[index]) || Char.IsUpper (recipeName[index])) {
					correctString += " " + recipeName[index];
					// continue skips the flag update, leaving it true from the letter before.
					continue;
				}
			} 

			correctString += recipeName[index];
			
			hadUppercase = Char.IsLetter (recipeName[index]);
		}
		
		return correctString;
	}

	private bool IsRibbon(SpecialOrder specialOrder) {
		Hashtable table = ConfigurationManager.Instance.GetObjectValue(specialOrder.Recipe, null) as Hashtable;
		bool isRibbon = table != null && !string.IsNullOrEmpty(specialOrder.RewardName) && table.ContainsKey(specialOrder.RewardName) && string.IsNullOrEmpty(table[specialOrder.RewardName].ToString());
		bool hasNoReward = string.IsNullOrEmpty(specialOrder.RewardName);
		
		return isRibbon || hasNoReward;
	}
}

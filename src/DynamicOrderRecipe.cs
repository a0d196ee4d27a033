/*
 * Builds special orders for one recipe from its list of challenges and item categories.
 * GenerateSpecialOrder picks the first incomplete challenge and copies the categories into a
 * working list. For the first single-item challenge it narrows that list, then adds a recipe
 * request followed by locked and unlocked item requests. Each item request draws a random category
 * from the working list through GetNewRequest, GetItem and GetRandomCategory. GetItem removes
 * unique or locked-picked categories so they are not drawn again in the same order, while
 * CompleteChallenge and ResetChallenges move progress through the challenge list by index.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class DynamicOrderRecipe
{
	protected string m_Name;
	protected List<DynamicOrderItemCategory> m_ItemCategories = new List<DynamicOrderItemCategory>();
	/// <summary>
	/// Working copy of m_ItemCategories, rebuilt at the start of every GenerateSpecialOrder call;
	/// GetItem shrinks it while one order is filled, so generation leaves the master list as it
	/// was.
	/// </summary>
	protected List<DynamicOrderItemCategory> m_UsableItemCategories = new List<DynamicOrderItemCategory>();
	protected List<string> m_Friends = new List<string>();
	/// <summary>
	/// Progression follows insertion order from AddChallenge, and indices into this list are what
	/// CompleteChallenge takes and what the order ID shows.
	/// </summary>
	protected List<DynamicOrderChallenge> m_Challenges = new List<DynamicOrderChallenge>();
	
	
	public DynamicOrderRecipe()
	{
	}
	
	public string Name
	{
		get { return m_Name; }
		set { m_Name = value; }
	}
	
	public void UpdateItemCategoryLockInfo()
	{
		foreach( DynamicOrderItemCategory category in m_ItemCategories )
		{
			category.UpdateLockInfo();
		}
	}
	
	public void AddCategory( DynamicOrderItemCategory category )
	{
		// Contains keeps each category once, so a single Remove by value in GenerateSpecialOrder
		// or GetItem takes it out of the working list completely.
		if( !m_ItemCategories.Contains(category) )
		{
			m_ItemCategories.Add( category );
		}
	}
	
	public void CompleteChallenge( int challengeLevel )
	{
		// challengeLevel is a list index, not the challenge's Level value; indices past the end
		// are ignored.
		if( challengeLevel < m_Challenges.Count )
		{
			m_Challenges[challengeLevel].IsComplete = true;
		}
	}
	
	public void ResetChallenges()
	{
		foreach( DynamicOrderChallenge challenge in m_Challenges )
		{
			challenge.IsComplete = false;
		}
	}
	
	public void AddChallenge( int challengeLevel, int numberOfItems, int numberOfLockedItems, string friend, string reward )
	{
		DynamicOrderChallenge challenge = new DynamicOrderChallenge( m_Name, challengeLevel, numberOfItems, numberOfLockedItems, friend, reward );

		m_Challenges.Add( challenge );
	}
	
	public void AddFriend( string friendName )
	{
		m_Friends.Add( friendName );
	}
	
	public SpecialOrder GenerateSpecialOrder()
	{
		m_UsableItemCategories = new List<DynamicOrderItemCategory>( m_ItemCategories );
		
		DynamicOrderChallenge nextChallenge = GetNextChallenge();
		// Example: with three challenges and the first two complete, nextChallenge is the third
		// and challengeLevel is 2, written as "02" in the order ID.
		int challengeLevel = m_Challenges.IndexOf( nextChallenge );
		
		if( nextChallenge.Level == 1 && nextChallenge.ItemCount == 1 )
		{
			// Walks backwards so removing an entry does not shift the entries still to be checked;
			// null entries are kept.
			for( int challengeIndex = m_UsableItemCategories.Count - 1; challengeIndex >= 0; --challengeIndex )
			{
				if( m_UsableItemCategories[challengeIndex] != null && !m_UsableItemCategories[challengeIndex].ForcedLevel1 )
				{
					
					m_UsableItemCategories.Remove( m_UsableItemCategories[challengeIndex] );
				}
			}
			
			// If no category is marked ForcedLevel1 the filter leaves nothing to draw from, so the
			// full set is restored.
			if( m_UsableItemCategories.Count == 0 )
			{
				m_UsableItemCategories.AddRange( m_ItemCategories );
			}
		}

		// The ID joins name, two-digit challenge index and the current time, so repeated
		// generations of the same challenge get different IDs.
		SpecialOrder challenge = new SpecialOrder( m_Name + "_" + challengeLevel.ToString("00") + "_" + DateTime.Now , m_Name, string.Empty, false, new List<string>(), nextChallenge.Reward, 0 );
		// The first request stands for the recipe itself and passes 0 where item requests pass a
		// 1-based category position.
		SpecialOrderRequest request = new SpecialOrderRequest( "Recipe", m_Name, DynamicOrderManager.Instance.RecipeIconPath, 0 );
		challenge.AddRequest( request );

		AddSpecialOrderRequests( ref challenge, nextChallenge.ItemCount, nextChallenge.LockedItemCount );
		
		return challenge;
	}
	
	protected void AddSpecialOrderRequests( ref SpecialOrder specialOrder, int numberOfItems, int numberOfLockedItems )
	{
		int actualLockedItemsCount = 0;
		// Each pass asks for a locked item; GetRandomCategory falls back to an unlocked category
		// when none has locked items, so this loop stops early only once no usable category has
		// any item.
		for( int itemIndex = 0; itemIndex < numberOfLockedItems; ++itemIndex )
		{
			if( !m_UsableItemCategories.Any( category => category.LockedItemCount > 0 || category.UnlockedItemCount > 0 ) )
			{
				break;
			}
			specialOrder.AddRequest( GetNewRequest( true ) );
			++actualLockedItemsCount;
		}
		
		//Make sure we're grabbing the right amount of items when there is not enough locked items
		for( int itemIndex = actualLockedItemsCount; itemIndex < numberOfItems; ++itemIndex )
		{
			// Example: numberOfItems 4 and numberOfLockedItems 1 give one locked pass, then
			// indices 1 to 3 for three unlocked requests, four in all; if the locked loop broke
			// before adding any, all four are tried here.
			if( !m_UsableItemCategories.Any( category => category.UnlockedItemCount > 0 ) )
			{
				break;
			}
			specialOrder.AddRequest( GetNewRequest( false ) );
		}

		specialOrder.SortRequests();
	}
	
	protected SpecialOrderRequest GetNewRequest( bool lockedItem )
	{
		string requestType, requestValue, iconPath;
		GetItem( lockedItem, out requestType, out requestValue, out iconPath);

		// The last argument is the 1-based position of the chosen category in the full
		// m_ItemCategories list, matched by name, or 0 when FindIndex finds no match and returns
		// -1.
		return (new SpecialOrderRequest(requestType, requestValue, iconPath, m_ItemCategories.FindIndex( category => category.Name == requestType ) + 1));
	}
	
	protected DynamicOrderItemCategory GetRandomCategory( bool needLockedItem )
	{
		if( needLockedItem )
		{
			List<DynamicOrderItemCategory> categoriesWithLockedItems = m_UsableItemCategories.Where( category => category.LockedItemCount > 0 ).ToList();
			if (categoriesWithLockedItems.Count == 0)
			{
				// if a customer somehow needs more locked items than are available in a recipe, we want to send back an unlocked items
				return GetRandomCategory( false );
			}
			
			// Unity's integer Random.Range excludes the upper bound, so every index from 0 to
			// Count - 1 can be picked.
			return categoriesWithLockedItems[UnityEngine.Random.Range( 0, categoriesWithLockedItems.Count )];
		}
		else
		{
			List<DynamicOrderItemCategory> categoriesWithUnlockedItems = m_UsableItemCategories.Where( category => category.UnlockedItemCount > 0 ).ToList();
			if( categoriesWithUnlockedItems == null || categoriesWithUnlockedItems.Count == 0 )
			{
				// null means no usable category has unlocked items left.
				return null;
			}
			
			return categoriesWithUnlockedItems[UnityEngine.Random.Range( 0, categoriesWithUnlockedItems.Count )];
		}
	}
	
	protected void GetItem( bool lockedItem, out string requestType, out string requestValue, out string iconPath )
	{
		// When a locked item is asked for, lockedItem stays true even if GetRandomCategory fell
		// back to an unlocked category, so that category is still removed and GetRandomItem still
		// receives true.
		DynamicOrderItemCategory randomCategory = GetRandomCategory( lockedItem );
		if( randomCategory != null)
		{
			// Unique categories and categories used for a locked item leave the working list, so a
			// later request in the same order cannot draw them again.
			if( ( randomCategory.IsUnique || lockedItem ) )
			{
				m_UsableItemCategories.Remove( randomCategory );
			}
			
		}
		// AddSpecialOrderRequests asks only while a usable category has items, so one is found.
		DynamicOrderItem item = randomCategory.GetRandomItem(lockedItem);
		
		requestType = randomCategory.Name;
		requestValue = item.ItemName;
		iconPath = randomCategory.IconPath;
	}
	
	protected DynamicOrderChallenge GetNextChallenge()
	{
		foreach( DynamicOrderChallenge challenge in m_Challenges )
		{
			if( !challenge.IsComplete )
			{
				return challenge;
			}
		}
		
		// When every challenge is complete the last one repeats; the list must hold at least one
		// challenge or this index is out of range.
		return m_Challenges[m_Challenges.Count - 1];
	}
}

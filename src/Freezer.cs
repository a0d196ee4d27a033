using UnityEngine;

/* 
 * This class represents a Freezer.
 * The Freezer is used to freeze all the ice creams in the game.
 */
public class Freezer : PushButtonApplianceTool
{
}

/*
 * Holds one recipe action read from an XML element: its type, target item ID and the moment it
 * applies. Attributes missing from the element keep their defaults, which are empty strings and
 * START.
 */
using System.Security;

public class RecipeAction {
    public const string ACTION_COPY_KEY = "Copy";
    public const string ACTION_RESET_KEY = "Reset";
    public const string ACTION_UPDATE_STATE_KEY = "UpdateState";
    public const string ACTION_DESTROY_KEY = "Destroy";

    public enum eActionTime { START, END, DESTROY, DISPLAY_COMPLETED }
    protected const string ACTION_TIME = "actionTime";

    protected eActionTime m_ActionTime;
    protected string m_ActionType = string.Empty;
    protected string m_ItemId = string.Empty;

    public string ActionType { get { return m_ActionType; } set { m_ActionType = value; } }
    public string ItemID { get { return m_ItemId; } set { m_ItemId = value; } }
    /// <summary>
    /// Read-only, so it is set only by the constructor.
    /// </summary>
    public eActionTime ActionTime { get { return m_ActionTime; } }

    public RecipeAction( SecurityElement actionAttributes ) {
        if ( actionAttributes.Attributes.ContainsKey( "type" ) == true ) {
            m_ActionType = actionAttributes.Attribute( "type" );
        }
        if ( actionAttributes.Attributes.ContainsKey( "itemID" ) == true ) {
            m_ItemId = actionAttributes.Attribute( "itemID" );
        }
        if ( actionAttributes.Attributes.ContainsKey( ACTION_TIME ) == true ) {
            // The attribute text goes through BakingEnums.AssetNameToEnum and then Enum.Parse,
            // which throws if the result names no eActionTime member.
            m_ActionTime = (RecipeAction.eActionTime)System.Enum.Parse(typeof(RecipeAction.eActionTime), BakingEnums.AssetNameToEnum( actionAttributes.Attribute( ACTION_TIME ) ));
        }
    }
}

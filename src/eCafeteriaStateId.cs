/// <summary>
/// Ids for the cafeteria states; inspector strings tagged with TypeSafeEnum map to these fields.
/// </summary>
public class eCafeteriaStateId : TypeSafeEnum
{
    //Enter from anywhere
    public static readonly eCafeteriaStateId ENTER_STATE = new eCafeteriaStateId();
    
    //Make HK eat Chosen Food 
    public static readonly eCafeteriaStateId ENTERFROMCLASSROOM_STATE = new eCafeteriaStateId();
    //Switch/Zoom in into recipebook
    public static readonly eCafeteriaStateId RECIPECARDSELECTION_STATE = new eCafeteriaStateId();

    //Loads recipe requirements
    public static readonly eCafeteriaStateId REQUIREMENTREVEAL_STATE = new eCafeteriaStateId();
    //Exit from anywhere showing animation if necessary
    public static readonly eCafeteriaStateId EXIT_STATE = new eCafeteriaStateId();

    public static readonly eCafeteriaStateId EMPTY_STATE = new eCafeteriaStateId();

    public static readonly eCafeteriaStateId ZOOM_STATE = new eCafeteriaStateId();

    public static readonly eCafeteriaStateId GRABLUNCHBOX_STATE = new eCafeteriaStateId();
    
    
    /// <summary>
    /// Lets a stored string convert to an id; the result is null when the lookup is not an
    /// eCafeteriaStateId.
    /// </summary>
    public static implicit operator eCafeteriaStateId(string value)
    {
        return ImplicitOperator(value) as eCafeteriaStateId;
    }
}

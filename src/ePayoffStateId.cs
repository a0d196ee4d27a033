/// <summary>
/// Typed set of payoff state ids with four predefined values. The implicit conversion lets a string
/// stand where an ePayoffStateId is expected. It passes the string to
/// TypeSafeEnum.ImplicitOperator, and the as cast yields null if the result is not an
/// ePayoffStateId.
/// </summary>
public class ePayoffStateId : TypeSafeEnum
{
    public static readonly ePayoffStateId REWARDVALIDATION_STATE = new ePayoffStateId();
    public static readonly ePayoffStateId WANTLUNCHBOX_STATE = new ePayoffStateId();
    public static readonly ePayoffStateId REQUIREMENTSSUCCESS_STATE = new ePayoffStateId();
    public static readonly ePayoffStateId REQUIREMENTSFAIL_STATE = new ePayoffStateId();

    public static implicit operator ePayoffStateId(string value)
    {
        return TypeSafeEnum.ImplicitOperator(value) as ePayoffStateId;
    }
}

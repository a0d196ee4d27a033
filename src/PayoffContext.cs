/// <summary>
/// Context of the payoff states (reward validation, lunchbox choice, requirements success or
/// fail): the state machine the PayoffState components under it run in, switched by
/// ePayoffStateId.
/// </summary>
public class PayoffContext : Context
{
}

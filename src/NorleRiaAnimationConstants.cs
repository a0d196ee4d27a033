/// <summary>
/// Collects animation name strings, grouped by scene or feature: school room, consumption, thought
/// bubbles, cafeteria, reminders, payoff, intro, schoolyard and the enhanced tool. Being const,
/// each value is copied into the code that uses it at compile time, so changing one means
/// rebuilding those callers.
/// </summary>
public class NorleRiaAnimationConstants
{
    // school room specific
    public const string WALK_IN_SCHOOL_ROOM = "Walk in";
    public const string SIT_DOWN_SCHOOL_ROOM = "sit down";
    public const string PLACE_LUNCH_BOX_SCHOOL_ROOM = "lunchbox";
    public const string WALK_OUT_SCHOOL_ROOM = "Walk out";
    /// <summary>
    /// Same value as WALK_IN_SCHOOL_ROOM, so entering from the cafeteria and entering normally
    /// resolve to one identical name.
    /// </summary>
    public const string WALK_IN_SCHOOL_ROOM_FROM_CAFETERIA = "Walk in";
    public const string SCHOOL_ROOM_SITTING_IDLE = "idle";

    // consumation phase animations
    public const string CONSUMPTION_SATISFIED = "idle";

    // thought bubble states 
    public const string SHOW_THOUGHT_BUBBLE = "Thought Bubble In";
    public const string HIDE_THOUGHT_BUBBLE = "Thought Bubble Out";
    public const string IDLE_THOUGHT_BUBBLE = "Thought Bubble Idle";
    /// <summary>
    /// Resolves to the same string as SIT_DOWN_SCHOOL_ROOM.
    /// </summary>
    public const string UNSATISFIED_CHALLENGE = "sit down";

    // cafeteria animations
    public const string CAFETERIA_WALK_IN = "WalkIn";
    /// <summary>
    /// The cafeteria walk-in above is "WalkIn" with no space, so it is not equal to the school room
    /// "Walk in".
    /// </summary>
    public const string CAFETERIA_WAITING_FOR_CHOICE = "idle_zoom";
    public const string CAFETERIA_SHOW_THOUGHT_BUBBLE = "Happy_gift_bubble";
    public const string CAFETERIA_FEEDBACK_SUCCESS_1 = "Happy_gift";
    public const string CAFETERIA_FEEDBACK_SUCCESS_2 = "Happy_Gift_gift";
    public const string CAFETERIA_DROP_HAND = "Happy_Gift_gift2";
    public const string CAFETERIA_FAIL = "failed";
    public const string CAFETERIA_GO_LUNCHBOX = "GrabLunchAndGo";

    // reminder animations
    public const string REMINDER_ENTER = "IN";
    /// <summary>
    /// "idle" is also the value of SCHOOL_ROOM_SITTING_IDLE and CONSUMPTION_SATISFIED, so all three
    /// are the same string.
    /// </summary>
    public const string REMINDER_IDLE = "idle";
    public const string REMINDER_BUBBLE_IN = "Bubble In";
    public const string REMINDER_BUBBLE_OUT = "Bubble Out";
    public const string REMINDER_BAD = "wrongItem";
    public const string REMINDER_GOOD = "GoodItem";
    public const string REMINDER_EXIT = "out";
    
    // payoff animations
    public const string PAYOFF_DENY_ANIMATION = "Head Shake";

    // intro animations
    public const string INTRO = "Clock";
    public const string NEXT_DAY = "NextDay";
    public const string NEW_DAY = "NewDay";

    //schoolyard animations
    public const string SCHOOLYARD_BUS = "bus";
    public const string SCHOOLYARD_BELL_RING = "ring";
    public const string SCHOOLYARD_ENTER_SCHOOL = "HKenterSchool";
    public const string SCHOOLYARD_SIT_WITH_LUNCHBOX = "sit on bench with lunchbox";

    //enhanced tool animations
    public const string ENHANCED_TOOL_POINT = "Icon Point";
}

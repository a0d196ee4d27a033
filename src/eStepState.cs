/// <summary>
/// Where a recipe step view stands: playing, or leaving toward the next or the previous step.
/// </summary>
public enum eStepState
{
    PLAYING,
    GOING_TO_NEXT,
    GOING_TO_PREVIOUS
}

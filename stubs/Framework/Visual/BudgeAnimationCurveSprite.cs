// Stand-in for the studio framework's BudgeAnimationCurveSprite: a BudgeSprite whose tint and pose are driven by animation curves.
public class BudgeAnimationCurveSprite : BudgeSprite
{
}

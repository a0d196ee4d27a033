/// <summary>
/// Tints the content by powder share only, passing a liquid ratio of zero.
/// </summary>
public class PowderMold : Bowl
{
	public override void UpdateAverageTint()
	{
		float powderRatio = GetRatio(BakingEnums.eIngredientCategory.POWDER);

		m_BowlContentController.UpdateContentAverageTint(0.0f, powderRatio, GetAverageTint());
	}
}

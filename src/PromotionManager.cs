/// <summary>
/// The store's running sale. currentPromotion is null while no sale is on.
/// </summary>
public class PromotionManager
{
	public class Promotion
	{
		/// <summary>
		/// Extra share of gold a gold pack gives on sale, for example 0.25 for 25% more.
		/// </summary>
		public float saleBonus;
	}

	public static Promotion currentPromotion;
}

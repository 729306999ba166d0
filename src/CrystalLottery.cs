/// <summary>
/// State of the crystal lottery kept with the economy data: unpicked crystals and when the last
/// one was generated.
/// </summary>
public class CrystalLottery
{
	public class LotteryInfo
	{
		public int count;
		public double lastGenerated;
	}

	public static LotteryInfo info = new LotteryInfo();
}

namespace gameConfig
{
	public class GameConfigs
	{
		/// <summary>
		/// How an attack ended, seen from the attacker.
		/// </summary>
		public enum Outcome
		{
			VICTORY,
			OUT_OF_TIME,
			FORCES_DEPLETED,
			RETREAT
		}
	}
}

public partial class GameViewBehaviour
{
	/// <summary>
	/// The one GameViewData, there from the first use of any view.
	/// </summary>
	static GameViewBehaviour()
	{
		gameViewData = new GameViewData();
	}

	/// <summary>
	/// What the views show: the kinds of resource and player info they listen to, and the texts
	/// of the rooms on offer.
	/// </summary>
	public class GameViewData
	{
		public enum Resource
		{
			Gold,
			GoldCap,
			Mana,
			ManaCap,
			Crystal,
			CastleXP,
			CastleLevel,
			OpponentCastleLevel,
			Coin
		}

		public enum PlayerInfo
		{
			PlayerName,
			BattleLogNotification,
			OpponentName
		}

		/// <summary>
		/// Same numbers as ConstructionPiece.PieceType; callers cast between the two.
		/// </summary>
		public enum BuildMaterial
		{
			WOOD = (int)ConstructionPiece.PieceType.WOOD,
			STONE = (int)ConstructionPiece.PieceType.STONE,
			STEEL = (int)ConstructionPiece.PieceType.STEEL,
			ROPE = (int)ConstructionPiece.PieceType.ROPE
		}

		public class RoomInfo
		{
			public string displayName;
			public string description;
			public int buildTime;
			public BuildingPiece.BuildingType buildingType;
		}

		/// <summary>
		/// Texts in the current language; the build time is that of level 1, in seconds.
		/// </summary>
		public RoomInfo GetRoomInfo(BuildingPiece.BuildingType buildingType)
		{
			string key = "building." + buildingType.ToString().ToLower();
			RoomInfo roomInfo = new RoomInfo();
			roomInfo.displayName = GetLocalizedText(key + ".name");
			roomInfo.description = GetLocalizedText(key + ".description");
			roomInfo.buildTime = Configurations.GetSingleton().GetBuildingConfigurations(buildingType, 1).buildingTime.ToInt();
			roomInfo.buildingType = buildingType;
			return roomInfo;
		}
	}
}

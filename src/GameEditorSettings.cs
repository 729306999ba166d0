using UnityEngine;

/// <summary>
/// Global switches read throughout the game.
/// </summary>
public static class GameEditorSettings
{
	//server address
	public const string serverAddress = "http://203.0.113.10:80";
	
	//used to enable/disable equipment checking and network authentication
	public static bool NETWORKING_ENABLED = true;
	
	//cheat options
	public static bool IS_EDITOR = false;

	/// <summary>
	/// Cheat switches; false keeps normal gameplay rules.
	/// </summary>
	public static bool INSTANT_COMPLETE_BUILDINGS = false;

	public static bool ALL_PVE_LEVELS_PLAYABLE = false;

	//debug options

	public static bool generateFakeBattleLogs = false;
}

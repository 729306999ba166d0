/*
 * Houses one warrior in troop housing when there is room.
 */
using UnityEngine;

public class DebugScripts : MonoBehaviour
{
	public void TrainBarbarian()
	{
		if (TroopHousing.HasRoom(AerialLauncher.AmmoType.WARRIOR))
		{
			TroopHousing.House(AerialLauncher.AmmoType.WARRIOR);
		}
	}
}

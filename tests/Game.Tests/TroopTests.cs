using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class TroopTests
{
	private static readonly AerialLauncher.AmmoType Whelp = AerialLauncher.AmmoType.WHELP, Stone = AerialLauncher.AmmoType.AMMO_STONE;
	private Commands commands = new Commands(TextWriter.Null);

	/// <summary>A player with the seeded castle, past the tutorial (saved so on the server), in Main with the nest's training window open.</summary>
	private TroopTrainer OpenNest()
	{
		Helper.debugJumpedTime = 0;
		int port = GameTest.StartServer();
		long uid = GameTest.PlayerPastTheTutorial(port);
		GameTest.NewPlayer();
		ClientConfig.uid = uid;
		GameTest.Boot(5);
		Assert.Equal(TutorialManager.TutorialState.Done, TutorialManager.tutorialState);
		commands.Execute("tap -5 1.5");
		// The camera pans to the room before the window is used (closed in the same frame, PinchZoom's return divides 0 by 0).
		EngineHost.Run(1);
		commands.Execute("click InspectRoom/Train");
		Assert.True(Object.FindObjectOfType<UITrainWindow>().GetComponent<Animator>().GetBool("showing"));
		return Object.FindObjectOfType<TroopTrainer>();
	}

	private static int Mana()
	{
		return ResourceManager.GetSingleton().GetAmount(ResourceManager.ResourceType.MANA);
	}

	/// <summary>Moves the game's clock on (training runs on it) and runs a frame.</summary>
	private static void Later(double seconds)
	{
		Helper.debugJumpedTime += seconds;
		EngineHost.Step();
	}

	[Fact]
	public void TrainedUnitsFinishInQueueOrderIntoTheNestAndComeBackAfterARestart()
	{
		TroopTrainer nest = OpenNest();
		TroopHousing housing = nest.GetComponent<TroopHousing>();
		commands.Execute("click TrainWindow/Unit1/Train");
		commands.Execute("click TrainWindow/Unit2/Train");
		commands.Execute("click TrainWindow/Unit1/Train");
		Assert.Equal(800 - 15 - 10 - 15, Mana());
		// A unit joins the others of its type.
		Assert.Equal(new List<AerialLauncher.AmmoType> { Whelp, Whelp, Stone }, nest.trainingQueue);
		Assert.Equal("3/15", Commands.Find("TrainWindow/Capacity").GetComponent<UnityEngine.UI.Text>().text);

		Later(4);
		Assert.Empty(housing.housedTroops);
		Later(2);
		Assert.Equal(new List<AerialLauncher.AmmoType> { Whelp }, housing.housedTroops);
		// The whelp and the stone left take 10 s, the whelp already a second in.
		Assert.InRange(nest.trainingTimeForEntireQueue, 7.5f, 9.5f);
		Later(10);
		Assert.Equal(new List<AerialLauncher.AmmoType> { Whelp, Whelp, Stone }, housing.housedTroops);
		Assert.Empty(nest.trainingQueue);
		commands.Execute("tap -5 1.5");
		Assert.Equal("3/15", Commands.Find("InspectRoom/Housing/Capacity").GetComponent<UnityEngine.UI.Text>().text);

		EngineHost.Run(3);
		PlayerPrefs.DeleteAll();
		GameTest.NewProcess();
		GameTest.Boot(5);
		Assert.Equal(new List<AerialLauncher.AmmoType> { Whelp, Whelp, Stone }, Object.FindObjectOfType<TroopHousing>().housedTroops);
		Assert.Equal(800 - 40, Mana());
	}

	[Fact]
	public void TrainingIsRefusedWithoutManaOrRoomAndAFullHousingHoldsTheQueue()
	{
		TroopTrainer nest = OpenNest();
		TroopHousing housing = nest.GetComponent<TroopHousing>();
		ResourceManager.GetSingleton().AddToResource(ResourceManager.ResourceType.MANA, -790, false);
		commands.Execute("click TrainWindow/Unit1/Train");
		commands.Execute("click CrystalPrompt/Cancel");
		Assert.Empty(nest.trainingQueue);
		Assert.Equal(10, Mana());

		commands.Execute("click TrainWindow/Unit2/Train");
		Assert.Equal(new List<AerialLauncher.AmmoType> { Stone }, nest.trainingQueue);
		// The nest's training shares its housing's room: queued and housed together fill it.
		for (int i = 0; i < 14; i++)
			housing.housedTroops.Add(Whelp);
		ResourceManager.GetSingleton().AddToResource(ResourceManager.ResourceType.MANA, 100, false);
		commands.Execute("click TrainWindow/Unit1/Train");
		Assert.Single(nest.trainingQueue);
		Assert.Equal(100, Mana());

		// Filled meanwhile (as by another trainer), no housing has room: the queue waits, whatever the time.
		housing.housedTroops.Add(Whelp);
		Later(60);
		Assert.Equal(new List<AerialLauncher.AmmoType> { Stone }, nest.trainingQueue);
		Assert.True(TroopTrainer.troopHousingsFull);
		housing.housedTroops.RemoveRange(0, 5);
		Later(1);
		Assert.Empty(nest.trainingQueue);
		Assert.Equal(Stone, housing.housedTroops[10]);
	}

	[Fact]
	public void DequeuingTheUnitInTrainingStartsTheNextAfreshAndCrystalsFinishTheQueue()
	{
		TroopTrainer nest = OpenNest();
		TroopHousing housing = nest.GetComponent<TroopHousing>();
		commands.Execute("click TrainWindow/Unit1/Train");
		Later(4);
		commands.Execute("click TrainWindow/Queued1/Dequeue");
		Assert.Empty(nest.trainingQueue);
		Assert.False(Object.FindObjectOfType<UITrainWindow>().queue[0].gameObject.activeSelf);
		// No refund, as the game does it.
		Assert.Equal(785, Mana());

		Later(30);
		commands.Execute("click TrainWindow/Unit1/Train");
		Later(1);
		Assert.Empty(housing.housedTroops);
		Later(5);
		Assert.Equal(new List<AerialLauncher.AmmoType> { Whelp }, housing.housedTroops);

		commands.Execute("click TrainWindow/Unit2/Train");
		commands.Execute("click TrainWindow/Unit2/Train");
		commands.Execute("tap -5 1.5");
		EngineHost.Step();
		Assert.Equal("3/15", Commands.Find("InspectRoom/Housing/Capacity").GetComponent<UnityEngine.UI.Text>().text);
		commands.Execute("click InspectRoom/SpeedUpTraining/SpeedUp");
		Assert.Equal(new List<AerialLauncher.AmmoType> { Whelp, Stone, Stone }, housing.housedTroops);
		Assert.Equal(24, ResourceManager.GetSingleton().GetAmount(ResourceManager.ResourceType.CRYSTAL));
	}

	[Fact]
	public void CrystalsFinishTheUnitsThatHaveRoomAndTheOthersStayQueued()
	{
		TroopHousing housing = OpenNest().GetComponent<TroopHousing>();
		commands.Execute("click TrainWindow/Unit1/Train");
		commands.Execute("click TrainWindow/Unit1/Train");
		// Filled meanwhile (as by another trainer) but for one place.
		for (int i = 0; i < 14; i++)
			housing.housedTroops.Add(Whelp);
		commands.Execute("tap -5 1.5");
		EngineHost.Step();
		commands.Execute("click InspectRoom/SpeedUpTraining/SpeedUp");
		Assert.Equal(15, housing.housedTroops.Count);
		Assert.Equal(new List<AerialLauncher.AmmoType> { Whelp }, housing.GetComponent<TroopTrainer>().trainingQueue);
	}
}

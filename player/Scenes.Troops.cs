// The start's troop training window (UI scene): a slot per allowed unit and a row per queued unit type. Art stays blank.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>The training window that UIRoomInspectWindow.Train opens; it shows and hides through its Animator's "showing".</summary>
	public static void TrainWindow(Transform parent)
	{
		UITrainWindow w = Make<UITrainWindow>("TrainWindow", parent);
		w.gameObject.AddComponent<Animator>();
		Transform t = w.transform;
		w.roomName = Label("Name", t);
		w.queueCapacityLabel = Label("Capacity", t);
		w.units = new List<UITrainUnit>();
		for (int i = 1; i <= 6; i++)
		{
			UITrainUnit unit = Make<UITrainUnit>("Unit" + i, t);
			Transform u = unit.transform;
			unit.unitName = Label("Name", u);
			unit.cost = Label("Cost", u);
			unit.time = Label("Time", u);
			unit.description = Label("Description", u);
			unit.troopPicture = Make<Image>("Picture", u);
			unit.pictures = new List<UITrainUnit.TroopPicture>();
			unit.trainButton = Button("Train", u, unit.Train);
			unit.gameObject.SetActive(false);
			w.units.Add(unit);
		}
		w.queue = new List<UIQueueUnit>();
		for (int i = 1; i <= 4; i++)
		{
			UIQueueUnit row = Make<UIQueueUnit>("Queued" + i, t);
			row.unitName = Label("Name", row.transform);
			row.countLabel = Label("Count", row.transform);
			row.troopPicture = Make<Image>("Picture", row.transform);
			row.pictures = new List<UIQueueUnit.TroopPicture>();
			Button("Dequeue", row.transform, row.DeQueue);
			row.gameObject.SetActive(false);
			w.queue.Add(row);
		}
		Button("Close", t, w.Hide);
	}
}

/*
 * The scrollable battle log. Showing it broadcasts a blur snapshot request, animates the panel in
 * and builds one row per log entry, starting from the last entry. It then stretches the grid to
 * fit the rows. Hiding it hands the current rows to a delayed destroy and starts a fresh row list.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class UIBattleLogList : GameViewBehaviour, IDisplayBattleLog
{
	public List<UIBattleLogRow> lines = new List<UIBattleLogRow>();
	public GameObject battlelogRowPrefab;
	public RectTransform list;

	public void OnBattleLogShow()
	{
		BroadcastToAllGameObjectsWithInterface<ITakeBlurSnapshotHandler>((x, y) => x.OnTakeBlurSnapshot());
		animator.SetBool("showing", true);
		GenerateContent();
	}

	void GenerateContent()
	{
		// Opening the list marks the log as no longer new.
		StaticGameUtility.newBattleLog = false;
		foreach (StaticGameUtility.BattleLogLine line in StaticGameUtility.battleLog.AsEnumerable().Reverse())
		{
			var instance = Instantiate(battlelogRowPrefab);
			var script = instance.GetComponent<UIBattleLogRow>();

			script.SetBattleLog(line);

			instance.transform.SetParent(list.transform);
			var pos = instance.transform.localPosition;
			// The z position is reset to 0 after parenting so that each row sits in the list's
			// plane.
			pos.z = 0;
			instance.transform.localPosition = pos;
			instance.SetActive(true);

			lines.Add(script);
		}

		var grid = list.GetComponentInChildren<GridLayoutGroup>();
		// The height uses every child of the grid, not only the rows added by this call.
		var items = grid.transform.childCount;
		// For example, 3 rows with cells of 100, spacing of 10 and padding of 5 and 5 give 300 +
		// 20 + 10 = 330.
		var height = items * grid.cellSize.y + (items - 1) * grid.spacing.y + grid.padding.top + grid.padding.bottom;
		var maxPos = grid.GetComponent<RectTransform>().offsetMax;
		var minPos = grid.GetComponent<RectTransform>().offsetMin;
		// The top edge stays fixed and the bottom edge moves down to the computed height.
		minPos.y = maxPos.y - height;
		grid.GetComponent<RectTransform>().offsetMin = minPos;
	}

	public void OnBattleLogHide()
	{
		// Rows are kept for 0.5 s after hiding starts, then destroyed; rows of a later show stay.
		List<UIBattleLogRow> hiddenLines = lines;
		lines = new List<UIBattleLogRow>();
		DelayThenDo(0.5f, () =>
		{
			hiddenLines.ForEach(x =>
			{
				// Unity's Destroy takes effect at the end of the frame, so the row is detached
				// first to take it out of the grid's child count right away.
				x.transform.SetParent(null);
				Destroy(x.gameObject);
			});
		});
		animator.SetBool("showing", false);
	}

	public void OnBattleLogLoaded()
	{
	}
}

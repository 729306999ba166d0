using System;
using System.Collections;
using UnityEngine;

public static class FloatExtensions
{
	/// <summary>
	/// Hosts the waits; it belongs to the current scene, so waits still pending when the scene is
	/// left are dropped with it.
	/// </summary>
	private class DelayRunner : MonoBehaviour
	{
	}

	private static DelayRunner runner;

	/// <summary>
	/// Calls action after this many seconds of scaled game time, like
	/// GameViewBehaviour.DelayThenDo, but from anywhere.
	/// </summary>
	public static void DelayThenDo(this float seconds, Action action)
	{
		if (runner == null)
		{
			runner = new GameObject("DelayThenDo").AddComponent<DelayRunner>();
		}
		runner.StartCoroutine(HaltThenDo(seconds, action));
	}

	private static IEnumerator HaltThenDo(float seconds, Action action)
	{
		yield return new WaitForSeconds(seconds);
		action();
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls registered methods about once per their interval instead of every frame. Driven by a
/// hidden object, created on first registration and kept across scene loads.
/// </summary>
public class LoadBalancer : MonoBehaviour
{
	private class UpdateIshMethod
	{
		public Action method;
		public float interval;
		public float nextCall;
	}

	private static LoadBalancer instance;
	private static List<UpdateIshMethod> methods = new List<UpdateIshMethod>();

	/// <summary>
	/// The first call comes on the next frame, then one about every interval seconds. Registering
	/// a method again replaces its interval.
	/// </summary>
	public static void RegisterUpdateIshMethod(Action method, float interval)
	{
		if (instance == null)
		{
			GameObject go = new GameObject("LoadBalancer");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<LoadBalancer>();
		}
		RemoveUpdateIshMethod(method);
		methods.Add(new UpdateIshMethod { method = method, interval = interval, nextCall = Time.time });
	}

	public static void RemoveUpdateIshMethod(Action method)
	{
		methods.RemoveAll(x => x.method == method);
	}

	void Update()
	{
		float now = Time.time;
		// A copy, so called methods may register or remove methods.
		foreach (UpdateIshMethod entry in methods.ToArray())
		{
			if (entry.nextCall > now || !methods.Contains(entry))
				continue;
			entry.nextCall = now + entry.interval;
			entry.method();
		}
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named states, each playing a clip on the legacy Animation of this object (the clips must be in
/// that Animation). The first state is the default one.
/// </summary>
[RequireComponent(typeof(Animation))]
public class LegacyAnimationStateMachine : MonoBehaviour
{
	[Serializable]
	public class State
	{
		public string key;
		public AnimationClip clip;
		/// <summary>
		/// A state that is not interruptible holds until its clip has ended, unless a new state
		/// is forced; the last state asked for meanwhile follows it.
		/// </summary>
		public bool interruptible = true;
	}

	public List<State> states = new List<State>();
	public State currentState;

	private Animation legacyAnimation;
	private string queuedKey;

	void Awake()
	{
		legacyAnimation = GetComponent<Animation>();
		if (currentState == null && states.Count > 0)
		{
			Enter(states[0]);
		}
	}

	void Update()
	{
		if (currentState != null && !currentState.interruptible && !IsClipPlaying())
		{
			string next = queuedKey ?? states[0].key;
			queuedKey = null;
			PlayState(next, true);
		}
	}

	/// <summary>
	/// Asking for the current state does not restart it.
	/// </summary>
	public void PlayState(string key, bool force = false)
	{
		if (currentState != null && currentState.key == key)
		{
			queuedKey = null;
			return;
		}
		if (!force && currentState != null && !currentState.interruptible && IsClipPlaying())
		{
			queuedKey = key;
			return;
		}
		State state = states.Find(x => x.key == key);
		if (state == null)
		{
			Debug.LogWarning("No animation state " + key + " on " + name);
			return;
		}
		queuedKey = null;
		Enter(state);
	}

	private void Enter(State state)
	{
		currentState = state;
		if (state.clip != null)
		{
			legacyAnimation.Play(state.clip.name);
		}
	}

	private bool IsClipPlaying()
	{
		return currentState.clip != null && legacyAnimation.IsPlaying(currentState.clip.name);
	}
}

/*
 * Asked to play a sound event by key at a world position, with volume defaulting to 1.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public interface IPlaySoundHandler : IEventSystemHandler
{
	void OnPlayWorldSoundEvent(string eventKey, Vector3 worldPosition, float volume = 1);
}

/*
 * Plays a randomly chosen clip from clips on the attached AudioSource, either on request or at
 * Awake.
 */
using UnityEngine;
using System;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class RandomSFXPlayer : MonoBehaviour {

	public bool playOnAwake;
	AudioSource source;
	public AudioClip[] clips;

	void Awake() {
		source = gameObject.GetComponent<AudioSource>();
		if(playOnAwake)
			Play ();
	}

	public void PlayDestructableObject() {
		GameObject newObj = new GameObject();
		newObj.transform.position = transform.position;
		// The AudioSource is added first so the new player's Awake, which runs during
		// AddComponent, finds it.
		AudioSource myNewSource = newObj.AddComponent<AudioSource>();
		RandomSFXPlayer newPlayer = newObj.AddComponent<RandomSFXPlayer>();

		myNewSource.panStereo = source.panStereo;
		myNewSource.spatialBlend = source.spatialBlend;
		newPlayer.clips = clips;
		newPlayer.Play();
		// The temporary object is destroyed after the chosen clip's length, so the sound outlives
		// this object.
		newPlayer.DieOnStop();
	}

	public void Play() {
		int itemIndex = UnityEngine.Random.Range(0, clips.Length);
		source.Stop ();
		source.clip = clips [itemIndex];
		source.Play ();
	}

	protected void DieOnStop () {
		float time = source.clip.length;
		StartCoroutine (DieInDelay (time));
	}

	private IEnumerator DieInDelay(float time) {
		yield return new WaitForSeconds(time);
		Destroy(gameObject);
	}
}

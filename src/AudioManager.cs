/*
 * Plays short sound effects by key. At startup it builds a list of sound events from the
 * audio-event configuration, loading each named clip from Resources. Each play request then picks
 * one random clip per matching event and randomizes its volume and pitch. Playback goes through a
 * pool of AudioSource components on this GameObject, which are reused when idle and capped at 40.
 * One persistent instance is kept, and any duplicate destroys itself in Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Central point where all sounds go through
public class AudioManager : GameViewBehaviour, IPlaySoundHandler
{
	/// <summary>
	/// Static multiplier applied to every effect's final volume in Play, shared by all instances.
	/// </summary>
	public static float effectVolume = 1f;
	private const int source_limit = 40;

	[Serializable]
	public class SoundEvent
	{
		public string eventKey;
		public List<AudioClip> clips;
		public float volume;
		public float volumeVariation;
		public float pitchMod;
		public float pitchVariation;
	}

    public List<SoundEvent> soundEvents;
	private static AudioManager singleton;
	private List<AudioSource> sources = new List<AudioSource>();

	public AnimationCurve falloffCurve;

	private void Awake()
	{
		base.Awake ();

		// singleton pattern
		if (singleton != null && singleton != this) {
			Destroy (gameObject);
			return;
		}
		singleton = this; 
		DontDestroyOnLoad (gameObject);

        var cfgs = Configurations.GetSingleton().GetAudioEventConfigurations();
	    soundEvents = new List<SoundEvent>();
        foreach (var cfg in cfgs)
        {
            var soundEvent = new SoundEvent();
            soundEvent.eventKey = cfg.eventKey;
            soundEvent.volume = cfg.volume;
            soundEvent.volumeVariation = cfg.volumeVariation;
            soundEvent.pitchMod = cfg.pitchMod;
            soundEvent.pitchVariation = cfg.pitchVariation;
            soundEvent.clips = new List<AudioClip>();

            foreach (var name in cfg.clipNames)
            {
                // Clips are looked up under the "Sound effects/" Resources folder; a missing name
                // is logged and skipped, so an event can end up with fewer clips than configured.
                var clip = Resources.Load<AudioClip>("Sound effects/" + name);
                if (clip == null)
                {
                    Debug.LogError("No audio clip found! " + name);
                } 
                else
                {
                    soundEvent.clips.Add(clip);
                }
            }

            soundEvents.Add(soundEvent);
        }
	}

	//helper function
	public static AudioManager GetSingleton()
	{
		// AddComponent runs Awake at once, which registers the new instance and loads the events
		// before it is returned.
		if (singleton == null) {
			var go = new GameObject ();
			singleton = go.AddComponent<AudioManager>();
		}
		return singleton;
	}

    /// <summary>
    /// Returns every event with this key, not just the first, so several events sharing a key all
    /// play together; an unknown key yields an empty list and no sound.
    /// </summary>
    List<SoundEvent> GetEvents(string key)
    {
        var matching = new List<SoundEvent>();
        for (int i = 0; i < soundEvents.Count; i++)
        {
            var e = soundEvents[i];
            if (e.eventKey == key)
            {
                matching.Add(soundEvents[i]);
            }
        }
        return matching;
    }

    // Private
    void Play(AudioClip clip, float volume, float pitch)
    {
       AudioSource source = null;
		// Takes the first idle source in the pool; later idle ones are passed over.
		foreach (var s in sources)
		{
			if (source == null && !s.isPlaying)
			{
			source = s;
			}
		}

		// With no idle source and 40 already in the pool, source stays null and the sound is
		// dropped without error.
		if (source == null && sources.Count() < source_limit)
		{
			source = gameObject.AddComponent<AudioSource> ();
			sources.Add (source);
		}

        if (source != null)
        {
            source.clip = clip;
            source.loop = false;
            source.volume = volume * effectVolume;
            source.pitch = pitch;
            source.Play();
        }
    }

    public void OnPlayWorldSoundEvent(string eventKey, Vector3 worldPosition, float volume = 1)
    {
        var events = GetEvents(eventKey);
        foreach (var e in events)
        {
            // Volume is base plus variation times a random factor in [-1, 1], times the caller's
            // volume: base 0.8, variation 0.1 and caller 0.5 give 0.35 to 0.45. Pitch is 1 plus
            // pitchMod plus a similar swing, so pitchMod 0.2 and variation 0.1 give 1.1 to 1.3.
            Play(e.clips[UnityEngine.Random.Range(0, e.clips.Count)],
                (e.volume + e.volumeVariation * UnityEngine.Random.Range(-1f, 1f)) * volume,
                1 + e.pitchMod + e.pitchVariation * UnityEngine.Random.Range(-1f, 1f));
        }
    }

    public void OnPlayUISoundEvent(string eventKey, float volume = 1)
    {
        var events = GetEvents(eventKey);
        foreach (var e in events)
        {
            // Same randomization as the world-space call.
            Play(e.clips[UnityEngine.Random.Range(0, e.clips.Count)],
                (e.volume + e.volumeVariation * UnityEngine.Random.Range(-1f, 1f)) * volume,
                1 + e.pitchMod + e.pitchVariation * UnityEngine.Random.Range(-1f,1f));
        }
    }

}

/*
 * Plays background music that follows the game view: combat-related views select the Combat song
 * set, and all other views select the Build set. A view change triggers StartMusic only when the
 * set changes. StartMusic sets a play state that Update drives every frame, ramping the volume in
 * or out and starting or stopping the AudioSource. Switching while music is active fades out
 * first, then picks a random song from the new set and fades in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class MusicPlayer : GameViewBehaviour, IGameViewChangedHandler
{
    /// <summary>
    /// Multiplied into the AudioSource volume every frame; it starts at the float default of 0.
    /// </summary>
    public static float globalMusicVolume;

    [Serializable]
    public class MusicConfiguration
    {
        public MusicState musicState;
        public List<AudioClip> songs;
    }

    public List<MusicConfiguration> configurations;
    public enum MusicState
    {
        None,
        Build,
        Combat
    }
    /// <summary>
    /// The set currently selected, updated as soon as a switch starts rather than when its fade-in
    /// begins, so repeated view changes within one set do not restart the music.
    /// </summary>
    private MusicState currentState = MusicState.None;
    /// <summary>
    /// Fade progress from 0 to 1, scaled by globalMusicVolume only when written to the AudioSource.
    /// </summary>
    private float volume = 0;
    private enum PlayState
    {
        FadeOut, FadeIn, Playing, Stopped
    }
    private PlayState playState = PlayState.Stopped;
    private AudioSource player;
    private void Awake()
    {
        // Keeps the player, and the AudioSource fetched from the same GameObject, alive across
        // scene loads.
        DontDestroyOnLoad(gameObject);
        base.Awake();
        player = GetComponent<AudioSource>();
        playState = PlayState.Stopped;
        currentState = MusicState.None;
    }

    public void OnGameViewChanged(GameViewController.GameView oldView,
        GameViewController.GameView newView, 
        GameViewController.GameViewChangeSource source)
    {
        // Views listed here count as combat; every other view selects the Build set.
        var combatViews = new List<GameViewController.GameView>
        {
            GameViewController.GameView.FindOpponent,
            GameViewController.GameView.Attack,
            GameViewController.GameView.AttackResults,
            GameViewController.GameView.Replay,
        };

        if (combatViews.Contains(newView))
        {
            if (currentState != MusicState.Combat)
            {
                StartMusic(MusicState.Combat);
            }
        }
        else
        {
            if (currentState != MusicState.Build)
            {
                StartMusic(MusicState.Build);
            }
        }
    }

    void StartMusic(MusicState newState)
    {
        var config = GetConfiguration(newState);
        // From silence the new song starts fading in at once; otherwise the current song fades out
        // before the clip is replaced.
        if (playState == PlayState.Stopped)
        {
            player.clip = config.songs[UnityEngine.Random.Range(0, config.songs.Count)];
            playState = PlayState.FadeIn;
        }
        else
        {
            playState = PlayState.FadeOut;
            // Update lowers the volume by 0.33 per second, so a fade from 1 is down to about 0.01
            // after 3 seconds; the callback given with 3f then swaps the clip and starts the
            // fade-in.
            DelayThenDo(
                3f,
                () =>
                {
                    player.clip = config.songs[UnityEngine.Random.Range(0, config.songs.Count)];
                    playState = PlayState.FadeIn;
                });
        }
        Debug.Log("Music: " + currentState + " -> " + newState);
        currentState = newState;
    }

    void Update()
    {
        switch (playState)
        {
            case PlayState.FadeIn:
                if (!player.isPlaying)
                {
                    player.Play();
                }
                // About 3 seconds from 0 to full volume; the clamp to 1 hands over to Playing.
                volume += Time.deltaTime * 0.33f;
                if (volume >= 1)
                {
                    volume = 1;
                    playState = PlayState.Playing;
                }
                break;
            case PlayState.FadeOut:
                volume -= Time.deltaTime * 0.33f;
                if (volume <= 0)
                {
                    volume = 0;
                    // Reaching 0 stops the source; a later FadeIn restarts it with Play.
                    playState = PlayState.Stopped;
                    player.Stop();
                }
                break;
            case PlayState.Playing:
                // Restarts the clip when it ends, so the chosen song repeats until the set
                // changes.
                if (!player.isPlaying)
                {
                    player.Play();
                }
                volume = 1;
                break;
            case PlayState.Stopped:
                if (player.isPlaying)
                {
                    player.Stop();
                }
                volume = 0;
                break;
        }
        player.volume = volume * globalMusicVolume;
    }

    /// <summary>
    /// Returns the first configuration for the state; if there is none, it logs an error and
    /// returns null.
    /// </summary>
    MusicConfiguration GetConfiguration(MusicState musicState)
    {
        foreach (var m in configurations)
        {
            if (m.musicState == musicState)
            {
                return m;
            }
        }
        Debug.LogError("no music state found! " + musicState);
        return null;
    }

}

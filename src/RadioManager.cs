/*
 * Plays short radio voice lines during Strike mode through one AudioSource that is added at start.
 * AddRadioSound picks a clip for a command in the current language and queues it. FixedUpdate
 * plays the queued clips one at a time, each once the previous one has finished, and empties the
 * queue whenever the mode is not Strike.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[System.Serializable]
public class LangRadioClips
{
    [Header("Audio Clips")] public AudioClip[] RadioKill;
    public AudioClip[] RadioDeath;
    public AudioClip[] RadioCommanderStartWave;
    public AudioClip[] RadioPlayerStartWave;
}

public class RadioManager : MonoBehaviour
{
    private int RandomNo;
    private Queue<AudioClip> RadioClips = new Queue<AudioClip>();
    /// <summary>
    /// Set in Start; AddRadioSound reads everything through this, so calling it before any
    /// RadioManager has started throws a NullReferenceException.
    /// </summary>
    public static RadioManager Me;
    public LangRadioClips FaRadioClips;
    public LangRadioClips EnRadioClip;

    private AudioSource RadioSource;

    void Start()
    {
        Me = this;
        RadioSource = gameObject.AddComponent<AudioSource>();
        RadioSource.volume = 0.75f;
        RadioSource.playOnAwake = false;
        RadioSource.loop = false;

        // Random starting offset for the rotating clip index in AddRadioSound.
        RandomNo = Random.Range(0, 10);
    }

    private void FixedUpdate()
    {
        // Without this, lines queued during a match would still play the next time Strike begins.
        if (GameManager.GameMode != GameMODE.Strike && RadioClips.Count != 0)
            RadioClips.Clear();

        if (GameManager.GameMode == GameMODE.Menu)
            RadioSource.Stop();

        if (GameManager.GameMode == GameMODE.Strike && RadioClips.Count > 0 && !RadioSource.isPlaying)
        {
            RadioSource.clip = RadioClips.Dequeue();
            RadioSource.Play();
        }
    }

    public static void AddRadioSound(RADIO_COMMAND command)
    {
        LangRadioClips langClips = null;

        if (GameDic.Lang.EnumLang == EnumLangs.Fa)
            langClips = Me.FaRadioClips;
        else
            langClips = Me.EnRadioClip;

        AudioClip[] clips = null;

        switch (command)
        {
            case RADIO_COMMAND.Kill:
                clips = langClips.RadioKill;
                break;
            case RADIO_COMMAND.Death:
                clips = langClips.RadioDeath;
                break;
            case RADIO_COMMAND.CommanderStartWave:
                clips = langClips.RadioCommanderStartWave;
                break;
            case RADIO_COMMAND.PlayerStartWave:
                clips = langClips.RadioPlayerStartWave;
                break;
            default:
                break;
        }
        if (clips != null && clips.Length > 0)
        {
            // A shared counter rotates through the clips instead of drawing at random: with
            // RandomNo at 7 and three clips the index becomes 8 % 3 = 2, and the next request of
            // any command uses 9.
            Me.RandomNo++;
            Me.RadioClips.Enqueue(clips[Me.RandomNo % clips.Length]);
        }
    }
}

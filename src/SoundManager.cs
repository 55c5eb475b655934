/*
 * Plays music through two looping sources created in Awake: BackgroundMusic for hangar, mission
 * and end-of-mission clips, and DFCMusic, a second track started silent with each mission. In
 * Strike mode Update crossfades between them, favouring DFCMusic for 10 s after the player's
 * DFCPercent passes 0.8. SetListenerParent moves the audio listener onto a given transform.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour 
{
    public static SoundManager Me;

    public AudioClip DFCMusicClip;
    public AudioClip HangarMusicClip;
    public AudioClip clipVictory;
    public AudioClip clipToHangar;
    public AudioClip clipDefeat;

 
    public AudioListener Listener;


    internal AudioSource BackgroundMusic;
    internal AudioSource DFCMusic;
    /// <summary>
    /// Target volume for whichever track is faded in; every play call and the crossfade use it.
    /// </summary>
    internal float BackgroundMusicMaxVolume;
    /// <summary>
    /// Seconds left of the DFC phase; held at 10 while DFCPercent is above 0.8, so the phase ends
    /// 10 s after it drops.
    /// </summary>
    float DFCMusicTimer;

	private void Awake () 
    {
        Me = this;
        BackgroundMusic = gameObject.AddComponent<AudioSource>();
        DFCMusic = gameObject.AddComponent<AudioSource>();

        BackgroundMusic.playOnAwake = false;
        BackgroundMusic.volume = 0.75f;
        BackgroundMusic.loop = true;
        BackgroundMusic.clip = HangarMusicClip;
        BackgroundMusic.Stop();

        DFCMusic.playOnAwake = false;
        DFCMusic.volume = 0f;
        DFCMusic.loop = true;
        DFCMusic.clip = DFCMusicClip;
        DFCMusic.Stop();

        DFCMusicTimer = 0f;
    }

    public static void SetListenerParent(Transform parent)
    {
        Me.Listener.transform.SetParent(parent);
        // Resetting the local transform puts the listener exactly at the parent's origin, facing
        // its way.
        Me.Listener.transform.localPosition = Vector3.zero;
        Me.Listener.transform.localEulerAngles = Vector3.zero;
        Me.Listener.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Playback restarts only when the clip changes or nothing plays, so repeated calls don't
    /// restart the hangar track.
    /// </summary>
    public static void PlayHangarMusic()
    {
        if (Me.BackgroundMusic.clip != Me.HangarMusicClip || !Me.BackgroundMusic.isPlaying)
        {
            Me.BackgroundMusic.clip = Me.HangarMusicClip;
            Me.BackgroundMusic.volume = Me.BackgroundMusicMaxVolume;
            Me.BackgroundMusic.loop = true;
            Me.BackgroundMusic.Play();
        }

        Me.DFCMusic.Stop();
    }

    public static void PlayMissionMusic()
    {
        Me.BackgroundMusic.clip = LevelManager.Me.BackgroundMusicClip;
        Me.BackgroundMusic.volume = Me.BackgroundMusicMaxVolume;
        Me.BackgroundMusic.loop = true;
        Me.BackgroundMusic.Play();
        // DFCMusic starts at volume 0 with the mission so Update can fade it in without restarting
        // it; a zero timer means the background track leads.
        Me.DFCMusic.volume = 0;
        Me.DFCMusic.Play();
        Me.DFCMusicTimer = 0f;
    }



    private void Update()
    {
        if (GameManager.GameMode != GameMODE.Strike)
            return;

        if(Player.Me.DFCPercent > 0.8f)
        {
            DFCMusicTimer = 10f;
        }

        DFCMusicTimer -= Time.deltaTime;

        // Lerp with deltaTime as t closes a fraction of the remaining gap each frame, about 1.7%
        // at 60 fps, so fades ease out over several seconds.
        var percentage = Time.deltaTime;

        if (DFCMusicTimer > 0)
        {
            Me.BackgroundMusic.volume = Mathf.Lerp(Me.BackgroundMusic.volume, 0, percentage);
            Me.DFCMusic.volume = Mathf.Lerp(Me.DFCMusic.volume, Me.BackgroundMusicMaxVolume, percentage);
        } else
        {
            Me.BackgroundMusic.volume = Mathf.Lerp(Me.BackgroundMusic.volume, Me.BackgroundMusicMaxVolume, percentage);
            Me.DFCMusic.volume = Mathf.Lerp(Me.DFCMusic.volume, 0, percentage);
        }


    }

    public static void PlayMissionFinishMusic(END_REASON endReason)
    {
        // LostConnection reuses the to-hangar clip; any reason not listed keeps the current clip,
        // which still restarts below.
        switch (endReason)
        {
            case END_REASON.ToHangar:
            case END_REASON.LostConnection:
                {
                    Me.BackgroundMusic.clip = Me.clipToHangar;
                }
                break;
            case END_REASON.Victory:
                {
                    Me.BackgroundMusic.clip = Me.clipVictory;
                }
                break;
            case END_REASON.Defeat:
                {
                    Me.BackgroundMusic.clip = Me.clipDefeat;
                }
                break;
        }

        Me.DFCMusic.Stop();
        Me.BackgroundMusic.volume = Me.BackgroundMusicMaxVolume;
        // Looping is off so the result clip plays once.
        Me.BackgroundMusic.loop = false;
        Me.BackgroundMusic.Play();
    }
}

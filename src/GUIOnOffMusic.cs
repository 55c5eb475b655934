/*
 * Background music switch: on plays the music with both its volume and SoundManager's stored
 * maximum set to MaxMusicVolume; off sets both to 0 and stops it.
 */
using UnityEngine;

public class GUIOnOffMusic : GUIOnOffToggle 
{
    public float MaxMusicVolume = 1f;
    public override void SetON()
    {
        base.SetON();

        SoundManager.Me.BackgroundMusic.volume = SoundManager.Me.BackgroundMusicMaxVolume = MaxMusicVolume;
        SoundManager.Me.BackgroundMusic.Play();
    }

    public override void SetOFF()
    {
        base.SetOFF();

        SoundManager.Me.BackgroundMusic.volume = SoundManager.Me.BackgroundMusicMaxVolume = 0;
        SoundManager.Me.BackgroundMusic.Stop();
    }
}

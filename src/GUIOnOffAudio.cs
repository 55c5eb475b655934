/*
 * Sets the global listener volume to full when switched on and to 0 when off, silencing all audio.
 */
using UnityEngine;

public class GUIOnOffAudio : GUIOnOffToggle
{
    

    public override void SetON()
    {
        base.SetON();

        AudioListener.volume = 1;
    }

    public override void SetOFF()
    {
        base.SetOFF();

        AudioListener.volume = 0;
    }
}
